using System;
using Microsoft.Xna.Framework;

namespace Orbitroid
{
    /// <summary>
    /// How a boss moves and fights.
    /// </summary>
    public struct BossParameters
    {
        // final orbit radius
        public float orbitRay;
        // stop orbiting once arrived
        public bool fixedPosition;
        // orbit angle speed, degrees per ms
        public float velocity_add_x;
        public float velocity_add_y;
        // body spin about Y, weak points spin about Z, barrier spin
        public float velocity_rotation;
        public float weakPointsVelocityRotation;
        public Vector3 barrierVelocityRotation;
        // hit points of each weak point
        public int weakPointsEnergy;
        // on a weak point killed: the motion may turn, and the attack pauses
        public bool onWpDestroyed_motionInvert;
        public double onWpDestroyed_timeAttackPause_ms;
    }

    /// <summary>
    /// A part of a boss: 0 the body, 1 the fixed part, 2 the weak points, 3 the barrier.
    /// </summary>
    struct modelData
    {
        public BaseModel baseModel;
        public float orbit;
        public Utils.eDrawMethod drawMethod;
        public Vector4 lightColor;
        public Vector4 ambientLightColor;
        public float shininess;
        public float specularPower;
        public MeshData[] meshData;
    }

    /// <summary>
    /// A mesh of a boss part: its energy, its cannon, its bonus and its feedbacks.
    /// </summary>
    struct MeshData
    {
        public bool killed;
        public TimeSpan timerExplosion;
        public int energy;
        public FireEnemy fire;
        public Bonus bonus;
        public BaseModel weakpointFeedback;
        public BaseModel barrierFeedback;
    }
}
