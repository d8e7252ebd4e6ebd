/*
 * Maps a DamageType to a KillType: Cheat and Cliff keep their own kinds, and every other damage
 * type counts as a Normal kill.
 */
namespace Briralio
{
    public static class DamageTypeExtensions
    {
        public static KillType GetKillType(this DamageType type)
        {
            switch(type)
            {
                case DamageType.Cheat: return KillType.Cheat;
                case DamageType.Cliff: return KillType.Cliff;
                default: return KillType.Normal;
            }
        }
    }
}
