/*
 * Wraps an XNA Model loaded from the Models content folder and adds per-mesh state, bounding
 * volumes, collision bookkeeping, material helpers and drawing. The constructor loads the model
 * and gives each model mesh one BaseMesh entry at the same index. It also computes a bone-space
 * bounding box per mesh from raw vertex bytes and caches the absolute bone transforms in
 * transforms. Each Draw or DrawMesh call builds a world matrix per mesh from the cached bone
 * transform, _rotation_matrix, _scale, _position and the mesh's own offset, refreshes that mesh's
 * bounding sphere through UpdateBounding, then sets BasicEffect matrices and draws. Update moves
 * mesh offsets by their velocities, so the change appears on the next draw, and
 * DrawBoundingBoxBoundingSphere shows the spheres left by the last draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Orbitroid
{
    /// <summary>
    /// Every per-mesh array here (_mesh, _boundingbox, _boundingbox_absolute, _boundingsphere,
    /// MeshCollide) is sized to _model.Meshes.Count and shares its index with _model.Meshes.
    /// </summary>
    public class BaseModel
    {
        public string GetAssetName() { return _assetName; }
        public Model _model;

        protected Vector3 _position;
        public Vector3 _position_blend;
        public Vector3 _velocity;
        public Vector3 _velocity_rotation;
        protected string _contentPath;
        protected string _assetName;
        /// <summary>
        /// Draw and DrawMesh orient the model with _rotation_matrix, not with these three angles.
        /// </summary>
        public float _rotationX;
        public float _rotationY;
        public float _rotationZ;

        protected float _scale;
        protected bool _draw_bounding;
        protected CollisionData _collisiondata;
        public bool visible;
        public bool active;

        protected BaseModel _dummy_object;
        protected Vector3 _dummy_pos_offset;
        protected CollisionType _collision_type;

        /// <summary>
        /// One entry per model mesh, holding the mesh's own offset, velocity, flags and alpha on
        /// top of the model-wide transform.
        /// </summary>
        protected BaseMesh[] _mesh;
        protected GraphicsDevice _graphics_device;

        public Matrix _rotation_matrix;
        public Quaternion _quaternion;
        public int _state;
        public float alpha;
        public TimeSpan timer;
        /// <summary>
        /// Absolute bone transforms copied once in the constructor; Draw and DrawMesh index it by
        /// each mesh's parent bone index, so bone changes made later on the Model are not seen
        /// until this array is refilled.
        /// </summary>
        public Matrix[] transforms;

        public BaseModel()
        {

        }

        /// <summary>
        /// Requires the game to provide an IGraphicsDeviceService and the asset to exist under
        /// Models\; the renderers bs and bc are kept only for DrawBoundingBoxBoundingSphere.
        /// </summary>
        public BaseModel(Game game, ContentManager contentManager, string assetName, BoundingSphereRenderer bs, BoundingBoxRenderer bc,Material fx = null)
        {
            IGraphicsDeviceService graphicsDeviceService = (IGraphicsDeviceService)game.Services.GetService(typeof(IGraphicsDeviceService)); ;
            _graphics_device = graphicsDeviceService.GraphicsDevice;

            _contentPath = @"Models\";
            _assetName = assetName;

            // The asset path is the content-relative folder plus the name, e.g. "ship" loads
            // Models\ship.
            _model = contentManager.Load<Model>(_contentPath + assetName);

            _velocity = Vector3.Zero;
            _velocity_rotation = Vector3.Zero;
            _draw_bounding = false;
            _collisiondata.Reset();
            visible = true;
            _dummy_object = null;
            _collision_type = CollisionType.BoundingSphere;
            _scale = 1.0f;
            _rotationX = _rotationY = _rotationZ = 0.0f;
            active = true;
            _material = null;
            _rotation_matrix = Matrix.Identity;
            _quaternion = Quaternion.Identity;
            alpha = 1.0f;
            timer = TimeSpan.Zero;

            // A non-null Tag on the loaded Model is taken as the sign that it carries animation
            // data.
            if (_model.Tag == null)
            {
                _animation = false;
            }
            else
            {
                _animation = true;
            }

            if (_animation)
            {
                Animation = new ClassAnim(game, _model);
            }

            // Both box arrays must exist before CreateBoundingBoxFromModel runs, because it writes
            // into each of them.
            _boundingbox = new BoundingBox[_model.Meshes.Count];
            _boundingbox_absolute = new BoundingBox[_model.Meshes.Count];
            CreateBoundingBoxFromModel();

            _boundingsphere = new BoundingSphere[_model.Meshes.Count];
            // A factor of 1 keeps the geometric radius; the property setter clamps later changes.
            _boundingSphereRadiusAdjust = 1f;
            _boundingSphereRenderer = bs;
            _boundingCube = bc;

            _mesh = new BaseMesh[_model.Meshes.Count];
            for (int i = 0; i < _model.Meshes.Count; i++)
            {
                _mesh[i].Velocity = new Vector3(0, 0, 0);
                _mesh[i].Position = new Vector3(0, 0, 0);
                _mesh[i].Active = true;
                _mesh[i].Visible = true;
                _mesh[i].Name = _model.Meshes[i].Name;
                _mesh[i].Scale = 1f;
                _mesh[i].Rotation = Vector3.Zero;
                _mesh[i].RotationVelocity = Vector3.Zero;
                _mesh[i].Alpha = 1f;
                _mesh[i].Transform = Matrix.Identity;
            }

            // Holds 64 slots, each set to -1, the same value GetMeshIndex returns for "no mesh".
            _collisiondata.LastobjCollideMeshIndex = new int[64];
            for (int i = 0; i < _collisiondata.LastobjCollideMeshIndex.Length; i++)
            {
                _collisiondata.LastobjCollideMeshIndex[i] = -1;
            }

            // One collision flag per model mesh.
            _collisiondata.MeshCollide = new bool[_model.Meshes.Count];


            // For an animated model the fx argument is ignored and _material stays null.
            if (!_animation)
            {
                if (fx != null)
                {
                    _material = fx;
                }
            }

            transforms = new Matrix[_model.Bones.Count];
            // Fills transforms with each bone's transform relative to the model root.
            _model.CopyAbsoluteBoneTransformsTo(transforms);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only clears references; the Model itself stays owned by the ContentManager that loaded
        /// it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _model = null;
                _mesh = null;
                _assetName = null;
                _boundingsphere = null;
                _boundingbox = null;
                _collisiondata.LastobjCollideMeshIndex = null;
                _collisiondata.MeshCollide = null;
                transforms = null;
            }
        }

        /// <summary>
        /// Reloads the model using the same Models\ prefix as the constructor.
        /// </summary>
        private void Load(ContentManager contentManager, string assetName)
        {
            _model = contentManager.Load<Model>(_contentPath + assetName);
        }


        public Vector3 Position
        {
            set { _position = value; }
            get { return _position; }
        }


        public Vector3 Velocity
        {
            set { _velocity = value; }
            get { return _velocity; }
        }

        public Matrix RotationMatrix
        {
            get { return _rotation_matrix; }
            set { _rotation_matrix = value; }
        }

        public bool DrawBounding
        {
            set { _draw_bounding = value; }
            get { return _draw_bounding; }
        }


        public float Scale
        {
            set { _scale = value; }
            get { return _scale; }
        }


        public CollisionType CollisionType
        {
            set { _collision_type = value; }
            get { return _collision_type; }
        }

        /// <summary>
        /// True when the loaded Model had a non-null Tag.
        /// </summary>
        public bool Animated() { return _animation; }

        public Model GetModel() { return _model; }

        /// <summary>
        /// A replacement array must still hold at least one entry per model mesh, since Update and
        /// Draw index it up to _model.Meshes.Count.
        /// </summary>
        public BaseMesh[] Meshes
        {
            set { _mesh = value; }
            get { return _mesh; }
        }

        /// <summary>
        /// These getters return the stored arrays; a sphere only reflects the current pose after
        /// its mesh has been drawn or passed to UpdateBounding.
        /// </summary>
        public BoundingSphere[] GetBoundingSphere() { return _boundingsphere; }
        public BoundingBox[] GetBoundingBox() { return _boundingbox; }
        public BoundingSphere GetBoundingSphere(int index) { return _boundingsphere[index]; }
        public BoundingBox GetBoundingBox(int index) { return _boundingbox[index]; }
        /// <summary>
        /// Writes only the absolute array; GetBoundingBox still returns the load-time box.
        /// </summary>
        protected void ModifyBoundingBox(int index, BoundingBox bb) { _boundingbox_absolute[index] = bb; }

        public bool Active
        {
            set { active = value; }
            get { return active; }
        }

        public int State
        {
            set { _state = value; }
            get { return _state; }
        }

        public CollisionData CollisionData
        {
            set { _collisiondata = value; }
            get { return _collisiondata; }
        }

        public bool CollisionDetected
        {
            set { _collisiondata.bCollisionDetected = value; }
            get { return _collisiondata.bCollisionDetected; }
        }

        public BaseModel CollisionObject
        {
            set { _collisiondata.LastobjCollide = value; }
            get { return _collisiondata.LastobjCollide; }
        }

        public Vector3 CollisionBackupPosition
        {
            set { _collisiondata.posBeforeCollide = value; }
            get { return _collisiondata.posBeforeCollide; }
        }

        public Vector3 CollisionBackupVelocity
        {
            set { _collisiondata.velBeforeCollide = value; }
            get { return _collisiondata.velBeforeCollide; }
        }

        public int[] CollisionMeshIndex
        {
            set { _collisiondata.LastobjCollideMeshIndex = value; }
            get { return _collisiondata.LastobjCollideMeshIndex; }
        }

        /// <summary>
        /// Saves position and velocity so they can be read back through CollisionBackupPosition and
        /// CollisionBackupVelocity.
        /// </summary>
        public void CollisionDataBackup()
        {
            _collisiondata.posBeforeCollide = _position;
            _collisiondata.velBeforeCollide = _velocity;
        }

        public bool Visible
        {
            set { visible = value; }
            get { return visible; }
        }

        /// <summary>
        /// Linear search by mesh name that returns the first matching index, or -1 when no mesh
        /// matches.
        /// </summary>
        public int GetMeshIndex(string mesh_name)
        {
            for (int i = 0; i < _model.Meshes.Count; i++)
            {
                if (_model.Meshes[i].Name == mesh_name)
                {
                    return i;
                }
            }
            return -1;
        }

        public void SetMeshVelocity(string mesh_name, Vector3 vel)
        {
            // The name must match a mesh, because the looked-up index goes straight into the
            // array.
            int index = GetMeshIndex(mesh_name);
            _mesh[index].Velocity = vel;
        }

        public void SetMeshVelocity(int mesh_index, Vector3 vel)
        {
            _mesh[mesh_index].Velocity = vel;
        }

        public Vector3 GetMeshVelocity(int mesh_index)
        {
            return _mesh[mesh_index].Velocity;
        }

        public Vector3 GetMeshPosition(int mesh_index)
        {
            return _mesh[mesh_index].Position;
        }

        public string GetMeshName(int mesh_index)
        {
            return _mesh[mesh_index].Name;
        }

        public void SetMeshVisible(string mesh_name, bool visible)
        {
            int index = GetMeshIndex(mesh_name);
            _mesh[index].Visible = visible;
        }

        public void SetMeshVisible(int mesh_index, bool visible)
        {
            _mesh[mesh_index].Visible = visible;
        }

        public bool GetMeshVisible(int mesh_index)
        {
            return _mesh[mesh_index].Visible;
        }

        /// <summary>
        /// Despite its name, the bool parameter sets the Active flag, not Visible.
        /// </summary>
        public void SetMeshActive(int mesh_index, bool visible)
        {
            _mesh[mesh_index].Active = visible;
        }

        public bool GetMeshActive(int mesh_index)
        {
            return _mesh[mesh_index].Active;
        }

        public Vector3 GetAbsoluteBonePosition(string bone_name)
        {
            return Vector3.Zero;
        }

        public Vector3 GetAbsoluteMeshPosition(string mesh_name)
        {
            return Vector3.Zero;
        }


        /// <summary>
        /// EFFECT
        /// </summary>
        public Material _material;
        public Material Material
        {
            set { _material = value; }
            get { return _material; }
        }

        /// <summary>
        /// Every part of every mesh gets the same effect instance. Draw and DrawMesh set matrices
        /// only on BasicEffect, so this effect's parameters are left as they are.
        /// </summary>
        public void SetMaterial(ContentManager contentManager, GraphicsDevice graphicsDevice, string assetName)
        {
            _material = new Material(contentManager, graphicsDevice, assetName);

            foreach (ModelMesh mesh in _model.Meshes)
            {
                foreach (ModelMeshPart mp in mesh.MeshParts)
                {
                    mp.Effect = _material.effect;
                }
            }
        }

        /// <summary>
        /// Each mesh part gets its own new BasicEffect, created with no effect pool.
        /// </summary>
        public void SetMaterialBasicEffect(ContentManager contentManager, GraphicsDevice graphicsDevice)
        {
            foreach (ModelMesh mesh in _model.Meshes)
            {
                foreach (ModelMeshPart mp in mesh.MeshParts)
                {
                    mp.Effect = new BasicEffect(graphicsDevice, null);
                }
            }
        }

        /// <summary>
        /// These forwarding methods need _material to be set, either by the constructor's fx
        /// argument or by SetMaterial.
        /// </summary>
        public EffectParameter MaterialAddParameter(string name)
        {

            return _material.AddParameter(name);
        }

        public EffectParameter MaterialAddParameter(string name, MaterialDrawParam drawParamType)
        {
            return _material.AddParameter(name, drawParamType);
        }

        public EffectParameter MaterialGetParameter(string name)
        {
            return _material.GetParameter(name);
        }

        public void MaterialSetTechnique(int index)
        {
            _material.SetTechnique(index);
        }

        public void MaterialSetTechnique(string name)
        {
            _material.SetTechnique(name);
        }


        #region BOUNDING BOX + SPHERE STUFF
        /// <summary>
        /// BOUNDING BOX + SPHERE STUFF
        /// </summary>
        private bool _animation;
        private BoundingBox[] _boundingbox;
        private BoundingBox[] _boundingbox_absolute;
        private BoundingSphere[] _boundingsphere;

        private float _boundingSphereRadiusAdjust;
        private BoundingSphereRenderer _boundingSphereRenderer;
        private BoundingBoxRenderer _boundingCube;
        /// <summary>
        /// Values are clamped to the range 0.1 to 1000, so setting 0 stores 0.1 and setting 5000
        /// stores 1000.
        /// </summary>
        public float BoundingSphereRadiusAdjust
        {
            set
            {
                _boundingSphereRadiusAdjust = value;
                _boundingSphereRadiusAdjust = MathHelper.Clamp(_boundingSphereRadiusAdjust, 0.1f, 1000f);
            }
            get { return _boundingSphereRadiusAdjust; }
        }

        /// <summary>
        /// Adds each visible mesh's velocity to its offset once per call, e.g. offset (0,0,0) with
        /// velocity (0,1,0) becomes (0,2,0) after two calls; Draw then adds the offset as a world
        /// translation.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < _model.Meshes.Count; i++)
            {
                if ((_mesh[i].Visible) && (_mesh[i].Velocity.Length() > 0))
                {
                    _mesh[i].Position += _mesh[i].Velocity;
                }
            }
        }

        BoundingFrustum _bfBoundingFrustum;
        /// <summary>
        /// Reused scratch value; BoundingSphere is a struct, so each store into _boundingsphere
        /// copies it.
        /// </summary>
        BoundingSphere sphere = new BoundingSphere();
        /// <summary>
        /// Recomputes one mesh's world-space bounding sphere from the model's stored mesh sphere
        /// and the world matrix w built by Draw or DrawMesh.
        /// </summary>
        public void UpdateBounding(ref Matrix w, int mesh_index)
        {
            if (_collision_type == CollisionType.Null)
            {
                return;
            }

            // A mesh is skipped only when it is both inactive and invisible; either flag alone
            // keeps its sphere updated.
            if (!_mesh[mesh_index].Active && !_mesh[mesh_index].Visible)
            {
                return;
            }

            // The sphere center is moved into world space by the same matrix used to draw the
            // mesh.
            sphere.Center = Vector3.Transform(_model.Meshes[mesh_index].BoundingSphere.Center, w);

            float max = 0;
            Vector3 vv;

            // The radius is measured by transforming a point one radius along local X and taking
            // its distance from the new center, so scale is read from the X axis only; e.g. radius
            // 2 under scale 3 gives a point 6 away, so max is 6.
            vv = Vector3.Transform(_model.Meshes[mesh_index].BoundingSphere.Center + Vector3.UnitX * _model.Meshes[mesh_index].BoundingSphere.Radius, w);
            max = (vv - sphere.Center).Length();


            // With an adjust of 1.5 the example radius 6 becomes 9.
            sphere.Radius = max * _boundingSphereRadiusAdjust;
            _boundingsphere[mesh_index] = sphere;
        }
        #endregion

        #region ANIMATION (BlendAnim + RigidAnim)
        public ClassAnim Animation;
        /// <summary>
        /// Holds the current and previous animation names and the blend fields; blendFactor starts
        /// at 0 with an increment of 0.05 and blending off.
        /// </summary>
        public class ClassAnim
        {
            #region BlendAnim/RigidAnim
            public string currAnimationName;
            public string prevAnimationName;

            public float blendFactor;
            public int blendState;
            public bool blending;
            public float blendFactorInc;

            public ClassAnim(Game game, Model model)
            {
                currAnimationName = "curr";
                prevAnimationName = "prev";

                blendFactor = 0f;
                blendFactorInc = 0.05f;
                blendState = 2;
                blending = false;
            }

            public void AddController(Game game, string name)
            {
            }

            public void RunController(string name)
            {
            }

            public void RunController(string name, float speed_factor)
            {
            }

            #endregion

        }

        /// <summary>
        /// Builds one axis-aligned box per mesh by scanning the vertex bytes of all its parts, then
        /// moves the box by the mesh's parent bone transform.
        /// </summary>
        private void CreateBoundingBoxFromModel()
        {
            // A local copy of the absolute bone transforms is used here, because transforms is
            // filled only later in the constructor.
            Matrix[] boneTransforms = new Matrix[_model.Bones.Count];
            _model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            for (int j = 0; j < _model.Meshes.Count; j++)
            {
                // Starting max at the lowest float and min at the highest means the first vertex
                // read replaces both.
                Vector3 _max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                Vector3 _min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

                ModelMesh mesh = _model.Meshes[j];

                // Look up mesh data's size in an integer
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    int stride = meshPart.VertexStride;
                    // The byte count is stride times vertex count, e.g. 32-byte vertices times 100
                    // vertices gives 3200 bytes.
                    int vertexBufferSize = meshPart.NumVertices;

                    // Create a byte array using the mesh data size
                    byte[] vertexData = new byte[stride * vertexBufferSize];

                    // vertexData now is a huge array of all the mesh's bytes
                    if (vertexData.Length > 0)
                    {
                        // Reads from the part's first vertex (stream offset plus base vertex times
                        // stride); the element stride is 1 because the target is a raw byte array.
                        mesh.VertexBuffer.GetData(meshPart.StreamOffset + meshPart.BaseVertex * stride, vertexData, 0, vertexData.Length, 1);

                        // Loop through byte array getting the three floats that make up each vertice
                        for (int i = 0; i < vertexData.Length; )
                        {
                            // Takes the first three floats of each vertex as its position, so the
                            // position must sit at byte offset 0 of the vertex layout.
                            float x = BitConverter.ToSingle(vertexData, i);
                            float y = BitConverter.ToSingle(vertexData, i + 4);
                            float z = BitConverter.ToSingle(vertexData, i + 8);

                            // Set _max and _min's x,y,z to mesh's x,y,z
                            if (x < _min.X) _min.X = x;
                            if (x > _max.X) _max.X = x;
                            if (y < _min.Y) _min.Y = y;
                            if (y > _max.Y) _max.Y = y;
                            if (z < _min.Z) _min.Z = z;
                            if (z > _max.Z) _max.Z = z;

                            // Jumps to the next vertex, e.g. with a stride of 32 the reads are at
                            // offsets 0, 4, 8, then 32, 36, 40.
                            i += stride;
                        }
                    }
                }

                // Make sure position and scale is taken into account
                Matrix transform = boneTransforms[mesh.ParentBone.Index];
                // The box is first built in the mesh's local space and only then moved by the bone
                // transform.
                BoundingBox mBB = new BoundingBox(_min, _max);

                Vector3[] corners = mBB.GetCorners();
                // All eight corners are transformed and the box is rebuilt from them, because a
                // rotated box is no longer axis-aligned.
                Vector3.Transform(corners, ref transform, corners);
                mBB = BoundingBox.CreateFromPoints(corners);

                _boundingbox[j] = mBB;
                // Both arrays start equal; only ModifyBoundingBox later changes the absolute one.
                _boundingbox_absolute[j] = mBB;
            }
        }
        #endregion


        #region DUMMIES
        /// <summary>
        /// Records the dummy model and the offset from it.
        /// </summary>
        public void LinkToDummy(BaseModel dummy_object, Vector3 dummy_pos_offset)
        {
            _dummy_object = dummy_object;
            _dummy_pos_offset = dummy_pos_offset;
        }
        #endregion

        #region DRAW
        /// <summary>
        /// DRAW
        /// </summary>
        public virtual void Draw(float aspectratio,
                                Matrix view,
                                Matrix projection)
        {
            {

                // The world matrix applies, in order, the mesh's bone transform, _rotation_matrix,
                // uniform _scale and the _position translation, all in XNA's row-vector order.
                Matrix w;

                // Draw the model. A model can have multiple meshes, so loop.
                for (int i = 0; i < _model.Meshes.Count; i++)
                {
                    // This is where the mesh orientation is set, as well 
                    // as our camera and projection.

                    w = transforms[_model.Meshes[i].ParentBone.Index] *
                        _rotation_matrix * Matrix.CreateScale(_scale) *
                        Matrix.CreateTranslation(_position);

                    // The mesh offset is applied after rotation and scale, so it moves the mesh in
                    // world axes and is not scaled; a zero offset skips the extra multiply.
                    if (_mesh[i].Position.Length() > 0)
                    {
                        w *= Matrix.CreateTranslation(_mesh[i].Position);
                    }


                    // Bounding spheres are refreshed before the visibility checks, so hidden
                    // meshes still get current spheres, subject to UpdateBounding's own early
                    // returns.
                    UpdateBounding(ref w, i);

                    // Render mesh if visible

                    if (visible)
                    {
                        // Only BasicEffect instances receive view, projection, world and alpha;
                        // other effect types are drawn with whatever parameters they already hold.
                        for (int j = 0; j < _model.Meshes[i].Effects.Count; j++)
                        {
                            if (_model.Meshes[i].Effects[j] is BasicEffect)
                            {
                                BasicEffect basicEffect = (BasicEffect)_model.Meshes[i].Effects[j];
                                basicEffect.View = view;
                                basicEffect.Projection = projection;
                                basicEffect.World = w;
                                basicEffect.Alpha = alpha;
                            }
                        }

                        // Drawing needs both the model-wide visible flag and the mesh's own
                        // Visible flag.
                        if (_mesh[i].Visible)
                        {
                            _model.Meshes[i].Draw();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Debug view of mesh i's volume, drawn only when DrawBounding is on, the model is visible
        /// and the mesh is active.
        /// </summary>
        public void DrawBoundingBoxBoundingSphere(ModelMesh mesh,
                                                Matrix view,
                                                Matrix projection,
                                                int i)
        {
            if (!_draw_bounding)
                return;

            if (!Visible)
                return;

            if (!_mesh[i].Active)
                return;

            // Draw the bounding sphere

            if (this.CollisionType == CollisionType.BoundingSphere)
            {
                // The sphere drawn is the one stored by the most recent UpdateBounding call for
                // this mesh.
                _boundingSphereRenderer.Draw(_boundingsphere[i], Color.Red, view, projection);
            }

            // Draw the bounding box

            if (this.CollisionType == CollisionType.BoundingBox)
            {
                BoundingSphere sphere2;
                Color color;

                // Marks the box corners with radius-5 spheres, gold at Max and green at Min. The
                // box is the load-time bone-space box, not moved by the model's position, rotation
                // or scale.
                sphere2.Center = _boundingbox[i].Max;
                sphere2.Radius = 5;

                color = Color.Gold;
                _boundingSphereRenderer.Draw(sphere2, color, view, projection);

                sphere2.Center = _boundingbox[i].Min;
                sphere2.Radius = 5;

                color = Color.Green;
                _boundingSphereRenderer.Draw(sphere2, color, view, projection);

                // View and projection must be set on the box renderer before Set and Draw.
                _boundingCube.View = view;
                _boundingCube.Projection = projection;
                _boundingCube.Set(_boundingbox[i]);
                _boundingCube.Draw();
            }
        }

        /// <summary>
        /// Draws a single mesh with the same world matrix as Draw. It checks only the mesh's own
        /// Visible flag, not the model-wide one, and it uses the alpha argument instead of the
        /// alpha field.
        /// </summary>
        public void DrawMesh(float aspectratio,
                                Matrix view,
                                Matrix projection, int mesh_index, Vector3 emissive_color, float alpha)
        {

            // Only want to display visible meshes

            if (!_mesh[mesh_index].Visible)
            {
                return;
            }


            ModelMesh mesh = _model.Meshes[mesh_index];

            Matrix w = transforms[mesh.ParentBone.Index] * _rotation_matrix * Matrix.CreateScale(_scale) *
            Matrix.CreateTranslation(_position);

            // As in Draw, a non-zero mesh offset is added as a world-space translation after
            // rotation and scale.
            if (_mesh[mesh_index].Position.Length() > 0)
            {
                w *= Matrix.CreateTranslation(_mesh[mesh_index].Position);
            }


            // Keeps this mesh's bounding sphere in step with the pose it is drawn in.
            UpdateBounding(ref w, mesh_index);

            for (int j = 0; j < mesh.Effects.Count; j++)
            {
                if (mesh.Effects[j] is BasicEffect)
                {
                    BasicEffect basicEffect = (BasicEffect)mesh.Effects[j];
                    basicEffect.View = view;
                    basicEffect.Projection = projection;
                    basicEffect.World = w;
                    basicEffect.Alpha = alpha;
                    // The emissive color is set here only; Draw leaves whatever emissive color the
                    // effect last held.
                    basicEffect.EmissiveColor = emissive_color;
                }
            }

            mesh.Draw();
        }
        #endregion


    }
}
