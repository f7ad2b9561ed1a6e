/*
 * Runs an enemy's projectile weapon using a fixed pool of 32 shot models that are reused by
 * switching their active flag on and off. Callers aim the weapon with Shot, LauncherPosition and
 * LauncherRotationMatrix, or let UpdateTimedShot aim at Target on a line-of-sight and duty-cycle
 * schedule. UpdateFire then spawns shots each time FireTimer runs out, moves the live ones, and
 * retires them after they fade out past MaxDistance. It fires either single linear shots or radial
 * bursts that spread out around the launcher. Draw renders the live shots with additive blending,
 * and CollisionTest and SetOffShotsCollided turn off shots that hit something.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Orbitroid
{
    /// <summary>
    /// Owns the shot pool and all firing state; UpdateFire must be called every frame for requested
    /// shots to actually spawn and move.
    /// </summary>
    class FireEnemy
    {
        GraphicsDevice graphicsDevice;
        BoundingSphereRenderer bsr;
        BoundingBoxRenderer bbr;
        Game gameObj;
        ContentManager contentManager;
        string assetName;
        /// <summary>
        /// Set by Shot and cleared by Reset; UpdateFire spawns nothing while it is false, but still
        /// moves shots already in flight.
        /// </summary>
        bool press_fire;

        Collisions fireCollisionTest;

        /// <summary>
        /// Countdown in game time; a volley launches only once it drops strictly below zero, and is
        /// then reloaded with fireFrequency milliseconds.
        /// </summary>
        public TimeSpan FireTimer;

        /// <summary>
        /// Milliseconds between volleys, e.g. 200 gives at most five volleys per second of game
        /// time.
        /// </summary>
        private double fireFrequency;
        private float fireVelocity;
        private float fireOffset;
        private int fireHitPower;
        /// <summary>
        /// Scale growth per elapsed millisecond; zero or negative leaves a shot at the scale of 1
        /// it was spawned with.
        /// </summary>
        private float fireScalingFactor;
        /// <summary>
        /// Spin added to a shot's _rotationZ per elapsed millisecond in flight; at spawn a linear
        /// shot gets it added just once.
        /// </summary>
        private float fireSpinVel;
        private float fireShotMaxDistance;
        /// <summary>
        /// Kept so UpdateTimedShot can pass the same value back into SetUp every frame.
        /// </summary>
        private float fireBoundingRadiusAdjust;
        /// <summary>
        /// Length of one firing window and of the pause after it, both in milliseconds, used by
        /// UpdateTimedShot.
        /// </summary>
        private double fireDuration_msec;
        private double firePause_msec;
        /// <summary>
        /// Counts down to the start of a firing window; it starts at zero, so the first
        /// UpdateTimedShot call takes it negative and opens a window at once.
        /// </summary>
        private TimeSpan fireActivationTimer;
        private eFireEnemyType fireType;

        private Vector3 launcherPosition;
        private Vector3 launcherDirection;
        private Matrix launcherRotationMatrix;
        private float launcherNoiseFactor;
        private BaseModel target;

        /*** Fire Radial ***/
        public FireRadial radial;

        /** Audio Objects **/
        SoundBank soundBank;//the currently loaded sound bank
        AudioListener audioListener;
        AudioEmitter audioEmitter;
        /** Audio Objects **/

        public readonly int maxFireShots = 32;
        /// <summary>
        /// Fixed pool of maxFireShots models; a slot is free for reuse whenever its active flag is
        /// false.
        /// </summary>
        public BaseModel[] modelFire;

        /// <summary>
        /// Angle step in degrees between radial shots, e.g. 360 / 20 points = 18; the vertical step
        /// is doubled to 36 in scattered mode.
        /// </summary>
        float degrees_k_hor;
        float degrees_k_ver;
        /// <summary>
        /// Number of shots already placed in the current radial burst; it is set back to zero after
        /// every volley.
        /// </summary>
        int radialShotsCounter;
        Random rnd;
        Cue cue;


        /// <summary>
        /// Stores the shared services and sets default tuning: linear fire every 200 ms at speed
        /// 100, with a 2500 unit range. It also builds all 32 shot models from one asset, each
        /// starting inactive and hidden.
        /// </summary>
        public FireEnemy(Game game, ContentManager content_manager, GraphicsDevice graphics_device, 
                        string asset_name, 
                        BoundingSphereRenderer bounding_sphere_renderer, BoundingBoxRenderer bounding_box_renderer,
                        BaseModel model_target, SoundBank sound_bank)
        {
            graphicsDevice = graphics_device;
            bsr = bounding_sphere_renderer;
            bbr = bounding_box_renderer;
            gameObj = game;
            contentManager = content_manager;
            assetName = asset_name;
            soundBank = sound_bank;
            target = model_target;

            FireTimer = TimeSpan.Zero;
            fireFrequency = 200;
            fireVelocity = 100;
            fireOffset = 0;
            fireHitPower = 1;
            fireScalingFactor = 0;
            fireSpinVel = 0.01f;
            fireShotMaxDistance = 2500;
            fireBoundingRadiusAdjust = 1f;
            fireType = eFireEnemyType.Linear;

            /** set radial properties **/
            radial.scatteredMode = false;
            radial.targetOriented = true;
            radial.scatteredModeFactor = 10;
            radial.numPoints = 20;
            radial.velocityRadialFactor = 0.2f;

            launcherNoiseFactor = 0f;
            launcherRotationMatrix = Matrix.Identity;

            fireCollisionTest = new Collisions();

            /*** get sound effect objects **/
            audioListener = new AudioListener();
            audioEmitter = new AudioEmitter();

            modelFire = new BaseModel[maxFireShots];

            for (int i = 0; i < maxFireShots; i++)
            {
                // Every slot loads the same asset, so every shot in the pool looks the same.
                modelFire[i] = new BaseModel(game, content_manager, asset_name,
                                             bounding_sphere_renderer, bounding_box_renderer, null);
                modelFire[i].active = false;
                modelFire[i].visible = false;
            }

            rnd = new Random();
            radialShotsCounter = 0;

        }//FireEnemy - constructor

        /// <summary>
        /// Standard dispose pattern: releases the pooled models and drops references, then
        /// suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }//Dispose

        /// <summary>
        /// Disposes each pooled shot model and nulls helper references; the game, content manager,
        /// graphics device and sound bank passed in are left alone.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {

            if (disposing)
            {

                bsr = null;
                bbr = null;
                assetName = null;
                fireCollisionTest = null;
                audioListener = null;
                audioEmitter = null;

                for (int i = 0; i < maxFireShots; i++) {
                    if (modelFire[i] != null) { modelFire[i].Dispose(); }
                }

                rnd = null;

            }

        }//void Dispose

        /// <summary>
        /// Replaces the per-shot tuning in one call and pushes the bounding radius factor onto all
        /// 32 pooled models at once.
        /// </summary>
        public void SetUp(
                          double frequency,
                          float velocity,
                          float bounding_radius_adjust,
                          float offset, 
                          float scaling,
                          float spin_vel,
                          int hit_power)
        {
            fireFrequency = frequency;
            fireVelocity = velocity;
            fireOffset = offset;
            fireScalingFactor = scaling;
            fireSpinVel = spin_vel;
            fireHitPower = hit_power;
            fireBoundingRadiusAdjust = bounding_radius_adjust;

            SetBoundingSphereRadiusAdjust(bounding_radius_adjust);

        }//SetUp


        /// <summary>
        /// Runs once per frame in two phases: first it spawns a volley if the timer has run out and
        /// fire is requested, otherwise it counts the timer down; then it advances every live shot.
        /// </summary>
        public void UpdateFire(GameTime gameTime)
        {
            int i;
            float elapsedTimeMsec = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Reset leaves FireTimer at exactly zero, which fails this strict test, so at least
            // one more frame passes before the next volley.
            if (FireTimer < TimeSpan.Zero && press_fire ==true)
            {
                FireTimer = TimeSpan.FromMilliseconds(fireFrequency);

                for (i = 0; i < maxFireShots; i++)
                {
                    // Free slots are taken in array order.
                    if (modelFire[i].active == false)
                    {
                        if (fireType == eFireEnemyType.Linear)
                        {
                            // A linear volley takes only the first free slot, plays its cue and
                            // breaks out, so it is one shot per volley.
                            modelFire[i].active = true;
                            modelFire[i].visible = true;
                            modelFire[i].State = (int)eEntityState.ACTIVE;
                            modelFire[i].Scale = 1f;
                            modelFire[i].alpha = 1f;
                            modelFire[i].CollisionType = CollisionType.BoundingSphere;

                            modelFire[i].Velocity = (launcherDirection) * fireVelocity;
                            // The shot starts fireOffset units ahead of the launcher along its
                            // direction of travel.
                            modelFire[i].Position = (launcherPosition) + (Vector3.Normalize(modelFire[i].Velocity) * fireOffset);
                            modelFire[i].RotationMatrix = Matrix.CreateRotationZ(modelFire[i]._rotationZ += fireSpinVel) * launcherRotationMatrix;

                            // The emitter is placed at the launcher and, when a target exists, the
                            // listener at the target, so the 3D cue is heard from the target's
                            // point of view.
                            audioEmitter.Position = launcherPosition;
                            if (target != null)
                                audioListener.Position = target.Position;
                            cue = soundBank.GetCue("Enemy_Shot_01");
                            cue.Apply3D(audioListener, audioEmitter);
                            cue.Play();
                            break;
                        }
                        else if (fireType == eFireEnemyType.Radial)
                        {
                            // A burst starts only when at least numPoints slots are free;
                            // otherwise continue skips every slot, so no partial burst is fired
                            // and the loop ends with nothing spawned.
                            if (radialShotsCounter == 0 && GetShotsNotActive() < radial.numPoints)
                                continue;

                            if (radialShotsCounter == 0)//init 
                            {
                                //calc deltaAngle
                                degrees_k_hor = 360 / radial.numPoints;
                                if (radial.scatteredMode)
                                    degrees_k_ver = (360 / radial.numPoints) * 2;
                                else
                                    degrees_k_ver = 360 / radial.numPoints;
                            }

                            // The sideways component is Left turned by yaw counter*degrees_k_hor,
                            // e.g. the third shot (counter 2) of a 20-point burst at 36 degrees,
                            // then put into the launcher's frame.
                            Vector3 TempVectLeft = Vector3.Normalize(Vector3.Transform(Vector3.Left,
                                                   Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(radialShotsCounter * degrees_k_hor), 0, 0)
                                 * launcherRotationMatrix)
                                 );

                            // The vertical component is Up turned by pitch counter*degrees_k_ver
                            // in the same way, so the burst sweeps both a horizontal and a
                            // vertical circle.
                            Vector3 TempVectForward = Vector3.Normalize(Vector3.Transform(Vector3.Up,
                                                      Matrix.CreateFromYawPitchRoll(0, MathHelper.ToRadians(radialShotsCounter * degrees_k_ver), 0) 
                                * launcherRotationMatrix)
                               );

                            if (radial.scatteredMode)
                            {
                                // Each component is scaled by a random integer from -factor up to
                                // factor-1 (Next excludes the upper bound), e.g. -10..9 for the
                                // default of 10.
                                TempVectLeft = TempVectLeft * rnd.Next(-1 * radial.scatteredModeFactor, radial.scatteredModeFactor);
                                TempVectForward = TempVectForward * rnd.Next(-1 * radial.scatteredModeFactor, radial.scatteredModeFactor);
                            }

                            
                            modelFire[i].active = true;
                            modelFire[i].visible = true;
                            modelFire[i].State = (int)eEntityState.ACTIVE;
                            modelFire[i].Scale = 1f;
                            modelFire[i].alpha = 1f;
                            modelFire[i].CollisionType = CollisionType.BoundingSphere;
                            // A target-oriented burst adds the launcher direction, so the ring
                            // becomes a cone; velocityRadialFactor (0.2 by default) controls how
                            // wide it spreads.
                            if (radial.targetOriented)
                                modelFire[i].Velocity = (launcherDirection)
                                                         + (TempVectLeft + TempVectForward) * radial.velocityRadialFactor;
                            else
                                modelFire[i].Velocity = (TempVectLeft + TempVectForward) * radial.velocityRadialFactor;
                            // Normalizing gives every radial shot the same speed, fireVelocity,
                            // whatever direction it takes.
                            modelFire[i].Velocity = Vector3.Normalize(modelFire[i].Velocity) * fireVelocity;
                            // A radial shot starts one unit out from the launcher, ignoring
                            // fireOffset.
                            modelFire[i].Position = (launcherPosition) + Vector3.Normalize(modelFire[i].Velocity);
                            // A random start angle from 0 to 358 degrees keeps the shots in a
                            // burst from spinning in step.
                            modelFire[i]._rotationZ = MathHelper.ToRadians(rnd.Next(0, 359));

                            radialShotsCounter++;
                            // Once numPoints shots are placed, the burst cue plays once and the
                            // loop stops.
                            if (radialShotsCounter >= radial.numPoints)
                            {
                                 audioEmitter.Position = launcherPosition;
                                 if (target != null)
                                     audioListener.Position = target.Position;
                                cue = soundBank.GetCue("Enemy_Shot_02");
                                cue.Apply3D(audioListener, audioEmitter);
                                cue.Play();
                                break;
                            }
                            
                           

                        }

                    }//if model fire not active

                }//for each model fire

                // Clearing the counter here means the next volley always starts a fresh burst.
                radialShotsCounter = 0;//reset radial counter

            }
            else
            {
                FireTimer -= gameTime.ElapsedGameTime;
            }



            /*** Update Fire Particles ***/
            for (i = 0; i < maxFireShots; i++)
            {
                if (modelFire[i].active == true)
                {
                    // Velocity is added once per frame and is not scaled by elapsed time, so a
                    // shot's speed depends on the frame rate.
                    modelFire[i].Position = modelFire[i].Position + modelFire[i].Velocity;

                    if (fireScalingFactor > 0f)
                    {
                        modelFire[i].Scale += (fireScalingFactor * elapsedTimeMsec);
                    }

                    // Rotation is the launcher's current orientation times the accumulated spin,
                    // so live shots turn when the launcher turns.
                    modelFire[i].RotationMatrix = launcherRotationMatrix *
                                                  Matrix.CreateRotationZ(modelFire[i]._rotationZ += elapsedTimeMsec * fireSpinVel);

                    // Past max range the shot fades by 0.0035 alpha per ms, so from full alpha it
                    // is gone after about 286 ms, and its slot is then freed.
                    if (Vector3.Distance(modelFire[i].Position, launcherPosition) > fireShotMaxDistance)
                    {
                        modelFire[i].alpha -= (0.0035f * elapsedTimeMsec);
                        if (modelFire[i].alpha <= 0)
                        {
                            modelFire[i].active = false;
                            modelFire[i].State = (int)eEntityState.NOT_ACTIVE;
                        }
                        
                    }//fire shot travel to much - disable

                }//for each fire model
            }

            
        }//FireEnemy - Update


        /// <summary>
        /// Only requests fire; spawning still needs UpdateFire. Once the activation timer goes
        /// negative, each frame checks line of sight and either aims at the target or holds fire.
        /// The window closes when the timer passes -duration and is then reloaded with the pause,
        /// e.g. 3000 ms of firing then 2000 ms of rest.
        /// </summary>
        public void UpdateTimedShot(GameTime gameTime, List<BaseModel> object_obstacles)
        {

            if (target == null)
                return ;

            fireActivationTimer -= gameTime.ElapsedGameTime;
            if (fireActivationTimer < TimeSpan.Zero)
            {
                bool blocked = false;
                // The ray runs from the launcher toward the target.
                Ray LOSRay = new Ray(launcherPosition, Vector3.Normalize(target.Position - launcherPosition));
                if (object_obstacles !=null && object_obstacles.Count > 0)
                    for (int i = 0; i < object_obstacles.Count; i++)
                    {
                        for (int j = 0; j < object_obstacles[i].GetModel().Meshes.Count; j++)
                        {

                            // Intersects returns a nullable distance; a miss gives null, which
                            // compares false, so only a sphere hit nearer than the target counts
                            // as a block.
                            if (LOSRay.Intersects(object_obstacles[i].GetBoundingSphere(j)) < Vector3.Distance(launcherPosition, target.Position))
                            {
                                blocked = true;
                                break;
                            }

                        }

                        if (blocked)
                            break;

                    }

                if (!blocked)
                {
                    // Runs every frame of the window: the shots are forced to offset 0, scaling 0
                    // and hit power 1, and the radius factor is reapplied to every pooled model.
                    SetUp(fireFrequency, fireVelocity, fireBoundingRadiusAdjust, 0, 0, fireSpinVel, 1);
                    // Keeps the launcher position set earlier and only turns the direction toward
                    // the target.
                    Shot(Vector3.Normalize(target.Position - launcherPosition));
                }
                else
                {
                    // When the view is blocked, fire stops and FireTimer goes back to zero, which
                    // delays the next volley.
                    Reset();
                }

                if (fireActivationTimer < -TimeSpan.FromMilliseconds(fireDuration_msec))
                {
                    fireActivationTimer = TimeSpan.FromMilliseconds(firePause_msec);
                    Reset();//turn off monitor
                }


            }//timer


        }//UpdateTimedShot


        /// <summary>
        /// Draws with additive blending (SourceAlpha, One) and with depth testing but no depth
        /// writes, so shots glow and don't hide one another. Blending, alpha test and depth writes
        /// are set back afterwards; cull mode and depth testing are left as set here.
        /// </summary>
        public void Draw(float aspect_ratio, Matrix view, Matrix projection, GraphicsDevice graphicsDevice)
        {

            // Draw Fire Shots
            graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            graphicsDevice.RenderState.AlphaBlendEnable = true;
            graphicsDevice.RenderState.AlphaTestEnable = true;
            graphicsDevice.RenderState.DepthBufferWriteEnable = false;
            graphicsDevice.RenderState.DepthBufferEnable = true;
            graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphicsDevice.RenderState.DestinationBlend = Blend.One;

            for (int i = 0; i < maxFireShots; i++)
            {
                if (modelFire[i].active == true)
                {
                    modelFire[i].Draw(aspect_ratio, view, projection);
                }

            }//for each model fire

            graphicsDevice.RenderState.AlphaBlendEnable = false;
            graphicsDevice.RenderState.AlphaTestEnable = false;
            graphicsDevice.RenderState.SourceBlend = Blend.One;
            graphicsDevice.RenderState.DestinationBlend = Blend.Zero;
            graphicsDevice.RenderState.DepthBufferWriteEnable = true;

        }//Draw

        /// <summary>
        /// Tests live shots in array order and returns true at the first hit, so at most one shot
        /// is consumed per call; the hit shot is deactivated and handed back through shot_collide.
        /// Only sphere tests are done, so a BoundingBox request always returns false with
        /// shot_collide null.
        /// </summary>
        public bool CollisionTest(BaseModel model_test, CollisionType model_bounding, ref BaseModel shot_collide)
        {

            for (int i = 0; i < maxFireShots; i++)
            {
                if (modelFire[i].active == true)
                {
                    switch (model_bounding) {
                        case CollisionType.BoundingBox:
                            break;

                        case CollisionType.BoundingSphere:
                            if (fireCollisionTest.Check_BS_BS(modelFire[i], model_test))
                            {
                                modelFire[i].active = false;
                                modelFire[i].State = (int)eEntityState.NOT_ACTIVE;
                                shot_collide = modelFire[i];
                                return true;
                            }
                            break;

                    }//switch model bounding
                }
            }//for each shot

           //nothing found
           shot_collide = null;
           return false;

        }//CollisionTest

        /** Turn Off Collided Shots **/
        public void SetOffShotsCollided()
        {
            for (int i = 0; i < maxFireShots; i++)
            {
                if (modelFire[i].active == true && modelFire[i].CollisionData.bCollisionDetected == true)
                {
                    modelFire[i].active = false;
                    modelFire[i].State = (int)eEntityState.NOT_ACTIVE;
                }

            }//for each shot
            
        }//SetOffShotsCollided

        /// <summary>
        /// Sets both where and which way the next volley leaves, and requests fire.
        /// </summary>
        public void Shot(Vector3 launcher_position, Vector3 launcher_direction)
        {
            launcherPosition = launcher_position;
            launcherDirection = launcher_direction;
            press_fire = true;

        }//Shot
        /// <summary>
        /// Changes only the direction; the volley leaves from the last LauncherPosition.
        /// </summary>
        public void Shot(Vector3 launcher_direction)
        {
            launcherDirection = launcher_direction;
            press_fire = true;

        }//Shot

        /// <summary>
        /// Stops further volleys; shots already in flight keep moving.
        /// </summary>
        public void Reset()
        {
            press_fire = false;
            FireTimer = TimeSpan.Zero;
        }//Reset

        /// <summary>
        /// Applies one radius factor to every pooled shot.
        /// </summary>
        public void SetBoundingSphereRadiusAdjust(float factor)
        {
            for (int i = 0; i < maxFireShots; i++)
            {
                modelFire[i].BoundingSphereRadiusAdjust = factor;
            }

        }//SetBoundingSphereRadiusAdjust

        /** Properties ***/
        public double Frequency
        {
            get { return fireFrequency; }
            set { fireFrequency = value; }
        }//Frequency

        public float Velocity
        {
            get { return fireVelocity; }
            set { fireVelocity = value; }
        }//Velocity

        public float MaxDistance
        {
            get { return fireShotMaxDistance; }
            set { fireShotMaxDistance = value; }
        }//MaxDistance

        public float LauncherNoiseFactor
        {
            get { return launcherNoiseFactor; }
            set { launcherNoiseFactor = value; }
        }//LauncherNoiseFactor

        public double ActivationDuration
        {
            get { return fireDuration_msec; }
            set { fireDuration_msec = value; }
        }//ActivationDuration

        public double ActivationPause
        {
            get { return firePause_msec; }
            set { firePause_msec = value; }
        }//ActivationPause

        public BaseModel Target
        {
            get { return target; }
            set { target = value; }
        }//Target

        public Vector3 LauncherPosition
        {
            get { return launcherPosition; }
            set { launcherPosition = value; }
        }//LauncherPosition

        public Matrix LauncherRotationMatrix
        {
            get { return launcherRotationMatrix; }
            set { launcherRotationMatrix = value; }
        }//LauncherRotationMatrix

        public eFireEnemyType FireType
        {
            get { return fireType; }
            set { fireType = value; }
        }//FireType

        /// <summary>
        /// Linear count over the whole pool.
        /// </summary>
        public int GetShotsActive()
        {
            int ct = 0;

            for (int i = 0; i < maxFireShots; i++)
            {
                if (modelFire[i].active == true)
                    ct++;
            }

            return ct;

        }//GetShotsActive()

        /// <summary>
        /// Used by radial fire to check that a whole burst fits in the pool.
        /// </summary>
        private int GetShotsNotActive()
        {
            int ct = 0;

            for (int i = 0; i < maxFireShots; i++)
            {
                if (modelFire[i].active == false)
                    ct++;
            }

            return ct;

        }//GetShotsNotActive()

        /// <summary>
        /// The setter clamps to 1..1000, e.g. 0 becomes 1; the constructor and SetUp assign the
        /// field directly without clamping.
        /// </summary>
        public int HitPower
        {
            get { return fireHitPower; }
            set { fireHitPower = (int)MathHelper.Clamp(value, 1, 1000); }
        }//HitPower

    }//classFireEnemy

    /// <summary>
    /// Per-model record of the last collision: a hit flag, the position and velocity before
    /// contact, the last object hit and per-mesh arrays.
    /// </summary>
    public struct CollisionData
    {
        public const int MaxCollideMeshes = 64;//for each model, there is a max of x meshes - x CollisionData lasts per frame

        public bool bCollisionDetected;
        public Vector3 posBeforeCollide;
        public Vector3 velBeforeCollide;

        public BaseModel LastobjCollide;
        public int[] LastobjCollideMeshIndex;
        public bool[] MeshCollide;

        /// <summary>
        /// Clears only the hit flag and the saved position and velocity; the last object and the
        /// mesh arrays keep their values.
        /// </summary>
        public void Reset()
        {
            bCollisionDetected = false;
            posBeforeCollide = Vector3.Zero;
            velBeforeCollide = Vector3.Zero;
        }
    }//struct CollisionData
}
