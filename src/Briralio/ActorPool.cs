namespace Briralio
{
    /// <summary>
    /// Pool of hazard or enemy actors (see Ship, PoolSpawner and EnemySpawner_Pool).
    /// </summary>
    public class ActorPool : ComponentPool<Actor>
    {
    }
}
