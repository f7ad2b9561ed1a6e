using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitroid
{
    /// <summary>
    /// Vertex layout used by the particle system.
    /// </summary>
    struct ParticleVertex
    {
        // Size of this vertex in bytes.
        public const int SizeInBytes = 32;

        // Starting position of the particle.
        public Vector3 Position;

        // Starting velocity of the particle.
        public Vector3 Velocity;

        // Random values used to vary the particle appearance.
        public Color Random;

        // Time at which the particle was created.
        public float Time;

        // Describes the layout of this vertex structure.
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3,
                                    VertexElementMethod.Default,
                                    VertexElementUsage.Position, 0),

            new VertexElement(0, 12, VertexElementFormat.Vector3,
                                     VertexElementMethod.Default,
                                     VertexElementUsage.Normal, 0),

            new VertexElement(0, 24, VertexElementFormat.Color,
                                     VertexElementMethod.Default,
                                     VertexElementUsage.Color, 0),

            new VertexElement(0, 28, VertexElementFormat.Single,
                                     VertexElementMethod.Default,
                                     VertexElementUsage.TextureCoordinate, 0),
        };
    }
}
