/* **** ENUMS **** */
using UnityEngine;

namespace Briralio.AI
{
    /// <summary>
    /// Apparoach states.
    /// </summary>
    public enum ApproachState
    {
        Hesitate,
        Approach
    }

    /// <summary>
    /// Types of attack in various FSMs.
    /// </summary>
    public enum AttackState
    {
        /// <summary>
        /// Members are in the order an attack plays out: windup, hit, combo window, cooldown.
        /// </summary>
        Windup,
        Hit,
        ComboWindow,
        Cooldown
    }

    /// <summary>
    /// Data structure containing heading for some AI in confused state. 
    /// </summary>
    public struct ConfusedData
    {
        /// <summary>
        /// The heading chosen by SelectNewHeading, which Wander then follows.
        /// </summary>
        public Vector3 targetHeading;
    }

    /// <summary>
    /// Types of states used by AI confused state.
    /// </summary>
    public enum ConfusedState
    {
        SelectNewHeading,
        Wander
    }

    /// <summary>
    /// Types of Fly states.
    /// </summary>
    /// <see cref="FlyFSM"/>
    internal enum FlyState
    {
        LookAround,
        GoToPoint
    }

    internal enum GroundPoundState
    {
        /// <summary>
        /// Members follow the order of a ground pound: windup, falling, cooldown.
        /// </summary>
        Windup,
        Falling,
        Cooldown
    }

    /// <summary>
    /// Hammernado state.
    /// </summary>
    public enum HammernadoState
    {
        Windup,
        Whirl
    }

    public enum HazardState
    {
        Crumble,
        Fall
    }

    /// <summary>
    /// Types of HeftEnemies States.
    /// </summary>
    /// <see cref="HeftEnemyFSM"/>
    internal enum HeftEnemyState
    {
        Pickup,
        Holding
    }

    /// <summary>
    /// Types of Hefted States.
    /// </summary>
    /// <see cref="HeftedFSM"/>
    internal enum HeftedState
    {
        PickedUp,
        Held
    }

    /// <summary>
    /// Types of knockdown states.
    /// </summary>
    /// <see cref="KnockDownFSM"/>
    public enum KnockDownState
    {
        /// <summary>
        /// Supine is 0, so it is the default value.
        /// </summary>
        Supine,
        Getup,
        Dying,
        Hesitate
    }

    /// <summary>
    /// Types of Lunge SubStates.
    /// </summary>
    /// <see cref="LungeSubFSM"/>
    public enum LungeSubState
    {
        Lunge,
        Cooldown,
        /// <summary>
        /// A separate cooldown used after a lunge hits, distinct from the ordinary Cooldown.
        /// </summary>
        HitCooldown
    }

    /// <summary>
    /// Types of Slide SubState.
    /// </summary>
    /// <see cref="SlideSubFSM"/>
    public enum SlideSubState
    {
        Slide,
        Cooldown
    }

    /// <summary>
    /// Rino Special intro states/pickup.
    /// </summary>
    internal enum SpecialState
    {
        /// <summary>
        /// Members follow the order intro, effect, damage.
        /// </summary>
        Intro,
        Effect,
        Damage
    }

}
