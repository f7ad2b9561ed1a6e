/*
 * Manages a flock of enemy UFOs that come down onto an orbit around a planetoid, circle it, take
 * turns shooting at a target, can drop mines, and then fly off or explode when hit. Start stores
 * the flock settings and a start delay. Each Update then ticks the mines and every UFO's shots,
 * waits out the delay and the pause between cycles, calls Init to reset all UFOs and start the
 * background loop, and runs a per-UFO state machine until every UFO is inactive, which uses up one
 * repetition. SetPlanetoide and SetTarget must be called before the flock becomes active, since
 * the behaviour step reads the planetoid's position and meshes and the target's position and
 * rotation. The game reports hits through UfoHit, which kills a UFO and judges whether the whole
 * flock fell fast enough for a perfect kill, and tests enemy shots against other models through
 * FireCollisionTest.
 */
#region Using directives
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


#endregion

namespace Orbitroid
{
    /// <summary>
    /// This class defines the Enemy Ufos
    /// </summary>
    class Ufos
    {
        #region Structs

        /// <summary>
        /// Per-UFO state kept in the ufoData array; as a struct it is always written through
        /// ufoData[i], so each change lands in the array element itself.
        /// </summary>
        public struct UfoData
        {
            /// <summary>
            /// Holds position, rotation, alpha, scale, activity and the numeric State that drives
            /// the switch in Update: 0 entering, 1 descending and fading in, 2 orbiting and
            /// shooting, 3 leaving, 4 shrinking after a kill, 5 explosion wait, 6 switching off, 7
            /// finished.
            /// </summary>
            public BaseModel baseModel;
            /// <summary>
            /// Current orbit radius from the planetoid centre; Init sets it to orbit_end + 8000 and
            /// state 1 lerps it down, e.g. from 8800 toward 800 with the default orbitRay.
            /// </summary>
            public float orbit;
            /// <summary>
            /// Target orbit radius, copied from orbitRay by Init.
            /// </summary>
            public float orbit_end;
            /// <summary>
            /// When true, the accumulated Y angle drives the X rotation and the X angle drives the
            /// Y rotation; Init always clears it.
            /// </summary>
            public bool orbitReverseAxes;
            /// <summary>
            /// Growth per millisecond of the two orbit angles in degrees; X also scales the spin
            /// speed and the gap between UFO activations.
            /// </summary>
            public Vector2 addVel;
            /// <summary>
            /// Time left in state 2; it only counts down while the UFO is active and is held at
            /// zero, and it doubles as the stagger clock for switching on the next UFO.
            /// </summary>
            public TimeSpan timerDuration;
            /// <summary>
            /// This UFO's shots; all UFOs share the same fire settings, which are copied in just
            /// before each shot.
            /// </summary>
            public FireEnemy fire;
            /// <summary>
            /// Unit direction of the last orbital step, reused in state 3 so the UFO leaves along
            /// its tangent instead of orbiting.
            /// </summary>
            public Vector3 dirFillOut;
            /// <summary>
            /// Set only by UfoHit and cleared only by Init; a killed UFO is not switched on again,
            /// does not shoot and does not drop mines.
            /// </summary>
            public bool killed;
            /// <summary>
            /// Hits left before the kill, reset to flockEnergy by Init and SetEnergy.
            /// </summary>
            public int energy;
            /// <summary>
            /// Countdown for state 5, set to explosionDuration_msec at the kill.
            /// </summary>
            public TimeSpan timerExplosion;
        };

        #endregion

        #region Variables

        /// <summary>
        /// Supplies render states and the viewport aspect ratio in Draw.
        /// </summary>
        GraphicsDevice graphicsDevice;

        /// <summary>
        /// Emitter and listener positions are set each active frame and used only to work out the
        /// background loop's volume and pan by hand.
        /// </summary>
        AudioEmitter soundEmitter = new AudioEmitter();
        AudioListener soundListener = new AudioListener();
        SoundBank soundBank;

        BoundingSphereRenderer bsr;

        /// <summary>
        /// Centre of every orbit and obstacle for shots; Update reads it once the flock is active,
        /// so SetPlanetoide must come first.
        /// </summary>
        BaseModel planetoide;
        /// <summary>
        /// Shot target and reference rotation: each UFO's rotation matrix is its own spin times
        /// this model's rotation.
        /// </summary>
        BaseModel target;

        // For NormalMap only
        Vector4 lightColor;
        Vector4 ambientLightColor;
        float shininess;
        float specularPower;

        // Flock
        public bool start;
        /// <summary>
        /// Fixed at construction; equals ufoData.Length until Dispose.
        /// </summary>
        int maxUfos;
        public UfoData[] ufoData;
        /// <summary>
        /// True from the frame Init runs until every UFO is inactive again; while false, Update
        /// only handles mines, shots and the start timers.
        /// </summary>
        bool active;

        // Flock timing and duration
        double flockTimed_Every_msec;
        /// <summary>
        /// Pause between cycles: reloaded from flockTimed_Every_msec when a cycle ends and must run
        /// down before the next Init.
        /// </summary>
        TimeSpan flockTimed_Timer;
        bool flockTimed;
        /// <summary>
        /// Passed to Init as each UFO's time in state 2.
        /// </summary>
        double flockDuration_msec;

        // Flock variables
        Vector2 flockVelocity;
        float flockBoundingSphereAdjust;
        float flockRotationVelocity;
        /// <summary>
        /// Cycles left; each finished cycle subtracts one, and once it is zero with the flock
        /// inactive, Update returns early.
        /// </summary>
        int flockNumRepetitions;

        // Flock gravity
        TimeSpan flockLifeCycleStartAfter_Timer;

        // Flock perfect kill
        TimeSpan flockFirstKill;
        /// <summary>
        /// Hits needed per UFO; also picks which explosion cue plays.
        /// </summary>
        int flockEnergy;
        /// <summary>
        /// Divided by addVel.X to give the gap in milliseconds between switching on one UFO and the
        /// next.
        /// </summary>
        float flockIntervalFactorBetweenUfo;

        /// <summary>
        /// Stages of the perfect-kill check: waiting for the first kill, checking that each later
        /// kill comes within the window, and settled.
        /// </summary>
        enum ePerfectHitEvaluation
        {
            FirstHit,
            Evaluation,
            End,
        }

        /// <summary>
        /// Reset to FirstHit by Init at the start of each cycle.
        /// </summary>
        ePerfectHitEvaluation perfectEvaluation;
                
