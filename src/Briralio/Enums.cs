/* **** ENUMS **** */
namespace Briralio
{
    public interface IService
    {
        string m_Name { get; }
        void Cleanup();
    }

    /// <summary>
    /// Achievements, in the order AchievementProvider creates them. The names are also the
    /// localisation keys.
    /// </summary>
    public enum AchievementID
    {
        BALANCE_IS_KEY,
        SIZE_MATTERS,
        FIRE_AND_FURY,
        ON_THE_BOARD,
        REVENGEANCE_CLEAR,
        BALANCE_IS_KEY_PLUS,
        SIZE_MATTERS_PLUS,
        FIRE_AND_FURY_PLUS,
        COLLECT_SPECIAL_FUNGI,
        COLLECT_CHERRIES,
        COLLECT_CONFUSION_FUNGI,
        COLLECT_EXTRA_LIVES,
        KILL_MICE,
        KILL_CLUB_RATS,
        KILL_SPEAR_RATS,
        KILL_PORCUPINES,
        KILL_BEAVERS,
        KILL_MOLES,
        KILL_RACCOONS,
        KILL_FROSTYS,
        KILL_RED_SQUIRRELS,
        KILL_GRAY_SQUIRREL
    }

    /// <summary>
    /// Actor states: the keys of each actor's state machine. Idle is 0.
    /// </summary>
    public enum ActionType
    {
        Idle,
        Appear,
        Appear_Getup,
        Approach,
        Attacking,
        Avoid,
        BackgroundJumpIn,
        Beaten,
        Block,
        Block_Behind,
        BurrowIn,
        Circle,
        CliffDeath,
        Confused,
        Creep,
        Dead,
        DropIn,
        Dying,
        EntranceQueue,
        ExitStageRight,
        FadeIn,
        FindValidPosition,
        FlyAway,
        ForegroundJumpIn,
        GroundPound,
        GroundSlam,
        GroundSlam_Trail,
        Hammernado,
        Hefted,
        HeldHefted,
        Hesitate,
        Hide,
        HoldingEnemy,
        Jump,
        JumpAttack,
        JumpBack,
        JumpForward,
        JumpInAfterApex,
        KnockedDown,
        Laugh,
        Lunge,
        LungeCooldown,
        PickupHeftable,
        PowerAttack,
        Pursue,
        Queueing,
        Revive,
        Roll,
        ShadowDodge,
        Slammed,
        Slide,
        SlideCooldown,
        SmokePoofEnter,
        SmokePoofExit,
        Special,
        SpecialFungiBeeline,
        SpringForth,
        Sprint,
        SprintIn,
        StatueEnter,
        Stunned,
        ThrowEnemy,
        ThrowHeftable,
        Thrown,
        ThrowPickup,
        WaitForBattleClear,
        WaitForCamera,
        WaitForProximity,
        WalkIn
    }

    /// <summary>
    /// AnimationBoolType.
    /// </summary>
    public enum AnimationBoolType
    {
        Move,
        Sprint,
        Wait,
        Hefting,
        Laugh,
        Slam,
        Supine,
        Hefted,
        Hammernado,
        InAir,
        ClimbIn,
        Turn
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
    /// AnimationTriggerType.
    /// </summary>
    public enum AnimationTriggerType
    {
        None,
        Hit,
        Block,
        Attack,
        Attack2,
        Windup,
        Lunge,
        JumpAttack,
        Jump,
        Kick,
        Roll,
        Slide,
        Throw,
        Ability,
        Getup,
        Heft,
        GroundFlop,
        HeftedFlop,
        Slam,
        Hammernado,
        GroundPound,
        GroundPoundHit,
        Idle,
        Walk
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
    /// Damage type.
    /// </summary>
    public enum DamageType
    {
        /// <summary>
        /// Standard is 0, the type a DamageInfo falls back to.
        /// </summary>
        Standard,
        /// <summary>
        /// Hurts only props that are off the ground.
        /// </summary>
        AirborneOnly,
        /// <summary>
        /// Hurts only props that are on the ground.
        /// </summary>
        Shockwave,
        Cliff,
        Cheat
    }

    /// <summary>
    /// Duel stages, in stage-choice order (GameManager.DesiredStage).
    /// </summary>
    public enum DuelStageType
    {
        Throneroom,
        Ship,
        Grassland,
        Cliffs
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
    /// How an actor enters the stage.
    /// </summary>
    public enum EnterStageType
    {
        None,
        Appear,
        BackgroundJumpIn,
        BurrowIn,
        DropIn,
        FadeIn,
        ForegroundJumpIn,
        Getup,
        SmokePoof,
        SpringForth,
        SprintIn,
        StatueEnter,
        WaitForBattleClear,
        WaitForCamera,
        WaitForProximity
    }

