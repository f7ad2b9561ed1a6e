/*
 * Builds the gameplay screen's runtime state one slice at a time. Each call to LoadingContent
 * draws a centered percentage message once fonts and the sprite batch exist, runs the single
 * switch case that matches loadingContentStep, then advances that counter; after step 78 it clears
 * loadingContent. Later steps depend on fields set by earlier ones. The content manager comes
 * before every load, mainGame and graphicsDevice come before particle systems and models, and bsr
 * and bbr are cleared before models receive them. Player and Jumpgate exist before the bosses are
 * built, and StartLevel runs before the player is aimed at Planetoide. Particle systems are
 * created, given a draw order, and only then registered as game components.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace Orbitroid
{
    #region GameplayScreen class

    internal partial class GameplayScreen : GameScreen
    {
        #region methods

        // LOAD CONTENT
        private void LoadingContent()
            //
            // LOAD GAME ASSETS - LOADING_CONTENT()
            //
            // The approach is to put steps for loading so not the entire loading process is in a single update!
            //
            // In the LoadingContent method, some mesh bone are initialized taking the reference frame of their parent.
            //
            // Loading loadingContentStep/77
        {
            #region loading messages

            // display a load message so the player is not dumbstruck
            if (loadingContentStep > 3)
            {
                // the Load Message with percentage indication
                string loadMessageA = "Loading ";
                // The message starts at step 4 because this block runs before the switch. fontMed
                // is loaded in step 2 and spriteBatch is created in step 3, so on the step-3 call
                // this method has not yet created the sprite batch when drawing would happen.
                int loadPercentage;
                string loadMessageB;
                // This is integer division against the 77 steps. Step 4 gives 400 / 77 = 5 and
                // step 40 gives 4000 / 77 = 51. Step 78 gives 7800 / 77 = 101, which the clamp
                // below holds at 100.
                loadPercentage = loadingContentStep * 100 / 77;
                if (loadPercentage > 100) { loadPercentage = 100; }
                // D3 pads the number to three digits, so 5 becomes "005%" and the percentage text
                // always has the same number of characters.
                loadMessageB = loadPercentage.ToString("D3") + "%";

                // The viewport size is taken fresh on every call, so the message is centered on
                // whatever the current back buffer dimensions are.
                Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                // Only the width of "Loading " is used from this measurement: it is the horizontal
                // offset at which the percentage is drawn.
                Vector2 textSizeCenter = fontMed.MeasureString(loadMessageA);

                // This centers the widest possible message, "Loading 100%", rather than the
                // current one, so the left edge stays put while the number changes.
                Vector2 textPosition = (viewportSize - fontMed.MeasureString(loadMessageA + "100%")) / 2;
                // Alpha comes from TransitionAlpha, so the loading text takes on the screen's
                // current transition opacity.
                var color = new Color(255, 255, 255, TransitionAlpha);

                // SaveStateMode.SaveState makes End restore the render states the sprite batch
                // changed, so 3D drawing done by other components keeps its own states.
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                spriteBatch.DrawString(fontMed, loadMessageA, textPosition, color);
                // The percentage is placed on the same baseline as "Loading ", starting right
                // where that word's measured width ends.
                spriteBatch.DrawString(fontMed, loadMessageB, new Vector2(textPosition.X + textSizeCenter.X, textPosition.Y), color);
                spriteBatch.End();
            }
            #endregion

            // Exactly one case runs per call. A step value with no case only shows the message and
            // advances the counter. Cases must keep this order because later ones read fields set
            // by earlier ones.
            switch (loadingContentStep)
            {
                // content manager
                case 1:
                    // An existing content manager is kept, so a Content field that is already
                    // assigned is reused rather than replaced. Every later Content.Load depends on
                    // this step.
                    if (Content == null) 
                    {
                        Content = new ContentManager(ScreenManager.Game.Services, "Content");
                    }
                    break;

                // font
                case 2:
                    // fontMed is needed by the loading message from step 4 onward. The Calibri
                    // fonts are read later, for example fontCalibriBig in step 76 to compute the
                    // timer origin.
                    fontSmall = Content.Load<SpriteFont>("Fonts/ZeroesTwo_Small");
                    fontMed = Content.Load<SpriteFont>("Fonts/Digitall");

                    fontCalibriSmall = Content.Load<SpriteFont>("Fonts/Calibri_Small");
                    fontCalibriMed = Content.Load<SpriteFont>("Fonts/Calibri_Med");
                    fontCalibriBig = Content.Load<SpriteFont>("Fonts/Calibri_Big");

                    break;

                // main game, graphicDevice, spriteBatch and audio object
                case 3:
                    // Game components draw in ascending DrawOrder. The screen manager at -500
                    // therefore draws before the particle systems, which are set to -100 in step
                    // 15.
                    this.ScreenManager.DrawOrder = -500;

                    // These references are cached here and read by most later steps. mainGame and
                    // graphicsDevice must be set before the camera, any particle system, model,
                    // boss or bonus is constructed.
                    mainGame = this.ScreenManager.Game;
                    graphicsDevice = this.ScreenManager.GraphicsDevice;
                    // The sprite batch used by the loading message exists from this step onward.
                    spriteBatch = new SpriteBatch(graphicsDevice);
                    // The audio objects cached here supply the sound bank handed to the player,
                    // bosses and bonuses in later steps.
                    audio = this.ScreenManager.AudioObjects;
                    break;

                case 4:
                    // The array is sized from Sounds.count but indexed with eSound values, so
                    // every eSound value used as an index must be below that count. The listed
                    // slots start with no cue.
                    cueSound = new Cue[(int)Sounds.count];
                    cueSound[(int)eSound.MantleExplosion] = null;
                    cueSound[(int)eSound.LittleBoom] = null;
                    cueSound[(int)eSound.MenuClick] = null;
                    cueSound[(int)eSound.Collect] = null;
                    cueSound[(int)eSound.SatelliteExplosion] = null;
                    cueSound[(int)eSound.Charge] = null;
                    cueSound[(int)eSound.EnemyExplode] = null;

                    // Keeps the audio engine's Default category in soundCategory; this reaches the
                    // engine through ScreenManager.AudioObjects directly rather than through the
                    // cached audio field.
                    soundCategory = ScreenManager.AudioObjects.audioEngine.GetCategory("Default");
                    break;

                // post process (Bloom)
                case 5:
                    // The bloom component is registered with the game so it updates and draws with
                    // the other components.
                    bloom = new BloomPostprocess.BloomComponent(mainGame);
                    this.mainGame.Components.Add(bloom);
                    // The settings come from the preset table at bloomSettingsIndex, which must be
                    // a valid index into PresetSettings.
                    bloom.Settings = BloomPostprocess.BloomSettings.PresetSettings[bloomSettingsIndex];
                    bloom.Visible = true;
                    break;

                // particle system
                case 6:
                    // Each particle system loads its settings from the named asset through the
                    // shared Content manager.
                    particlesPlayerFireFeedback = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Player_Fire_Feedback");
                    particlesPlayerJet = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Player_Jet");
                    // The jet emitter is built from particlesPlayerJet, so it must follow that
                    // system's creation within this same step.
                    particlesPlayerJetEmitter = new ParticleEmitter(particlesPlayerJet, 100, Vector3.Zero);
                    break;

                // Particle system creation is spread over steps 6 to 14. A system is not updated
                // or drawn by the game until it is added to mainGame.Components in steps 16 to 21.
                case 7:
                    particlesSkudFeedback = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Skud_Feedback");
                    break;

                case 8:
                    particlesExplosionMed = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Explosion_Med");
                    particlesExplosionMed2 = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Explosion_Med_2");
                    break;

                case 9:
                    particlesExplosionSmall = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Explosion_Small");
                    particlesExplosionBig = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Explosion_Big");
                    break;

                case 10:
                    particlesExplosionZolla = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Explosion_Zolla");
                    particlesExplosionLarge = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Explosion_Large");
                    particlesDetriti = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Detriti");
                    break;

                case 11:
                    particlesPlayerFireHugeBall = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Player_Fire_HugeBall");
                    particlesFireMed = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Fire_Med");
                    break;

                case 12:
                    particlesPoint01 = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Point_01");
                    particlesPoint02 = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Point_02");
                    break;

                case 13:
                    particlesPoint03 = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Point_03");
                    particlesPoint04 = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Point_04");
                    break;

                case 14:
                    particlesPoint05 = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Point_05");
                    particlesPoint06 = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Point_06");
                    particlesPoint07 = new ParticleSystem(mainGame, Content, "ParticleEffects/Particles_Point_07");
                    break;

                case 15:
                    // Every particle system created in steps 6 to 14 gets DrawOrder -100 before it
                    // is added. That places it after the screen manager at -500 and before
                    // components left at the default order of 0.
                    particlesPlayerJet.DrawOrder = -100;
                    particlesPlayerFireFeedback.DrawOrder = -100;
                    particlesSkudFeedback.DrawOrder = -100;

                    particlesExplosionMed.DrawOrder = -100;
                    particlesExplosionMed2.DrawOrder = -100;
                    particlesExplosionSmall.DrawOrder = -100;
                    particlesExplosionBig.DrawOrder = -100;
                    particlesExplosionZolla.DrawOrder = -100;
                    particlesExplosionLarge.DrawOrder = -100;
                    particlesDetriti.DrawOrder = -100;

                    particlesPlayerFireHugeBall.DrawOrder = -100;
                    particlesFireMed.DrawOrder = -100;

                    particlesPoint01.DrawOrder = -100;
                    particlesPoint02.DrawOrder = -100;
                    particlesPoint03.DrawOrder = -100;
                    particlesPoint04.DrawOrder = -100;
                    particlesPoint05.DrawOrder = -100;
                    particlesPoint06.DrawOrder = -100;
                    particlesPoint07.DrawOrder = -100;
                    break;

                case 16:
                    // Registration is spread over steps 16 to 21. Each of the nineteen systems
                    // from steps 6 to 14 is added exactly once across these steps.
                    mainGame.Components.Add(particlesPlayerFireFeedback);
                    mainGame.Components.Add(particlesSkudFeedback);
                    mainGame.Components.Add(particlesExplosionMed);
                    break;

                case 17:
                    mainGame.Components.Add(particlesExplosionMed2);
                    mainGame.Components.Add(particlesExplosionSmall);
                    mainGame.Components.Add(particlesExplosionBig);
                    break;

                case 18:
                    mainGame.Components.Add(particlesExplosionZolla);
                    mainGame.Components.Add(particlesExplosionLarge);
                    mainGame.Components.Add(particlesPlayerJet);
                    break;

                case 19:
                    mainGame.Components.Add(particlesDetriti);
                    mainGame.Components.Add(particlesPlayerFireHugeBall);
                    mainGame.Components.Add(particlesFireMed);
                    break;

                case 20:
                    mainGame.Components.Add(particlesPoint01);
                    mainGame.Components.Add(particlesPoint02);
                    mainGame.Components.Add(particlesPoint03);
                    break;

                case 21:
                    mainGame.Components.Add(particlesPoint04);
                    mainGame.Components.Add(particlesPoint05);
                    mainGame.Components.Add(particlesPoint06);
                    mainGame.Components.Add(particlesPoint07);
                    break;

                // CAMERA
                case 22:
                    // The camera is built from the current viewport and given one entry, Cam1.
                    // Step 76 later sets Camera.Position and Camera.FieldOfView directly.
                    this.Camera = new Camera(graphicsDevice.Viewport);      // basic view
                    this.Camera.Add("Cam1", new Vector3(0, 2000, -4500), new Vector3(0, 0, 1), MathHelper.PiOver4, 1f, 100000f);
                    this.Camera.Type = CameraType.Orbit;
                    break;

                // basic data initializations
                case 23:
                    // bsr and bbr are cleared here and passed as they stand to the model, boss,
                    // bonus and rubble constructors in the steps that follow.
                    bsr = null;
                    bbr = null;

                    // collisions
                    Collision = new Collisions();

                    // The high score shown during play starts from the screen manager's stored top
                    // score.
                    HiScore = ScreenManager.topScore;

                    // A new fade helper replaces the screen manager's shared fadeInOutOverall. It
                    // is built on this screen's content manager and device.
                    this.ScreenManager.fadeInOutOverall = new FadeInOut(Content, graphicsDevice);

                    #region ParticlesManager

                    // The pool is allocated at maxParticlesManagers entries.
                    ParticlesManager = new structParticlesManager[maxParticlesManagers];
                    for (int t = 0; t < maxParticlesManagers; t++)
                    {
                        // Every slot starts inactive, with zero timers and an identity rotation,
                        // so all slots begin idle.
                        ParticlesManager[t].Active = false;
                        ParticlesManager[t].timerDuration = TimeSpan.Zero;
                        ParticlesManager[t].timerNext = TimeSpan.Zero;
                        ParticlesManager[t].matrixRotation = Matrix.Identity;
                    }

                    #endregion

                    // LevelSetup
                    levelSetup = new LevelSetup();

                    // SatelliteData
                    satelliteData = new SatelliteData[maxSatellites];

                    break;

                // Player
                case 24:
                    // The player model takes two asset names and the sound bank from the audio
                    // objects cached in step 3. The bosses in steps 60 to 63 target it, and step
                    // 74 configures it.
                    Player = new Chacacter(mainGame, Content, new string[] { "Jetboy", "Jetboy_huge" }, bsr, bbr, audio.soundBank);
                    break;

                // Jetboy_huge_balls
                case 25:
                    // This model and the next two are set to CollisionType.None, which takes them
                    // out of collision tests. The bomb and jet models in steps 28 to 30 keep
                    // whatever type the constructor gives them.
                    JetboyHugeBalls = new BaseModel(mainGame, Content, "Jetboy_huge_balls", bsr, bbr);
                    JetboyHugeBalls.CollisionType = CollisionType.None;
                    break;

                // Jetboy_huge_light
                case 26:
                    JetboyHugeLight = new BaseModel(mainGame, Content, "Jetboy_huge_light", bsr, bbr);
                    JetboyHugeLight.CollisionType = CollisionType.None;
                    break;

                // Jetboy_collision_alert
                case 27:
                    JetboyCollisionAlert = new BaseModel(mainGame, Content, "Jetboy_collision_alert", bsr, bbr);
                    JetboyCollisionAlert.CollisionType = CollisionType.None;
                    break;

                // Jetboy_bomb
                case 28:
                    JetboyBomb = new BaseModel(mainGame, Content, "Jetboy_bomb", bsr, bbr);
                    break;

                // Jetboy_jet
                case 29:
                    JetboyJet = new BaseModel(mainGame, Content, "Jetboy_jet", bsr, bbr);
                    break;

                // Jetboy_huge_jet
                case 30:
                    JetboyHugeJet = new BaseModel(mainGame, Content, "Jetboy_huge_jet", bsr, bbr);
                    break;

                // Planetoide_mantle
                case 31:
                    // Collision type and radius adjustment for the mantle and the core are set in
                    // step 76, not here.
                    PlanetoideMantle = new BaseModel(mainGame, Content, "Planetoide_mantle", bsr, bbr);
                    break;

                // Planetoide_core
                case 32:
                    PlanetoideCore = new BaseModel(mainGame, Content, "Planetoide_core", bsr, bbr);
                    break;

                // Core_light
                case 33:
                    CoreLight = new BaseModel(mainGame, Content, "Core_light", bsr, bbr);
                    CoreLight.Position = Vector3.Zero;
                    CoreLight.CollisionType = CollisionType.None;
                    break;

                // Skud
                case 34:
                    // Like the other overlay models, the Skud state model is excluded from
                    // collision.
                    SkudState = new BaseModel(mainGame, Content, "Skud_state", bsr, bbr);
                    SkudState.CollisionType = CollisionType.None;
                    break;

                // Target
                case 35:
                    // The Target is fixed at scale 1 with no collision.
                    Target = new BaseModel(mainGame, Content, "Target", bsr, bbr);
                    Target.Scale = 1f;
                    Target.CollisionType = CollisionType.None;
                    break;

                // MIRINO
                case 36:
                    // All three mirino arrays have two slots. This step fills model slot 0 and
                    // step 37 fills slot 1. Rotation and center start at zero values.
                    mirino.model = new BaseModel[2];
                    mirino.rotation = new float[2];
                    mirino.center = new Vector2[2];
                    mirino.model[0] = new BaseModel(mainGame, Content, "Mirino_a", bsr, bbr);
                    break;

                case 37:
                    mirino.model[1] = new BaseModel(mainGame, Content, "Mirino_b", bsr, bbr);
                    break;

                // Jumpgate
                case 38:
                    // Jumpgate must exist before steps 60 to 63, which pass it to every boss
                    // constructor.
                    Jumpgate = new BaseModel(mainGame, Content, "Jumpgate", bsr, bbr);
                    Jumpgate.Position = Vector3.Zero;
                    Jumpgate.CollisionType = CollisionType.BoundingSphere;
                    break;

                // JumpgateLight
                case 39:
                    // The light uses sphere collision at the origin, matching the Jumpgate itself.
                    JumpgateLight = new BaseModel(mainGame, Content, "Jumpgate_Light", bsr, bbr);
                    JumpgateLight.Position = Vector3.Zero;
                    JumpgateLight.CollisionType = CollisionType.BoundingSphere;
                    break;

                // Interface
                case 40:
                    // Only the arrays are sized here. The 4 slots of texIfBomb are filled one
                    // texture per step in steps 43 to 46, and the 11 slots of texIfCombo in steps
                    // 47 to 57.
                    texIfBomb = new Texture2D[4];
                    texIfCombo = new Texture2D[11];
                    texIfTime = Content.Load<Texture2D>("Textures\\if_time");//Interface
                    break;

                case 41:
                    texIfLife = Content.Load<Texture2D>("Textures\\if_life");
                    break;

                case 42:
                    texIfMultiply = Content.Load<Texture2D>("Textures\\if_multiply");
                    break;

                case 43:
                    texIfBomb[0] = Content.Load<Texture2D>("Textures\\if_bomb_00");
                    break;

                case 44:
                    texIfBomb[1] = Content.Load<Texture2D>("Textures\\if_bomb_01");
                    break;

                case 45:
                    texIfBomb[2] = Content.Load<Texture2D>("Textures\\if_bomb_02");
                    break;

                case 46:
                    texIfBomb[3] = Content.Load<Texture2D>("Textures\\if_bomb_03");
                    break;

                case 47:
                    texIfCombo[0] = Content.Load<Texture2D>("Textures\\if_combo_00");
                    break;

                case 48:
                    texIfCombo[1] = Content.Load<Texture2D>("Textures\\if_combo_01");
                    break;

                case 49:
                    texIfCombo[2] = Content.Load<Texture2D>("Textures\\if_combo_02");
                    break;

                case 50:
                    texIfCombo[3] = Content.Load<Texture2D>("Textures\\if_combo_03");
                    break;

                case 51:
                    texIfCombo[4] = Content.Load<Texture2D>("Textures\\if_combo_04");
                    break;

                case 52:
                    texIfCombo[5] = Content.Load<Texture2D>("Textures\\if_combo_05");
                    break;

                case 53:
                    texIfCombo[6] = Content.Load<Texture2D>("Textures\\if_combo_06");
                    break;

                case 54:
                    texIfCombo[7] = Content.Load<Texture2D>("Textures\\if_combo_07");
                    break;

                case 55:
                    texIfCombo[8] = Content.Load<Texture2D>("Textures\\if_combo_08");
                    break;

                case 56:
                    texIfCombo[9] = Content.Load<Texture2D>("Textures\\if_combo_09");
                    break;

                case 57:
                    texIfCombo[10] = Content.Load<Texture2D>("Textures\\if_combo_10");
                    break;

                // BUTTON SPRITE
                case 58:
                    // The button texture gets a step of its own, like every other interface
                    // texture, keeping each call to a single texture load.
                    texButtonA = Content.Load<Texture2D>("Textures\\button_a");
                    break;

                // BOSS
                case 59:
                    // The boss array has four slots, filled one per step from 60 to 63. BossLight
                    // is a single shared model.
                    boss = new Boss[4];
                    BossLight = new BaseModel(mainGame, Content, "Boss_light", bsr, bbr);
                    break;

                // Boss_01 - Tube
                case 60:
                    // Each boss combines model asset names, shot asset names, a numeric setting
                    // (800 here, 900 for the other three), the Jumpgate, bsr and the sound bank.
                    // The parameter block below is identical for all four bosses.
                    boss[0] = new Boss(mainGame, Content, graphicsDevice, "Boss_01_a", "Boss_01_b", "Boss_01_wp", null, "Ufo_Shot_01", "Ufo_Shot_01", 800f, Jumpgate, bsr, audio.soundBank);
                    boss[0].parameters.barrierVelocityRotation = new Vector3(0, -0.001f, 0);
                    boss[0].parameters.fixedPosition = false;
                    boss[0].parameters.onWpDestroyed_motionInvert = true;
                    boss[0].parameters.onWpDestroyed_timeAttackPause_ms = 5000;
                    boss[0].parameters.velocity_add_x = 0.02f;
                    boss[0].parameters.velocity_add_y = 0.003f;
                    boss[0].parameters.velocity_rotation = 0.0005f;
                    boss[0].parameters.weakPointsEnergy = 600;
                    boss[0].parameters.weakPointsVelocityRotation = 0.003f;
                    // SetTarget relies on Player, which was created in step 24.
                    boss[0].SetTarget(Player);
                    // NormalMap/Opaque - Collision
                    boss[0].SetPart(0, Utils.eDrawMethod.NormalMap, CollisionType.BoundingSphere, 0.7f);
                    // Additive
                    boss[0].SetPart(1, Utils.eDrawMethod.Additive, CollisionType.None, 1f);
                    // BasicEffect - Collision
                    boss[0].SetPart(2, Utils.eDrawMethod.BasicEffect, CollisionType.BoundingSphere, 1.5f);
                    // BasicEffect - Collision
                    boss[0].SetPart(3, Utils.eDrawMethod.BasicEffect, CollisionType.BoundingSphere, 1f);
                    // The fire settings are where the bosses differ. This boss and boss[2] use
                    // linear 1000, 1000, 100 and radial 1000, 3000. boss[1] uses radial 1500,
                    // 4000. boss[3] uses linear 1000, 0, 1000 and radial 300, 2000. All remaining
                    // arguments match across the four bosses.
                    boss[0].SetFireLinear(1000, 1000, 100, 30, 1f, 0f, 0f, 0.005f, 1);
                    boss[0].SetFireRadial(1000, 3000, 40, 30, 1f, 0f, 0f, 0.005f, 1, 8, false, false, 0.08f);
                    boss[0].DrawBounding(false);
                    break;

                // Boss_02 - Skeleton
                case 61:
                    // This boss passes null for the second model name. The rest of its setup
                    // matches boss[0] apart from the radial fire values.
                    boss[1] = new Boss(mainGame, Content, graphicsDevice, "Boss_02_a", null, "Boss_02_wp", null, "Ufo_Shot_01", "Ufo_Shot_01", 900f, Jumpgate, bsr, audio.soundBank);
                    boss[1].parameters.barrierVelocityRotation = new Vector3(0, -0.001f, 0);
                    boss[1].parameters.fixedPosition = false;
                    boss[1].parameters.onWpDestroyed_motionInvert = true;
                    boss[1].parameters.onWpDestroyed_timeAttackPause_ms = 5000;
                    boss[1].parameters.velocity_add_x = 0.02f;
                    boss[1].parameters.velocity_add_y = 0.003f;
                    boss[1].parameters.velocity_rotation = 0.0005f;
                    boss[1].parameters.weakPointsEnergy = 600;
                    boss[1].parameters.weakPointsVelocityRotation = 0.003f;
                    boss[1].SetTarget(Player);
                    // NormalMap/Opaque - Collision
                    boss[1].SetPart(0, Utils.eDrawMethod.NormalMap, CollisionType.BoundingSphere, 0.7f);
                    // Additive
                    boss[1].SetPart(1, Utils.eDrawMethod.Additive, CollisionType.None, 1f);
                    // BasicEffect - Collision
                    boss[1].SetPart(2, Utils.eDrawMethod.BasicEffect, CollisionType.BoundingSphere, 1.5f);
                    // BasicEffect - Collision
                    boss[1].SetPart(3, Utils.eDrawMethod.BasicEffect, CollisionType.BoundingSphere, 1f);
                    boss[1].SetFireLinear(1000, 1000, 100, 30, 1f, 0f, 0f, 0.005f, 1);
                    boss[1].SetFireRadial(1500, 4000, 40, 30, 1f, 0f, 0f, 0.005f, 1, 8, false, false, 0.08f);

                    boss[1].DrawBounding(false);
                    break;

                // Boss_03 - Claw
                case 62:
                    boss[2] = new Boss(mainGame, Content, graphicsDevice, "Boss_03_a", "Boss_03_b", "Boss_03_wp", null, "Ufo_Shot_01", "Ufo_Shot_01", 900f, Jumpgate, bsr, audio.soundBank);
                    boss[2].parameters.barrierVelocityRotation = new Vector3(0, -0.001f, 0);
                    boss[2].parameters.fixedPosition = false;
                    boss[2].parameters.onWpDestroyed_motionInvert = true;
                    boss[2].parameters.onWpDestroyed_timeAttackPause_ms = 5000;
                    boss[2].parameters.velocity_add_x = 0.02f;
                    boss[2].parameters.velocity_add_y = 0.003f;
                    boss[2].parameters.velocity_rotation = 0.0005f;
                    boss[2].parameters.weakPointsEnergy = 600;
                    boss[2].parameters.weakPointsVelocityRotation = 0.003f;
                    boss[2].SetTarget(Player);
                    // NormalMap/Opaque - Collision
                    boss[2].SetPart(0, Utils.eDrawMethod.NormalMap, CollisionType.BoundingSphere, 0.7f);
                    // Additive
                    boss[2].SetPart(1, Utils.eDrawMethod.Additive, CollisionType.None, 1f);
                    // BasicEffect - Collision
                    boss[2].SetPart(2, Utils.eDrawMethod.BasicEffect, CollisionType.BoundingSphere, 1.5f);
                    // BasicEffect - Collision
                    boss[2].SetPart(3, Utils.eDrawMethod.BasicEffect, CollisionType.BoundingSphere, 1f);
                    boss[2].SetFireLinear(1000, 1000, 100, 30, 1f, 0f, 0f, 0.005f, 1);
                    boss[2].SetFireRadial(1000, 3000, 40, 30, 1f, 0f, 0f, 0.005f, 1, 8, false, false, 0.08f);
                    boss[2].DrawBounding(false);
                    break;

                // Boss_04 - ???
                case 63:
                    // Setup matches boss[2] except for the fire calls below.
                    boss[3] = new Boss(mainGame, Content, graphicsDevice, "Boss_04_a", "Boss_04_b", "Boss_04_wp", null, "Ufo_Shot_01", "Ufo_Shot_01", 900f, Jumpgate, bsr, audio.soundBank);
                    boss[3].parameters.barrierVelocityRotation = new Vector3(0, -0.001f, 0);
                    boss[3].parameters.fixedPosition = false;
                    boss[3].parameters.onWpDestroyed_motionInvert = true;
                    boss[3].parameters.onWpDestroyed_timeAttackPause_ms = 5000;
                    boss[3].parameters.velocity_add_x = 0.02f;
                    boss[3].parameters.velocity_add_y = 0.003f;
                    boss[3].parameters.velocity_rotation = 0.0005f;
                    boss[3].parameters.weakPointsEnergy = 600;
                    boss[3].parameters.weakPointsVelocityRotation = 0.003f;
                    boss[3].SetTarget(Player);
                    // NormalMap/Opaque - Collision
                    boss[3].SetPart(0, Utils.eDrawMethod.NormalMap, CollisionType.BoundingSphere, 0.7f);
                    // Additive
                    boss[3].SetPart(1, Utils.eDrawMethod.Additive, CollisionType.None, 1f);
                    // BasicEffect - Collision
                    boss[3].SetPart(2, Utils.eDrawMethod.BasicEffect, CollisionType.BoundingSphere, 1.5f);
                    // BasicEffect - Collision
                    boss[3].SetPart(3, Utils.eDrawMethod.BasicEffect, CollisionType.BoundingSphere, 1f);
                    boss[3].SetFireLinear(1000, 0, 1000, 30, 1f, 0f, 0f, 0.005f, 1);
                    boss[3].SetFireRadial(300, 2000, 40, 30, 1f, 0f, 0f, 0.005f, 1, 8, false, false, 0.08f);
                    boss[3].DrawBounding(false);
                    break;

                #region satelliteData

                case 64:
                    // SatelliteData
                    for (int k = 0; k < maxSatellites; k++)
                    {
                        // Each slot first gets an empty BaseModel, which the switch replaces for
                        // indices 0 to 11. Indices 0 to 5 load Satellite_Killer_01 and 6 to 11
                        // load Satellite_Target_01, so k = 7 loads a target model. An index above
                        // 11 keeps the empty model and still receives the settings below.
                        satelliteData[k].baseModel = new BaseModel();
                        switch (k)
                        {
                            // Satellite_Killer_01
                            case 0:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Killer_01", bsr, bbr);
                                break;
                            case 1:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Killer_01", bsr, bbr);
                                break;
                            case 2:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Killer_01", bsr, bbr);
                                break;
                            case 3:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Killer_01", bsr, bbr);
                                break;
                            case 4:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Killer_01", bsr, bbr);
                                break;
                            case 5:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Killer_01", bsr, bbr);
                                break;

                            // Satellite_Target_01
                            case 6:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Target_01", bsr, bbr);
                                break;
                            case 7:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Target_01", bsr, bbr);
                                break;
                            case 8:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Target_01", bsr, bbr);
                                break;
                            case 9:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Target_01", bsr, bbr);
                                break;
                            case 10:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Target_01", bsr, bbr);
                                break;
                            case 11:
                                satelliteData[k].baseModel = new BaseModel(mainGame, Content, "Satellite_Target_01", bsr, bbr);
                                break;
                        }
                        // Every satellite starts inactive at scale 1, with identity orientation
                        // and sphere collision, so none is active when loading ends.
                        satelliteData[k].baseModel.Scale = 1;
                        satelliteData[k].baseModel.Active = false;
                        satelliteData[k].baseModel._quaternion = Quaternion.Identity;
                        satelliteData[k].baseModel.CollisionType = CollisionType.BoundingSphere;
                        // Each satellite owns a separate Bonus instance, created in the same loop
                        // pass as its model.
                        satelliteData[k].bonus = new Bonus(mainGame, Content, graphicsDevice, bsr, audio.soundBank);
                    }
                    break;
                #endregion

                // Bonus - ufo (perfect)
                case 66:
                    // The bonus models for this and the following steps are built one group per
                    // step. There is no case for step 65, so that call only advances the counter.
                    bonusUfoPerfect = new Bonus(mainGame, Content, graphicsDevice, bsr, audio.soundBank);
                    break;

                // Bonus - ufo (power-up)
                case 67:
                    bonusUfoPowerUp = new Bonus(mainGame, Content, graphicsDevice, bsr, audio.soundBank);
                    break;

                // Bonus - ufo (mina)
                case 68:
                    // The bonus pools are sized here and in the next steps: 16 mina, 8 skud, 24
                    // rubble and 64 core bonuses. Every entry is constructed during loading.
                    bonusUfoMina = new Bonus[16];
                    for (int i = 0; i < bonusUfoMina.Length; i++)
                        bonusUfoMina[i] = new Bonus(mainGame, Content, graphicsDevice, bsr, audio.soundBank);
                    break;

                // Bonus - skud
                case 69:
                    bonusSkud = new Bonus[8];
                    for (int i = 0; i < bonusSkud.Length; i++)
                        bonusSkud[i] = new Bonus(mainGame, Content, graphicsDevice, bsr, audio.soundBank);
                    break;

                // Bonus - Rubble
                case 70:
                    bonusRubble = new Bonus[24];
                    for (int i = 0; i < bonusRubble.Length; i++)
                        bonusRubble[i] = new Bonus(mainGame, Content, graphicsDevice, bsr, audio.soundBank);
                    break;

                // Bonus - Core
                case 71:
                    // The core timers start at zero at the same time the 64-slot core bonus pool
                    // is built.
                    CoreBonusTimer_ms = TimeSpan.Zero;
                    CoreDetritiTimer_ms = TimeSpan.Zero;
                    coreBonus = new Bonus[64];
                    for (int i = 0; i < coreBonus.Length; i++)
                        coreBonus[i] = new Bonus(mainGame, Content, graphicsDevice, bsr, audio.soundBank);
                    break;

                // Detriti - Skull
                case 72:
                    // There are eight Rubbles objects, each built with the device and bsr like the
                    // bonuses.
                    coreDetriti = new Rubbles[8];
                    for (int i = 0; i < coreDetriti.Length; i++)
                        coreDetriti[i] = new Rubbles(mainGame, Content, graphicsDevice, bsr, 2000);
                    break;

                // Assign the status GameMode
                case 73:
                    // The level defaults to 1. If the menu text matches none of the three cases,
                    // GameMode is left unchanged and play starts at level 1. Arcade always starts
                    // at level 1, while one-shot and forward modes start at
                    // ScreenManager.levelStart.
                    int levelFirstAssigned = 1;
                    // The mode is read from the Text of entry 1 of a newly constructed
                    // MainMenuScreen, so that constructor must build at least two menu entries.
                    MainMenuScreen mm = new MainMenuScreen();
                    switch (mm.menuEntries[1].Text)
                    {
                        // GameMode
                        case "ARCADE MODE":
                            GameMode = eGameMode.ArcadeMode;
                            levelFirstAssigned = 1;
                            break;
                        case "ONE SHOT MODE":
                            GameMode = eGameMode.OneShotMode;
                            levelFirstAssigned = ScreenManager.levelStart;
                            break;
                        case "FORWARD MODE":
                            GameMode = eGameMode.ForwardMode;
                            levelFirstAssigned = ScreenManager.levelStart;
                            break;
                    }
                    // The temporary menu screen is dropped. StartLevel then runs with the chosen
                    // level in the Skud phase, before step 74 reads Planetoide.Position and
                    // PlayerOrbit_Far.
                    mm = null;

                    // StartLevel - Change level and relative setup
                    StartLevel(levelFirstAssigned, eLevelPhase.Skud);

                    break;

                case 74:
                    // LOAD LEVEL
                    Player.SetFire(mainGame, Content, graphicsDevice, "Shot_01", "Shot_02", "Shot_03", 24, bsr, bbr);
                    // Player setup depends on StartLevel from step 73, because SetPlanetTarget
                    // reads Planetoide.Position and PlayerOrbit_Far.
                    Player.MotionBlendAmount = 250f;
                    Player.SetPlanetTarget(Planetoide.Position, PlayerOrbit_Far);
                    // Life, bombs and continues each start at 3 on every load.
                    Player.Life = 3;
                    Player.Bomb = 3;
                    Player.Continue = 3;
                    break;

                case 75:
                    // SET THE JETBOY HUGE BALLS POSITION (BONE)
                    for (int i = 0; i < JetboyHugeBalls.GetModel().Meshes.Count; i++)
                    {
                        // Each mesh takes the transform of its parent bone in the loaded model,
                        // with rotation and rotation velocity cleared. The loop counts the loaded
                        // model's meshes but indexes the wrapper's Meshes, so the two lists must
                        // match one to one.
                        JetboyHugeBalls.Meshes[i].Transform = JetboyHugeBalls.GetModel().Bones[JetboyHugeBalls.GetModel().Meshes[i].ParentBone.Index].Transform;
                        JetboyHugeBalls.Meshes[i].Rotation = Vector3.Zero;
                        JetboyHugeBalls.Meshes[i].RotationVelocity = Vector3.Zero;
                    }
                    break;

                case 76:
                    // GENERAL CONFIGURATION
                    PlanetoideMantle.CollisionType = CollisionType.BoundingSphere;
                    // The mantle and the core both get sphere collision with a radius adjustment
                    // of 1.
                    PlanetoideMantle.BoundingSphereRadiusAdjust = 1f;

                    // The mantle explosion timer starts at zero and the mantle shininess at 0.3.
                    timerMantleExplosion = TimeSpan.Zero;
                    MantleShininess = 0.3f;

                    // PlanetoideCore
                    PlanetoideCore.CollisionType = CollisionType.BoundingSphere;
                    PlanetoideCore.BoundingSphereRadiusAdjust = 1f;

                        // The camera starts at the player's position, looking at Planetoide, with
                        // motion blend off and a field of view of 0.77.
                        Camera.Position = Player.Position;

                        Camera.TargetObject = Planetoide;
                        Camera.MotionBlend = false;
                        Camera.FieldOfView = 0.77f;

                        cameraUpdateDistance = false;

                        // A parameterless Random is seeded from the system clock, so each load
                        // produces a different sequence.
                        rnd = new Random();

                        drawUserInterface = true;

                        UIborderFactor.X = 35;
                        UIborderFactor.Y = 26;
                        UIborderFactor.Width = 1;
                        UIborderFactor.Height = 20;

                        // The UI text starts empty and its cached numbers start at -1.
                        textUIScore = "";
                        textUITimer = "";
                        textUIHiScore = "";
                        textUIMultiplier = "";
                        textUILives = "";

                        numUITimer = -1;
                        numUIScore = -1;
                        numUIHiScore = -1;
                        numUIMultiplier = -1;
                        numUILives = -1;

                        // This is half the measured size of "00:00" in the big Calibri font, used
                        // as the timer text origin so the timer is placed by its center. It needs
                        // fontCalibriBig from step 2.
                        originUITextTimer = fontCalibriBig.MeasureString("00:00") / 2;

                        // The safe area is computed once here from the device, with 95 as the
                        // argument.
                        safeArea = Utils.GetSafeArea(graphicsDevice, 95);
                        break;

                // assign
                case 77:
                    // LOADING IS OVER
                    disposed = false;
                    // disposed is cleared only after every asset and configuration step has run.
                    break;

                // ResetElapsedTime stops the game loop from trying to catch up on the time spent
                // in the loading frames, so the first gameplay update does not receive a large
                // elapsed time. It is the final step, so no load follows it.
                case 78:
                    // Do not reset the timer while is loading
                    ScreenManager.Game.ResetElapsedTime();     // lo devo mettere per forza qui!!!!
                    break;

                case 0:
                    break;
            }
            // The counter advances on every call, whatever the case did. Step N's work and the
            // percentage for N therefore happen on the same call.
            loadingContentStep++;
            
            // Step 78 is the last one run. Its increment brings the counter to 79, and
            // loadingContent is cleared.
            if (loadingContentStep >= 79)
                loadingContent = false;
        }
        #endregion
    }
    #endregion
}