        // Fire
        double fireInterval_msec;
        /// <summary>
        /// fireTimer runs from fireInterval_msec down to zero while the shooter waits, then on to
        /// minus fireDuration_msec while it shoots; e.g. 1000 and 500 give a 1000 ms pause, then
        /// 500 ms of shooting before the next UFO takes over.
        /// </summary>
        double fireDuration_msec;
        TimeSpan fireTimer;
        float fireFrequency;
        float fireVelocity;
        float fireBoundingAdjust;
        float fireSpinVelocity;
        /// <summary>
        /// Only the UFO at this index may shoot; it moves on, wrapping to 0, when its fire window
        /// ends or when that UFO is killed or past state 2.
        /// </summary>
        int UfoShootingIndex;

        /// <summary>
        /// UFOs still alive in this cycle; reaching zero inside the perfect-kill window makes the
        /// hit perfect.
        /// </summary>
        int ufoToKill;

        // Visualization
        Utils.eDrawMethod DrawMethod;

        // Weapon equipment
        bool weaponEquipmentFire;
        /// <summary>
        /// Turns on mine updates, drops and drawing, and makes the flock wait for live mines before
        /// a new cycle.
        /// </summary>
        bool weaponEquipmentMine;

        // Mines
        public MineEnemy mines;
        /// <summary>
        /// Mine settings passed straight to mines.Drop; SetMine replaces them.
        /// </summary>
        double mineEvery_ms;
        double mineExplosionAfter_ms;
        float mineVelocityFactor;
        /// <summary>
        /// Returned by MineExplosion while mines are equipped.
        /// </summary>
        BaseModel mineDeactivated; // To give back the pointer to the BaseModel

        // Explosions
        double explosionDuration_msec;

        // Flock planetoid's rotation ray
        float orbitRay;

        // Radial fire
        FireRadial fireRadial;

        // Fire modes
        eFireEnemyType fireType;

        // Sounds
        enum Sounds
        {
            Explosion_01,
            Explosion_02,
            Explosion_03,
            Fire,
            Whoosh,
        }
        /// <summary>
        /// Looped background sound: Init starts it at volume zero, Update sets volume and pan from
        /// the distance to the last active UFO, and it stops when a cycle ends or StopAllSounds is
        /// called.
        /// </summary>
        SoundEffect soundEffectBackground;
        SoundEffectInstance soundInstanceBackground;
        /// <summary>
        /// Set by SoundBackgroundFadeOff so the next Update skips its distance-based volume, then
        /// cleared at the end of that Update's behaviour step.
        /// </summary>
        bool soundBackgroundFadeOff;

        /// <summary>
        /// Performs the sphere-to-sphere tests in FireCollisionTest.
        /// </summary>
        Collisions fireCollisionTest;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a new ufos object.
        /// </summary>
        public Ufos(Game game, ContentManager content_manager, GraphicsDevice graphics_device, string assetNameUfo, string assetNameFire, BoundingSphereRenderer bounding_sphere_renderer, int max_ufos, BaseModel model_target, SoundBank sound_bank)
        {
            maxUfos = max_ufos;
            // Every slot is filled below and the array is only replaced in Dispose, so indices 0
            // to maxUfos - 1 stay valid for the object's lifetime.
            ufoData = new UfoData[maxUfos];

            graphicsDevice = graphics_device;
            soundBank = sound_bank;

            bsr = bounding_sphere_renderer;

            // Flock
            flockEnergy = 1;

            // To calculate perfect kill
            ufoToKill = maxUfos;

            // Each UFO starts inactive and invisible with its own FireEnemy aimed at model_target;
            // Init resets the rest of its state each cycle.
            for (int i = 0; i < maxUfos; i++)
            {
                ufoData[i].baseModel = new BaseModel(game, content_manager, assetNameUfo, bsr, null, null);
                
                ufoData[i].baseModel.Active = false;
                ufoData[i].baseModel.Visible = false;

                // Fire: the same FireEnemy, with different parameters
                ufoData[i].fire = new FireEnemy(game, content_manager, graphics_device, assetNameFire, bsr, null, model_target, soundBank);

                ufoData[i].energy = flockEnergy;
            }

            // Fire
            fireType = eFireEnemyType.Linear;

            // Default fire timing; fireDuration_msec and fireTimer keep their zero defaults until
            // SetFire sets them.
            fireInterval_msec = 1000;
            fireFrequency = 100;
            fireVelocity = 60;
            fireBoundingAdjust = 1f;
            fireSpinVelocity = 0;
            
            // Visualization
            DrawMethod = Utils.eDrawMethod.BasicEffect;

            // Flock timed
            flockTimed = false;

            // Flock perfect kill
            flockBoundingSphereAdjust = 1f;
            // With addVel.X of 0.1 this gives a 300 ms gap between UFO activations.
            flockIntervalFactorBetweenUfo = 30;

            // Used for Normal Map lighting only
            lightColor = new Vector4(1f, 1f, 1f, 1f);
            ambientLightColor = new Vector4(0.4f, 0.4f, 0.4f, 1f); // For Normal Map use only
            shininess = 0.3f; // For Normal Map use only
            specularPower = 6f; // For NormalMap use only

            // Default orbit radius; Init copies it into each UFO's orbit_end.
            orbitRay = 800;

            // Mines
            mines = new MineEnemy(game, content_manager, graphics_device, "Mina", bounding_sphere_renderer, model_target, soundBank);
            // Normal-map lighting for the mines is fixed here; SetNormalMapParam only changes the
            // UFOs' own values.
            mines.SetNormalMapParam(new Vector4(1f, 1f, 1f, 1f), new Vector4(0.6f, 0.6f, 0.6f, 1.0f), 2f, 30f);
            
            mineEvery_ms = 2000;
            mineExplosionAfter_ms = 7000;
            mineVelocityFactor = 0.03f;


            // Wait in state 5 after a UFO has shrunk.
            explosionDuration_msec = 100;

            active = false;
            start = false;

            // Weapon Equipment
            weaponEquipmentFire = true;
            weaponEquipmentMine = false;

            // at the beginning, the pointer is null, because there aren't mines disactivated
            mineDeactivated = null;

            // Collisions
            fireCollisionTest = new Collisions();

            // Sounds
            if (soundEffectBackground == null)
            {
                soundEffectBackground = content_manager.Load<SoundEffect>("Audio/Waves/Ufo_Background");
            }
            // One looping instance serves the whole flock; Init plays it each cycle and the
            // end-of-cycle branch stops it.
            soundInstanceBackground = soundEffectBackground.CreateInstance();
            soundInstanceBackground.IsLooped = true;
            soundBackgroundFadeOff = false;
        }

