/*
 * Runs one falling object that appears at a random point 4000 units from the origin and moves
 * toward the planetoid core while fading in, spinning, and showing a blinking viewfinder marker on
 * the same ray. A Zolla explodes when it touches the planetoid. A FallMine stops there, blinks an
 * alert for five seconds, then bursts into radial shots aimed back at its spawn point. Either type
 * can also be shot down to zero energy through Hit. Start arms the object, Update advances its
 * model's State machine each frame, and Draw renders it and finishes by testing the planetoid
 * bounding spheres. Draw stores that collision result in fields the next Update reads, so contact
 * is acted on one frame after it is detected.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using static Orbitroid.Utils;

namespace Orbitroid {
    class FallObject {
        /// <summary>
        /// Length in ms of one blink cycle for the viewfinder and the mine alert: dim for the last
        /// 150 ms of each cycle, bright for the rest.
        /// </summary>
        private const double viewFinderBlinkInterval=500.0;
        
        /// <summary>
        /// Used only in Start, to pick whole-degree spawn angles and the initial spin angles.
        /// </summary>
        private Random random = new Random();
        
        private GraphicsDevice graphicsDevice     = null;
        private BoundingSphereRenderer bsr        = null;
        private Game gameObj;
        private ContentManager contentManager     = null;
        /// <summary>
        /// The falling object itself; its State field drives Update: 0 idle, 1 falling, 2 mine
        /// countdown, 3 mine detonation, 4 kill step, 5 waiting for the explosion timer and any
        /// mine shots to finish.
        /// </summary>
        private BaseModel model                   = null;
        private Utils.eDrawMethod drawMethod      = Utils.eDrawMethod.BasicEffect;
        private Vector4 lightColor                = new Vector4();
        private Vector4 ambientLightColor         = new Vector4();
        /// <summary>
        /// Together with shininess these are only read by the NormalMap draw path and stay zero
        /// until SetNormalMapParam is called.
        /// </summary>
        private float shininess                   = 0.0f;
        private float specularPower               = 0.0f;
        /// <summary>
        /// The obstacle list handed in by the caller; element 0 is taken as the planetoid, and the
        /// mantle and core are looked up in it by asset name.
        /// </summary>
        private List<BaseModel> listobjectObstacles = null;
        /// <summary>
        /// Marker placed on the spawn ray at radius 750; it fades in and then blinks while the
        /// object is live.
        /// </summary>
        private BaseModel targetViewfinder          = null;
        /// <summary>
        /// Blinks at the mine's position during the FallMine countdown in state 2 and is drawn only
        /// for that type.
        /// </summary>
        private BaseModel mineExplosionAlert        = null;
        /// <summary>
        /// Remaining hit points, lowered by Hit; once it reaches 0 the object jumps to the kill
        /// step.
        /// </summary>
        public  int energy;
        /// <summary>
        /// Set by Start; scales the fade-in speed of the main model so faster objects become opaque
        /// sooner.
        /// </summary>
        private float velocityFactor                = 0.0f;
        private eFallObjectType type;
        private BaseModel planetoide                = null;
        private BaseModel planetoideMantle          = null;
        private BaseModel planetoideCore            = null;
        private Collisions collision                = null;
        private Collisions fireCollisionTest        = null;
        /// <summary>
        /// Explosion countdown set to 800 ms (Zolla contact or shot down) or 1000 ms (mine
        /// detonation); state 5 waits for it to run out.
        /// </summary>
        private TimeSpan   timerExplosion;
        private FireEnemy  fallMineFire             = null;
        /// <summary>
        /// True from mine detonation until the explosion timer ends, or until Hit cancels it; while
        /// true, state 5 keeps firing.
        /// </summary>
        bool fallMineFireActive                     = false;
        /// <summary>
        /// Copy of the object left at the spawn point; in state 5 the mine's radial shots use it as
        /// their target.
        /// </summary>
        private BaseModel origin_target             = null;
        public  Matrix   explosionRotationMatrix;
        /// <summary>
        /// Set in state 4 and cleared by Start; while true, Hit does nothing and the planetoid
        /// collision test reports no contact.
        /// </summary>
        private bool killed                         = false;
        private SoundBank soundBank                 = null;
        private Cue cueWhoosh;
        private AudioListener audioListener;
        private AudioEmitter audioEmitter;
        /// <summary>
        /// Its position is the listener position for the 3D whoosh sound.
        /// </summary>
        private BaseModel player                    = null;

        /// <summary>
        /// When false, Update and Draw return at once; state 5 clears it only after the explosion
        /// and all mine shots are over.
        /// </summary>
        public bool active;
        /// <summary>
        /// Written by Draw's collision test and read by the next Update; -1 means no active
        /// colliding planetoid mesh was found.
        /// </summary>
        private int  planetoideMeshHit;
        private bool planetoideCollisionDetect;
        
        /// <summary>
        /// Requires a non-empty obstacle list whose first entry is the planetoid; List.Find yields
        /// null for the mantle or core if no entry has that asset name. The model and viewfinder
        /// start inactive and fully transparent, so nothing shows until Start.
        /// </summary>
        public FallObject(Game game, ContentManager content_manager,
         String asset_name, eFallObjectType fall_object_type,  int energy_max,
         List<BaseModel> object_obstacles, GraphicsDevice graphics_device, BoundingSphereRenderer bounding_sphere_renderer,
         BaseModel model_player, SoundBank sound_bank) {            

            graphicsDevice     = graphics_device;
            bsr                = bounding_sphere_renderer;
            gameObj            = game;
            contentManager     = content_manager;
            soundBank          = sound_bank;
            cueWhoosh          = null;
            audioListener      = new AudioListener();
            audioEmitter       = new AudioEmitter();
            drawMethod         = Utils.eDrawMethod.BasicEffect;
            listobjectObstacles = object_obstacles;
            energy             = energy_max;
            type               = fall_object_type;
            killed             = false;
            player             = model_player;

            active = false;
            model   = new BaseModel(game, content_manager, asset_name, bsr, null, null);
            model.active = false;
            model.alpha  = 0;
            model.CollisionType = CollisionType.BoundingSphere;
            // Loads the same asset as the main model, though this class only uses its Position.
            origin_target = new BaseModel(game, content_manager, asset_name, bsr, null, null);
            
            targetViewfinder = new BaseModel(game, content_manager, "Target_Fall_Object", bsr, null, null);
            targetViewfinder.active = false;
            targetViewfinder.Scale  = 0.5f;
            targetViewfinder.alpha  = 0;
            targetViewfinder.State  = 0;
            // Primes the blink countdown with a full interval so the first blink cycle has its
            // full length.
            targetViewfinder.timer  = TimeSpan.FromMilliseconds(viewFinderBlinkInterval);
            targetViewfinder.CollisionType = CollisionType.None;
            
            mineExplosionAlert = new BaseModel(game, content_manager, "Explosion_Alert", bsr, null, null);
            mineExplosionAlert.active = false;
            // Starting at zero makes the first state-2 frame drive the timer negative, which
            // resets it to a full blink interval.
            mineExplosionAlert.timer  = TimeSpan.Zero;
            mineExplosionAlert.CollisionType = CollisionType.None;
            
            // The mine's shots are configured here but are only fired in state 5 after a FallMine
            // detonates.
            fallMineFire = new FireEnemy(game, content_manager, graphics_device,
             "Ufo_Shot_03",
             bsr, null, null, soundBank);
            fallMineFire.ActivationDuration = 1000.0;
            fallMineFire.ActivationPause    =    0.0;
            fallMineFire.SetUp(1000.0, // shot frequency (ms)
             4.0f, // shot velocity
             1.0f, // shot bounding radius adjust
             0.0f, // shot offset from the launcher
             0.0f, // shot scaling
             0.008f, // shot spin velocity
             1); // shot hit power
            fallMineFireActive = false;
            // The three lookups must run after listobjectObstacles is set; Start repeats the core
            // lookup by name.
            planetoide          = listobjectObstacles[0];
            planetoideMantle    = listobjectObstacles.Find(o => o.GetAssetName() == "Planetoide_mantle");
            planetoideCore      = listobjectObstacles.Find(o => o.GetAssetName() == "Planetoide_core");
            
            collision           = new Collisions();
            fireCollisionTest   = new Collisions();

            planetoideMeshHit                     = -1;
            planetoideCollisionDetect                 = false;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// When disposing, releases the owned models, the fire launcher and the whoosh cue.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                bsr = null;
                if (model != null) {
                  model.Dispose();
                  model = null;
                }
                // Clears the same list object passed to the constructor, so every holder of that
                // list sees it emptied.
                if (listobjectObstacles != null) {
                  listobjectObstacles.Clear();
                  listobjectObstacles = null;
                }
                if (targetViewfinder != null) {
                  targetViewfinder.Dispose();
                }
                if (mineExplosionAlert != null) {
                    mineExplosionAlert.Dispose();
                }
                collision           = null;
                if (fallMineFire != null) {
                    fallMineFire.Dispose();
                    fallMineFire = null;
                }
                if (origin_target != null) {
                    origin_target.Dispose();
                    origin_target = null;
                }
                if (cueWhoosh != null) {
                    cueWhoosh.Dispose();
                }
                audioListener       = null;
                audioEmitter        = null;
                fireCollisionTest   = null;
            }
        }

        /// <summary>
        /// Advances one frame while active. The out value is the planetoid mesh index found by the
        /// previous Draw, or -1 when inactive or when no mesh matched.
        /// </summary>
        public void Update(GameTime gameTime, out int planetoide_mesh_hit) {
            planetoide_mesh_hit = -1;
            
            if (!active) {
               return;
            }
            // Elapsed milliseconds; velocities and rates below are per millisecond. For example, a
            // speed of 0.2 at a 16 ms frame moves 3.2 units.
            float dt = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Runs in every state, so shots already in flight keep moving after the mine model is
            // hidden.
            fallMineFire.UpdateFire(gameTime);
            
            switch(model.State) {
             case 1:
               // Start points Velocity from the core out to the spawn point, so subtracting it
               // moves the object toward the core.
               model.Position -= model.Velocity*dt;
               // A Zolla goes straight to the kill step with an 800 ms explosion and never passes
               // through states 2 or 3.
               if (type == eFallObjectType.Zolla &&
                   planetoideCollisionDetect) {
                   model.State         = 4;
                   timerExplosion   = TimeSpan.FromMilliseconds(800);
                   soundBank.PlayCue("Fall_Explosion");
               }
               
               // A FallMine that touches the planetoid shows the alert and starts a 5000 ms
               // countdown. Any other type stays in state 1 until Hit finishes it.
               if (type == eFallObjectType.FallMine) {
                 if (planetoideCollisionDetect) {
                     mineExplosionAlert.active = true;
                     model.timer  = TimeSpan.FromMilliseconds(5000);
                     model.State += 1;
                 }
               }
               break;

             // Position is not updated in this state, so the mine sits where it made contact.
             case 2:// counter
               if (type == eFallObjectType.FallMine) {
                 model.timer -= gameTime.ElapsedGameTime;
                 mineExplosionAlert.Update();
                 targetViewfinder.Active = false; 

                 double blinkInterval = viewFinderBlinkInterval; // ms (0.5 sec)
                 mineExplosionAlert.Position = model.Position;
                 // The alert copies the viewfinder's orientation.
                 mineExplosionAlert.RotationMatrix = targetViewfinder.RotationMatrix;
                 mineExplosionAlert.timer    -= gameTime.ElapsedGameTime;
                 // Milliseconds is the millisecond component of the TimeSpan; the timer stays
                 // under one second here, so it equals the time left. From 500 the alert is bright
                 // down to 151, dim from 149 to 1, and reset once the value reaches 0 or goes
                 // negative. At exactly 150 neither branch runs and alpha keeps its previous
                 // value.
                 if (mineExplosionAlert.timer.Milliseconds > 0 && 
                     mineExplosionAlert.timer.Milliseconds < 150) {
                     mineExplosionAlert.alpha = 0.1f;
                 }
                 if (mineExplosionAlert.timer.Milliseconds > 150 && 
                     mineExplosionAlert.timer.Milliseconds < blinkInterval ) {
                     mineExplosionAlert.alpha = 1.0f;
                 }
                 if (mineExplosionAlert.timer.Milliseconds <= 0) {
                     mineExplosionAlert.timer = TimeSpan.FromMilliseconds(blinkInterval);
                 }
                 // After the 5 seconds run out, the next frame takes the detonation step.
                 if (model.timer <= TimeSpan.Zero) {
                    model.State  += 1;
                 }
               }
               break;

            // Lasts one frame: it makes one more movement step, starts a 1000 ms explosion and
            // arms the radial fire. In this file only the FallMine path reaches this state.
            case 3:
            
               model.Position -= model.Velocity*dt;
               model.State         = 4;
               timerExplosion   = TimeSpan.FromMilliseconds(1000);
               soundBank.PlayCue("Fall_Mine_Explosion");

               if (type == eFallObjectType.FallMine) {
                   fallMineFire.FireType = eFireEnemyType.Radial;
                   fallMineFire.radial.numPoints = 12;
                   fallMineFire.radial.velocityRadialFactor = 0.1f;
                   fallMineFire.radial.scatteredMode = true;
                   fallMineFire.radial.scatteredModeFactor = 5;
                   fallMineFire.radial.targetOriented = true;
                   // Launcher orientation is reset before the burst starts firing in state 5.
                   fallMineFire.LauncherRotationMatrix = Matrix.Identity;
                   fallMineFireActive = true;
               }
               break;

            // Single-frame kill step shared by every explosion path. It hides the model and both
            // markers and clears the collision fields so no stale contact is reported.
            case 4: 
               killed                                = true;
               model.active                          = false;
               targetViewfinder.active               = false;
               mineExplosionAlert.active             = false;
               planetoideMeshHit                  = -1;
               planetoideCollisionDetect             = false;
               model.State += 1;
               break;

            // While the explosion timer runs and the fire is armed, Shot is called every frame
            // from the mine's position, with the fall direction and origin_target as the target.
            case 5:
               if (fallMineFireActive) {
                   if (timerExplosion > TimeSpan.Zero) {
                       fallMineFire.Target                   = origin_target;
                       fallMineFire.LauncherPosition         = model.Position;
                       fallMineFire.Shot(model.Position, Vector3.Normalize(model.Velocity)*1.0f);
                   }
                   else {
                       // When the timer expires, the launcher is reset and disarmed; Hit can also
                       // disarm it earlier.
                       fallMineFire.Reset();
                       fallMineFireActive = false;
                   }
               }

               // The object goes idle only after the timer has expired and no shot is still
               // active, so fire updates keep running until the last shot ends.
               if (timerExplosion <= TimeSpan.Zero &&    
                   fallMineFire.GetShotsActive() == 0) {    
                   active                          = false; 
                   model.State = 0; // ready 
                   timerExplosion = TimeSpan.Zero;
               }
               break;

            case 0: // wait                
               break;
            }
            planetoide_mesh_hit = planetoideMeshHit;
            
            // Counted down after the switch, so a timer set this frame already loses this frame's
            // time. An 800 ms explosion at 16 ms frames lasts about 50 frames.
            if (timerExplosion > TimeSpan.Zero) {
               timerExplosion -= gameTime.ElapsedGameTime;
            }

            #region Target (View Finder) Fade-In And Blinking.
            // State 0 leaves the marker alone. State 1 raises alpha by 0.001 per ms, taking about
            // 1000 ms from 0 to 1. State 2 then blinks on the same 500 ms cycle as the mine alert.
            if (targetViewfinder.active) {
              switch(targetViewfinder.State) {
              case 0:// appear
                break;
              case 1:
                if (targetViewfinder.alpha < 1) {
                  targetViewfinder.alpha += 0.001f * dt;
                }
                else {
                  targetViewfinder.alpha  = 1;
                  targetViewfinder.State += 1;
                }
                break;
              case 2:// counter
                targetViewfinder.timer -= gameTime.ElapsedGameTime;
                double blinkInterval = viewFinderBlinkInterval;
                if (targetViewfinder.timer.Milliseconds > 0 && 
                    targetViewfinder.timer.Milliseconds < 150) {
                  targetViewfinder.alpha = 0.1f;
                }
                if (targetViewfinder.timer.Milliseconds > 150 && 
                    targetViewfinder.timer.Milliseconds < blinkInterval ) {
                  targetViewfinder.alpha = 1.0f;
                }
                if (targetViewfinder.timer.Milliseconds <= 0) {
                  targetViewfinder.timer = TimeSpan.FromMilliseconds(blinkInterval);
                }
                break;
              }
            }
            #endregion

            #region Main Model Fade-In.
            // Fade rate grows with velocityFactor. At 0.15 and a 16 ms frame, alpha gains 0.00096
            // per frame and reaches 1 after about 16.7 s; a factor of 0.3 halves that time.
            if (model.alpha < 1.0f) {
              model.alpha += 0.00006f * velocityFactor / 0.15f * dt;
            }
            else {
              model.alpha = 1.0f;
            }
            #endregion
            #region Main Model Rotation.
            // Euler angles build up per ms from the spin rates set in Start; Y's rate is 0, so the
            // object turns only about X and Z.
            if (model.active) {
              model._rotationX += dt * model._velocity_rotation.X;
              model._rotationY += dt * model._velocity_rotation.Y;
              model._rotationZ += dt * model._velocity_rotation.Z;
              model.RotationMatrix = Matrix.CreateRotationX(model._rotationX) * Matrix.CreateRotationY(model._rotationY) * Matrix.CreateRotationZ(model._rotationZ);
            }
            if (targetViewfinder.active) {
                // The -= inside the call advances _rotationZ by 0.05 degrees per ms (50 degrees
                // per second) as it builds the matrix: pitch -90 to lay the marker flat, then the
                // spawn quaternion to orient it along the spawn ray.
                targetViewfinder._rotation_matrix = Matrix.CreateFromYawPitchRoll(0, 
                     MathHelper.ToRadians(-90), MathHelper.ToRadians(targetViewfinder._rotationZ -= dt * 0.05f));
                targetViewfinder._rotation_matrix *= Matrix.CreateFromQuaternion(targetViewfinder._quaternion);
            }
            #endregion

            // Within 2000 units of the player, the first frame creates and plays the whoosh cue
            // and later frames only update its 3D positions. Out of range, the cue keeps the last
            // positions applied.
            if (Vector3.Distance(model.Position, player.Position) < 2000) {
                if (cueWhoosh == null) {
                    audioListener.Position       = player.Position;
                    audioEmitter.Position        = model.Position;
                    cueWhoosh = soundBank.GetCue("Fall_Whoosh");
                    cueWhoosh.Apply3D(audioListener, audioEmitter);
                    cueWhoosh.Play();
                }
                else {
                    audioListener.Position       = player.Position;
                    audioEmitter.Position        = model.Position;
                    cueWhoosh.Apply3D(audioListener, audioEmitter);
                }
            }          
        }

        /// <summary>
        /// Renders the shots, the model (using the chosen draw method) and the markers. It must be
        /// called each frame because its last step is the planetoid collision test that the next
        /// Update depends on.
        /// </summary>
        public void Draw(Matrix view, Matrix projection, Vector3 light_pos) {
            if (!active) {
               return;
            }
            
            fallMineFire.Draw(graphicsDevice.Viewport.AspectRatio, view, projection, graphicsDevice);
            
            // Cleared first and rewritten by the collision test at the end of this method.
            planetoideMeshHit                      = -1;
            if (model.active) {
                switch(drawMethod) {
                 case eDrawMethod.NormalMap:
                   Matrix inverse_transpose;
            
                   NormalMapEffectParam param;
                   param.view             = view;
                   param.projection       = projection;
                   param.lightColor       = lightColor;
                   param.lightPosition    = light_pos;
                   param.shininess        = shininess;
                   param.specularPower    = specularPower;
                   param.ambientLightColor = ambientLightColor;
                   param.outAlpha          = model.alpha;
                
                   NormalMap.Draw(model, param, out inverse_transpose, graphicsDevice, bsr); 
                   break;
          
                 case eDrawMethod.Additive:
                   // Additive blending (source alpha onto the destination) with depth testing but
                   // no depth writes; afterwards blending is turned off and depth writes are
                   // restored for later draws.
                   graphicsDevice.RenderState.CullMode                            = CullMode.CullCounterClockwiseFace;  // enable alpha blending
                   graphicsDevice.RenderState.AlphaBlendEnable                    = true;
                   graphicsDevice.RenderState.AlphaTestEnable                     = true;
                   graphicsDevice.RenderState.DepthBufferWriteEnable              = false;
                   graphicsDevice.RenderState.DepthBufferEnable                   = true;
                   graphicsDevice.RenderState.SourceBlend                         = Blend.SourceAlpha;
                   graphicsDevice.RenderState.DestinationBlend                    = Blend.One;
            
                   model.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);
            
                   graphicsDevice.RenderState.AlphaBlendEnable                 = false;
                   graphicsDevice.RenderState.AlphaTestEnable                  = false;
                   graphicsDevice.RenderState.SourceBlend                      = Blend.One;
                   graphicsDevice.RenderState.DestinationBlend                 = Blend.Zero;

                   graphicsDevice.RenderState.DepthBufferWriteEnable             = true;
                   break;

                  case eDrawMethod.BasicEffect:
                   model.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);
                   break;
                }
            }            

            // Drawn additively without depth writes, so the translucent marker does not hide
            // objects drawn after it.
            if (targetViewfinder.active) {
              graphicsDevice.RenderState.CullMode                 = CullMode.CullCounterClockwiseFace;  // enable alpha blending
              graphicsDevice.RenderState.AlphaBlendEnable         = true;
              graphicsDevice.RenderState.AlphaTestEnable          = true;
              graphicsDevice.RenderState.DepthBufferWriteEnable   = false;
              graphicsDevice.RenderState.DepthBufferEnable        = true;
              graphicsDevice.RenderState.SourceBlend              = Blend.SourceAlpha;
              graphicsDevice.RenderState.DestinationBlend         = Blend.One;
            
              targetViewfinder.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

              graphicsDevice.RenderState.CullMode                 = CullMode.CullCounterClockwiseFace;  
              graphicsDevice.RenderState.AlphaBlendEnable         = false;
              graphicsDevice.RenderState.AlphaTestEnable          = false;
              graphicsDevice.RenderState.SourceBlend              = Blend.One;
              graphicsDevice.RenderState.DestinationBlend         = Blend.Zero;

              graphicsDevice.RenderState.DepthBufferWriteEnable   = true;
              graphicsDevice.RenderState.DepthBufferEnable        = true;
            }

            // The alert is drawn only for a FallMine, even though it is also activated in the
            // shared blink code.
            if (mineExplosionAlert.active && type == eFallObjectType.FallMine) {
              graphicsDevice.RenderState.CullMode                 = CullMode.CullCounterClockwiseFace;  // enable alpha blending
              graphicsDevice.RenderState.AlphaBlendEnable         = true;
              graphicsDevice.RenderState.AlphaTestEnable          = true;
              graphicsDevice.RenderState.DepthBufferWriteEnable   = false;
              graphicsDevice.RenderState.DepthBufferEnable        = true;
              graphicsDevice.RenderState.SourceBlend              = Blend.SourceAlpha;
              graphicsDevice.RenderState.DestinationBlend         = Blend.One;
            
              mineExplosionAlert.Draw(graphicsDevice.Viewport.AspectRatio, view, projection);

              graphicsDevice.RenderState.CullMode                 = CullMode.CullCounterClockwiseFace; 
              graphicsDevice.RenderState.AlphaBlendEnable         = false;
              graphicsDevice.RenderState.AlphaTestEnable          = false;
              graphicsDevice.RenderState.SourceBlend              = Blend.One;
              graphicsDevice.RenderState.DestinationBlend         = Blend.Zero;

              graphicsDevice.RenderState.DepthBufferWriteEnable   = true;
              graphicsDevice.RenderState.DepthBufferEnable        = true;
            }
            
            // Runs even while the model is hidden; CheckPlanetoideCollision then returns false
            // once killed is set.
            planetoideCollisionDetect = CheckPlanetoideCollision(out planetoideMeshHit);
        }

        /// <summary>
        /// Resets every state for a new fall. velocity_factor sets the speed toward the core and
        /// the fade-in rate; rotation_velocity_factor sets the spin rate about X and Z.
        /// </summary>
        public void Start(float velocity_factor, float rotation_velocity_factor) {
            active                          = true;
            model.active                    = true;
            model.visible                   = true;
            model.alpha                     = 0;
            model.State                     = 1;
            targetViewfinder.active         = true;
            targetViewfinder.Scale          = 0.5f;
            targetViewfinder.State          = 1;
            mineExplosionAlert.active       = false;
            killed                          = false;
            cueWhoosh                       = null;
            planetoideMeshHit               = -1;
            planetoideCollisionDetect       = false;
            fallMineFire.Reset();
            fallMineFireActive              = false;

            velocityFactor                  = velocity_factor;

            // Random.Next excludes its upper bound, so both angles are whole degrees from 0 to
            // 359.
            float roll=random.Next(0, 360);
            float yaw=random.Next(0, 360);
            Vector3 target_pos = new Vector3(0, 4000, 0);

            model._quaternion = Quaternion.Identity;
            model._quaternion *= Quaternion.CreateFromAxisAngle(new Vector3(0.0f, 0.0f, 1.0f), MathHelper.ToRadians(roll));
            model._quaternion *= Quaternion.CreateFromAxisAngle(new Vector3(1.0f, 0.0f, 0.0f), MathHelper.ToRadians(yaw));
            // Rotating (0,4000,0) puts the spawn point on a sphere of radius 4000 about the
            // origin; with roll = yaw = 0 it stays at (0,4000,0).
            target_pos   = Vector3.Transform(new Vector3(0, 4000, 0), Matrix.CreateFromQuaternion(model._quaternion));
            model.Position = target_pos;
            origin_target.Position = target_pos;
            
            BaseModel core  = listobjectObstacles.Find(o => o.GetAssetName() == "Planetoide_core");
            // Unit vector from the core to the spawn point times the factor. With the core at the
            // origin, a spawn of (0,4000,0) and a factor of 0.2, Velocity is (0,0.2,0). A
            // Planetoide_core entry must exist for this to work.
            model.Velocity = Vector3.Normalize(model.Position - core.Position) * velocity_factor;

            model._rotationX = MathHelper.ToRadians(random.Next(0, 360));
            model._rotationY = MathHelper.ToRadians(random.Next(0, 360));
            model._rotationZ = MathHelper.ToRadians(random.Next(0, 360));

            model._velocity_rotation.X = rotation_velocity_factor;
            model._velocity_rotation.Y = 0;
            model._velocity_rotation.Z = rotation_velocity_factor;

            // Uses the same roll and yaw as the model, so the marker lies on the same ray from the
            // origin at radius 750; with both angles 0 it sits at (0,750,0).
            targetViewfinder._quaternion = Quaternion.Identity;
            targetViewfinder._quaternion *= Quaternion.CreateFromAxisAngle(new Vector3(0.0f, 0.0f, 1.0f), MathHelper.ToRadians(roll));
            targetViewfinder._quaternion *= Quaternion.CreateFromAxisAngle(new Vector3(1.0f, 0.0f, 0.0f), MathHelper.ToRadians(yaw));
            target_pos = Vector3.Transform(new Vector3(0, 750, 0), Matrix.CreateFromQuaternion(targetViewfinder._quaternion));
            targetViewfinder.Position = target_pos;

            targetViewfinder._rotation_matrix = Matrix.CreateFromYawPitchRoll(0, 
            MathHelper.ToRadians(-90), 0);
            targetViewfinder._rotation_matrix *= Matrix.CreateFromQuaternion(targetViewfinder._quaternion);

            // A 90 degree X turn applied on top of the marker's orientation, kept public for
            // callers that draw the explosion.
            explosionRotationMatrix = Matrix.CreateRotationX(MathHelper.ToRadians(90)) * targetViewfinder._rotation_matrix;
        }

        /// <summary>
        /// Values used only when DrawMethod is NormalMap.
        /// </summary>
        public void SetNormalMapParam(Vector4 light_color, Vector4 ambient_color, float shine, float specular_power) {
            lightColor        = light_color;
            ambientLightColor = ambient_color;
            shininess         = shine;
            specularPower     = specular_power;
        }

        /// <summary>
        /// Tests the planetoid sphere first, then the mantle, then the core, and stops at the first
        /// hit. Only a planetoid hit reports a mesh index: the last index that is both active and
        /// colliding, or -1 if none is, while the result is still true.
        /// </summary>
        private bool CheckPlanetoideCollision(out int planetoide_mesh_hit) {
            planetoide_mesh_hit       = -1;
            if (killed) {
                return false;
            }
            if (collision.Check_BS_BS(model, planetoide)) {
                for(int i=0; i<planetoide.GetModel().Meshes.Count; ++i) {
                   if (planetoide.GetMeshActive(i) &&
                       planetoide.CollisionData.MeshCollide[i]) {
                       planetoide_mesh_hit = i;
                   }
                }
                return true;
            }
            if (collision.Check_BS_BS(model, planetoideMantle)) {
                return true;
            }
            if (collision.Check_BS_BS(model, planetoideCore)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks each active mine shot against model_test. The BoundingBox case tests nothing and
        /// so never reports a hit. The first shot whose sphere overlaps is deactivated and returned
        /// through shot_collide; on no hit, shot_collide is null and the result is false.
        /// </summary>
        public bool FireCollisionTest(BaseModel model_test, CollisionType model_bounding, ref BaseModel shot_collide) {
        // Check Shot Collision With Object 'model_test'
            for (int i=0; i < fallMineFire.maxFireShots; ++i) {
                if (fallMineFire.modelFire[i].Active) {
                    switch(model_bounding) {
                    case CollisionType.BoundingBox:
                    break;

                    case CollisionType.BoundingSphere:
                    if (fireCollisionTest.Check_BS_BS(fallMineFire.modelFire[i], model_test)) {
                        fallMineFire.modelFire[i].Active = false;
                        fallMineFire.modelFire[i].State  = 0;
                        shot_collide = fallMineFire.modelFire[i];
                        return true;
                    }
                    break;
                    }
                }
            }
            shot_collide = null;
            return false;
        }

        /// <summary>
        /// Applies one player shot. For example, energy 3 with a hit power of 2 drops to 1, and the
        /// next hit makes it -1, which is clamped to 0 and starts the 800 ms explosion. It also
        /// disarms any pending mine burst.
        /// </summary>
        public void Hit(Chacacter player) {
        // Collides With Player1 Shot
            if (killed) {
                return;
            }
            if (energy > 0) {
                energy -= player.FireHitPower;
            }
            if (energy <= 0) {
              energy         = 0;
              model.State         = 4;
              timerExplosion   = TimeSpan.FromMilliseconds(800);
              fallMineFireActive = false;
              soundBank.PlayCue("Fall_Explosion_Shot");
            }             
        }

        /// <summary>
        /// Selects the Draw path for the main model; it defaults to BasicEffect.
        /// </summary>
        public eDrawMethod DrawMethod {
            get {
                return drawMethod;
            }
            set {
                drawMethod = value;
            }
        }

        public BaseModel GetBaseModel() {
            return model;
        }
        
        public BaseModel GetTargetViewfinderModel() {
            return targetViewfinder;
        }

        public eFallObjectType GetObjectType() {
            return type;
        }
        
        public bool Killed {
          get { return killed; }
        }
        
        /// <summary>
        /// Positive while an explosion plays. It can end slightly below zero, because the last
        /// decrement is not clamped: 10 ms left with a 16 ms frame gives -6 ms.
        /// </summary>
        public TimeSpan GetTimerExplosion() {
         return timerExplosion;
        }
    }
}
