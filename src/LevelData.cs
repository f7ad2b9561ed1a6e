using System;
using Microsoft.Xna.Framework;

namespace Orbitroid
{
    /// <summary>
    /// What falls on the planet in a level: nothing, rocks, mines, or both.
    /// </summary>
    public enum eFallObjectTypeLevParam
    {
        None,
        Mix,
        FallZolla,
        FallMine
    }

    /// <summary>
    /// The parameters of a level.
    /// </summary>
    public struct LevelParameters
    {
        // the time left to finish the level
        public TimeSpan Timer;
        // the boss of the level, -1 none
        public int bossIndex;

        public Vector3 skudCellDestroyedIncrement;
        public bool barrieraFeedback;
        public Vector3 barrieraMeshRotationVelocity;

        public float planetoideRubblesVelocityFactor;
        public float planetoideRubblesVelocityFactorRadial;
        public float planetoideRubblesScale;
        public int planetoideRubblesMaxPerZolla;

        public Vector3 coreRotationVelocity;
        public double coreRubbleEvery_ms;
        public double coreBonusEvery_ms;
        public float coreEmissionVelocityFactor;
        public float coreEmissionVelocityFactorRadial;
        public float coreRubblesScale;

        public eFallObjectTypeLevParam fallObjectType;
        public double fallObjectEvery_ms;
        public int fallObjectRndFactor;
        public float fallObjectVelocity;
    }

    /// <summary>
    /// A plate of the planetoid: destructible when its name starts with "Zolla_".
    /// </summary>
    public struct PlanetoideMeshData
    {
        public bool ZollaDestructible;
        public float energy;
        public Vector3 impactPosition;
        public Matrix impactRotationMatrix;
        public TimeSpan timerParticles;
    }

    /// <summary>
    /// A cell of the Skud, the shield: its colour, and whether it can be killed or comes back.
    /// </summary>
    public struct SkudMeshData
    {
        public bool killable;
        public bool reActive;
        public Vector3 color;
    }

    /// <summary>
    /// Killer satellites kill the player; target satellites give bonuses when destroyed.
    /// </summary>
    public enum eSatelliteType
    {
        Killer,
        Target
    }

    /// <summary>
    /// The particle managers: the feedback of the player's fire and the core explosion.
    /// </summary>
    public enum eParticlesManager
    {
        /// <summary>
        /// The explicit values keep these numbers fixed if members are added or reordered.
        /// </summary>
        PlayerFireFeedback = 0,
        CoreExplosion = 1
    }

    /// <summary>
    /// The sounds whose cues the gameplay keeps.
    /// </summary>
    public enum eSound
    {
        MantleExplosion,
        LittleBoom,
        MenuClick,
        Collect,
        SatelliteExplosion,
        Charge,
        EnemyExplode,
        /// <summary>
        /// size is not a sound. It equals 7, the number of members above it, and it stays that
        /// count only while new sounds are added before it.
        /// </summary>
        size
    }
}
