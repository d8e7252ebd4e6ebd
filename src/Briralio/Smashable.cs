/*
 * A breakable prop that, on each hit while alive, emits debris particles, shows a damage-stage
 * sprite picked from its health fraction and defers to the base prop. It spawns a pickup on the
 * hit that leaves it dead. On death it queues a global death event, emits debris again and shows
 * the destroyed sprite. The file also holds equality comparers for three enums and a kickable
 * check for entity types.
 */
using UnityEngine;
namespace Briralio
{
    /// <summary>
    /// Represents a smashable prop (e.g. barrel, crate, etc.)
    /// </summary>
    public class Smashable : Prop
    {
        #region Fields
        [Header("Smashable")]
        [SerializeField]
        private Pickup pickupPrefab;
        [Space]
        [SerializeField]
        private SoundType hitSoundType;
        [SerializeField]
        private SoundType koSoundType;
        [Space]
        [SerializeField]
        private DamageStages damageStages;
        [Space]
        [SerializeField]
        private int hitParticleCount = 5;
        [SerializeField]
        private bool shouldSortBehindOnDeath = true;
        #endregion
        #region Unity Events
        public override void Hit( DamageInfo damageInfo )
        {
            if ( !IsAlive ) return;
            //hit effects
            var fx = ServiceLocator<ParticleFXProvider>.GetService();
            fx.EnqueueEffect( ParticleType.Debris, Position, hitParticleCount );
            //update stage
            m_Avatar.UpdateSprite( damageStages.GetValidSprite( Health01 ) );
            //prop
            base.Hit( damageInfo );
            if ( !IsAlive )
                SpawnPickup( damageInfo.attacker.Position );
        }
        protected override void PlayHitSound( SoundType type, bool isKnockdown = false )
        {
            // The type argument is ignored, so every hit plays the configured hitSoundType.
            ServiceLocator<SFXProvider>.GetService().EnqueueSound( hitSoundType, Position );
        }
        internal override void PlayKnockOutSound() =>
            ServiceLocator<SFXProvider>.GetService().EnqueueSound( koSoundType, Position );
        internal override void Death()
        {
            //dispatch event
            EventManager.QueueGlobalEvent( new DeathEvent( this, this, 0f ) );
            //hit effect
            var fx = ServiceLocator<ParticleFXProvider>.GetService();
            fx.EnqueueEffect( ParticleType.Debris, Position, hitParticleCount );
            m_Avatar.UpdateSprite( null );
            // Clearing the avatar sprite first leaves the destroyed sprite on the renderer, and
            // the white color resets any tint.
            m_Renderer.sprite = damageStages.destroyedSprite;
            m_Renderer.color = Color.white;
        }
        #endregion
        #region Private Methods
        private void SpawnPickup( Vector2 source )
        {
            // With no prefab assigned, nothing is spawned.
            if ( !pickupPrefab ) return;
            var pickup = Instantiate( pickupPrefab, transform.position, Quaternion.identity );
            // The signed horizontal distance from this prop to the attacker is passed, so its sign
            // reflects which side the hit came from.
            pickup.UpdateSpriteFlip( ( source.x - Position.x ) );
            pickup.EnterStage( EnterStageType.SpringForth );
            pickup.AddOffset( OffsetType.Jump, GetYOffset() );
        }
        #endregion
        #region Properties
        public bool ShouldSortBehindOnDeath => shouldSortBehindOnDeath;
        #endregion
        [System.Serializable]
        public class DamageStages
        {
            public Sprite[] damageStageSprites;
            public Sprite destroyedSprite;
            #region Public Methods
            public Sprite GetValidSprite( float hp01 )
            {
                hp01 = Mathf.Clamp01( hp01 );
                // Lower health maps to later sprites; with four sprites and hp01 0.6, (1 - 0.6) *
                // 4 = 1.6 truncates to index 1.
                int index = (int)( ( 1.0 - hp01 ) * damageStageSprites.Length );
                // At hp01 0 the raw index equals Length, so it is clamped down to the last sprite.
                index = Mathf.Clamp( index, 0, damageStageSprites.Length - 1 );
                return damageStageSprites[index];
            }
            #endregion
        }
    }
	
	public class ActionTypeComparer : System.Collections.Generic.IEqualityComparer<ActionType>
	{
		public bool Equals( ActionType b1, ActionType b2 )
		{ return b1 == b2; }
		
		public int GetHashCode( ActionType bx )
		{ return (int)bx; }
	}
}
namespace Briralio
{
	public class EntityTypeComparer : System.Collections.Generic.IEqualityComparer<EntityType>
	{
		public bool Equals( EntityType i1, EntityType i2 )
		{
			return i1 == i2;
		}
		
		public int GetHashCode( EntityType i )
		{
          return i.GetHashCode();
		}
	}

    public static class EntityTypeExtensions
    {
        public static bool IsKickable( this EntityType type )
        {
            // Only Fly and Rock count as kickable.
            return type == EntityType.Fly || type == EntityType.Rock;
        }
    }
	
	public class PlayerTypeComparer : System.Collections.Generic.IEqualityComparer<PlayerType>
	{
		public bool Equals( PlayerType i1, PlayerType i2 )
		{
			return i1 == i2;
		}
		
		public int GetHashCode( PlayerType i )
		{
			return i.GetHashCode();
		}
	}
}
