/* **** ENUMS **** */
namespace Briralio
{
    public interface IService
    {
        string m_Name { get; }
        void Cleanup();
    }

    /// <summary>
    /// AnimationFloatType.
    /// </summary>
    internal enum AnimationFloatType
    {
        None,
        MoveMultiplier,
        SpeedMultiplier,
        /// <summary>
        /// Despite its name, this is an ordinary enum member, so any 0..1 range depends on the code
        /// that writes the float.
        /// </summary>
        Health01
    }

    /// <summary>
    /// AnimationIntType.
    /// </summary>
    internal enum AnimationIntType
    {
        None,
        StruckCount
    }

    /// <summary>
    /// Attack side.
    /// </summary>
    public enum AttackSide
    {
        None,
        /// <summary>
        /// Left and Right are -1 and 1, so the value can act as a horizontal sign. None is still 0.
        /// </summary>
        Left = -1,
        Right = 1,
        /// <summary>
        /// From Both onward the values are positive and not signs, so only Left and Right are safe
        /// to multiply by.
        /// </summary>
        Both = 2,
        Up = 3,
        Down = 4,
        Above = 5,
        Below = 6
    }

    /// <summary>
    /// Attack type.
    /// </summary>
    public enum AttackType
    {
        None,
        Standard,
        Kick,
        Throw,
        Powerhouse
    }

    /// <summary>
    /// Battle area state.
    /// </summary>
    public enum BattleAreaState
    {
        Idle,
        Queueing,
        Active,
        Finished
    }

    /// <summary>
    /// Elemental affinity.
    /// </summary>
    public enum ElementalAffinityType
    {
        None,
        Water,
        Earth,
        Fire,
        Air
    }

    /// <summary>
    /// Type of airborne action following the final attack.
    /// </summary>
    public enum ExitStageType
    {
        None,
        FlyAway,
        SmokePoof,
        ExitStageRight,
        ExitStageLeft
    }


    /// <summary>
    /// The set of events the state machine reacts to. None is the default value.
    /// </summary>
    public enum FSMEventType
    {
        None,
        Hit,
        Revive,
        Death
    }

    /// <summary>
    /// Camera states.
    /// </summary>
    /// <see cref="Game.GameCam"/>
    internal enum GameCameraState
    {
        Normal,
        Shake
    }

    /// <summary>
    /// In game modes
    /// </summary>
    public enum GameMode
    {
        Classic, // Classic: Very slow progression through the many different AI characters. At least several attack waves per level. 
        ClassicPlus, // ClassicPlus: Classic mode drop into the HealthWave dialog every X number of levels to maintain a healthy ability level. 
        Duel, // Duel mode: Player battles AI character which progressively becomes stronger. 
        Demo, // Demo mode: Player is spectator for AI vs. AI
        Onslaught, // Onslaught: No HP but max 3 departed enemies? Or unlimited departures possible? Player gets a bonus for being unhurt. 
        Revengeance // Revengeance: Teach player a lesson for getting hit. 
    }

    /// <summary>
    /// Event types for the finite state machine.
    /// </summary>
    public enum GameStateType
    {
        None,
        MenuScene,
        Game,
        Demo,
        Console,
        Special,
        PlayerSelect,
        Pause,
        Calendar,
        GameOver,
        Highscores,
        SceneTransition
    }

    /// <summary>
    /// Type of Kill.
    /// </summary>
    public enum KillType
    {
        Normal,
        Cliff,
        Cheat
    }

    /// <summary>
    /// Types of offsets applied to the player TargetTransform, such as ledge grabbing and jumping. 
    /// </summary>
    public enum OffsetType
    {
        /// <summary>
        /// Values are explicit, so reordering members keeps stored or serialized numbers stable.
        /// </summary>
        Ledge = 0,  //Samson is located at the player walking offset.
        Jump = 1,   //Samson is at the jumping offset.
        JumpInClimb = 2, //Samson is at the jumping in climbing. 
        Hover = 3,    //Samson is beneath the player's hover board.
        Mount = 4,  // Samson is at the player's mount offset.
        Heft = 5    // Samson is at the player's hefting offset.

    }

    /// <summary>
    /// Primary player character
    /// </summary>
    public enum PlayerType
    {
        /// <summary>
        /// None is 0 and is the default, meaning no character has been chosen.
        /// </summary>
        None,
        Grey,
        Cheeks,
        Red
    }

    /// <summary>
    /// What the popup should display - number only, message only, or both. 
    /// </summary>
    public enum PopupDisplayType
    {
        /// <summary>
        /// Hide the whole thing.
        /// </summary>
        None,
        /// <summary>
        /// Shows the number only.
        /// </summary>
        Number,
        Message,
        Both
    }

    public enum Season
    {
        /// <summary>
        /// None is 0 and is the default, before any season is set.
        /// </summary>
        None,
        Spring,
        Summer,
        Autumn,
        Winter
    }

    /// <summary>
    /// Serialization method.
    /// </summary>
    /// <see cref="Briralio.Serialization"/>
    public enum SerializationMethod
    {
        /// <summary>
        /// Binary is 0, so it is the value an unset field falls back to.
        /// </summary>
        Binary,
        Xml,
        JSON,
        YAML
    }

    /// <summary>
    /// Special types.
    /// </summary>
    public enum SpecialType
    {
        /// <summary>
        /// Values are explicit and not consecutive, so casting a number into this enum can produce
        /// an unnamed value.
        /// </summary>
        None = 0,
        Dragonfly = 1,
        Fireflies = 2,
        FallingFish = 5,
        FallingWhale = 6,
        Dungbeetle = 10,
        /// <summary>
        /// Keep the existing numbers when adding members, because other code may rely on the raw
        /// values.
        /// </summary>
        FallingHooligans = 100
    }

    /// <summary>
    /// What the newly spawned instance should wait for before it can transition from Idle to Spawned.
    /// </summary>
    public enum WaveType
    {
        /// <summary>
        /// The spawned instance stays Idle until the camera allows it to move to Spawned.
        /// </summary>
        WaitForCamera,
        /// <summary>
        /// Moves from Idle to Spawned without waiting.
        /// </summary>
        Immediate
    }
}