    /// <summary>
    /// Entity types. The names are also Animator state names.
    /// </summary>
    public enum EntityType
    {
        /// <summary>
        /// None is 0 and is not a character. Grey, Cheeks and Red are the player choices 0-2
        /// shifted by one, as in PlayerType.
        /// </summary>
        None,
        Grey,
        Cheeks,
        Red,
        Chuckles,
        Beaver,
        ClubRat,
        Fly,
        GraySquirrel,
        Log,
        Mole,
        MouseThief,
        Porcupine,
        Raccoon,
        RedSquirrel,
        Rock,
        Snowman,
        SpearRat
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
    /// Notification messages.
    /// </summary>
    public enum MessageType
    {
        GameSaved,
        SaveDataErased,
        ClassicComplete,
        ClassicPlusComplete,
        RevengeanceComplete
    }

    /// <summary>
    /// Music source type.
    /// </summary>
    public enum MusicSourceType
    {
        Normal
    }

    /// <summary>
    /// Music types. Jukebox walks the values in declared order, skipping None, GameClear and the
    /// accents (StageClear, EvilAccent, GameOver).
    /// </summary>
    public enum MusicType
    {
        None,
        /// <summary>
        /// A battle area set to silent leaves the music as it is.
        /// </summary>
        silent,
        Calendar,
        StageClear,
        GameClear,
        GameOver,
        EvilAccent
    }

    /// <summary>
    /// Types of offsets applied to the player TargetTransform, such as ledge grabbing and jumping. 
    /// </summary>
    public enum OffsetType
    {
        /// <summary>
        /// Not stored as an offset: AddOffset and ClearOffset treat it as the ground-level
        /// adjustment, so it keeps a value apart from the offsets.
        /// </summary>
        None = -1,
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
    /// Onslaught stages, in stage-choice order (GameManager.DesiredStage).
    /// </summary>
    public enum OnslaughtStageType
    {
        Tavern,
        Ship,
        Jungle
    }

    /// <summary>
    /// Particle effects.
    /// </summary>
    public enum ParticleType
    {
        /// <summary>
        /// None is 0; the effect providers drop it.
        /// </summary>
        None,
        AirElement,
        Berserk,
        Boom,
        Boom2,
        Confetti,
        Confusion,
        Crumbling,
        DangerReticle,
        Debris,
        EarthElement,
        FireElement,
        FungiFlyAway,
        FungiSwirl,
        Hit,
        HoverRipple,
        MoleMound,
        Pickup,
        PointyDefense,
        Shocktrail,
        Shockwave,
        SmokePlume,
        Sparkles,
        Sparkles_Special,
        StatusRecover,
        WaterElement,
        WaterSplash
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

    /// <summary>
    /// Lifetime records. The names are also the localisation keys and the saved IDs.
    /// </summary>
    public enum RecordType
    {
        /// <summary>
        /// RecordsData seeds TOTAL_KILLS, QUEST_RATS and AGITATED_RATS in this order and keeps
        /// its list sorted by value.
        /// </summary>
        TOTAL_KILLS,
        QUEST_RATS,
        AGITATED_RATS,
        KILLS,
        DEATHS,
        SPECIALS_USED,
        CLASSIC_CLEARS,
        CLASSIC_CLEARS_GREY,
        CLASSIC_CLEARS_CHEEKS,
        CLASSIC_CLEARS_RED,
        CLASSIC_PLUS_CLEARS,
        CLASSIC_PLUS_CLEARS_GREY,
        CLASSIC_PLUS_CLEARS_CHEEKS,
        CLASSIC_PLUS_CLEARS_RED,
        REVENGEANCE_CLEARS,
        REVENGEANCE_CLEARS_GREY,
        REVENGEANCE_CLEARS_CHEEKS,
        REVENGEANCE_CLEARS_RED,
        ACORNS_COLLECTED,
        CHERRIES_COLLECTED,
        SPECIAL_FUNGI_COLLECTED,
        CONFUSION_FUNGI_COLLECTED,
        EXTRA_LIVES_COLLECTED,
        MOUSE_KILLS,
        CLUB_RAT_KILLS,
        SPEAR_RAT_KILLS,
        BEAVER_KILLS,
        MOLE_KILLS,
        RACCOON_KILLS,
        PORCUPINE_KILLS,
        FROSTY_KILLS,
        RED_SQUIRREL_KILLS,
        GRAY_SQUIRREL_KILLS,
        /// <summary>
        /// Records below have an icon on the records page but nothing tallies them.
        /// </summary>
        ClassicGoldenWin,
        GreyClassicPlusWins,
        CheeksClassicPlusWins,
        RedClassicPlusWins,
        ChucklesClassicWins,
        ChucklesClassicPlusWins,
        ChucklesClassicPlusClears
    }

