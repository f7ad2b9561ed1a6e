using Microsoft.Xna.Framework;

namespace Orbitroid
{
    /// <summary>
    /// What a BaseModel keeps of each of its meshes: an offset that moves by a velocity (tiles knocked off),
    /// its own rotation, scale and alpha, the flags and the original bone transform.
    /// </summary>
    public struct BaseMesh
    {
        public string Name;
        /// <summary>
        /// Offset in world units, applied as a translation after the model's own world matrix. A
        /// zero offset skips that translation.
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// Added to Position on each BaseModel.Update call, and only while the mesh is Visible.
        /// </summary>
        public Vector3 Velocity;
        public Vector3 Rotation;
        public Vector3 RotationVelocity;
        public float Scale;
        public float Alpha;
        public bool Active;
        public bool Visible;
        /// <summary>
        /// Identity unless set. Boss stores a bone's starting transform here and rebuilds the bone
        /// from it.
        /// </summary>
        public Matrix Transform;
    }

    /// <summary>
    /// How a model takes part in collisions: None and Null take no part, and Null keeps no bounds.
    /// </summary>
    public enum CollisionType
    {
        None,
        BoundingSphere,
        BoundingBox,
        Null
    }

    /// <summary>
    /// The parameters a Material keeps for drawing.
    /// </summary>
    public enum MaterialDrawParam
    {
        World,
        View,
        Projection,
        LightPosition,
        LightColor,
        AmbientLightColor,
        Shininess,
        SpecularPower
    }

    /// <summary>
    /// The state of a game entity; 0 is not active.
    /// </summary>
    public enum eEntityState
    {
        NOT_ACTIVE = 0,
        ACTIVE = 1
    }
}
