/*
 * Declares the shared state of the gameplay screen: tuning constants for movement, timing, combos,
 * levels and collisions, references to models, fonts, sounds and particle systems, and the small
 * value types and enums that describe satellites, the planetoid, particle managers, the crosshair
 * and the game's states. Most fields have no initializer, so they hold their default value (null,
 * zero or false) until they are assigned. The constructor fixes the screen's transition times.
 * LoadContent only arms a step-by-step loading sequence by raising loadingContent and resetting
 * loadingContentStep to zero. InterfaceFeedback is the one nested class with behaviour: Start sets
 * a HUD scale, and each Update eases that scale back to 1.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace Orbitroid
{
    // ********************************************************************
	partial class GameplayScreen : GameScreen
    {
        #region Movement
        private const float PlayerOrbit_Far = 1900f;
        private const float PlayerOrbit_Near = 2240f;
        /// <summary>
        /// Bounds for PlayerMoveVelFactor; the lower bound 0.05 is a quarter of the upper bound
        /// 0.2.
        /// </summary>
        private const float PlayerMoveVelMin = 0.05f;
        private const float PlayerMoveVelMax = 0.2f;
        /// <summary>
        /// A mutable field, unlike the constant bounds above, initialized to PlayerMoveVelMin.
        /// </summary>
        private float PlayerMoveVelFactor = PlayerMoveVelMin;
        #endregion

        #region Game Parameters
        /// <summary>
        /// PlayerMsBlink gives a 300 ms blink period, and the collision alert blinks every 350.
        /// </summary>
        private const double PlayerMsBlink = 300;
        private const double collisionAlertBlinkInterval = 350;
        private const double playerCollisionAlertMinDistance = 1000;
        /// <summary>
        /// A mutable field, unlike the constants around it, starting at 20.
        /// </summary>
        private double PlayerFireFreq = 20;
        #endregion

        #region Sequencer Variables
        /// <summary>
        /// The level-end pause is 6000 ms (6 s) and the game-over pause is 5000 ms (5 s); both are
        /// doubles, the same type as TimeSpan.TotalMilliseconds.
        /// </summary>
        private const double endLevelPause_ms = 6000;
        private const double gameOverPause_ms = 5000;
        #endregion

        #region Constants
        private const string prefixMeshNameZollaDestructible = "Zolla_";
        /// <summary>
        /// At 5 seconds per bonus, three bonuses add 15 seconds.
        /// </summary>
        private const int PlayerBonusTimeForExtraTime = 5; // sec. For each bonus
        #endregion

        #region File Loading manager
        private ContentManager Content;
        #endregion

        #region Graphics
        private Game mainGame;
        private GraphicsDevice graphicsDevice;
        private AudioObjects audio;
        private Cue[] cueSound;
        private SpriteBatch spriteBatch;
        private SpriteFont fontSmall;
        private SpriteFont fontMed;
        private SpriteFont fontCalibriSmall;
        private SpriteFont fontCalibriMed;
        private SpriteFont fontCalibriBig;

        private Camera Camera;
        public BoundingSphereRenderer bsr;
        public BoundingBoxRenderer bbr;
        #endregion

        #region Collision
        /// <summary>
        /// At 900 this threshold is shorter than playerCollisionAlertMinDistance (1000).
        /// </summary>
        private const float PlayerMinDistanceMinaToDie = 900;

        private Collisions Collision;

        #endregion

        #region Player Stuff
        private Chacacter Player;
        private double PlayerInvulnerability_msec;
        private TimeSpan PlayerBlink;
        private TimeSpan PlayerKilledPause;
        private TimeSpan timerPlayerJetUpdate;  // animate player jet
        private bool PlayerIncomingSequenceActive;

        // Jetboy Player Feedback constants
        //-----------------------------------------------------------
        private const float cameraDistance_Near = 2800f;
        private const float cameraDistance_Far = 3800f;
        //-----------------------------------------------------------

        // Jetboy Player Feedback data
        //-----------------------------------------------------------
        private BaseModel JetboyHugeBalls;
        private BaseModel JetboyHugeLight;
        private BaseModel JetboyCollisionAlert;
        private BaseModel JetboyBomb;
        private BaseModel JetboyJet;
        private BaseModel JetboyHugeJet;
        private int jetboyHugeTransformState;
        private float cameraOffsetRotationX;
        private float cameraOffsetRotationY;
        private bool cameraUpdateDistance;
        //-----------------------------------------------------------

        #endregion

        #region Planetoide Core
        private BaseModel Planetoide;
        private BaseModel PlanetoideMantle;
        private BaseModel PlanetoideCore;
        private BaseModel Skud;
        private BaseModel SkudUnlock;
        private BaseModel SkudState;
        private BaseModel Barriera;
        private BaseModel[] BarrieraFeedback;
        private NormalMapEffectParam barrieraNmep;

        private TimeSpan CoreDetritiTimer_ms;
        private TimeSpan CoreBonusTimer_ms;
        private float planetoideCoreEnergy;
        private Bonus[] coreBonus;
        private Rubbles[] coreDetriti;
        /// <summary>
        /// CoreRand and fallObjectRnd are separate Random instances built when the screen is
        /// constructed, while rnd has no initializer and starts as null.
        /// </summary>
        private Random CoreRand = new Random();
        private BaseModel CoreLight;
        
        // Planetoide core target data
        // -------------------------------------------------------
        private BaseModel Target;
        /// <summary>
        /// Ten hits per bonus; skudHitCounter has no initializer, so it starts at zero.
        /// </summary>
        private const int SkudHitsForBonus = 10;
        private int skudHitCounter;

        private int skudCellSequenceCounter;
        private int skudCellSequenceNum;
        private SkudMeshData[] skudMeshData;
        // ------------------------------------------------------
        #endregion

        #region MantleMeshData

        private TimeSpan timerMantleExplosion;
        private float MantleShininess;
        #endregion

        #region Sky Box
        private BaseModel SkyBox_LayerA;
        private BaseModel SkyBox_LayerB;

        /// <summary>
        /// The velocities make layer B turn 2.6 times as fast as layer A (0.000026 against
        /// 0.00001).
        /// </summary>
        private float SkyBoxA_rot;
        private const float SkyBoxA_rotVel = 0.00001f;
        private float SkyBoxB_rot;
        private const float SkyBoxB_rotVel = 0.000026f;

        /// <summary>
        /// The light sits 1500 units up the Y axis, directly above the origin.
        /// </summary>
        private Vector3 lightPosition = new Vector3(0,1500,0);
        private Vector3 skud_state_glow_color;

        #endregion

        #region Satellites
        /// <summary>
        /// Being a struct, a SatelliteData read from satelliteData into a local is a copy, so any
        /// change must be written through satelliteData[i] to take effect.
        /// </summary>
        private struct SatelliteData
        {
            public BaseModel baseModel;
            public Bonus bonus;
            public eSatelliteType type;
            public int energy;
            public TimeSpan timerExplosion;
            public float orbit;
            public Vector2 addVel;
            public bool orbitReverseAxes;
            public bool toggleSpin;
            public bool orbitChangeable;
        }

        /// <summary>
        /// Twelve is the sum of maxSatellitesKiller and maxSatellitesTarget (6 + 6).
        /// </summary>
        private const int maxSatellites = 12;
        private const int maxSatellitesKiller = 6;
        private const int maxSatellitesTarget = 6;
        #endregion

        #region Planetoide
        /// <summary>
        /// Held as the single value planetoideData; because it is a struct, setting
        /// planetoideData.rot changes the field in place, but a copy taken into a local does not
        /// write back.
        /// </summary>
        private struct PlanetoideData
        {
            public Vector3 rot;
            public Vector3 rotVel;
            public Matrix world;
            public Vector4 lightColor;
            public Vector4 ambientLightColor;
            public float shininess;
            public float specularPower;
            public int zolleToKill;
            public int meshIndexTarget;
        };

        private SatelliteData[] satelliteData;

        private PlanetoideData planetoideData;
        private PlanetoideMeshData[] planetoideMeshData;
        private Rubbles[] planetoideDetriti;
        #endregion

        #region UFO
        private Ufos[] UfosFlockEnemy;
        #endregion

        #region ShotSetup
        /// <summary>
        /// List of obstacles that player's shot must check for collision
        /// </summary>
        private List<BaseModel> objectShotObstacles;
        #endregion

        #region Level Parameters
        public const int MaxLevels = 8;
        public const int levelTimeBaseDuration_min = 5;
        private Matrix[] transforms_target;
        private Matrix[] transforms_planetoide;

        private LevelParameters levelParameters;
        private int currentLevel;
        private LevelSetup levelSetup;

        private TimeSpan endLevelTimer;
        private int endLevelState;

        /// <summary>
        /// 3000 ms (3 s), paired with restartIntroPauseTimer.
        /// </summary>
        public const int RestartIntroPause_msec = 3000;
        private TimeSpan restartIntroPauseTimer;

        public int HiScore;
        private Texture2D texButtonA;

        #endregion

        #region Combo System

        /// <summary>
        /// Both combo durations are 15000 ms, that is 15 seconds.
        /// </summary>
        public const int comboStepDuration_msec = 15000;
        public const int comboDuration_msec = 15000;
        private TimeSpan comboReadyBlinkTimer;
        public Texture2D texIfTime, texIfMultiply, texIfLife;
        public Texture2D[] texIfBomb;
        public Texture2D[] texIfCombo;
        private TimeSpan comboTimer_ms;

        /// <summary>
        /// Underlying values run in the order written, from 0 for off to 6 for Unload; comboState
        /// starts at off.
        /// </summary>
        private enum eComboState
        {
            off,
            Load,
            Ready,
            TransformationIn,
            Activated,
            TransformationOut,
            Unload
        }
        private eComboState comboState = eComboState.off;

        #endregion
        #region FallObject

        private const int ufoPowerupEnergy = 15;
        private const int maxFallObject = 32;
        private TimeSpan fallObjectTimer_ms;
        private FallObject[] FallObject;
        private Random fallObjectRnd = new Random();

        #endregion

        #region Particles

        private const int maxParticlesManagers = 8;

        /// <summary>
        /// A struct, so reading ParticlesManager[i] into a local copies it; changes such as
        /// clearing Active must go through the array element.
        /// </summary>
        private struct structParticlesManager
        {
            public ParticleSystem particleSystem;
            public Vector3 position;
            public Matrix matrixRotation;
            public TimeSpan timerDuration;
            public TimeSpan timerNext;
            public bool Active;
        }

        private structParticlesManager[] ParticlesManager;

        #endregion
        #region TitleMessages

        /// <summary>
        /// Created with the screen, so the list starts empty rather than null.
        /// </summary>
        List<Message> listMessage = new List<Message>();
        /// <summary>
        /// Plain cyan (0, 255, 255) for level messages and an orange (255, 200, 0) for highlights.
        /// </summary>
        Color levelMsgColor = new Color(0, 255, 255);
        Color levelMsgColorHiLight = new Color(255, 200, 0);

        #endregion

        #region UserInterface
        private bool drawUserInterface;

        private int levelTimerLastSeconds;
        #endregion

        #region GameplayScreen FSM

        enum eGameState
        {
            StartIntro,
            Play,
            Pause,
            Continue,
            GameOver
        };

        /// <summary>
        /// GameState and GameMode have no initializer, so each starts at the first member of its
        /// enum: StartIntro and ArcadeMode.
        /// </summary>
        private eGameState GameState;
        private eGameMode GameMode;

        /// <summary>
        /// as_count is the last member, so its value, 10, equals the number of members listed
        /// before it.
        /// </summary>
        enum eGameMode
        {
            ArcadeMode,
            OneShotMode,
            ForwardMode,
            as_level,
            as_boss,
            as_bonus,
            as_perfect,
            as_explosion,
            as_win,
            as_gameover,
            as_count
        };

        #endregion

        #region Post-process Effects
        private BloomPostprocess.BloomComponent bloom;
        private int bloomSettingsIndex = 6;
        #endregion

        #region DevData
        private bool bDisplayInfos;
        #endregion

        #region Level Phase
        public eLevelPhase levelPhase;
        public int levelSubPhase;

        #endregion

        #region Boss
        private Boss[] boss;
        private BaseModel BossLight;
        private float glow_thickness = 1500;

        #endregion

        #region Gate
        private BaseModel Jumpgate;
        private BaseModel JumpgateLight;


        #endregion

        #region User Interface

        /// <summary>
        /// Copying a Mirino copies only its three array references, so the copy and the original
        /// share the same arrays; the arrays stay null until they are allocated.
        /// </summary>
        struct Mirino
        {
            public BaseModel[] model;
            public float[] rotation;
            public Vector2[] center;
        };

        private Mirino mirino;

        private Rectangle UIborderFactor;

        private Rectangle safeArea;

        #region Strings

        private Message msg;
        private string textTarget;
        private string text;
        private Random rnd;

        #endregion
        #region FrameRate
        /// <summary>
        /// The counter and the time start at zero; frame_rate and frame_rate_float have no
        /// initializer and read 0 until they are set.
        /// </summary>
        private int frame_rate_count = 0;
        private int frame_rate;
        private float frame_rate_float;
        private TimeSpan frame_rate_time = TimeSpan.Zero;
        #endregion
        #endregion

		#region Particles System

		ParticleSystem particlesPlayerFireFeedback;
		ParticleSystem particlesPlayerJet;
        ParticleEmitter particlesPlayerJetEmitter;
        ParticleSystem particlesExplosionMed;
        ParticleSystem particlesExplosionMed2;
        ParticleSystem particlesExplosionSmall;
		ParticleSystem particlesExplosionBig;
        ParticleSystem particlesExplosionZolla;
        ParticleSystem particlesExplosionLarge;
        ParticleSystem particlesSkudFeedback;
        ParticleSystem particlesDetriti;
        //
        ParticleSystem particlesPlayerFireHugeBall;
        ParticleSystem particlesFireMed;
        //
        ParticleSystem particlesPoint01;
        ParticleSystem particlesPoint02;
        ParticleSystem particlesPoint03;
        ParticleSystem particlesPoint04;
        ParticleSystem particlesPoint05;
        ParticleSystem particlesPoint06;
        ParticleSystem particlesPoint07;

		#endregion

        #region Bonus / ScoreSystem

        private bool demoMode;
        private Bonus bonusUfoPerfect;
        private Bonus bonusUfoPowerUp;
        private Bonus[] bonusUfoMina;
        private Bonus[] bonusSkud;
        private Bonus[] bonusRubble;

        #endregion

        #region Game Speed Control
        
        private TimeSpan timerContinueCountDown;
        private TimeSpan timerGameOver;

        #endregion

        #region SoundCategory
        private AudioCategory soundCategory;
        
        /// <summary>
        /// Members with numbered suffixes sit next to each other, so their integer values are
        /// consecutive: Explosion_Zolla_01 to 07, Bonus_Points_x1 to x7 and Music_Stage_1 to 4.
        /// </summary>
        enum Sounds
        {
            Player_Fire_01,
            Player_Fire_02,
            Player_Fire_03,
            Explosion_Med_01,
            Explosion_Small_01,
            Explosion_Big_01,
            Explosion_Zolla_01,
            Explosion_Zolla_02,
            Explosion_Zolla_03,
            Explosion_Zolla_04,
            Explosion_Zolla_05,
            Explosion_Zolla_06,
            Explosion_Zolla_07,
            Shield_Hit_01,
            Shield_Hit_02,
            Bonus_Recovery_Shield,
            Bonus_Recovery_Bomb,
            Bonus_Ufo_Perfect,
            Bonus_Ufo_Mina,
            Bonus_Multiplier,
            Bonus_Skud,
            Bonus_Rubble,
            Bomb_Launch,
            Bonus_Points_x1,
            Bonus_Points_x2,
            Bonus_Points_x3,
            Bonus_Points_x4,
            Bonus_Points_x5,
            Bonus_Points_x6,
            Bonus_Points_x7,
            Menu_Blip,
            Menu_Select,
            Menu_Precedente,
            Ufo_Flocking,
            Ufo_Shot,
            Ufo_DriedUp,
            WhipSweep,
            Player_Rotate_Pulsing,
            Alert,
            Player_DeathDissolve,
            Feedback_Hit_Range_Far,
            Menu_Falling_Bonus,
            Player_Hit,
            Player_Death,
            Kraken_Hit,
            Kraken_Hit_02,
            Kraken_Shot,
            Kraken_Shot_02,
            Kraken_Shot_03,
            Kraken_Explosion_Bomb,
            Kraken_Idle,
            Kraken_Launch,
            Kraken_Laser_Shot,
            Kraken_Laser_Shot_02,
            Kraken_Laser_Shot_Feedback,
            Kraken_Magical_Skin_Feedback,
            Kraken_Magical_Skin_Feedback_02,
            Kraken_Explosion,
            Kraken_Explosion_03,
            Kraken_DemonEyes_ShotCharging,
            Kraken_DemonEyes_ShotCharging_02,
            Kraken_DemonEyes_Laser,
            Kraken_DemonEyes_Laser_02,
            Kraken_DemonEyes_Laser_03,
            Kraken_DemonEyes_LaserEnd,
            Kraken_DemonEyes_Beam_Hit,
            Kraken_DemonEyes_Beam_Hit_02,
            Kraken_DemonEyes_Explosion_01,
            Kraken_DemonEyes_Explosion_02,
            Cobra_Hit_01,
            Cobra_Hit_02,
            Cobra_DemonEyes_Explosion_01,
            Cobra_Laser_Shot,
            Cobra_Laser_Shot_02,
            Cobra_Laser_Shot_03,
            Cobra_Laser_Shot_Feedback,
            Cobra_Shot,
            Cobra_Launch,
            Cobra_Magical_Skin_Feedback,
            Countdown_Blip,
            DrainedBonus_PlayerShot,
            CondorProtect_Cover,
            CondorProtect_PlayerShot,
            CondorProtect_Zolla,
            CondorProtect_Shield,
            Condor_Hit_01,
            Condor_Hit_02,
            Condor_Explosion_01,
            Condor_Explosion_Bomb,
            Condor_Launch,
            Music_Stage_1,
            Music_Stage_2,
            Music_Stage_3,
            Music_Stage_4,
            Music_Stage_Boss,
            Music_Stage_Ending,
            Bonus_Extratimer,
            /// <summary>
            /// count is last, so its value equals the number of sounds declared above it.
            /// </summary>
            count
        }
        #endregion

        #region TextBlending
        private string textUIScore;
        private string textUITimer;
        private string textUIHiScore;
        private string textUIMultiplier;
        private string textUILives;
        private int numUITimer;
        private int numUIScore;
        private int numUIHiScore;
        private int numUIMultiplier;
        private int numUILives;

        private Vector2 originUITextTimer;

        /// <summary>
        /// A pulse of a HUD item: its scale starts at the value given and comes back to 1.
        /// </summary>
        class InterfaceFeedback
        {
            /// <summary>
            /// True while a pulse is running; Update returns at once when it is false.
            /// </summary>
            public bool active;
            /// <summary>
            /// A scale of 1 is the neutral value when no pulse is running.
            /// </summary>
            public float scaleAdd = 1;

            /// <summary>
            /// Starting again during a pulse replaces the current scale at once instead of adding
            /// to it.
            /// </summary>
            public void Start(float scale)
            {
                scaleAdd = scale;
                active = true;
            }

            /// <summary>
            /// Called once per frame; the easing depends on the frame's elapsed time, so the pulse
            /// lasts about the same wall time at any frame rate.
            /// </summary>
            public void Update(GameTime gameTime)
            {
                if (!active)
                    return;

                // Moves scaleAdd toward 1 by a share of the gap that grows with frame time and
                // covers the whole gap at 150 ms. Example: starting from 2 with a 16.7 ms frame, t
                // is about 0.111 and scaleAdd becomes about 1.889. A frame of 150 ms or more lands
                // exactly on 1.
                scaleAdd = MathHelper.Lerp(scaleAdd, 1, Math.Min(1, (float)gameTime.ElapsedGameTime.TotalMilliseconds / 150f));
                // Ends the pulse once scaleAdd is within 0.01 above 1, snapping it to 1 because
                // the lerp alone only gets ever closer to 1. A start value below 1 gives a
                // negative difference, so that pulse ends on its first Update.
                if (scaleAdd - 1 < 0.01f)
                {
                    scaleAdd = 1;
                    active = false;
                }
            }
        };

        /// <summary>
        /// Each HUD item has its own instance, created with the screen, so the multiplier, lives
        /// and timer pulses run independently.
        /// </summary>
        private InterfaceFeedback interfaceNotifyMultiplier = new InterfaceFeedback();
        private InterfaceFeedback interfaceNotifyLives = new InterfaceFeedback();
        private InterfaceFeedback interfaceNotifyTimer = new InterfaceFeedback();
        #endregion

        #region Miscellaneous

        private BaseModel fire_shot_collide;
        private BaseModel fire_enemy_shot_collide;

        /// <summary>
        /// Starts empty, not null.
        /// </summary>
        private List<BaseModel> listModel = new List<BaseModel>();

        #region Loading Screen Logic

        /// <summary>
        /// disposed and loadingContent start as false, and loadingContentStep starts at 0.
        /// </summary>
        bool disposed, loadingContent;
        int loadingContentStep;

        #endregion

        #region GamePad Stuff

        /// <summary>
        /// Both motor speeds start at 0 with vibration off; XNA's GamePad.SetVibration takes motor
        /// speeds from 0 to 1.
        /// </summary>
        float padVibrationLeftMotor = 0;
        float padVibrationRightMotor = 0;
        bool padVibration = false;

        #endregion

        #region KeyboardStates
        /// <summary>
        /// Default states: no key is down, and the pad reads as not connected.
        /// </summary>
        KeyboardState currKeyboardState = new KeyboardState();
        KeyboardState prevKeyboardState = new KeyboardState();
        GamePadState currGamePadState = new GamePadState();
        GamePadState prevGamePadState = new GamePadState();

        #endregion


        /// <summary>
        /// 1.0 is full volume.
        /// </summary>
        float masterVolumeSounds = 1.0f;

        /// <summary>
        /// Starts at the first of the seven consecutive Zolla explosion sounds.
        /// </summary>
        Sounds zollaExplosionSoundIndex = Sounds.Explosion_Zolla_01;

        #endregion

        #region GameplayScreenCore

        /// <summary>
        /// The screen takes 1.5 s to transition on and 0.1 s to transition off, so it appears
        /// gradually and leaves almost at once.
        /// </summary>
        public GameplayScreen()
		{
			TransitionOnTime = TimeSpan.FromSeconds(1.5);
			TransitionOffTime = TimeSpan.FromSeconds(0.1);
        }
        
        /// <summary>
        /// Loads nothing itself. Resetting loadingContentStep to 0 means a repeated call restarts
        /// the sequence from the first step.
        /// </summary>
        public override void LoadContent()
        {
            // Start the step-by-step content loading.
            loadingContent = true;
            loadingContentStep = 0;
        }
#endregion
    }
}