    /// <summary>
    /// Scenes, in build order.
    /// </summary>
    public enum SceneID
    {
        Splash,
        Title,
        PlayerSelect,
        ClassicStage1_1,
        ClassicStage1_2,
        ClassicStage2_1,
        ClassicStage2_2,
        ClassicStage3_1,
        ClassicStage3_2,
        ClassicStage4_1,
        ClassicStage4_2,
        RevengeanceStage1,
        RevengeanceStage2,
        RevengeanceStage3,
        RevengeanceStage4,
        RevengeanceStage5,
        RevengeanceStage6,
        RevengeanceStage7,
        RevengeanceStage8,
        Onslaught,
        Onslaught_Ship,
        Onslaught_Forest,
        Duel,
        Duel_Ship,
        Duel_Grass,
        Duel_Cliffs,
        ScoreTally,
        /// <summary>
        /// A build index past the end of the scene database.
        /// </summary>
        None
    }

    /// <summary>
    /// Pages of the records board. Only the leaderboards are reached by paging; the last three
    /// are record pages.
    /// </summary>
    public enum ScorePage
    {
        ClassicLeaderboard,
        ClassicPlusLeaderboard,
        RevengeanceLeaderboard,
        OnslaughtLeaderboard,
        Stats,
        /// <summary>
        /// The raw record tallies, without icons.
        /// </summary>
        Records,
        Achievements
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
    /// Sound effects.
    /// </summary>
    public enum SoundType
    {
        None,
        Applause,
        BerserkPickup,
        Boom,
        ChipmunkChirp,
        ConfusionPickup,
        CountdownTick,
        Crumbling,
        DeathGroan,
        DeathGroan_Briralio,
        DeathGroan_GreySquirrel,
        DeathGroan_Mouse,
        DeathGroan_Shadow,
        DeviceConnected,
        DeviceDisconnected,
        EvilLaugh,
        ExtraLifePickup,
        ExtraLifeReveal,
        FlyFly,
        FlyFlyAway,
        FungiReveal,
        GameSessionBegin,
        GrassStep,
        GroundFlop,
        GroundPound,
        HealthPickup,
        Hit,
        Hit_KO,
        IncomingBoom,
        Jump,
        Kick,
        MenuCancel,
        MenuConfirm,
        MenuNavigate,
        Ow,
        PauseEnter,
        PauseExit,
        Pickup,
        PlayerDeselect,
        PlayerJoin,
        PlayerLeave,
        PlayerNavigate,
        PlayerSelect,
        PointyDefense,
        RockSmash,
        Roll,
        ScoreTally,
        Screenshot,
        ShadowFoeAppear,
        ShieldBonk,
        Sliding,
        SmokePoof,
        Special_FungiFlyAway,
        Special_FungiSwirl,
        SpecialAir,
        SpecialEarth,
        SpecialFire,
        SpecialPickup,
        SpecialWater,
        SplashScreenAccent,
        StatusRecover,
        Swing,
        Thunder,
        WaterSplash,
        Wellerel,
        Whip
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
    /// Icons and cursor sprites.
    /// </summary>
    public enum SpriteType
    {
        /// <summary>
        /// None is 0, the icon a failed lookup falls back to.
        /// </summary>
        None,
        Acorn,
        Beaver,
        Cheeks,
        Cherry,
        Chuckles,
        ClassicCleared,
        ClassicPlusCleared,
        ClassicPlusClears_Cheeks,
        ClassicPlusClears_Chuckles,
        ClassicPlusClears_Grey,
        ClassicPlusClears_Red,
        ClubRat,
        ConfusionFungi,
        Cursor,
        CursorClick,
        Deaths,
        ExtraLife,
        Floppy,
        Frosty,
        GraySquirrel,
        Grey,
        Kills,
        Lock,
        Mole,
        Mouse,
        OnTheBoard,
        Porcupine,
        Raccoon,
        Red,
        RedSquirrel,
        SpearRat,
        SpecialFungi,
        SpecialsUsed,
        VengeanceIsMine
    }

    /// <summary>
    /// On/off settings of the SettingsProvider; the code names none yet.
    /// </summary>
    public enum ToggleSettingType
    {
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
        Immediate,
        /// <summary>
        /// The default wave, the same value as WaitForCamera: BattleArea holds it until the camera
        /// reaches the area.
        /// </summary>
        Default = WaitForCamera
    }
}
