using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Orbitroid
{
    /// <summary>
    /// A mine of a UFO flock: the mine, its blast and its warning ring.
    /// </summary>
    public struct MineData
    {
        public BaseModel mine;
        public BaseModel explosion;
        public BaseModel warning;
        public Cue cueWarning;
    }

    /// <summary>
    /// What falls on the planet: a rock or a mine.
    /// </summary>
    public enum eFallObjectType
    {
        Zolla,
        FallMine
    }

    /// <summary>
    /// The phases of a level; the first is the shield.
    /// </summary>
    public enum eLevelPhase
    {
        Skud,
        Attack,
        Core,
        Boss,
        GameOver,
        OuterSpace
    }
}