        /// <summary>
        /// Spazza via le risorse allocate dall'oggetto in modo da non allocar troppa memoria quando lo metto nell'ArrayList.
        /// </summary>
        public void Dispose()
        {
            // Releases the UFO models, mines and background instance; afterwards ufoData is null,
            // so Update, Draw and the index accessors can no longer be called.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the managed branch does any work; references are nulled so the released objects
            // are no longer reachable from here.
            if (disposing)
            {
                // Free anything that may hold a reference to this object.

                bsr = null;                
                planetoide = null;

                mineDeactivated = null;

                if (mines != null)
                {
                    mines.Dispose();
                    mines = null;
                }

                if (ufoData != null)
                {
                    for (int i = 0; i < ufoData.Length; i++)
                    {
                        if (ufoData[i].baseModel != null)
                        {
                            ufoData[i].baseModel.Dispose();
                            ufoData[i].baseModel = null;
                        }
                    }
                    ufoData = null;
                }

                soundEmitter = null;
                soundListener = null;

                if (soundInstanceBackground != null) soundInstanceBackground.Dispose();


                fireCollisionTest = null;
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Disegna l'oggetto.
        /// </summary>
        public void Draw(Matrix view, Matrix projection, Vector3 light_pos)
        {
            // Mines are drawn only while equipped, matching Update, which updates and drops them
            // only then.
            if (weaponEquipmentMine)
            {
                mines.Draw(view, projection, light_pos);
            }
                        
            // Inactive UFOs are not drawn, but FireEnemy.Draw is still called for every UFO
            // whether it is active or not.
            for (int i = 0; i < maxUfos; i++)
            {
                if (ufoData[i].baseModel.Active)
                {
                    switch (DrawMethod)
                    {
                        case Utils.eDrawMethod.NormalMap:
                            Matrix world;
                            // The per-UFO alpha goes in as outAlpha, so the fade-in and fade-out
                            // done in Update show with this effect too.
                            NormalMapEffectParam paramNM = new NormalMapEffectParam();
                            paramNM.view = view;
                            paramNM.projection = projection;
                            paramNM.lightColor = lightColor;
                            paramNM.lightPosition = light_pos;
                            paramNM.shininess = shininess;
                            paramNM.specularPower = specularPower;
                            paramNM.ambientLightColor = ambientLightColor;
                            paramNM.outAlpha = ufoData[i].baseModel.Meshes[0].Alpha;
                            NormalMap.Draw(ufoData[i].baseModel, paramNM, out world, graphicsDevice, bsr);
                            break;

                        case Utils.eDrawMethod.Additive:
                            // Additive draw: colour scaled by source alpha is added to the frame,
                            // and depth writes are off so overlapping UFOs do not hide each other
                            // while still being depth-tested against the scene.
                            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

                            graphicsDevice.RenderState.AlphaBlendEnable = true;
                            graphicsDevice.RenderState.AlphaTestEnable = true;
                            graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                            graphicsDevice.RenderState.DepthBufferEnable = true;

                            graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                            graphicsDevice.RenderState.DestinationBlend = Blend.One;

                            ufoData[i].baseModel.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

                            // Blending goes back to opaque (One, Zero) and depth writes come back
                            // on for whatever draws next.
                            graphicsDevice.RenderState.AlphaBlendEnable = false;
                            graphicsDevice.RenderState.AlphaTestEnable = false;

                            graphicsDevice.RenderState.SourceBlend = Blend.One;
                            graphicsDevice.RenderState.DestinationBlend = Blend.Zero;

                            graphicsDevice.RenderState.DepthBufferWriteEnable = true;

                            break;

                        case Utils.eDrawMethod.BasicEffect:
                            ufoData[i].baseModel.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);
                            break;
                    }
                }

                ufoData[i].fire.Draw(graphicsDevice.Viewport.AspectRatio, view, projection, graphicsDevice);
            }
        }

        /// <summary>
        /// Aggiorna lo stato dell'oggetto.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 listener_position, BaseModel player)
        {

            // Frame time in milliseconds; every rate below is per millisecond, e.g. alpha rising
            // 0.0006 per ms takes about 1667 ms to go from 0 to 1.
            float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            #region Mines

            // Only UFO 0 lays mines, and only while it is active, alive and in state 2; in every
            // other case the mines are reset each frame.
            if (weaponEquipmentMine)
            {
                // Update mines
                mines.Update(gameTime, player);

                if (ufoData[0].baseModel.Active && !ufoData[0].killed)
                {
                    // if the first UFO is in the right state (where it starts to shoot)
                    if (ufoData[0].baseModel.State == 2)
                    {                        
                        // The UFO's local Down axis in world space; the mine spawns 5 units along
                        // it and is given it as its direction.
                        Vector3 backwardDrag = Vector3.Transform(Vector3.Down, ufoData[0].baseModel.RotationMatrix);                        
                        Vector3 dragDir = Vector3.Normalize(backwardDrag);

                        // Drop mine
                        mines.Drop(ufoData[0].baseModel.Position + dragDir * 5, dragDir, mineEvery_ms, mineExplosionAfter_ms, mineVelocityFactor);
                    }
                    else
                    {
                        mines.Reset();
                    }
                }
                else
                {
                    mines.Reset();
                }
            }
            
            #endregion
            

            // Shots keep updating every frame, even before the start delay ends and between
            // cycles.
            for (int j = 0; j < ufoData.Length; j++)
            {
                // Update Fire
                ufoData[j].fire.UpdateFire(gameTime);
            }

            // E.g. Start with num_repetitions 3 lets three cycles run; after the third the count
            // is 0, and every later Update stops here.
            if (!active && flockNumRepetitions <= 0)
            {
                // Nothing to do while the flock is inactive and has no repetitions left
                return;
            }

            #region CheckGravityAndStart

            // (Gravity) Before handling the ufos behavior/creation, verify if this timer has positive value
            if (flockLifeCycleStartAfter_Timer > TimeSpan.Zero)
            {
                // Returning here also holds back the repeat timer below, so it only starts once
                // the start delay is over.
                flockLifeCycleStartAfter_Timer -= gameTime.ElapsedGameTime;
                return;
            }

            if (!active)
            {
                // Between cycles the repeat timer counts down; Init runs only when it has expired
                // and no equipped mine is still live, and the UFOs start moving on the next frame.
                if (flockTimed)
                {
                    bool minesActive = false;
                    
                    if (weaponEquipmentMine)
                    {
                        // there is at least a not disabled mine
                        if (mines.Active()) minesActive = true;
                    }

                    // timing surveillance
                    flockTimed_Timer -= gameTime.ElapsedGameTime;

                    // A fresh Start zeroes this timer, so the first cycle begins as soon as the
                    // start delay ends.
                    if (flockTimed_Timer <= TimeSpan.Zero && !minesActive)
                    {
                        Init(flockDuration_msec, flockVelocity);
                        active = true;
                    }
                }

                return;
            }

            #endregion

            #region Ufos behaviour
       
            // Index of the last active UFO, whose position becomes the background sound emitter.
            int activeUfo = -1;

            for (int i = 0; i < ufoData.Length; i++)
            {
                // give a delay between the activation of one ufo and the following one
                if (!ufoData[i].baseModel.Active && !ufoData[i].killed)
                {
                    // UFO 0 switches on at once; each later UFO waits until its predecessor's
                    // timerDuration has fallen by flockIntervalFactorBetweenUfo / addVel.X ms,
                    // because its own timer does not run while inactive. With 30 and 0.1 that is
                    // 300 ms; an addVel.X of 0 gives an infinite float gap, so that UFO is not
                    // switched on.
                    if (i == 0)
                    {
                        ufoData[i].baseModel.active = true;
                        ufoData[i].baseModel.visible = true;
                    }
                    else
                    {
                        if ((ufoData[i].timerDuration.TotalMilliseconds - ufoData[i - 1].timerDuration.TotalMilliseconds) >= (flockIntervalFactorBetweenUfo / ufoData[i].addVel.X))
                        {
                            ufoData[i].baseModel.Active = true;
                            ufoData[i].baseModel.Visible = true;
                        }
                    }

                    
                }
                
                // if an ufo is Active
                if (ufoData[i].baseModel.active)
                {
                    #region Rotation and Orbital behaviour                

                    // OrbitRay indicates the Planatoid_Position + the orbited ray (Planetoid_Position + this)
                    Vector3 orbital_a = new Vector3(0f, ufoData[i].orbit, 0f);

                    // Only while Flying ... it shouldn't rotated around the planetoid while Firing on the target

                    if (ufoData[i].baseModel.State != 3)
                    {
                        // prev_pos indica la posizione ad ogni frame: ci serve x gestire la rotazione dei singoli elementi sui propri assi

                        Vector3 prev_pos = ufoData[i].baseModel.Position;

                        // The vector (0, orbit, 0) is turned about X by the accumulated
                        // _velocity.X degrees, then about Y by _velocity.Y degrees, and placed
                        // around the planetoid. Every state except 3 orbits, so a killed UFO keeps
                        // circling while it shrinks.
                        if (!ufoData[i].orbitReverseAxes)
                        {
                            // NORMAL orbit
                            orbital_a = Vector3.Transform(orbital_a, Matrix.CreateRotationX(MathHelper.ToRadians(ufoData[i].baseModel._velocity.X)));
                            orbital_a = Vector3.Transform(orbital_a, Matrix.CreateRotationY(MathHelper.ToRadians(ufoData[i].baseModel._velocity.Y)));
                        }
                        else
                        {
                            // REVERSE AXES orbit
                            orbital_a = Vector3.Transform(orbital_a, Matrix.CreateRotationX(MathHelper.ToRadians(ufoData[i].baseModel._velocity.Y)));
                            orbital_a = Vector3.Transform(orbital_a, Matrix.CreateRotationY(MathHelper.ToRadians(ufoData[i].baseModel._velocity.X)));
                        }

                        // Needs planetoide set through SetPlanetoide.
                        ufoData[i].baseModel.Position = orbital_a + planetoide.Position;

                        // The angles grow linearly with time, e.g. an addVel.X of 0.1 adds 1.6
                        // degrees in a 16 ms frame.
                        ufoData[i].baseModel._velocity.X += ms * ufoData[i].addVel.X;   // adxVelocity e adyVelocity sono due fattori di crescenza della velocità
                        ufoData[i].baseModel._velocity.Y += ms * ufoData[i].addVel.Y;

                        // Leva la scia roteante attorno al planetoide
                        ufoData[i].dirFillOut = Vector3.Normalize(ufoData[i].baseModel.Position - prev_pos);
                    }
                    else
                    {
                        // State 3: the UFO drifts outward along its last orbital direction at 1.4
                        // units per ms while it fades.
                        ufoData[i].baseModel.Position += ms * (ufoData[i].dirFillOut * 1.4f);
                    }

                    #endregion

                    #region RotationY
                    // Does the ufo_head (__A) and the ufo_lights (__B) rotate ? It changes depending on the type of UFO flock
                    ufoData[i].baseModel._rotationY += ms * (flockRotationVelocity * (ufoData[i].addVel.X / 2));
                    // Spin times the target's rotation, so UFOs share the target's orientation
                    // plus their own spin; _rotationY grows by flockRotationVelocity * addVel.X /
                    // 2 radians per ms.
                    ufoData[i].baseModel.RotationMatrix = Matrix.CreateRotationY(ufoData[i].baseModel._rotationY) * target.RotationMatrix;
                    #endregion
                    
                    // when decreasing, should remain >= 0
                    if (ufoData[i].timerDuration > TimeSpan.Zero)
                    {
                        ufoData[i].timerDuration -= gameTime.ElapsedGameTime;
                    }
                    else
                    {
                        // A step below zero is snapped back to exactly zero on the next frame,
                        // which is the value state 2 tests for.
                        ufoData[i].timerDuration = TimeSpan.Zero;
                    }

                    #region Ufos behavior

                    switch (ufoData[i].baseModel.State)
                    {
                        case 0:
                            // State 0 lasts a single frame, after the UFO has been placed at its
                            // first orbit position.
                            ufoData[i].baseModel.State++;
                            break;

                        case 1:
                            // Lerp with t = ms/400 closes about 4% of the remaining gap to
                            // orbit_end in a 16 ms frame.
                            ufoData[i].orbit = MathHelper.Lerp(ufoData[i].orbit, ufoData[i].orbit_end, ms/400);

                            // una volta arrivato alla dovuta distanza da 0, mantiene la distanza, come anche raggiunto l'alpha 1, stato 2
                            ufoData[i].baseModel.Meshes[0].Alpha += ms * 0.0006f;

                            // Alpha
                            if (ufoData[i].baseModel.Meshes[0].Alpha > 1f)
                            {
                                ufoData[i].baseModel.Meshes[0].Alpha = 1f;

                                // Leaves state 1 once fully opaque and within about two units of
                                // orbit_end, e.g. orbit_end 800 and orbit 802.4: 801.4 rounds to
                                // 801, which is <= 801.
                                if ((int)Math.Round(ufoData[i].orbit - 1) <= (ufoData[i].orbit_end + 1))
                                {
                                    ufoData[i].baseModel.State++;                                    
                                }
                            }
                            break;

                        case 2:
                            // The UFO orbits and may shoot until its timerDuration reaches zero,
                            // then starts leaving with its shots cleared.
                            if (ufoData[i].timerDuration == TimeSpan.Zero)
                            {
                                ufoData[i].baseModel.State++;

                                // reinitializing every FireShot
                                ufoData[i].fire.Reset();                                
                            }

                            break;

                        case 3:                            
                            // Fading at 0.0003 per ms takes about 3333 ms from full alpha before
                            // the UFO switches off.
                            if (ufoData[i].baseModel.Meshes[0].Alpha > 0f)
                            {
                                ufoData[i].baseModel.Meshes[0].Alpha -= ms * 0.0003f;
                            }
                            else
                            {
                                ufoData[i].baseModel.Meshes[0].Alpha = 0f;

                                ufoData[i].baseModel.Active = false;
                                ufoData[i].baseModel.Visible = false;
                            }
                            break;

                        // Killed: shrink, explode, then deactivate
                        case 4:

                            // t = ms/80 closes 20% of the gap to 0.3 in a 16 ms frame; once the
                            // scale drops below 0.35 it rounds to 0.3, the UFO hides and moves to
                            // the explosion wait.
                            ufoData[i].baseModel.Scale = MathHelper.Lerp(ufoData[i].baseModel.Scale, 0.3f, ms / 80);

                            if (Math.Round(ufoData[i].baseModel.Scale, 1) == 0.3)
                            {
                                ufoData[i].baseModel.Visible = false;

                                ufoData[i].baseModel.State++;
                            }
                            break;

                        case 5:
                            // Waits explosionDuration_msec, 100 ms by default, while the model
                            // stays hidden.
                            ufoData[i].timerExplosion -= gameTime.ElapsedGameTime;

                            if (ufoData[i].timerExplosion <= TimeSpan.Zero)
                            {
                                ufoData[i].baseModel.State++;
                            }

                            break;

                        case 6:
                            // Switched off; state 7 then does nothing until Init sets state 0
                            // again.
                            ufoData[i].baseModel.Active = false;
                            ufoData[i].baseModel.Visible = false;
                            ufoData[i].baseModel.State++;
                            break;

                        case 7:
                            // end of the cycle
                            break;
                    }

                    #endregion

                    // Only the current shooter, alive and in state 2, runs the fire logic;
                    // fireTimer does not move while no UFO qualifies.
                    if ((!ufoData[i].killed) && (i == UfoShootingIndex) && (ufoData[i].baseModel.State == 2))
                    {
                        // State 2: Fly and Collision with the player

                        if (weaponEquipmentFire)
                        {
                            #region Ufos Shooting

                            // Fire behaviour

                            fireTimer -= gameTime.ElapsedGameTime;

                            // Shoot on the player only if the planetoid is not in the way
                            if (fireTimer < TimeSpan.Zero)
                            {
                                // A ray from the UFO toward the target is tested against each
                                // planetoid mesh's bounding sphere in turn: a miss sets up and
                                // fires the shot, a hit resets this UFO's fire and ends the loop.
                                Ray rayTest = new Ray(ufoData[i].baseModel.Position, Vector3.Normalize(target.Position - ufoData[i].baseModel.Position));

                                for (int j = 0; j < planetoide.GetModel().Meshes.Count; j++)
                                {
                                    float? intersection = rayTest.Intersects(planetoide.GetBoundingSphere(j));
                                    if (!intersection.HasValue)
                                    {
                                        // Shared fire settings are copied into this UFO's
                                        // FireEnemy right before each shot, so changes made
                                        // through SetFire, SetFireRadial and FireType apply from
                                        // the next shot.
                                        ufoData[i].fire.FireType = fireType;

                                        if (ufoData[i].fire.FireType == eFireEnemyType.Radial)
                                        {
                                            ufoData[i].fire.Target = target;

                                            // Radial pattern orientation: fixed turns of 90, 135
                                            // and 90 degrees about X, Y and Z, then the target's
                                            // rotation.
                                            ufoData[i].fire.LauncherRotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(90)) * Matrix.CreateRotationY(MathHelper.ToRadians(135)) * Matrix.CreateRotationZ(MathHelper.ToRadians(90)) * target.RotationMatrix;

                                            ufoData[i].fire.radial.numPoints = fireRadial.numPoints;
                                            ufoData[i].fire.radial.velocityRadialFactor = fireRadial.velocityRadialFactor;
                                            ufoData[i].fire.radial.scatteredMode = fireRadial.scatteredMode;
                                            ufoData[i].fire.radial.scatteredModeFactor = fireRadial.scatteredModeFactor;
                                            ufoData[i].fire.radial.targetOriented = fireRadial.targetOriented;
                                        }

                                        ufoData[i].fire.SetUp(fireFrequency, fireVelocity, fireBoundingAdjust, 0, 0, fireSpinVelocity, 1);
                                        ufoData[i].fire.Shot(ufoData[i].baseModel.Position, Vector3.Normalize(target.Position - ufoData[i].baseModel.Position));
                                    }
                                    else
                                    {
                                        ufoData[i].fire.Reset();
                                        break;
                                    }

                                }

                                // Timing interval
                                if (fireTimer < -(TimeSpan.FromMilliseconds(fireDuration_msec)))
                                {
                                    // Fire window over: reload the pause, clear the shots and pass
                                    // the turn to the next index, wrapping from maxUfos - 1 to 0;
                                    // e.g. with 4 UFOs the order is 0, 1, 2, 3, 0.
                                    fireTimer = TimeSpan.FromMilliseconds(fireInterval_msec);
                                    ufoData[i].fire.Reset();

                                    if (UfoShootingIndex < maxUfos - 1) UfoShootingIndex++;
                                    else UfoShootingIndex = 0;
                                }
                            }
                        }
                            #endregion
                    }

                    activeUfo = i;
                }

                
                if (ufoData[i].baseModel.Active == false)
                {
                    // Inactive UFOs keep no shots; this also clears a UFO that was switched off
                    // earlier in this same pass.
                    ufoData[i].fire.Reset();
                }

                // A shooter that is killed or leaves hands the fire on to the next ufo
                if ((i == UfoShootingIndex) && (ufoData[i].killed || ufoData[i].baseModel.State > 2))
                {
                    // The index moves on inside the loop, so the next UFO is examined in the same
                    // pass and several dead or departed UFOs can be skipped in one frame.
                    if (UfoShootingIndex < maxUfos - 1) UfoShootingIndex++;
                    else UfoShootingIndex = 0;
                }
            }

            if (flockFirstKill != TimeSpan.Zero)
            {
                // Runs the perfect-kill window down while the flock is active; it can go below
                // zero, which UfoHit treats as expired.
                flockFirstKill -= gameTime.ElapsedGameTime;
            }

            // End of a cycle: reload the repeat pause, use up one repetition without going below
            // zero, and stop the background loop; the next Init waits for flockTimed_Timer.
            if (AllUfosInactive())
            {
                if (flockTimed)
                {
                    flockTimed_Timer = TimeSpan.FromMilliseconds(flockTimed_Every_msec);
                }

                flockNumRepetitions--;

                if (flockNumRepetitions < 0)
                {
                    flockNumRepetitions = 0;
                }

                active = false;
                start = false;

                soundInstanceBackground.Stop();
            }

            if (!AllUfosInactive())
            {
                if (activeUfo != -1)
                {
                    // Follow the moving ufos for the background sounds
                    soundEmitter.Position = ufoData[activeUfo].baseModel.Position;
                }

                soundListener.Position = listener_position;

                // Background fade out to eliminate the piping sound while destroying (not with Background_FadeOut() )
                if (!soundBackgroundFadeOff)
                {
                    // Volume falls linearly with distance from the last active UFO, e.g. 600 units
                    // gives (3000 - 600) / 30000 = 0.08 and 3000 or more gives 0; the lerp with t
                    // = ms/100 then moves 16% of the way there per 16 ms frame.
                    float vol = (3000f - Vector3.Distance(soundListener.Position, soundEmitter.Position)) / 30000f;
                    vol = MathHelper.Clamp(vol, 0f, 0.8f);

                    // Smooth transition of the volume
                    vol = MathHelper.Lerp(soundInstanceBackground.Volume, vol, ms / 100);

                    vol = MathHelper.Clamp(vol, 0f, 1f);
                    soundInstanceBackground.Volume = vol;
                }

                // Pan is the X part of the unit vector from emitter to listener, between -1 and 1.
                Vector3 backgroundSpatial = Vector3.Normalize(soundListener.Position - soundEmitter.Position);
                soundInstanceBackground.Pan = backgroundSpatial.X;
            }

            // Cleared on every frame that reaches the behaviour step, so SoundBackgroundFadeOff
            // must be called again before each Update to keep the distance volume suspended.
            soundBackgroundFadeOff = false;                        

            #endregion
        }
                
