// Part of the content stand-in (see Program.cs): placeholder models, plain boxes written in MonoGame's
// Model format, because mgcb's model importers need a native Assimp library that these machines cannot
// load. Every mesh is one box with one part: VertexPositionNormalTexture vertices, 16-bit indices, a
// triangle list and a plain white BasicEffect. +Z is the direction of travel and +Y is up.
using System.IO;
using System.Numerics;

namespace ContentStandIn
{
    internal static class Models
    {
        // The vertex buffer reader finds the declaration reader by type, so it is listed although no
        // object names it by index.
        private static readonly string[] Readers =
        {
            "Microsoft.Xna.Framework.Content.ModelReader",
            "Microsoft.Xna.Framework.Content.StringReader",
            "Microsoft.Xna.Framework.Content.VertexBufferReader",
            "Microsoft.Xna.Framework.Content.VertexDeclarationReader",
            "Microsoft.Xna.Framework.Content.IndexBufferReader",
            "Microsoft.Xna.Framework.Content.BasicEffectReader",
        };

        // 1-based indices into Readers; 0 stands for null.
        private const int ModelReader = 1;
        private const int StringReader = 2;
        private const int VertexBufferReader = 3;
        private const int IndexBufferReader = 5;
        private const int BasicEffectReader = 6;

        // Position, normal and texture coordinate: 8 floats a vertex, 4 vertices and 2 triangles a face.
        private const int VertexStride = 32;
        private const int VertexCount = 24;
        private const int TriangleCount = 12;

        private static readonly Vector3[] FaceDirections =
        {
            Vector3.UnitX, -Vector3.UnitX, Vector3.UnitY, -Vector3.UnitY, Vector3.UnitZ, -Vector3.UnitZ,
        };

        /// <summary>
        /// One box mesh, centred on its bone. Offset places the bone in the model; an inside box faces
        /// inwards, to be seen from within.
        /// </summary>
        private sealed class Box
        {
            public Box(string name, Vector3 halfSize, Vector3 offset = default, bool inside = false)
            {
                Name = name;
                HalfSize = halfSize;
                Offset = offset;
                Inside = inside;
            }

            public string Name { get; }
            public Vector3 HalfSize { get; }
            public Vector3 Offset { get; }
            public bool Inside { get; }
        }

        /// <summary>
        /// The aircraft are 5 units long: a fuselage along Z, wings across it and a cockpit on top
        /// towards the nose, each on its own bone. The munitions are one box each, and the sky is a
        /// large box seen from inside.
        /// </summary>
        public static void Write(string folder)
        {
            Box[] aircraft =
            {
                new Box("Fuselage", new Vector3(0.35f, 0.35f, 2.5f)),
                new Box("Wings", new Vector3(2.5f, 0.06f, 0.6f), new Vector3(0, 0, -0.25f)),
                new Box("Cockpit", new Vector3(0.25f, 0.2f, 0.45f), new Vector3(0, 0.5f, 1.2f)),
            };
            WriteModel(Path.Combine(folder, "MIG15.xnb"), aircraft);
            WriteModel(Path.Combine(folder, "F86Sabre.xnb"), aircraft);
            WriteModel(Path.Combine(folder, "bullet.xnb"), new Box("Body", new Vector3(0.3f, 0.3f, 10)));
            WriteModel(Path.Combine(folder, "rocket.xnb"), new Box("Body", new Vector3(0.6f, 0.6f, 6)));
            WriteModel(Path.Combine(folder, "missile.xnb"), new Box("Body", new Vector3(0.6f, 0.6f, 6)));
            WriteModel(Path.Combine(folder, "mortar.xnb"), new Box("Body", new Vector3(0.8f, 0.8f, 6)));
            WriteModel(Path.Combine(folder, "skybox.xnb"), new Box("Sky", new Vector3(400), inside: true));
        }

