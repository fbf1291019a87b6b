using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using System;

namespace MiGMadness
{
    /// <summary>
    /// One vertex of a particle quad. The field order and offsets must match VertexDeclaration and
    /// the shader inputs.
    /// </summary>
    struct ParticleVertex
    {
        // Which corner of the particle quad does this vertex represent?
        public Short2 Corner;

        // Stores the starting position of the particle.
        public Vector3 Position;

        // Stores the initial velocity of the particle.
        public Vector3 Velocity;

        // Four random values, used to make each particle look slightly different.
        public Color Random;

        /// Stores the time (in seconds) at which this particle was created.
        public float Time;

        // Describe the layout of this vertex structure.
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
        (
            new VertexElement(0, VertexElementFormat.Short2,
                              VertexElementUsage.Position, 0),

            new VertexElement(4, VertexElementFormat.Vector3,
                              VertexElementUsage.Position, 1),

            new VertexElement(4 + sizeof(float) * 3, VertexElementFormat.Vector3,
                              VertexElementUsage.Normal, 0),

            new VertexElement(4 + sizeof(float) * 3 * 2, VertexElementFormat.Color,
                              VertexElementUsage.Color, 0),

            new VertexElement(4 + sizeof(float) * 3 * 2 + 4, VertexElementFormat.Single,
                              VertexElementUsage.TextureCoordinate, 0)
        );

        /// <summary>
        /// 36 bytes in total. This must agree with the offsets above, or the vertex stride will be
        /// wrong.
        /// </summary>
        public const int SizeInBytes = 4 + 3 * 4 + 3 * 4 + 4 + 4;
    }
}
