/*
 * XML-serializable database entries describing attacks. A set lists a combo chain plus named
 * special attacks by reference. Each AttackData holds timings, power, reach and sounds, and
 * decides whether it may fire from an AttackInfo snapshot of the attacker, hit count and distance.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace Briralio
{
    [Serializable, XmlRoot]
    public class AttackSetData : Databases.DatabaseEntry
    {
        /// <summary>
        /// Ordered references to the combo attacks; the last one supplies the set's base reach.
        /// </summary>
        [XmlArray("Attacks"), XmlArrayItem("AttackDataRef")]
        public List<Databases.DatabaseEntryRef<AttackData>> Attacks { get; set; }
        [XmlElement("JumpAttack")]
        public Databases.DatabaseEntryRef<AttackData> JumpAttack { get; set; }
        [XmlElement("PowerAttack")]
        public Databases.DatabaseEntryRef<AttackData> PowerAttack { get; set; }
        [XmlElement("LungeAttack")]
        public Databases.DatabaseEntryRef<AttackData> LungeAttack { get; set; }
        [XmlElement("SlideAttack")]
        public Databases.DatabaseEntryRef<AttackData> SlideAttack { get; set; }
        [XmlElement("GroundPoundAttack")]
        public Databases.DatabaseEntryRef<AttackData> GroundPoundAttack { get; set; }
        [XmlElement("HeftableHurl")]
        public Databases.DatabaseEntryRef<AttackData> HeftableHurl { get; set; }
        [XmlElement("SwiftKickAttack")]
        public Databases.DatabaseEntryRef<AttackData> SwiftKickAttack { get; set; }

        public float GetBaseReachBonus()
        {
            // An empty list yields 0; otherwise the final attack's Reach is used, so entries with
            // reach 1, 1.5 and 2 give 2.
            float bonus = 0f;

            if (Attacks.Count > 0)
            {
                bonus = Attacks[Attacks.Count - 1].Entry.Reach;
            }

            return bonus;
        }
    }

    [Serializable, XmlRoot]
    public class AttackData : Databases.DatabaseEntry
    {
        [XmlArray("Attacks"), XmlArrayItem("AttackDataRef")]
        public List<Databases.DatabaseEntryRef<AttackData>> Attacks { get; set; }

        [XmlAttribute("AttackType")]
        public AttackType AttackType { get; set; }
        [XmlAttribute("AnimationID")]
        public string AnimationID { get; set; }
        [XmlIgnore]
        public float AttackLength { get { return WindupDuration + Cooldown; } }

        [XmlElement("Power")]
        public int Power { get; set; }
        [XmlElement("Reach")]
        public float Reach { get; set; }
        [XmlElement("Chance01")]
        public float Chance01 { get; set; }
        [XmlElement("WindupDuration")]
        public float WindupDuration { get; set; }
        [XmlElement("ComboWindow")]
        public float ComboWindow { get; set; }
        [XmlElement("Cooldown")]
        public float Cooldown { get; set; }
        [XmlElement("MissSound")]
        public SoundType MissSound { get; set; }
        [XmlElement("HitSound")]
        public SoundType HitSound { get; set; }
        [XmlElement("HitCountReq")]
        public int HitCountReq { get; set; }
        [XmlElement("MaxDistance01")]
        public float MaxDistance01 { get; set; }

        public AttackData()
        {
            // XmlSerializer runs this constructor before filling elements, so an entry without a
            // Chance01 element keeps 1.
            Chance01 = 1f;
        }

        public AttackData(float reach) : this()
        {
            Reach = reach;
        }

        public AttackData(AttackData data)
        {
            // CopyValues overwrites every listed property, Chance01 included, so skipping this()
            // loses no default.
            CopyValues(data);
        }

        public bool IsValid(AttackInfo info, Entity target)
        {
            // Kick and Throw add grounding and target conditions to the shared checks; every other
            // type uses only hit count and distance.
            switch(AttackType)
            {
                case AttackType.Kick:
                    // A grounded attacker within distance is required; then any one of enough
                    // hits, a kickable entity type, or an actor in a kickable state suffices. A
                    // null target fails the last two.
                    return info.attacker.IsGrounded && IsDistanceValid(info) && (IsHitCountValid(info) || (target && target.m_EntityType.IsKickable()) || (target && IsActor(target) && IsInKickState(target as Actor)));
                case AttackType.Throw:
                    // Needs enough hits, a target able to be thrown, a grounded attacker and a
                    // valid distance.
                    return IsHitCountValid(info) && target != null && target.IsCapableOfBeingThrown() && info.attacker.IsGrounded && IsDistanceValid(info);
                default:
                    return IsHitCountValid(info) && IsDistanceValid(info);
            }
        }
        
        public void UpdateReach(float f)
        {
            Reach = f;
        }

        public void UpdatePower(int i)
        {
            Power = i;
        }

        public void ApplySpeedMultiplier(float f)
        {
            // A factor of 1 would change nothing, and zero or a negative factor would give
            // infinite or negative durations, so both are skipped. A factor of 2 halves each
            // timing: a windup of 0.3 becomes 0.15. Reach and power are untouched.
            if (f == 1f || f <= 0f)
            {
                return;
            }
            WindupDuration /= f;
            ComboWindow /= f;
            Cooldown /= f;
        }

        public void CopyValues(AttackData data)
        {
            _DatabaseIDSurrogate = data._DatabaseIDSurrogate;
            // The list is assigned by reference, so the copy and the source share one Attacks
            // list.
            this.Attacks = data.Attacks;
            this.AttackType = data.AttackType;
            this.Chance01 = data.Chance01;
            this.AnimationID = data.AnimationID;
            this.Power = data.Power;
            this.Reach = data.Reach;
            this.WindupDuration = data.WindupDuration;
            this.ComboWindow = data.ComboWindow;
            this.Cooldown = data.Cooldown;
            this.MissSound = data.MissSound;
            this.HitSound = data.HitSound;
            this.HitCountReq = data.HitCountReq;
            this.MaxDistance01 = data.MaxDistance01;
        }

        public void Clear()
        {
            // Only the type is reset; IsValid then takes the default branch and IsKnockdown
            // returns false.
            AttackType = AttackType.None;
        }

        #region Logic
        private bool IsHitCountValid(AttackInfo info)
        {
            // Inclusive: HitCountReq 2 passes at hitCount 2, one hit earlier than the
            // AttackTemplate rule.
            return info.hitCount >= HitCountReq;
        }

        private bool IsActor(Entity e)
        {
            return e is Actor;        
        }

        private bool IsInKickState(Actor a)
        {
            return a.GetCurrentState() != null && a.GetCurrentState().IsKickable;
        }

        private bool IsDistanceValid(AttackInfo info)
        {
            // Inclusive bound; MaxDistance01 is 0 unless set, in which case only a distance01 of 0
            // or less passes.
            return info.distance01 <= MaxDistance01;
        }

        #endregion

        public bool IsKnockdown()
        {
            switch(AttackType)
            {
                // Powerhouse and Kick knock down; every other type, None included, does not.
                case AttackType.Powerhouse: 
                case AttackType.Kick:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Per-attempt snapshot passed by value to the validity checks.
    /// </summary>
    public struct AttackInfo
    {
        public Entity attacker;
        public int hitCount;
        public int damage;
        public float comboTimeLeft;
        public float distance01;

        /// <summary>
        /// Only attacker and damage are required; hit count, combo time and distance default to
        /// zero.
        /// </summary>
        public AttackInfo(Entity attacker, int damage, int hitCount = 0, float comboTimeLeft = 0f, float distance01 = 0f)
        {
            this.attacker = attacker;
            this.damage = damage;
            this.hitCount = hitCount;
            this.comboTimeLeft = comboTimeLeft;
            this.distance01 = distance01;
        }
    }
}