        /// <summary>
        /// A model of one mesh hangs it on the root bone; a model of several gives each mesh its own
        /// bone, a child of the root. Each mesh has three shared resources, in order: its vertex
        /// buffer, index buffer and effect.
        /// </summary>
        private static void WriteModel(string path, params Box[] boxes)
        {
            bool ownBones = boxes.Length > 1;
            int boneCount = ownBones ? boxes.Length + 1 : 1;

            Xnb.Write(path, Readers, 3 * boxes.Length, writer =>
            {
                writer.Write7BitEncodedInt(ModelReader);

                // Bones: names and transforms, then the hierarchy as 1-based bone references.
                writer.Write((uint)boneCount);
                WriteBone(writer, "Root", Vector3.Zero);
                for (int i = 1; i < boneCount; i++)
                {
                    WriteBone(writer, boxes[i - 1].Name, boxes[i - 1].Offset);
                }
                writer.Write((byte)0); // the root has no parent
                writer.Write((uint)(boneCount - 1));
                for (int i = 1; i < boneCount; i++)
                {
                    writer.Write((byte)(i + 1));
                }
                for (int i = 1; i < boneCount; i++)
                {
                    writer.Write((byte)1); // parent: the root
                    writer.Write(0u); // no children
                }

                writer.Write(boxes.Length);
                for (int i = 0; i < boxes.Length; i++)
                {
                    WriteString(writer, boxes[i].Name);
                    writer.Write((byte)(ownBones ? i + 2 : 1)); // parent bone
                    WriteVector(writer, Vector3.Zero); // bounding sphere: the box's centre...
                    writer.Write(boxes[i].HalfSize.Length()); // ...and its corners
                    writer.Write7BitEncodedInt(0); // tag: null
                    writer.Write(1); // parts
                    writer.Write(0); // vertex offset
                    writer.Write(VertexCount);
                    writer.Write(0); // start index
                    writer.Write(TriangleCount);
                    writer.Write7BitEncodedInt(0); // tag: null
                    writer.Write7BitEncodedInt(3 * i + 1); // shared resources, 1-based
                    writer.Write7BitEncodedInt(3 * i + 2);
                    writer.Write7BitEncodedInt(3 * i + 3);
                }
                writer.Write((byte)1); // root bone
                writer.Write7BitEncodedInt(0); // tag: null

                foreach (Box box in boxes)
                {
                    WriteVertexBuffer(writer, box);
                    WriteIndexBuffer(writer);
                    WriteBasicEffect(writer);
                }
            });
        }

        /// <summary>
        /// A bone's name and its transform relative to its parent: here only a translation.
        /// </summary>
        private static void WriteBone(BinaryWriter writer, string name, Vector3 translation)
        {
            WriteString(writer, name);
            Matrix4x4 transform = Matrix4x4.CreateTranslation(translation);
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    writer.Write(transform[row, column]);
                }
            }
        }

        private static void WriteString(BinaryWriter writer, string value)
        {
            writer.Write7BitEncodedInt(StringReader);
            writer.Write(value);
        }

        private static void WriteVector(BinaryWriter writer, Vector3 value)
        {
            writer.Write(value.X);
            writer.Write(value.Y);
            writer.Write(value.Z);
        }

        /// <summary>
        /// The box mesh: four vertices a face, listed clockwise as seen from the side the face's
        /// normal points to (top left, top right, bottom right, bottom left), so that the triangles
        /// of <see cref="WriteIndexBuffer"/> are front faces under CullCounterClockwise. Each face's
        /// texture coordinates run from 0 to 1.
        /// </summary>
        private static void WriteVertexBuffer(BinaryWriter writer, Box box)
        {
            writer.Write7BitEncodedInt(VertexBufferReader);
            writer.Write(VertexStride);
            writer.Write(3); // elements: offset, format, usage, usage index
            WriteElement(writer, 0, 2, 0); // Vector3 Position
            WriteElement(writer, 12, 2, 3); // Vector3 Normal
            WriteElement(writer, 24, 1, 2); // Vector2 TextureCoordinate
            writer.Write((uint)VertexCount);

            float[] across = { -1, 1, 1, -1 };
            float[] down = { -1, -1, 1, 1 };
            foreach (Vector3 outward in FaceDirections)
            {
                Vector3 normal = box.Inside ? -outward : outward;
                Vector3 up = outward.Y != 0 ? Vector3.UnitZ : Vector3.UnitY;
                Vector3 right = Vector3.Cross(up, normal);
                for (int corner = 0; corner < 4; corner++)
                {
                    WriteVector(writer, box.HalfSize * (outward + right * across[corner] - up * down[corner]));
                    WriteVector(writer, normal);
                    writer.Write((across[corner] + 1) / 2);
                    writer.Write((down[corner] + 1) / 2);
                }
            }
        }

        private static void WriteElement(BinaryWriter writer, int offset, int format, int usage)
        {
            writer.Write(offset);
            writer.Write(format);
            writer.Write(usage);
            writer.Write(0);
        }

        /// <summary>
        /// Two triangles a face, both keeping the clockwise order of the face's corners.
        /// </summary>
        private static void WriteIndexBuffer(BinaryWriter writer)
        {
            writer.Write7BitEncodedInt(IndexBufferReader);
            writer.Write(true); // 16-bit
            writer.Write(TriangleCount * 3 * 2);
            for (int face = 0; face < 6; face++)
            {
                foreach (int corner in new[] { 0, 1, 2, 0, 2, 3 })
                {
                    writer.Write((ushort)(4 * face + corner));
                }
            }
        }

        /// <summary>
        /// An untextured white BasicEffect with mgcb's default material values.
        /// </summary>
        private static void WriteBasicEffect(BinaryWriter writer)
        {
            writer.Write7BitEncodedInt(BasicEffectReader);
            writer.Write(""); // texture: no external reference
            WriteVector(writer, Vector3.One); // diffuse
            WriteVector(writer, Vector3.Zero); // emissive
            WriteVector(writer, Vector3.One); // specular
            writer.Write(16f); // specular power
            writer.Write(1f); // alpha
            writer.Write(false); // vertex colours
        }
    }
}
