/*
 * Value type that carries one hit from attacker to struck prop: damage, successive hit count,
 * knockdown flag, damage type, a hit sound and an optional point the attack came from. The hit
 * sound is picked once, in the constructor. GetAttackSource returns the explicit point if one was
 * set, and otherwise falls back to a live position.
 */
using UnityEngine;

namespace Briralio
{
    public struct DamageInfo
    {
        public int damage;
        public int successiveHitCount;
        public bool isKnockdown;
        public DamageType type;

        public SoundType hitSound;

        public Actor attacker;
        public Prop hit;

        /// <summary>
        /// Null means no explicit source was given. It is set by the attackSource constructor or by
        /// SetExternalAttackSource.
        /// </summary>
        private Vector2? AttackSource;

        public DamageInfo(Actor attacker, Prop hit, int damage, int hitCount, DamageType type, bool isKnockdown = false, params SoundType[] hitSounds)
        {
            this.type = type;

            this.damage = damage;
            this.isKnockdown = isKnockdown;

            this.attacker = attacker;
            this.hit = hit;

            successiveHitCount = hitCount;
            // With no sounds given, SoundType.Hit is used. Otherwise Random.Range over ints
            // excludes the upper bound, so each given sound is equally likely.
            if (hitSounds == null || hitSounds.Length == 0)
            {
                this.hitSound = SoundType.Hit;
            }
            else this.hitSound = hitSounds[Random.Range(0, hitSounds.Length)];

            AttackSource = null;
        }

        public DamageInfo(Actor attacker, Prop hit, int damage, DamageType type, Vector2 attackSource, bool isKnockdown = false, params SoundType[] hitSounds)
            : this(attacker, hit, damage, 0, type, isKnockdown, hitSounds)
        {
            AttackSource = attackSource;
        }

        public DamageInfo(Actor attacker, Prop hit, int damage, DamageType type, bool isKnockdown = false, params SoundType[] hitSounds)
            : this(attacker, hit, damage, 0, type, isKnockdown, hitSounds)
        {

        }

        public void SetExternalAttackSource(Vector2 source)
        {
            AttackSource = source;
        }

        public Vector2 GetAttackSource()
        {
            if (AttackSource.HasValue)
            {
                return AttackSource.Value;
            }

            // This uses Unity's object bool test: if the attacker is null or destroyed, the struck
            // prop's position is used instead.
            return attacker ? attacker.Position : hit.Position;
        }
    }
}
