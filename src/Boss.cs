/*
 * Drives a multi-part boss enemy that circles a central object. The constructor loads up to four
 * models: body, fixed add-on, weak points and barrier. Each frame, Update moves the body on a
 * sphere around the center, makes the other parts follow it, and steps a state machine through
 * fly-in, fight, shrink, final-explosion wait and shutdown. Hit is called from outside after a
 * part has collided; it drains weak point energy, starts flashes, bonuses and sounds, and sets
 * killed once every weak point mesh is down. Cannons are meshes whose names contain fire_linear or
 * fire_radial. The code needs SetTarget before the fire setup calls and before Update, and Start
 * before the state machine runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Orbitroid
{
    /// <summary>
    /// Code below hard-codes slot 0 as the body, 2 as the weak points and 3 as the barrier. Parts 0
    /// and 2 are read without null checks in Update and Draw, so those two assets must always be
    /// supplied.
    /// </summary>
    class Boss
    {
        private GraphicsDevice graphicsDevice;
        private BoundingSphereRenderer bsr;
        private Microsoft.Xna.Framework.Game gameObj;
        private ContentManager contentManager;
        /// <summary>
        /// Tuning values read every frame: orbit radius, drift and spin speeds, weak point energy
        /// and reactions to a destroyed weak point. The constructor sets only orbitRay; the other
        /// values come from the owner.
        /// </summary>
        public BossParameters parameters;
        private BaseModel centerObject;
        private BaseModel target;
        /// <summary>
        /// Set by Hit once every weak point mesh is flagged killed; state 2 of Update reads it to
        /// begin the death sequence.
        /// </summary>
        public bool killed;
        /// <summary>
        /// Countdown started by Hit when a weak point dies; while it is above zero the cannons are
        /// held reset instead of firing.
        /// </summary>
        private TimeSpan timerAttackPause;
        /// <summary>
        /// Set to 5000 ms when the body has shrunk away; state 4 waits on it, and
        /// GetTimerExplosionFinal exposes it.
        /// </summary>
        private TimeSpan timerExplosionFinal;
        /// <summary>
        /// True from Start until state 5 of Update; Update and Draw themselves test the parts'
        /// Active flags, not this field.
        /// </summary>
        public bool active;
        /// <summary>
        /// Number of slots that received a model in the constructor.
        /// </summary>
        private int num_parts;
        /// <summary>
        /// Per-millisecond increments to the body's two orbital angles, which are kept in degrees
        /// in _velocity. Start loads them from parameters, and Hit can also flip and boost velAddX.
        /// </summary>
        private float velAddX, velAddY;
        /// <summary>
        /// Obstacle list handed to every cannon's UpdateTimedShot; the constructor puts only the
        /// center object in it.
        /// </summary>
        private List<BaseModel> listObstacles;
        /// <summary>
        /// Sphere-against-sphere helper used by FireCollisionTest for shots.
        /// </summary>
        private Collisions fireCollisionTest;
        private SoundBank soundBank;
        /// <summary>
        /// Cycles 1, 2, 3, 1 and so on, so consecutive weak point kills play different explosion
        /// cues.
        /// </summary>
        private int explosionSoundIndex;
        /// <summary>
        /// modelData is used as a value type: every slot exists from the start with null members. A
        /// slot whose asset name was null keeps a null baseModel and meshData, and most loops skip
        /// it by testing baseModel.
        /// </summary>
        public modelData[] part = new modelData[4]; // 0=main body; 1=3D fix part; 2=linked weak points; 3=Barrier energy
        /// <summary>
        /// Loads each named part hidden, inactive and fully transparent, then walks every mesh to
        /// reset its data and attach helpers. The target field is still null when the cannons are
        /// created here, so SetFireLinear and SetFireRadial assign the target to them later.
        /// </summary>
        public Boss(Microsoft.Xna.Framework.Game game,ContentManager content_manager, GraphicsDevice graphics_device,
            string asset_name_part_a, string asset_name_part_b, string asset_name_weakpoint, string asset_name_barrier,
            string asset_name_shot_linear, string asset_name_shot_radial,
            float orbit_ray, BaseModel center_object, BoundingSphereRenderer bounding_sphere_renderer, SoundBank sound_bank)
        {
            int i;
            graphicsDevice = graphics_device;
            bsr = bounding_sphere_renderer;
            gameObj = game;
            contentManager = content_manager;
            soundBank = sound_bank;
            active = false;
            num_parts = 0;
            killed = false;
            parameters.orbitRay = orbit_ray;
            centerObject = center_object;

            // Uploading of whole object parts while allocating base model part
            string[] part_asset = { asset_name_part_a, asset_name_part_b, asset_name_weakpoint, asset_name_barrier };
            // Only slots with an asset name are filled and counted in num_parts; a null name
            // leaves that slot empty for the object's whole life.
            for (i = 0; i < part.Length; i++)
            {
                if (part_asset[i] != null)
                {
                    part[i].baseModel = new BaseModel(gameObj, contentManager, part_asset[i], bsr, null, null);
                    part[i].baseModel.CollisionType = CollisionType.BoundingSphere;
                    part[i].baseModel.DrawBounding = false;
                    part[i].baseModel.Active = false;
                    part[i].baseModel.Visible = false;
                    part[i].baseModel.State = 0;
                    part[i].baseModel.alpha = 0.0f;
                    // Each part starts 12000 units outside its final orbit. For example, with
                    // orbit_ray 3000 the body begins at radius 15000, and state 1 of Update pulls
                    // it down to 3000 while it fades in.
                    part[i].orbit = orbit_ray+ 12000.0f;
                    part[i].drawMethod = Utils.eDrawMethod.BasicEffect; 
                    part[i].lightColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f); // used for normal map
                    part[i].ambientLightColor = new Vector4(0.4f, 0.4f, 0.4f, 1.0f); // used for normal map
                    part[i].shininess = 0.3f; // used for normal map
                    part[i].specularPower = 6; // used for normal map
                    // One MeshData per model mesh, in the same order as the model's Meshes, so
                    // meshData[j] always describes mesh j. It is a value array, so entries need no
                    // allocation before their fields are set.
                    part[i].meshData = new MeshData[part[i].baseModel.GetModel().Meshes.Count];
                    num_parts++;
                }
            }

            // Second pass over the loaded parts: resets each mesh's spin, scale and kill state,
            // and attaches the helpers its role or name calls for.
            for (i = 0; i < part.Length; i++)
            {
                if (part[i].baseModel != null)
                {
                    for (int j = 0; j < part[i].baseModel.GetModel().Meshes.Count; j++)
                    {
                     part[i].baseModel.Meshes[j].Rotation = Vector3.Zero;
                     part[i].baseModel.Meshes[j].Scale = 1.0f;
                     part[i].baseModel.Meshes[j].RotationVelocity = Vector3.Zero;
                     part[i].meshData[j].killed = false;
                     part[i].meshData[j].timerExplosion = TimeSpan.Zero;

                     // Each weak point mesh gets its own flash model, started by Hit and animated
                     // in Draw. It also gets its own Bonus, launched by Hit when that weak point
                     // is destroyed.
                     if (i == 2) // if the part has the weakpoint...
                     {
                         // Finding the linked mesh in the original model (when exported with proper naming)
                         string s = part[i].baseModel.GetMeshName(j); // this is the weak point
                         // Keeps the weak point bone's starting transform, found by the mesh's
                         // name, as the base that Update rotates and scales every frame. This
                         // requires each weak point bone to carry its mesh's name.
                         part[i].baseModel.Meshes[j].Transform = part[i].baseModel.GetModel().Bones[s].Transform; // getting the original transformation matrix

                         // Weakpoint feedback
                         part[i].meshData[j].weakpointFeedback = new BaseModel(gameObj, contentManager, "wp", bsr, null, null);
                         // The flash begins hidden and inactive at full alpha, so Hit only has to
                         // switch it on.
                         part[i].meshData[j].weakpointFeedback.Visible = false;
                         part[i].meshData[j].weakpointFeedback.Active = false;
                         part[i].meshData[j].weakpointFeedback.alpha = 1.0f;
                         part[i].meshData[j].weakpointFeedback.CollisionType = CollisionType.BoundingSphere;
                         part[i].meshData[j].weakpointFeedback.DrawBounding = false;

                         // Allocating bonus
                         part[i].meshData[j].bonus = new Bonus(gameObj, contentManager, graphicsDevice, bsr, soundBank);
                     }
                     // Barrier meshes get a flash model of their own in the same way, but no
                     // bonus.
                     if (i == 3) // if the part has the barrier...
                     {
                         // Finding the linked mesh in the original model (when exported with proper naming)
                         string s = part[i].baseModel.GetMeshName(j); // this is the shield
                         // Same name-based bone lookup as for the weak points; Draw reads the bone
                         // transform again to place the barrier flash over the struck mesh.
                         part[i].baseModel.Meshes[j].Transform = part[i].baseModel.GetModel().Bones[s].Transform; // getting the original transformation matrix

                         // Barrier feedback
                         part[i].meshData[j].barrierFeedback = new BaseModel(gameObj, contentManager, "Barriera_Feedback", bsr, null, null);
                         part[i].meshData[j].barrierFeedback.Visible = false;
                         part[i].meshData[j].barrierFeedback.Active = false;
                         part[i].meshData[j].barrierFeedback.alpha = 1.0f;
                         part[i].meshData[j].barrierFeedback.CollisionType = CollisionType.BoundingSphere;
                         part[i].meshData[j].barrierFeedback.DrawBounding = false; 
                     }

                     // Uploading of eventually fire cannon mesh
                     if (part[i].baseModel.Meshes[j].Name.Contains("fire_linear"))
                     {
                         // A mesh becomes a cannon purely by name, in any part. Update,
                         // ResetAllFire and the fire setup methods repeat the same name tests, so
                         // renaming a mesh in the model changes which meshes fire. A name
                         // containing both strings ends up with the radial FireEnemy.
                         part[i].meshData[j].fire = new FireEnemy(gameObj, contentManager, graphicsDevice, asset_name_shot_linear, bsr, null, target, soundBank);
                     }
                     if (part[i].baseModel.Meshes[j].Name.Contains("fire_radial"))
                     {
                         part[i].meshData[j].fire = new FireEnemy(gameObj, contentManager, graphicsDevice, asset_name_shot_radial, bsr, null, target, soundBank);
                     }
                    
                    }
                }
            }

            // Initializing variables for collision detection
            listObstacles = new List<BaseModel>();
            // The center object is the only obstacle given to cannon shots.
            listObstacles.Add(centerObject);

            // Preparing explotion sound
            explosionSoundIndex = 1;

            // Creating collision class (fire)
            fireCollisionTest = new Collisions();

        }
        /// <summary>
        /// Standard dispose pattern: releases the part models, then tells the runtime no
        /// finalization is needed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Does work only when called with true. It disposes each loaded part model and drops the
        /// list and the collision helper.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                bsr = null;
                // Disposing BaseModels
                for (int i = 0; i < part.Length; i++)
                {
                    if (part[i].baseModel != null)
                    {
                        part[i].baseModel.Dispose();
                    }
                }


                if (listObstacles != null)
                {
                    listObstacles.Clear();
                    listObstacles = null;
                }

                fireCollisionTest = null;
            }
        }
        /// <summary>
        /// Draws each active part with its chosen method, then every cannon's shots and every
        /// bonus. It then advances and draws the weak point and barrier flashes. The flash
        /// animation is timed from gameTime here rather than in Update, so it only progresses while
        /// Draw is called.
        /// </summary>
        public void Draw(Matrix view, Matrix projection, Vector3 light_pos, GameTime gameTime)
        {
            // Frame length in milliseconds; it drives the flash growth and fade below.
            float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Draw boss components
            int p;
            for (p = 0; p < part.Length; p++)
            {
                if (part[p].baseModel != null)
                {
                    if (part[p].baseModel.Active)
                    {
                        // NormalMap uses the per-part light values from SetNormalMapParam and the
                        // part's alpha. BasicEffect draws the model directly. Additive draws it
                        // with alpha blending.
                        switch (part[p].drawMethod)
                        {
                            case Utils.eDrawMethod.NormalMap:
                                Matrix wvp;
                                NormalMapEffectParam nmep;
                                nmep.view = view;
                                nmep.projection = projection;
                                nmep.lightColor = part[p].lightColor;
                                nmep.lightPosition = light_pos;
                                nmep.shininess = part[p].shininess;
                                nmep.specularPower = part[p].specularPower;
                                nmep.ambientLightColor = part[p].ambientLightColor;
                                nmep.outAlpha = part[p].baseModel.alpha;
                                NormalMap.Draw(part[p].baseModel, nmep, out wvp, graphicsDevice, bsr);
                                break;
                            case Utils.eDrawMethod.Additive:
                                // Blends by source alpha with depth writes off, so the translucent
                                // part does not hide what is drawn behind it afterwards, while it
                                // is still depth-tested against the scene.
                                graphicsDevice.RenderState.CullMode = Microsoft.Xna.Framework.Graphics.CullMode.CullClockwiseFace;
                                graphicsDevice.RenderState.AlphaBlendEnable = true;
                                graphicsDevice.RenderState.AlphaTestEnable = true;
                                graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                                graphicsDevice.RenderState.DepthBufferEnable = true;
                                graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                                graphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                                part[p].baseModel.Draw((float)graphicsDevice.Viewport.AspectRatio, view, projection);
                                // Turns blending and alpha test back off and re-enables depth
                                // writes, so the next draws are not rendered with this part's
                                // blend settings.
                                graphicsDevice.RenderState.AlphaBlendEnable = false;
                                graphicsDevice.RenderState.AlphaTestEnable = false;
                                graphicsDevice.RenderState.SourceBlend = Blend.InverseSourceAlpha;
                                graphicsDevice.RenderState.DestinationBlend = Blend.InverseDestinationAlpha;
                                graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                                break;
                            case Utils.eDrawMethod.BasicEffect:
                                part[p].baseModel.Draw((float)graphicsDevice.Viewport.AspectRatio, view, projection);
                                break;
                            default:
                                break;
                        }
                    }
                    // Shots and bonuses are drawn even when the part itself is inactive, so shots
                    // in flight and spawned bonuses stay visible after the part is switched off.
                    for (int i = 0; i < part[p].baseModel.GetModel().Meshes.Count; i++)
                    {
                        if (part[p].meshData[i].fire != null)
                        {
                            part[p].meshData[i].fire.Draw((float)graphicsDevice.Viewport.AspectRatio, view, projection, graphicsDevice);
                        }
                        if (part[p].meshData[i].bonus != null)
                        {
                            part[p].meshData[i].bonus.Draw(view, projection, light_pos);
                        }
                    }
                }

            }

            // Drawing weakpoints feedback
            p = 2;
            // Each weak point flash grows 0.0008 in scale and loses 0.0015 alpha per millisecond.
            // Starting from scale 1 and alpha 1, it lasts about 667 ms and ends near scale 1.53.
            for (int i = 0; i < part[p].meshData.Length; i++)
            {
                if (part[p].meshData[i].weakpointFeedback.Active)
                {
                    // Adjusting feedback component transformations with base model...
                    part[p].meshData[i].weakpointFeedback.Position = part[p].baseModel.Position;
                    // The flash copies the weak point part's position and orientation so it sits
                    // on the moving boss.
                    part[p].meshData[i].weakpointFeedback.RotationMatrix = part[p].baseModel.RotationMatrix;
                    string s = part[p].baseModel.GetMeshName(i);
                    // Places the flash mesh on the weak point's current bone, which Update keeps
                    // spinning. The flash's own scale is applied before that bone transform, so
                    // the flash grows around the weak point's local origin. The scale used is the
                    // one from before this frame's increment.
                    part[p].meshData[i].weakpointFeedback.GetModel().Meshes[0].ParentBone.Transform = Matrix.CreateScale(part[p].meshData[i].weakpointFeedback.Scale) * part[p].baseModel.GetModel().Bones[s].Transform;
                    part[p].meshData[i].weakpointFeedback.Scale += ms * 0.0008f;
                    part[p].meshData[i].weakpointFeedback.alpha -= ms * 0.0015f;
                    // Copies the rewritten bone into the model's transforms array, keeping the
                    // array in step with the bone set just above.
                    int i_index = part[p].meshData[i].weakpointFeedback.GetModel().Meshes[0].ParentBone.Index;
                    part[p].meshData[i].weakpointFeedback.transforms[i_index] = part[p].meshData[i].weakpointFeedback.GetModel().Bones[i_index].Transform;
                    // Once faded out, the flash is hidden and restored to scale 1 and alpha 1, so
                    // Hit can start it again.
                    if (part[p].meshData[i].weakpointFeedback.alpha <= 0.0f)
                    {
                        part[p].meshData[i].weakpointFeedback.Active = false;
                        part[p].meshData[i].weakpointFeedback.Visible = false;
                        part[p].meshData[i].weakpointFeedback.Scale = 1.0f;
                        part[p].meshData[i].weakpointFeedback.alpha = 1.0f;
                    }
                    
                }
                // Visibility is checked after the Active block, so a flash that finished fading in
                // this frame is not drawn again.
                if (part[2].meshData[i].weakpointFeedback.Visible)
                {
                    // Adjusting graphic enviroment...
                    graphicsDevice.RenderState.CullMode = Microsoft.Xna.Framework.Graphics.CullMode.CullClockwiseFace;
                    graphicsDevice.RenderState.AlphaBlendEnable = true;
                    graphicsDevice.RenderState.AlphaTestEnable = true;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                    graphicsDevice.RenderState.DepthBufferEnable = true;
                    graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                    graphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                    part[p].meshData[i].weakpointFeedback.Draw((float)graphicsDevice.Viewport.AspectRatio, view, projection);
                    graphicsDevice.RenderState.AlphaBlendEnable = false;
                    graphicsDevice.RenderState.AlphaTestEnable = false;
                    graphicsDevice.RenderState.SourceBlend = Blend.InverseSourceAlpha;
                    graphicsDevice.RenderState.DestinationBlend = Blend.InverseDestinationAlpha;
                    graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                }
            }

            // Drawing barrier feedback...
            p = 3;
            // Barrier flashes follow the same scheme, but grow 0.001 and fade 0.0008 per
            // millisecond. That gives about 1250 ms, ending near scale 2.25.
            if (part[p].baseModel!=null)
            {
                for (int i = 0; i < part[p].meshData.Length; i++)
                {
                    if (part[p].meshData[i].barrierFeedback.Active)
                    {
                        // Adjusting feedback component transformations with base model...
                        part[p].meshData[i].barrierFeedback.Position = part[p].baseModel.Position;
                        part[p].meshData[i].barrierFeedback.RotationMatrix = part[p].baseModel.RotationMatrix;
                        string s = part[p].baseModel.GetMeshName(i);
                        part[p].meshData[i].barrierFeedback.GetModel().Meshes[0].ParentBone.Transform = Matrix.CreateScale(part[p].meshData[i].barrierFeedback.Scale) * part[p].baseModel.GetModel().Bones[s].Transform;
                        part[p].meshData[i].barrierFeedback.Scale += ms * 0.001f;
                        part[p].meshData[i].barrierFeedback.alpha -= ms * 0.0008f;
                        int i_index = part[p].meshData[i].barrierFeedback.GetModel().Meshes[0].ParentBone.Index;
                        part[p].meshData[i].barrierFeedback.transforms[i_index] = part[p].meshData[i].barrierFeedback.GetModel().Bones[i_index].Transform;
                        if (part[p].meshData[i].barrierFeedback.alpha <= 0.0f)
                        {
                            part[p].meshData[i].barrierFeedback.Active = false;
                            part[p].meshData[i].barrierFeedback.Visible = false;
                            part[p].meshData[i].barrierFeedback.Scale = 1.0f;
                            part[p].meshData[i].barrierFeedback.alpha = 1.0f;
                        }

                    }
                    
                    if (part[3].meshData[i].barrierFeedback.Visible)
                    {
                        // Adjusting graphic enviroment...
                        graphicsDevice.RenderState.CullMode = Microsoft.Xna.Framework.Graphics.CullMode.CullClockwiseFace;
                        graphicsDevice.RenderState.AlphaBlendEnable = true;
                        graphicsDevice.RenderState.AlphaTestEnable = true;
                        graphicsDevice.RenderState.DepthBufferWriteEnable = false;
                        graphicsDevice.RenderState.DepthBufferEnable = true;
                        graphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
                        graphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
                        part[p].meshData[i].barrierFeedback.Draw((float)graphicsDevice.Viewport.AspectRatio, view, projection);
                        graphicsDevice.RenderState.AlphaBlendEnable = false;
                        graphicsDevice.RenderState.AlphaTestEnable = false;
                        graphicsDevice.RenderState.SourceBlend = Blend.InverseSourceAlpha;
                        graphicsDevice.RenderState.DestinationBlend = Blend.InverseDestinationAlpha;
                        graphicsDevice.RenderState.DepthBufferWriteEnable = true;
                    }
                }
            }
        }
        /// <summary>
        /// Moves and animates the boss only while the body is active. Afterwards it updates every
        /// loaded model, cannon, flash and bonus regardless, so shots and bonuses keep moving after
        /// the boss is switched off. The target's RotationMatrix is read here, so SetTarget must
        /// come before the first active frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float ms=(float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Update boss parts matrix
            if (part[0].baseModel.Active)
            {
                // A vector of length orbit along Y is rotated about X, then about Y, by the two
                // angles in _velocity and added to the center. The body therefore stays on a
                // sphere of radius orbit around the center object.
                Vector3 ray_vector = new Vector3(0, part[0].orbit, 0);
                // A fixed-position boss still moves while entering (states 0 and 1) and then stops
                // drifting; any other boss drifts for its whole life.
                if (!parameters.fixedPosition || (parameters.fixedPosition && part[0].baseModel.State <= 1))
                {
                    // The angles are kept in degrees and converted here.
                    ray_vector = Vector3.Transform(ray_vector, Matrix.CreateRotationX(MathHelper.ToRadians(part[0].baseModel._velocity.X)));
                    ray_vector = Vector3.Transform(ray_vector, Matrix.CreateRotationY(MathHelper.ToRadians(part[0].baseModel._velocity.Y)));
                    part[0].baseModel.Position = ray_vector + centerObject.Position;

                    // Despite its name, _velocity holds angles. Each frame adds velAdd times the
                    // frame length; for example, 0.01 over a 16 ms frame adds 0.16 degrees.
                    part[0].baseModel._velocity.X += ms * velAddX;
                    part[0].baseModel._velocity.Y += ms * velAddY;

                    // velAddX eases toward the configured speed while keeping its current sign.
                    // With velocity_add_x 0.01, a value of -0.04 left by Hit moves 16/600 of the
                    // way to -0.01 on a 16 ms frame, reaching about -0.0392. velAddY is never
                    // eased and keeps its Start value.
                    if (velAddX > 0.0f)
                    {
                        velAddX = MathHelper.Lerp(velAddX, parameters.velocity_add_x, ms / 600.0f);
                    }
                    else
                    {
                        velAddX = MathHelper.Lerp(velAddX, -parameters.velocity_add_x, ms / 600.0f);
                    }
                }

                // Spin about Y accumulates in radians and is applied before the target's rotation,
                // so the body's orientation is relative to the target's.
                part[0].baseModel._rotationY += ms * parameters.velocity_rotation;  // adding rotation velocity
                part[0].baseModel.RotationMatrix = Matrix.CreateRotationY(part[0].baseModel._rotationY) * target.RotationMatrix;

                // Copying the body's position and orientation keeps the weak point meshes seated
                // on the body.
                part[2].baseModel.Position = part[0].baseModel.Position;  // linking weakpoints to main body (it is necessary!)
                part[2].baseModel.RotationMatrix = part[0].baseModel.RotationMatrix;
                // Each weak point bone is rebuilt from the base transform saved in the
                // constructor: spin about Z, then scale, then that base. The rotation therefore
                // accumulates in Meshes[i].Rotation instead of compounding the bone matrix frame
                // after frame.
                for (int i = 0; i < part[2].baseModel.GetModel().Meshes.Count; i++)
                {
                    // Weakpoints individual rotation
                    string s = part[2].baseModel.GetMeshName(i);
                    part[2].baseModel.GetModel().Bones[s].Transform = Matrix.CreateRotationZ(part[2].baseModel.Meshes[i].Rotation.Z) *
                                                                    Matrix.CreateScale(part[2].baseModel.Meshes[i].Scale) * part[2].baseModel.Meshes[i].Transform; 
                    // Spin speed is per millisecond in radians; with weakPointsVelocityRotation
                    // 0.002, a 16 ms frame turns each weak point 0.032 radians.
                    part[2].baseModel.Meshes[i].Rotation += ms*new Vector3(0,0,parameters.weakPointsVelocityRotation); 
                    // Keeps the model's transforms array in step with the bone rebuilt above.
                    int i_index = part[2].baseModel.GetModel().Meshes[i].ParentBone.Index;
                    part[2].baseModel.transforms[i_index] = part[2].baseModel.GetModel().Bones[i_index].Transform;
                }

                if (part[1].baseModel != null)
                {
                    part[1].baseModel.Position = part[0].baseModel.Position;  // linking 3D FIX part to main body (it is necessary!) 
                    part[1].baseModel._rotationY = part[0].baseModel._rotationY;
                    part[1].baseModel.RotationMatrix = part[0].baseModel.RotationMatrix;
                }

                // The barrier takes only the body's position. Its orientation is its own
                // accumulated yaw, pitch and roll, applied before the body's rotation, so it spins
                // independently on top of the body's motion.
                if (part[3].baseModel != null)
                {
                    part[3].baseModel.Position = part[0].baseModel.Position;  // linking BARRIER part (shielding) to main body (it is necessary!)
                    
                    // Applying shielding component rotations
                    part[3].baseModel._rotationX += ms * parameters.barrierVelocityRotation.X;
                    part[3].baseModel._rotationY += ms * parameters.barrierVelocityRotation.Y;
                    part[3].baseModel._rotationZ += ms * parameters.barrierVelocityRotation.Z;
                    // CreateFromYawPitchRoll takes yaw, pitch, roll, hence the order _rotationY,
                    // _rotationX, _rotationZ.
                    part[3].baseModel.RotationMatrix = Matrix.CreateFromYawPitchRoll(part[3].baseModel._rotationY, part[3].baseModel._rotationX, part[3].baseModel._rotationZ) * part[0].baseModel.RotationMatrix;
                }

                // Every other part mirrors the body's alpha, orbit and scale, so the state machine
                // only animates the body and its fade and shrink reach all parts. The copy runs
                // before the state step, so the other parts lag the body by one frame.
                for (int i = 0; i < part.Length; i++)
                {
                    if ((part[i].baseModel != null) && (i!=0))
                    {
                        part[i].baseModel.alpha = part[0].baseModel.alpha;  // match body alpha
                        part[i].orbit = part[0].orbit;  // match body orbit ray
                        part[i].baseModel.Scale = part[0].baseModel.Scale; // match body scale
                    }
                }

                // Body state: 0 prepare, 1 fly in and fade in, 2 fight, 3 shrink, 4 wait for the
                // final explosion, 5 shut down. State 6 and above do nothing.
                switch (part[0].baseModel.State)
                {
                    case 0:
                        // Starting the fight sequence clears any pause left from an earlier run.
                        timerAttackPause = TimeSpan.Zero;
                        part[0].baseModel.State++;
                        break;
                    case 1:
                        // Orbit closes 1/400 of its gap per millisecond, 4% on a 16 ms frame.
                        // Alpha rises 0.0003 per millisecond, reaching 1 after about 3333 ms.
                        part[0].orbit = MathHelper.Lerp(part[0].orbit, parameters.orbitRay, ms / 400.0f);
                        part[0].baseModel.alpha += ms * 0.0003f;
                        if (part[0].baseModel.alpha > 1.0f)
                        {
                            part[0].baseModel.alpha = 1.0f;
                            // The fight begins only once fully opaque and within about 2.5 units
                            // of orbitRay. For example, with orbitRay 3000, orbit 3002.4 gives
                            // round(3001.4) = 3001, which is not above 3001 and passes; orbit
                            // 3002.6 gives 3002 and waits.
                            if ((int)Math.Round(part[0].orbit - 1.0f) <= parameters.orbitRay + 1.0f)
                                {
                                    part[0].baseModel.State++;
                                }


                        }
                        break;
                    case 2:
                        // Cannons fire only when no pause is running. Each active cannon mesh
                        // launches from its bounding sphere's center, using its part's rotation.
                        if (timerAttackPause == TimeSpan.Zero)
                        {
                            // Updating FIRE process for each FIRE CANNON;
                            for (int p = 0; p < part.Length; p++)
                            {
                                if (part[p].baseModel != null)
                                {
                                    for (int i = 0; i < part[p].baseModel.GetModel().Meshes.Count; i++)
                                    {
                                        // Only meshes whose Active flag is set fire, so a cannon
                                        // whose mesh has been switched off stops shooting.
                                        if (part[p].baseModel.Meshes[i].Active)
                                        {
                                            if (part[p].baseModel.Meshes[i].Name.Contains("fire_linear"))
                                            {
                                                part[p].meshData[i].fire.LauncherPosition = part[p].baseModel.GetBoundingSphere(i).Center;
                                                part[p].meshData[i].fire.LauncherRotationMatrix = part[p].baseModel.RotationMatrix;
                                                part[p].meshData[i].fire.UpdateTimedShot(gameTime, listObstacles);

                                            }
                                            if (part[p].baseModel.Meshes[i].Name.Contains("fire_radial"))
                                            {
                                                part[p].meshData[i].fire.LauncherPosition = part[p].baseModel.GetBoundingSphere(i).Center;
                                                part[p].meshData[i].fire.LauncherRotationMatrix = part[p].baseModel.RotationMatrix;
                                                part[p].meshData[i].fire.UpdateTimedShot(gameTime, listObstacles);

                                            }
                                        }
                                    }
                                }
                                
                            }

                        }
                        else
                        {
                            // During a pause the cannons are reset on every frame. When the timer
                            // runs out it is clamped to exactly zero, so the firing branch runs
                            // again from the next frame.
                            timerAttackPause -= gameTime.ElapsedGameTime;
                            ResetAllFire();
                            if (timerAttackPause <= TimeSpan.Zero)
                            {
                                timerAttackPause = TimeSpan.Zero;
                            }
                        }

                        // Checked in both branches, so death also cuts a pause short; all cannons
                        // are cleared before the shrink starts.
                        if (killed)
                        {
                            ResetAllFire();
                            part[0].baseModel.State++;
                        }
                        break;
                    case 3:
                         // preparing explosion
                        part[0].baseModel.Scale = MathHelper.Lerp(part[0].baseModel.Scale, 0.01f, ms / 200.0f);
                        // Scale closes 1/200 of its gap to 0.01 per millisecond. Rounded to two
                        // places it reads 0.01 once scale falls below about 0.015; then every part
                        // is hidden and the 5000 ms final timer starts.
                        if (Math.Round(part[0].baseModel.Scale, 2) == 0.01)
                        {
                            timerExplosionFinal=TimeSpan.FromMilliseconds(5000);
                        
                            for (int i=0;i<part.Length;i++)
                            {
                                if (part[i].baseModel!=null)
                                {
                                    part[i].baseModel.Visible=false;
                                }
                            }
                            part[0].baseModel.State++;
                        }
                        break;
                    case 4:   // wait for final explosion
                        // Counts down with frame time; the remaining time is readable through
                        // GetTimerExplosionFinal.
                        timerExplosionFinal-=gameTime.ElapsedGameTime;
                        if (timerExplosionFinal<=TimeSpan.Zero)
                        {
                            part[0].baseModel.State++;
                        }
                        break;
                    case 5: // end
                        // Deactivating the body also skips this whole movement block on later
                        // frames. State moves on to 6, which the switch ignores.
                        active = false;

                        for (int i = 0; i < part.Length; i++)
                        {
                            if (part[i].baseModel != null)
                            {
                                part[i].baseModel.Active = false;
                            }
                        }
                        part[0].baseModel.State++;
                        break;
                    default:
                        break;
                }

            }

            // Update base models
            for (int i = 0; i < part.Length; i++)
            {
                // Forces each loaded part to recalculate its matrices after the positions set
                // above. Cannons advance shots in flight, and each mesh's flash and bonus are
                // updated if it carries one.
                if (part[i].baseModel != null)
                {
                    part[i].baseModel.Update(); // forces update of all matrices
                    for (int j = 0; j < part[i].baseModel.GetModel().Meshes.Count; j++)
                    {
                        if (part[i].meshData[j].fire != null)
                        {
                            part[i].meshData[j].fire.UpdateFire(gameTime);
                        }
                        if (part[i].meshData[j].weakpointFeedback != null)
                        {
                            part[i].meshData[j].weakpointFeedback.Update();
                        }
                        if (part[i].meshData[j].barrierFeedback != null)
                        {
                            part[i].meshData[j].barrierFeedback.Update();
                        }
                        if (part[i].meshData[j].bonus != null)
                        {
                            part[i].meshData[j].bonus.Update(gameTime);
                        }
                    }
                }
 
            }

        }

        /// <summary>
        /// These values are used only when the part's draw method is NormalMap. They overwrite the
        /// constructor defaults and are stored even for an empty slot.
        /// </summary>
        public void SetNormalMapParam(int index_part, Vector4 light_color, Vector4 ambient_color, float shine, float specular_power)
        {
            part[index_part].lightColor = light_color;
            part[index_part].ambientLightColor = ambient_color;
            part[index_part].shininess = shine;
            part[index_part].specularPower = specular_power;

        }
        /// <summary>
        /// Sets how a part is drawn and, when the slot holds a model, its collision shape and
        /// sphere radius tweak. Only bounding spheres are accepted, matching the sphere centers and
        /// sphere tests used elsewhere in this class. For an empty slot the draw method is still
        /// stored and the collision arguments are ignored.
        /// </summary>
        public void SetPart(int index_part, Utils.eDrawMethod draw_method, CollisionType collision_type, float bounding_sphere_radius_adjust)
        {
            part[index_part].drawMethod = draw_method;
            if (part[index_part].baseModel != null)
            {
                if (collision_type == CollisionType.BoundingBox)
                {
                    throw new ArgumentException("collision_type = CollisionType.BoundingBox, not allowed.");
                }
                part[index_part].baseModel.CollisionType = collision_type;
                part[index_part].baseModel.BoundingSphereRadiusAdjust = bounding_sphere_radius_adjust;
            }
        }

        /// <summary>
        /// Toggles bounding-volume drawing on every loaded part; flash models and shots are not
        /// touched.
        /// </summary>
        public void DrawBounding(bool draw_bounding)
        {
            for (int i = 0; i < part.Length; i++)
            {
                if (part[i].baseModel != null)
                {
                    part[i].baseModel.DrawBounding = draw_bounding;
                }
            }
        }

        /// <summary>
        /// Update reads this target's RotationMatrix every active frame, SetFireLinear and
        /// SetFireRadial copy it into the cannons, and Hit uses its position to aim bonuses.
        /// </summary>
        public void SetTarget(BaseModel target_object)
        {
            target = target_object;
        }

        /// <summary>
        /// Gives every fire_linear mesh in every loaded part the same setup: linear shots at the
        /// current target, firing for activation_duration_ms, then resting for activation_pause_ms,
        /// plus SetUp's shot properties. With no such meshes nothing changes.
        /// </summary>
        public void SetFireLinear(double activation_duration_ms, double activation_pause_ms, double frequency, float velocity, float bounding_radius_adjust,
                                        float offset, float scaling, float spin_vel, int hit_power)
        {
            for (int i = 0; i < part.Length; i++)
            {
                if (part[i].baseModel != null)
                {
                    for (int j = 0; j < part[i].baseModel.GetModel().Meshes.Count; j++)
                    {
                        if (part[i].baseModel.Meshes[j].Name.Contains("fire_linear"))
                        {
                            part[i].meshData[j].fire.FireType = eFireEnemyType.Linear;
                            part[i].meshData[j].fire.Target = target;
                            part[i].meshData[j].fire.ActivationDuration = activation_duration_ms;
                            part[i].meshData[j].fire.ActivationPause = activation_pause_ms;
                            part[i].meshData[j].fire.SetUp(frequency, velocity, bounding_radius_adjust, offset, scaling, spin_vel, hit_power);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as SetFireLinear but for fire_radial meshes. The radial pattern settings are
        /// written straight into each cannon's radial data after SetUp.
        /// </summary>
        public void SetFireRadial(double activation_duration_ms, double activation_pause_ms, double frequency, float velocity, float bounding_radius_adjust,
                                        float offset, float scaling, float spin_vel, int hit_power, int num_points, bool scattered_mode,
                                        bool target_oriented, float velocity_radial_factor)
        {
            for (int i = 0; i < part.Length; i++)
            {
                if (part[i].baseModel != null)
                {
                    for (int j = 0; j < part[i].baseModel.GetModel().Meshes.Count; j++)
                    {
                        if (part[i].baseModel.Meshes[j].Name.Contains("fire_radial"))
                        {
                            part[i].meshData[j].fire.FireType = eFireEnemyType.Radial;
                            part[i].meshData[j].fire.Target = target;
                            part[i].meshData[j].fire.ActivationDuration = activation_duration_ms;
                            part[i].meshData[j].fire.ActivationPause = activation_pause_ms;
                            part[i].meshData[j].fire.SetUp(frequency, velocity, bounding_radius_adjust, offset, scaling, spin_vel, hit_power);
                            part[i].meshData[j].fire.radial.numPoints=num_points;
                            part[i].meshData[j].fire.radial.scatteredMode=scattered_mode;
                            part[i].meshData[j].fire.radial.targetOriented=target_oriented;
                            part[i].meshData[j].fire.radial.velocityRadialFactor=velocity_radial_factor;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the slot count, which is always 4 including empty slots, not num_parts;
        /// GetBaseModelPart gives null for an empty slot.
        /// </summary>
        public int GetParts()
        {
            return part.Length;
        }

        /// <summary>
        /// Returns null for an empty slot; an index outside 0 to 3 throws.
        /// </summary>
        public BaseModel GetBaseModelPart(int part_index)
        {
            return part[part_index].baseModel;
        }

        /// <summary>
        /// Same radius tweak as SetPart, without touching the draw method; ignored for an empty
        /// slot.
        /// </summary>
        private void SetBoundingSphereRadiusAdjust(int index_part, float value)
        {
            if (part[index_part].baseModel != null)
            {
                part[index_part].baseModel.BoundingSphereRadiusAdjust = value;
            }
        }

        /// <summary>
        /// Flags as killed every still-active mesh, in any part, whose name contains key. These
        /// meshes keep a zero explosion timer, so the next GetTimerExplosionForMesh call for them
        /// hides them at once.
        /// </summary>
        private void SetKilledMeshesNameContains(string key)
        {
            for (int i = 0; i < part.Length; i++)
            {
                if (part[i].baseModel != null)
                {
                    for (int j = 0; j < part[i].baseModel.GetModel().Meshes.Count; j++)
                    {
                        if ((part[i].baseModel.GetMeshActive(j)) && (part[i].baseModel.GetMeshName(j).Contains(key)))
                        {
                            part[i].meshData[j].killed = true;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Polled per mesh. For a killed mesh with time left, it outputs the mesh's sphere center
        /// and the part rotation and counts the timer down; once the time is gone, it switches the
        /// mesh off, hides it and zeroes the timer. Example: a weak point killed by Hit starts at
        /// 2500 ms, so with 16 ms frames the 157th call returns -12 ms and the next call hides it
        /// and returns zero.
        /// </summary>
        public TimeSpan GetTimerExplosionForMesh(int part_index, int mesh_index, out Vector3 position, out Matrix rotation_matrix, GameTime gameTime)
        {
            position = Vector3.Zero ;
            // Outputs stay zero and identity for meshes that are not killed or whose time has run
            // out.
            rotation_matrix = Matrix.Identity;

            if (part[part_index].baseModel!=null)
            {
                if (part[part_index].meshData[mesh_index].killed)
                {
                    if (part[part_index].meshData[mesh_index].timerExplosion > TimeSpan.Zero)
                    {
                        position = part[part_index].baseModel.GetBoundingSphere(mesh_index).Center;
                        rotation_matrix = part[part_index].baseModel.RotationMatrix;
                        part[part_index].meshData[mesh_index].timerExplosion -= gameTime.ElapsedGameTime;

                    }
                    else
                    {
                        part[part_index].baseModel.SetMeshActive(mesh_index, false);
                        part[part_index].baseModel.SetMeshVisible(mesh_index, false);
                        part[part_index].meshData[mesh_index].timerExplosion = TimeSpan.Zero;
                    }
                }

            }
            return part[part_index].meshData[mesh_index].timerExplosion;
        }
        
        /// <summary>
        /// Zero until state 3 first sets it, then counted down by state 4.
        /// </summary>
        public TimeSpan GetTimerExplosionFinal()
        {
            return timerExplosionFinal;
        }

        /// <summary>
        /// True only when every mesh of the weak point model is flagged killed, either by a direct
        /// hit or through a linked_ name. An unflagged mesh of any name in that model keeps the
        /// boss alive.
        /// </summary>
        private bool CheckForKilled()
        {
            for (int i = 0; i < part[2].baseModel.GetModel().Meshes.Count; i++)
            {
                if (!part[2].meshData[i].killed) return false;
            }
            return true;
        }

        /// <summary>
        /// Counts weak point meshes not yet flagged killed; Hit uses it to skip the motion flip
        /// once the last one has fallen.
        /// </summary>
        private int GetActiveWeakpoints()
        {
            int active = 0;
            for (int i = 0; i < part[2].baseModel.GetModel().Meshes.Count; i++)
            {
                if (!part[2].meshData[i].killed) active++;
            }
            return active;
        }

        public bool GetKilled()
        {
            return killed;
        }

        /// <summary>
        /// Resets the FireEnemy of every cannon mesh in every loaded part. The name test matches
        /// the constructor's, so each matched mesh has a FireEnemy.
        /// </summary>
        private void ResetAllFire()
        {
            for (int part_index = 0; part_index < part.Length; part_index++)
            {
                if (part[part_index].baseModel != null)
                {
                    for (int i = 0; i < part[part_index].baseModel.GetModel().Meshes.Count; i++)
                    {
                        if ((part[part_index].baseModel.Meshes[i].Name.Contains("fire_linear")) || (part[part_index].baseModel.Meshes[i].Name.Contains("fire_radial")))
                        {
                            part[part_index].meshData[i].fire.Reset();
                            part[part_index].meshData[i].fire.Reset(); 
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Arms the boss for its entry: each loaded part becomes active, visible and fully
        /// transparent, and mesh spin and scale are cleared. The drift speeds are loaded from
        /// parameters, and every weak point gets weakPointsEnergy. State 0 then lets Update run the
        /// fly-in.
        /// </summary>
        public void Start()
        {
            active = true;
            killed = false;
            part[0].baseModel.State = 0;

            for (int i = 0; i < part.Length; i++)
            {
                if (part[i].baseModel != null)
                {
                    part[i].baseModel.Active = true;
                    part[i].baseModel.Visible = true;
                    part[i].baseModel.alpha = 0.0f;
                    velAddX = parameters.velocity_add_x;
                    velAddY = parameters.velocity_add_y;
                    for (int j = 0; j < part[i].baseModel.GetModel().Meshes.Count; j++)
                    {
                        part[i].baseModel.Meshes[j].Rotation = Vector3.Zero;
                        part[i].baseModel.Meshes[j].Scale = 1.0f;
                        part[i].baseModel.Meshes[j].RotationVelocity = Vector3.Zero;
                        if (i == 2)
                        {
                            part[i].meshData[j].energy = parameters.weakPointsEnergy;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies one hit to part_index, using the per-mesh collision flags in that part's
        /// CollisionData. Only the weak point part (2) and the barrier (3) react; for any other
        /// index the method just reports mesh_killed as false. mesh_killed becomes true only when
        /// this call destroys a weak point.
        /// </summary>
        public void Hit(int part_index, ref bool mesh_killed, int mesh_energy_subtract, Chacacter player)
        {
            mesh_killed = false; // if mesh ==0 no collision or a no-important collision
            bool[] mesh_collide = part[part_index].baseModel.CollisionData.MeshCollide;

            if (part_index == 2) // if weakpoint part
            {
                for (int i = 0; i < mesh_collide.Length; i++)
                {
                    if (part[part_index].baseModel.CollisionData.MeshCollide[i])
                    {
                        string mesh_name = part[part_index].baseModel.GetMeshName(i);
                        if (mesh_name.Contains("wp_")) // if collide mesh is importat...
                        {
                            
                            // Energy falls by mesh_energy_subtract and is clamped at zero once
                            // spent. With weakPointsEnergy 100 and 30 per hit, the values run 70,
                            // 40, 10, then -20, so the fourth hit kills it.
                            part[part_index].meshData[i].energy -= mesh_energy_subtract;
                            if (part[part_index].meshData[i].energy <= 0)
                            {
                                part[part_index].meshData[i].energy = 0;

                                part[part_index].meshData[i].killed = true;
                                // The mesh is switched off at once. The 2500 ms timer keeps it
                                // reported by GetTimerExplosionForMesh for explosion effects until
                                // it is hidden.
                                part[part_index].meshData[i].timerExplosion = TimeSpan.FromMilliseconds(2500);
                                part[part_index].baseModel.SetMeshActive(i, false);

                                // When enabled and weak points remain, a coin flip reverses the
                                // body's X drift at four times its current speed. Update then
                                // eases it back to the configured magnitude in the new direction.
                                if (parameters.onWpDestroyed_motionInvert)
                                {
                                    if (GetActiveWeakpoints() > 0)
                                    {
                                        Random rnd = new Random();
                                        if (rnd.Next() % 2 == 0)
                                        {
                                            velAddX *= -4.0f; // reverse rotation movement!
                                        }
                                    }
                                }

                                // Cannons stay reset for this long after each kill; a later kill
                                // restarts the pause.
                                timerAttackPause = TimeSpan.FromMilliseconds(parameters.onWpDestroyed_timeAttackPause_ms);

                                // explosion
                                switch (explosionSoundIndex)
                                {
                                    // Plays the cue for the current index; the index then
                                    // advances, wrapping from 3 back to 1.
                                    case 1:
                                        soundBank.PlayCue("Boss_Explosion_01");
                                        break;
                                    case 2:
                                        soundBank.PlayCue("Boss_Explosion_02");
                                        break;
                                    case 3:
                                        soundBank.PlayCue("Boss_Explosion_03");
                                        break;
                                }
                                if (explosionSoundIndex < 3)
                                {
                                    explosionSoundIndex++;
                                }
                                else
                                {
                                    explosionSoundIndex = 1;
                                }

                                // Creating bonus
                                if (!part[part_index].meshData[i].bonus.Active)
                                {
                                    // A weak point's bonus is launched only if its bonus is not
                                    // already active.
                                    Random rnd = new Random();

                                    // rnd.Next(1, 30000) returns 1 to 29999. Values 20001 to 28999
                                    // give a shield boost (8999 of 29999, about 30%); every other
                                    // value gives a repair bonus.
                                    int probability = rnd.Next(1, 30000);
                                    int bonus_type = 0; // repair bonus
                                    if (probability > 20000 && probability < 29000)
                                    {
                                        bonus_type = 1; // shield boost
                                    }
                                    // The bonus starts 600 units from the weak point's center,
                                    // along the direction from the target toward the center
                                    // object. It moves the opposite way at speed 2, back toward
                                    // the target's side.
                                    part[part_index].meshData[i].bonus.Start(part[part_index].baseModel.GetBoundingSphere(i).Center + (Vector3.Normalize(centerObject.Position - target.Position) * 600), Vector3.Normalize(centerObject.Position - target.Position) * -2, part[part_index].baseModel.RotationMatrix, 0.3f, 0.25f, 32, 3, 0, bonus_type, 0, 0, player);
                                }

                                // Meshes named linked_ plus this weak point's name, in any part,
                                // are flagged killed along with it.
                                SetKilledMeshesNameContains("linked_" + mesh_name);
                                mesh_killed = true;

                                // check for complete killed
                                killed = CheckForKilled();
                                // killed becomes true only when the last weak point mesh is
                                // flagged; state 2 of Update then starts the shrink.
                                if (killed)
                                {
                                    soundBank.PlayCue("Boss_Explosion_04"); // final explosion
                                }
                            }

                            // Setting up graphic feedback
                            if (!part[part_index].meshData[i].weakpointFeedback.Active)
                            {
                                // The flash starts on every damaging hit, not only on kills; a
                                // flash already running is left to finish rather than restarted.
                                part[part_index].meshData[i].weakpointFeedback.Active = true;
                                part[part_index].meshData[i].weakpointFeedback.Visible = true;
                                part[part_index].meshData[i].weakpointFeedback.Scale = 1.0f;
                                part[part_index].meshData[i].weakpointFeedback.alpha = 1.0f;

                            }

                            // Only the first colliding wp_ mesh is handled per call; colliding
                            // meshes without wp_ in their name are passed over.
                            break;
                        }
                    }

                }
            }

            // Barrier hits do no damage: the first colliding barrier mesh only starts its flash,
            // and the method returns.
            if (part_index == 3) // if barrier part
            {
                for (int i = 0; i < mesh_collide.Length; i++)
                {
                    if (part[part_index].baseModel.CollisionData.MeshCollide[i])
                    {
                        // Setting up graphic feedback
                        if (!part[part_index].meshData[i].barrierFeedback.Active)
                        {
                            part[part_index].meshData[i].barrierFeedback.Active = true;
                            part[part_index].meshData[i].barrierFeedback.Visible = true;
                            part[part_index].meshData[i].barrierFeedback.Scale = 1.0f;
                            part[part_index].meshData[i].barrierFeedback.alpha = 1.0f;
                        }
                        return;
                    }

                }
            }


        }

        // Test collisions hit of SHOT vs. BOUNDING SPHERE
        // INPUT:model_test, model_bounding
        // OUTPUT:shot_collide
        public bool FireCollisionTest(BaseModel model_test, CollisionType model_bounding, ref BaseModel shot_collide)
        {
            // Scans every active shot of every cannon in every loaded part and stops at the first
            // whose bounding sphere touches model_test. That shot is switched off and returned in
            // shot_collide, and the result is true. Other overlapping shots wait for later calls;
            // with no hit, shot_collide is set to null.
            for (int i = 0; i < part.Length; i++)
            {
                if (part[i].baseModel != null)
                {
                    for (int m = 0; m < part[i].baseModel.GetModel().Meshes.Count; m++)
                    {
                        if (part[i].meshData[m].fire != null)
                        {
                            for (int j = 0; j < part[i].meshData[m].fire.maxFireShots; j++)
                            {
                                if (part[i].meshData[m].fire.modelFire[j].Active)
                                {
                                    // Check for bounding sphere collision first...
                                    if (fireCollisionTest.Check_BS_BS(part[i].meshData[m].fire.modelFire[j], model_test))
                                    {
                                        // Discart the shot
                                        part[i].meshData[m].fire.modelFire[j].State = 0;
                                        // Switching the shot off here means each shot can be
                                        // reported as a hit only once.
                                        part[i].meshData[m].fire.modelFire[j].Active = false;
                                        shot_collide = part[i].meshData[m].fire.modelFire[j];
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }

            }
            shot_collide = null;
            return false;
        }

    }

}