        #endregion

        #region Behaviours

        // Set the planetoid
        public void SetPlanetoide(BaseModel base_model)
        {
            // Must be set before the flock's first active frame; Update reads its position and its
            // meshes' bounding spheres.
            planetoide = base_model;
        }

        // Set the target
        public void SetTarget(BaseModel base_model)
        {
            // Must be set before the flock's first active frame; Update reads its position and
            // rotation matrix.
            target = base_model;
        }

        // Get the basemodel to verify the collision test
        public BaseModel GetBaseModel(int index)
        {
            // index must lie between 0 and GetNumUfos() - 1.
            return (ufoData[index].baseModel);
        }


        /// <summary>
        /// Controlla se l'ufo e' stato colpito.
        /// </summary>
        public void UfoHit(int index, out bool perfect)
        {
            perfect = false;

            // E.g. after SetEnergy(3) a UFO dies on the third hit; hits on an already killed UFO
            // lower energy further but change nothing else.
            ufoData[index].energy--;

            if (ufoData[index].energy <= 0)
            {
                if (!ufoData[index].killed)
                {
                    ufoData[index].killed = true;
                    ufoData[index].energy = 0;

                    ufoData[index].fire.Reset();

                    // State 4 starts the shrink and explosion sequence in Update.
                    ufoData[index].baseModel.State = 4;
                    ufoData[index].timerExplosion = TimeSpan.FromMilliseconds(explosionDuration_msec);

                    // Sounds
                    if (flockEnergy >= 20) soundBank.PlayCue("Ufo_Explosion_02");
                    else soundBank.PlayCue("Ufo_Explosion_01");

                    // Counts only real kills, since a UFO passes this point at most once per
                    // cycle.
                    ufoToKill--;

                    // The first kill opens a 1000 ms window, each later kill inside it reopens it,
                    // and a kill after it settles the evaluation. E.g. three UFOs killed at 0, 700
                    // and 1500 ms is perfect, while 0, 1200 and 1300 ms is not; perfect can only
                    // be true on a second or later kill.
                    switch (perfectEvaluation)
                    {
                        case ePerfectHitEvaluation.FirstHit:
                            perfectEvaluation = ePerfectHitEvaluation.Evaluation;
                            flockFirstKill = TimeSpan.FromMilliseconds(1000); // at least
                            perfect = false;
                            break;

                        case ePerfectHitEvaluation.Evaluation:

                            if (flockFirstKill > TimeSpan.Zero)
                            {
                                // Previous kill was less than 1 second ago, check the destruction of all ufos                
                                if (ufoToKill == 0)
                                {
                                    perfect = true;
                                    perfectEvaluation = ePerfectHitEvaluation.End;
                                }
                                else
                                {
                                    flockFirstKill = TimeSpan.FromMilliseconds(1000);
                                }
                            }
                            else
                            {
                                // The flock perfect evaluation is finished, more than 1 second passed between kills
                                perfectEvaluation = ePerfectHitEvaluation.End;
                                perfect = false;
                            }

                            break;

                        case ePerfectHitEvaluation.End:
                            perfect = false;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns TRUE when every enemy ufos are not active
        /// </summary>
        private bool AllUfosInactive()
        {
            // Checks Active only, so UFOs still waiting for their staggered activation count as
            // inactive.
            for (int i = 0; i < ufoData.Length; i++)
            {
                if (ufoData[i].baseModel.Active)
                {
                    return false;
                }
            }

            return true;
        }

        // Returns the number of UFO
        public int GetNumUfos()
        {
            return ufoData.Length;
        }

        // Access by index
        public bool Killed(int index)
        {
            return ufoData[index].killed;
        }

        // For purpose of shaking test only
        public TimeSpan TimerExplosion(int index)
        {
            return ufoData[index].timerExplosion;
        }

        #endregion

        #region FlockManager

        /// <summary>
        /// Inizializza l'ufo all'inizio delle vita
        /// </summary>
        private void Init(double ufo_duration_msec, Vector2 ufo_velocity)
        {
            // Resets every UFO for a new cycle: switched off until the stagger in Update switches
            // it on, fully transparent, back to full scale after any kill, and starting far out at
            // orbit_end + 8000.
            for (int i = 0; i < ufoData.Length; i++)
			{
                ufoData[i].baseModel.Active = false;                
                ufoData[i].baseModel.Visible = false;

                ufoData[i].baseModel.State = 0;

                ufoData[i].baseModel.Scale = 1;
                ufoData[i].baseModel.CollisionType = CollisionType.BoundingSphere;

                ufoData[i].baseModel.Meshes[0].Alpha = 0f;
                ufoData[i].baseModel.Position = Vector3.Zero;
                // Starting values spaced 15 apart per UFO, e.g. UFO 2 gets (75, 90, 0).
                ufoData[i].baseModel.Velocity = new Vector3(45f + (i * 15), 90, 0);

                ufoData[i].addVel.X = ufo_velocity.X;
                ufoData[i].addVel.Y = ufo_velocity.Y;

                ufoData[i].orbitReverseAxes = false;

                ufoData[i].energy = flockEnergy;

                ufoData[i].orbit_end = orbitRay;
                ufoData[i].orbit = ufoData[i].orbit_end + 8000f;

                ufoData[i].killed = false;

                // Copies the flock's duration in, so every UFO spends the same time in state 2.
                ufoData[i].timerDuration = TimeSpan.FromMilliseconds(ufo_duration_msec);
			}

            // reset
            UfoShootingIndex = 0;
            // Shooter order and perfect-kill tracking start over with each cycle.
            perfectEvaluation = ePerfectHitEvaluation.FirstHit;
            flockFirstKill = TimeSpan.Zero;
            ufoToKill = maxUfos;
            
            // sounds
            soundInstanceBackground.Pan = 0;
            // Pitch follows spin speed: -1 + 4 * flockRotationVelocity, clamped to [-1, 1], e.g.
            // 0.3 gives 0.2 and 0.5 or more gives 1.
            soundInstanceBackground.Pitch = MathHelper.Clamp(-1 + (flockRotationVelocity * 4), -1, 1);            
            // Starts silent; Update then eases the volume toward the distance-based value.
            soundInstanceBackground.Volume = 0;
            soundInstanceBackground.Play();

        }

        /// <summary>
        /// Crea un oggetto di tipo ufo.
        /// </summary>
        /// <param name="start_lifecycle_after_msec">Number of milliseconds unit starts its lifecycle (after the milliseconds inserted)</param>
        /// <param name="duration_msec">Number of milliseconds unit do shot, before retiring from war</param>
        /// <param name="every_msec">Number of milliseconds before he goes back to war</param>
        /// <param name="num_repetitions"> set number to repeat the war behaviour for x times before retiring forever (will run every every_msec)</param>
        /// <param name="velocity">(chosable) x and y factors for the angle growth (50, 60 is just fine)</param>
        /// <param name="bounding_sphere_adjust">Adjust the bounding sphere's radius</param>
        /// <param name="rotation_velocity">Ufo head and lights rotation velocity</param>
        public void Start(double start_lifecycle_after_msec, double duration_msec, double every_msec, int num_repetitions, Vector2 velocity, float bounding_sphere_adjust, float rotation_velocity)
        {
            // While a cycle runs, only the settings change; otherwise the flock is armed and the
            // repeat timer zeroed, so the first Init comes right after the start delay.
            if (active == true)
            {
                // if ufos are active already, Don't re-Init all the data, yet change just a few params
                StartWithoutInit(start_lifecycle_after_msec, duration_msec, every_msec, num_repetitions, velocity, bounding_sphere_adjust, rotation_velocity);
            }
            else
            {
                start = true;

                // Timing
                flockTimed_Every_msec = every_msec;                
                flockTimed_Timer = TimeSpan.Zero;
                flockTimed = true;

                // Preset
                flockVelocity = velocity;
                flockBoundingSphereAdjust = bounding_sphere_adjust;
                flockRotationVelocity = rotation_velocity;
                // --------
                // time elapse
                flockDuration_msec = duration_msec;


                // --------
                // repetitions
                flockNumRepetitions = num_repetitions;

                // --------
                // perfect ufo destruction evalution (time)
                flockFirstKill = TimeSpan.Zero;

                // Lifecycle
                flockLifeCycleStartAfter_Timer = TimeSpan.FromMilliseconds(start_lifecycle_after_msec);

                // Preset (after setting all the properties)
                for (int i = 0; i < maxUfos; i++)
                {
                    // The bounding-sphere adjustment applies at once to every UFO, active or not.
                    ufoData[i].baseModel.BoundingSphereRadiusAdjust = flockBoundingSphereAdjust;
                }

                // Calculating if ufos perfect kill
                ufoToKill = maxUfos;

            }
        }

        /// <summary>
        /// Start the flock without re-init it, meaning just change a few param's values
        /// </summary>
        private void StartWithoutInit(double start_lifecycle_after_msec, double duration_msec, double every_msec, int num_repetitions, Vector2 velocity, float bounding_sphere_adjust, float rotation_velocity)
        {
            // Leaves the start delay, repeat timer and perfect-kill state running. Rotation
            // velocity and bounding adjust take effect at once, velocity and duration at the next
            // Init, and num_repetitions replaces the count left including the cycle in progress,
            // e.g. 2 allows one more cycle after this one.
            start = true;

            // Timing
            flockTimed_Every_msec = every_msec;            
            flockTimed = true;

            // Preset
            flockVelocity = velocity;
            flockBoundingSphereAdjust = bounding_sphere_adjust;
            flockRotationVelocity = rotation_velocity;
            flockDuration_msec = duration_msec;
            flockNumRepetitions = num_repetitions;

            // Change preset
            for (int i = 0; i < maxUfos; i++)
            {
                ufoData[i].baseModel.BoundingSphereRadiusAdjust = flockBoundingSphereAdjust;
            }

        }

        /// <summary>
        /// Imposta il tipo di disegno da utilizzare per visualizzare l'oggetto.
        /// </summary>
        public Utils.eDrawMethod FlockDrawMethod
        {
            // Read by Draw each frame, so a change shows on the next draw.
            get { return DrawMethod; }
            set { DrawMethod = value; }
        }

        public bool WeaponEquipmentFire
        {
            // Checked each frame before the current shooter runs its fire logic.
            get { return weaponEquipmentFire; }
            set { weaponEquipmentFire = value; }
        }

        public bool WeaponEquipmentMine
        {
            // Also makes the flock wait for live mines before starting a new cycle.
            get { return weaponEquipmentMine; }
            set { weaponEquipmentMine = value; }
        }

        public float OrbitRay
        {
            // Takes effect at the next Init, which copies it into each UFO's orbit_end.
            get { return orbitRay; }
            set { orbitRay = value; }
        }

        public eFireEnemyType FireType
        {
            // Copied into the shooter's FireEnemy before each shot.
            get { return fireType; }
            set { fireType = value; }
        }

        public double ExplosionDurationMsec
        {
            // Read when the next kill sets that UFO's timerExplosion.
            get { return explosionDuration_msec; }
            set { explosionDuration_msec = value; }
        }

        public float IntervalFactorBetweenUfo
        {
            // Read on every activation check, so a change alters the gap for UFOs not yet switched
            // on.
            get { return flockIntervalFactorBetweenUfo; }
            set { flockIntervalFactorBetweenUfo = value; }
        }

        public int GetOriginalFlockEnergy()
        {
            // Returns the hit count last set per UFO, not any UFO's remaining energy.
            return flockEnergy;
        }

        public void SetEnergy(int value)
        {
            // Also resets the remaining energy of every UFO, including ones already hit in a
            // running cycle.
            flockEnergy = value;

            for (int i = 0; i < ufoData.Length; i++)
            {
                ufoData[i].energy = flockEnergy;
            }
        }

        public void SetNormalMapParam(Vector4 light_color, Vector4 ambient_color, float shine, float specular_power)
        {
            // Used only by the NormalMap draw method.
            lightColor = light_color;
            ambientLightColor = ambient_color;
            shininess = shine;
            specularPower = specular_power;
        }
                        
        public bool Active()
        {
            // True only from Init until all UFOs are inactive, not during the start delay or the
            // pauses between cycles.
            return active;
        }

        // Stops the action after the end of the repetitions
        public void StopRepetitions()
        {
            // Ends the flock after the current cycle: its end leaves the count at zero and Update
            // then returns early; between cycles no further cycle starts.
            flockNumRepetitions = 0;
        }

        #endregion

        #region Sounds

        public void StopAllSounds()
        {
            // Stops the loop at once; Init plays it again at the next cycle.
            soundInstanceBackground.Stop();            
        }

        // While destroying the Planetoid it turns off the background sounds.. but there is a piping sound that keeps going
        // even after calling Stop... which is this method is for.
        // It suspends the distance-based volume of the next Update() call.
        public bool SoundBackgroundFadeOff(GameTime gameTime, float amount)
        {
            // Lowers the loop volume by ms * amount per call, e.g. amount 0.001 over a 16 ms frame
            // takes off 0.016, and returns true while volume is left; call it every frame before
            // Update until it returns false.
            soundBackgroundFadeOff = true;

            float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (soundInstanceBackground != null)
            {
                // I added "soundInstanceBackground.IsDisposed == false" in the control otherways it will crashes on the disposed object
                if ((soundInstanceBackground.IsDisposed == false) && (soundInstanceBackground.Volume > 0))
                {
                    soundInstanceBackground.Volume = MathHelper.Clamp(soundInstanceBackground.Volume - (ms * amount), 0, 1);
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Ufo weapons: mine

        /// <summary>
        /// Sets the behaviour of the mines
        /// </summary>
        /// <param name="every_ms">Drop a mine every (time, in milliseconds)</param>
        /// <param name="explosion_after_ms">Drop-to-Explosion time, in milliseconds</param>
        /// <param name="velocity_factor">Mine velocity factor</param>
        public void SetMine(double every_ms, double explosion_after_ms, float velocity_factor)
        {
            // Used from the next mines.Drop call in Update.
            mineEvery_ms = every_ms;
            mineExplosionAfter_ms = explosion_after_ms;
            mineVelocityFactor = velocity_factor;
        }

        public BaseModel MineExplosion()
        {
            if (weaponEquipmentMine)
            {
                return (mineDeactivated);
            }

            // returns null
            return (null);
        }

        #endregion

        #region Ufo weapons: fire

        /// <summary>
        /// Sets the behaviour of each ufo's fire
        /// </summary>
        public void SetFire(double duration_msec, double interval_msec, float frequency, float velocity, float bounding_adjust, float spin_velocity)
        {
            fireInterval_msec = interval_msec;
            fireDuration_msec = duration_msec;
            // Also reloads fireTimer, so the current shooter waits a full interval_msec before its
            // next window.
            fireTimer = TimeSpan.FromMilliseconds(interval_msec);
            fireFrequency = frequency;
            fireVelocity = velocity;
            fireBoundingAdjust = bounding_adjust;
            fireSpinVelocity = spin_velocity;
        }

        public void SetFireRadial(int num_points, float velocity_radial_factor, bool scattered_mode, int scattered_factor, bool target_oriented)
        {
            // Copied into the shooter's radial settings before each shot while FireType is Radial.
            fireRadial.numPoints = num_points;
            fireRadial.velocityRadialFactor = velocity_radial_factor;
            fireRadial.scatteredMode = scattered_mode;
            fireRadial.scatteredModeFactor = scattered_factor;
            fireRadial.targetOriented = target_oriented;
        }

        /// <summary>
        /// Checks the active shots of every UFO, alive or not, against model_test; only
        /// bounding-sphere tests are made, so BoundingBox never reports a hit.
        /// </summary>
        public bool FireCollisionTest(BaseModel model_test, CollisionType model_bounding, ref BaseModel shot_collide)
        {
            // Access in ufo's for loop to get ufos first
            for (int i = 0; i < maxUfos; i++)
            {
                // Access fire's modelFire FireObjects for the test
                for (int j = 0; j < ufoData[i].fire.maxFireShots; j++)
                {
                    if (ufoData[i].fire.modelFire[j].Active)
                    {
                        switch (model_bounding)
                        {
                            case CollisionType.BoundingBox:
                                // Not handled here
                                break;

                            case CollisionType.BoundingSphere:
                                // The first overlapping shot is switched off, set back to state 0
                                // and handed back through shot_collide, so one call removes at
                                // most one shot.
                                if (fireCollisionTest.Check_BS_BS(ufoData[i].fire.modelFire[j], model_test))
                                {
                                    ufoData[i].fire.modelFire[j].Active = false;
                                    ufoData[i].fire.modelFire[j].State = 0;
                                    shot_collide = ufoData[i].fire.modelFire[j];
                                    return true;
                                }
                                break;
                        }
                    }
                }
            }

            // shot_collide is always written, to null when nothing hit.
            shot_collide = null;
            return false;
        }

        #endregion
        
    }
}
