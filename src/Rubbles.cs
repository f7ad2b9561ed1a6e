/*
 * Manages a burst of up to ten tumbling debris models that fly out from one point, fade and can be
 * shot. Start places the first num_rubbles models around the spawn point and gives each a
 * velocity, spin and energy; it also restarts a hit-immunity timer. Update then moves and spins
 * each model, steps it through a fly, fade and reset sequence, and recomputes Active. Draw renders
 * the visible models with a normal-mapped effect, while Hitable, CollisionTest and Hit let callers
 * find an overlapping active piece and drain its energy until it vanishes. All state lives in
 * rubbleData, whose slots are reused on each Start.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace Orbitroid
{
    class Rubbles
    {
        /// <summary>
        /// Pool size: the array holds this many slots, and Start clamps its requested count to it.
        /// </summary>
        private const int maxRubbles = 10;
        
        /// <summary>
        /// Length of the immunity window set by Start; Hitable reports false until Update has
        /// counted it down and cleared it to zero.
        /// </summary>
        private const float hitable_after_msec = 900.0f;
        /// <summary>
        /// True while at least one started piece is active or visible; Update and Draw return at
        /// once when it is false.
        /// </summary>
        public bool Active = false;
        public struct RubbleData
        {
            public BaseModel model;
            /// <summary>
            /// Spawn point shared by every piece of one burst; state 0 measures travelled distance
            /// from here, not from each piece's offset start.
            /// </summary>
            public Vector3 origin;
            /// <summary>
            /// Hit points drained by Hit; zero means the piece has been destroyed and hidden.
            /// </summary>
            public int energy; 
            /// <summary>
            /// Counted down by Update while positive; Start sets it to zero.
            /// </summary>
            public TimeSpan timerExplosion;
        }
        public RubbleData[] rubbleData;

        private GraphicsDevice graphicsDevice;
        private BoundingSphereRenderer bsr;

        
        /// <summary>
        /// Distance from origin past which a piece starts to fade.
        /// </summary>
        private float distanceBeyondInactive;

        /// <summary>
        /// Remaining immunity time; it can sit below zero for one frame before Update clamps it.
        /// </summary>
        private TimeSpan timer_hit_active;

        /// <summary>
        /// Number of slots used by the current burst; only indices below it are updated, drawn and
        /// collision-tested.
        /// </summary>
        private int numRubbles;

        private Random r;

        private Collisions fireCollisionTest;

        public Rubbles(Game game, ContentManager content_manager, GraphicsDevice graphics_device, BoundingSphereRenderer bounding_sphere_renderer, float distance_beyond_inactive)
        {
            Active = false;
            graphicsDevice = graphics_device;
            bsr = bounding_sphere_renderer;

           

            // --- initialize all enemies and load Models from file
            rubbleData = new RubbleData[maxRubbles];
            // Slots map to models by size class: one each of a and b, two of c, three of d and
            // three of e. These match the energy tiers assigned in Start.
            rubbleData[0].model = new BaseModel(game, content_manager, "Detriti_a_01", bsr, null, null);
            rubbleData[1].model = new BaseModel(game, content_manager, "Detriti_b_01", bsr, null, null);
            rubbleData[2].model = new BaseModel(game, content_manager, "Detriti_c_01", bsr, null, null);
            rubbleData[3].model = new BaseModel(game, content_manager, "Detriti_c_01", bsr, null, null);
            rubbleData[4].model = new BaseModel(game, content_manager, "Detriti_d_01", bsr, null, null);
            rubbleData[5].model = new BaseModel(game, content_manager, "Detriti_d_01", bsr, null, null);
            rubbleData[6].model = new BaseModel(game, content_manager, "Detriti_d_01", bsr, null, null);
            rubbleData[7].model = new BaseModel(game, content_manager, "Detriti_e_01", bsr, null, null);
            rubbleData[8].model = new BaseModel(game, content_manager, "Detriti_e_01", bsr, null, null);
            rubbleData[9].model = new BaseModel(game, content_manager, "Detriti_e_01", bsr, null, null);

            // Every slot starts dormant (hidden, inactive, opaque, state 0), so nothing is drawn
            // or hit before Start.
            for (int i = 0; i < rubbleData.Length; i++)
            {
                rubbleData[i].model.Active = false;
                rubbleData[i].model.Visible = false;
                rubbleData[i].model.State = 0;
                rubbleData[i].model.alpha = 1.0f;
                rubbleData[i].model.BoundingSphereRadiusAdjust = 1.0f;
                rubbleData[i].model.DrawBounding = false;
            }

            distanceBeyondInactive = distance_beyond_inactive;
            r = new Random();
            fireCollisionTest = new Collisions();
        }

        /// <summary>
        /// Disposes the game component.
        /// </summary>
        public void Dispose()
        {
            // Disposes every loaded model and leaves rubbleData null, so the object must not be
            // updated, drawn or started afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose managed resources.
                if (rubbleData != null)
                {
                    for (int i = 0; i < rubbleData.Length; i++)
                    {
                        if (rubbleData[i].model != null)
                        {
                            rubbleData[i].model.Dispose();
                             rubbleData[i].model = null;
                        }
                    }
                    rubbleData = null;
                }
                bsr = null;
                r = null;
                fireCollisionTest = null;
            }
        }

        /// <summary>
        /// Runs once per frame. The immunity countdown advances before the Active check, so it
        /// keeps ticking even after every piece is gone.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // -- hit cound down
            if (timer_hit_active > TimeSpan.Zero)
            {
                timer_hit_active -= gameTime.ElapsedGameTime;
            }
            else
            {
                // Hitable tests for exactly zero, so it turns true one frame after the countdown
                // passes zero. For example, 900 ms at 16 ms frames reaches -12 ms on frame 57 and
                // is clamped to zero on frame 58.
                timer_hit_active = TimeSpan.Zero;
            }
            // if not Active, there's nothing left to do 
            if (!Active)
                return;


            // Velocities and spin rates are per millisecond, so movement scales with frame time.
            float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // --- assume not active
            Active = false;

            for (int i=0;i< numRubbles; i++)
            {
                    if (rubbleData[i].model.Active)
                    {

                        rubbleData[i].model.Update();
                        // Spin accumulates per axis from the rates set in Start, and the rotation
                        // matrix is rebuilt in X, Y, Z order each frame.
                        rubbleData[i].model._rotationX += ms * rubbleData[i].model._velocity_rotation.X;
                        rubbleData[i].model._rotationY += ms * rubbleData[i].model._velocity_rotation.Y;
                        rubbleData[i].model._rotationZ += ms * rubbleData[i].model._velocity_rotation.Z;
                        rubbleData[i].model.RotationMatrix = Matrix.CreateRotationX(rubbleData[i].model._rotationX) * Matrix.CreateRotationY(rubbleData[i].model._rotationY) * Matrix.CreateRotationZ(rubbleData[i].model._rotationZ);
                        // Position advances by velocity times elapsed ms; a speed of 0.05 per ms
                        // over a 16 ms frame moves 0.8 units.
                        rubbleData[i].model.Position += ms * rubbleData[i].model.Velocity;

                        


                        // State 0 flies, 1 fades and 2 resets the slot; a piece advances at most
                        // one state per frame.
                        switch (rubbleData[i].model.State)
                        {
                            // Start offsets each piece up to 40 units from origin, so a
                            // distanceBeyondInactive below that offset can start fading on the
                            // first frame.
                            case 0:
                                
                                // oltrepassato distanza di inattivit 
                                if (Vector3.Distance(rubbleData[i].model.Position, rubbleData[i].origin) > distanceBeyondInactive)
                                {
                                    rubbleData[i].model.State++;
                                }
                                break;
                            case 1:
                                // fading
                                if (rubbleData[i].model.alpha > 0)
                                {
                                    // Alpha drops 0.001 per ms, so a fully opaque piece fades out
                                    // in about one second before moving to state 2.
                                    rubbleData[i].model.alpha -= ms * 0.001f;
                                }
                                else
                                {
                                    rubbleData[i].model.alpha = 0f;
                                    rubbleData[i].model.State++;
                                }
                                break;
                            case 2:
                                // resetta tutto 
                                rubbleData[i].model.active = false;
                                rubbleData[i].model.visible = false;
                                rubbleData[i].model.alpha = 1.0f;
                                rubbleData[i].model.State = 0;
                                break;
                        }
                    }

                    // Explosion timers tick for every used slot, whether or not it is active.
                    if (rubbleData[i].timerExplosion > TimeSpan.Zero)
                    {
                        rubbleData[i].timerExplosion -= gameTime.ElapsedGameTime;
                    }

                    // --- Active if at least one is still visible/active
                    if (rubbleData[i].model != null)
                    {
                        if(rubbleData[i].model.Active || rubbleData[i].model.Visible)
                        Active = true;
                    }
            }
           
            
            
            
        }

        /// <summary>
        /// Draws used slots from the last index down to the first. Each visible piece gets the same
        /// light setup with its own alpha, so fading pieces blend out.
        /// </summary>
        public void Draw(Matrix view, Matrix projection, Vector3 light_pos)
        {
            if (!Active)
                return;


            for (int i = numRubbles-1; i >=0; i--)
            {
                if (rubbleData[i].model.Visible)
                {
                    
                    Matrix world;
                    NormalMapEffectParam normalMapEffect;
                    normalMapEffect.view = view;
                    normalMapEffect.projection = projection;
                    normalMapEffect.lightColor = new Vector4(0.2f, 0.78f, 1.0f, 1.0f);
                    normalMapEffect.lightPosition = light_pos;
                    normalMapEffect.shininess = 1.3f;
                    normalMapEffect.specularPower = 6.0f;
                    normalMapEffect.ambientLightColor = new Vector4(0.4f, 0.4f, 0.4f, 1f);
                    normalMapEffect.outAlpha = rubbleData[i].model.alpha;


                    NormalMap.Draw(rubbleData[i].model, normalMapEffect, out world, graphicsDevice, bsr);
                

                }
            }
            
        }

        /// <summary>
        /// Starts the Rubbles
        /// </summary>
        /// <param name="position">Initial position</param>
        /// <param name="direction">Initial direction</param>
        /// <param name="rotation_matrix">Rotation matrix</param>
        /// <param name="velocity_factor">Velocity factor</param>
        /// <param name="random_mode"></param>
        public void Start(Vector3 position, Vector3 direction, Matrix rotation_matrix, float velocity_factor, float velocity_factor_radial, bool random_mode, int num_rubbles, float scale)
        {
            // Active is set first so the next Update processes the burst; the timer restart makes
            // every piece unhittable for 900 ms.
            Active = true;
            timer_hit_active = TimeSpan.FromMilliseconds(hitable_after_msec);

            // Counts above the pool size are clamped to 10; a zero or negative count leaves
            // nothing to iterate.
            if(num_rubbles>rubbleData.Length)
            num_rubbles = rubbleData.Length;

            numRubbles = num_rubbles;

            for (int i = 0; i < numRubbles; i++)
            {
                rubbleData[i].model.Active = true;
                rubbleData[i].model.Visible = true;
                rubbleData[i].model.alpha = 1.0f;
                rubbleData[i].model.State = 0;

                rubbleData[i].model.Scale = scale;

                Vector3 l;
                Vector3 u;

                // l and u are two spread directions in the frame of rotation_matrix. Random mode
                // yaws Left by 0 to 179 degrees and pitches Up by 0 to 359 degrees; fixed mode
                // uses i*36 and i*70, so slot 2 gets 72 and 140 degrees.
                if (random_mode)
                {
                    l = Vector3.Normalize(Vector3.Transform(Vector3.Left, Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(r.Next(0, 180)), 0, 0) * rotation_matrix));
                    u = Vector3.Normalize(Vector3.Transform(Vector3.Up, Matrix.CreateFromYawPitchRoll(0, MathHelper.ToRadians(r.Next(0, 360)), 0) * rotation_matrix));
                }
                else
                {
                    l = Vector3.Normalize(Vector3.Transform(Vector3.Left, Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(i*36), 0, 0) * rotation_matrix));
                    u = Vector3.Normalize(Vector3.Transform(Vector3.Up, Matrix.CreateFromYawPitchRoll(0, MathHelper.ToRadians(i*70), 0) * rotation_matrix));
                }

                
                // Scatters the start position along each direction; Random.Next excludes its upper
                // bound, so each offset runs from -20 to 19.
                Vector3 h = l * r.Next(-20, 20);
                Vector3 v = u * r.Next(-20, 20);

                rubbleData[i].origin = position;
                rubbleData[i].model.Position = position + h + v;
                // Later slots spin faster around X and Z: slot 0 turns 0.0005 radians per ms and
                // slot 9 turns 0.005.
                rubbleData[i].model._velocity_rotation = new Vector3((i + 1) / 2000.0f, 0.0f, (i + 1) / 2000.0f);

                rubbleData[i].timerExplosion = TimeSpan.Zero;

                // ogni rottame pu avere velocit propria
                #region velocit rottami
                if (i == 0)
                {
                    // Energy tiers follow model size: 40 for slot 0, 20 for slot 1, 10 for slots
                    // 2-3, 5 for slots 4-6 and 2 for slots 7-9.
                    rubbleData[i].energy = 40;
                    rubbleData[i].model.Velocity = direction + (l + u) * velocity_factor_radial;
                }
                if (i == 1)
                {
                    rubbleData[i].energy = 20;
                    rubbleData[i].model.Velocity = direction*1  + (l + u) * velocity_factor_radial;
                }
                if (i == 2 || i==3)
                {
                    rubbleData[i].energy = maxRubbles;
                    rubbleData[i].model.Velocity = direction * 1 + (l + u) * velocity_factor_radial;
                }
                if (i == 4 || i == 5 || i==6)
                {
                    rubbleData[i].energy = 5;
                    rubbleData[i].model.Velocity = direction * 1 + (l + u) * velocity_factor_radial;
                }
                if (i == 7 || i == 8 || i == 9)
                {
                    rubbleData[i].energy = 2;
                    rubbleData[i].model.Velocity = direction * 1 + (l + u) * velocity_factor_radial;
                }
                #endregion

                // Normalizing discards the summed magnitude, so velocity_factor alone sets the
                // speed while direction and the radial term only steer. For example, direction
                // (1,0,0) plus a radial term of (0,1,0) gives a 45-degree heading at speed
                // velocity_factor.
                rubbleData[i].model.Velocity = Vector3.Normalize(rubbleData[i].model.Velocity) * velocity_factor;
            }

        }

        public int GetNumRubbles()
        {
            return numRubbles;
        }

        public BaseModel GetBaseModel(int index)
        {
            return rubbleData[index].model;
        }

        /// <summary>
        /// True only once Update has clamped the countdown to exactly zero; a negative remainder
        /// still reports false for that frame.
        /// </summary>
        public bool Hitable()
        {
            if (timer_hit_active == TimeSpan.Zero)
                return true;
            return false;
        }

        public int GetEnergy(int index)
        {
           return rubbleData[index].energy;
        }

        public TimeSpan GetTimerExplosion(int index)
        {
            return rubbleData[index].timerExplosion;
        }

        /// <summary>
        /// Damage applies only to active pieces with energy left. With energy 5 and FireHitPower 3,
        /// one hit leaves 2; the next gives -1, which is clamped to 0 and hides the piece.
        /// </summary>
        public void Hit(int index, Chacacter player)
        {
            
            if (rubbleData[index].model.Active)
            {
                if (rubbleData[index].energy > 0)
                {
                    rubbleData[index].energy -= player.FireHitPower;
                }
                if (rubbleData[index].energy <= 0)
                {
                    rubbleData[index].energy = 0;
                    rubbleData[index].model.Active = false;
                    rubbleData[index].model.Visible = false;
                }
                     
            }
        }

        /// <summary>
        /// Reports the lowest-index active piece whose bounding sphere overlaps model_test through
        /// shot_collide; with no overlap, shot_collide is set to null and false is returned.
        /// </summary>
        public bool CollisionTest(BaseModel model_test, ref BaseModel shot_collide)
        {
           
            for (int i = 0; i < numRubbles; i++)
            {
                if (rubbleData[i].model.Active && fireCollisionTest.Check_BS_BS(rubbleData[i].model, model_test))
                {
                    shot_collide = rubbleData[i].model;
                    return true;
                }
            }
            shot_collide = null;
            return false;
        }

    }
}
