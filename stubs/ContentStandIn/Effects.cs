// Part of the content stand-in (see Program.cs): the game's three effects. mgcb's effect compiler needs
// Windows' shader compiler, so these are placeholder effects written straight in MonoGame's MGFX
// format for the OpenGL profile, with small GLSL shaders written by hand in the shape MojoShader gives
// them: each stage's constants live in one vec4 uniform array named after its constant buffer
// (vs_uniforms_vec4, ps_uniforms_vec4), the vertex shader applies MonoGame's posFixup, and samplers
// and vertex attributes are found by the names in the shader's tables.
using System.IO;
using System.Linq;
using System.Text;

namespace ContentStandIn
{
    internal static class Effects
    {
        // MonoGame's EffectParameterClass, EffectParameterType and VertexElementUsage values.
        private const byte Scalar = 0, Vector = 1, Matrix = 2, Object = 3;
        private const byte Single = 3, Texture2D = 7;
        private const byte Position = 0, Color = 1, TextureCoordinate = 2, Normal = 3;

        /// <summary>
        /// MonoGame sets posFixup before each draw: y is -1 when drawing to a render target, zw is
        /// the optional half-pixel offset. Direct3D's clip-space z runs from 0 to w, OpenGL's from -w
        /// to w. Every vertex shader gets this function.
        /// </summary>
        private const string PositionFixup = """
            uniform vec4 posFixup;

            vec4 ToOpenGL(vec4 clip)
            {
                clip.y *= posFixup.y;
                clip.xy += posFixup.zw * clip.ww;
                clip.z = clip.z * 2.0 - clip.w;
                return clip;
            }
            """;

        /// <summary>
        /// An effect parameter. Those of type Single hold Rows * Columns floats.
        /// </summary>
        private sealed record Parameter(string Name, byte Class, byte Type, byte Rows, byte Columns);

        /// <summary>
        /// A vertex shader input, matched to the vertex declaration's element by usage and index.
        /// </summary>
        private sealed record VertexInput(string GlslType, string Name, byte Usage, byte UsageIndex);

        /// <summary>
        /// One shader. Uniforms are the parameters packed into its uniform array, one vec4 each (four
        /// for a matrix), in this order; Textures are the texture parameters it samples, on texture
        /// units 0, 1 and so on. The GLSL declarations of all of these are written ahead of Code.
        /// </summary>
        private sealed record Stage(string[] Uniforms, string[] Textures, VertexInput[] Inputs, string Code);

        /// <summary>
        /// Writes cloud.xnb, skybox.xnb and particle.xnb into the game's Content/Shaders folder.
        /// </summary>
        public static void Write(string folder)
        {
            WriteCloud(Path.Combine(folder, "cloud.xnb"));
            WriteSkybox(Path.Combine(folder, "skybox.xnb"));
            WriteParticle(Path.Combine(folder, "particle.xnb"));
        }

        /// <summary>
        /// A textured quad that spans 0 to 1 in x and y, tinted by the light, faded by opacity and
        /// premultiplied for BlendState.AlphaBlend.
        /// </summary>
        private static void WriteCloud(string path)
        {
            Parameter[] parameters =
            {
                MatrixParameter("worldViewProjection"),
                FloatParameter("opacity", 1),
                TextureParameter("tex0"),
                FloatParameter("DirectionalColor", 3),
            };
            var vertex = new Stage(
                new[] { "worldViewProjection" },
                new string[0],
                new[] { new VertexInput("vec4", "position", Position, 0) },
                """
                varying vec2 uv;

                void main()
                {
                    gl_Position = ToOpenGL(position * worldViewProjection);
                    uv = position.xy;
                }
                """);
            var pixel = new Stage(
                new[] { "opacity", "DirectionalColor" },
                new[] { "tex0" },
                new VertexInput[0],
                """
                varying vec2 uv;

                void main()
                {
                    vec4 colour = texture2D(tex0, uv);
                    colour.rgb *= DirectionalColor;
                    colour.a *= opacity;
                    colour.rgb *= colour.a;
                    gl_FragColor = colour;
                }
                """);
            WriteEffect(path, "Cloud", parameters, vertex, pixel);
        }

        /// <summary>
        /// The sky model, textured with a blend of two sky textures.
        /// </summary>
        private static void WriteSkybox(string path)
        {
            Parameter[] parameters =
            {
                MatrixParameter("worldViewProjection"),
                TextureParameter("SkyTexture1"),
                TextureParameter("SkyTexture2"),
                FloatParameter("Ratio", 1),
            };
            var vertex = new Stage(
                new[] { "worldViewProjection" },
                new string[0],
                new[]
                {
                    new VertexInput("vec4", "position", Position, 0),
                    new VertexInput("vec2", "textureCoordinate", TextureCoordinate, 0),
                },
                """
                varying vec2 uv;

                void main()
                {
                    gl_Position = ToOpenGL(position * worldViewProjection);
                    uv = textureCoordinate;
                }
                """);
            var pixel = new Stage(
                new[] { "Ratio" },
                new[] { "SkyTexture1", "SkyTexture2" },
                new VertexInput[0],
                """
                varying vec2 uv;

                void main()
                {
                    vec4 colour = mix(texture2D(SkyTexture1, uv), texture2D(SkyTexture2, uv), Ratio);
                    gl_FragColor = vec4(colour.rgb, 1.0);
                }
                """);
            WriteEffect(path, "Skybox", parameters, vertex, pixel);
        }

        /// <summary>
        /// Camera-facing particle quads that the vertex shader moves, grows and fades from their
        /// birth time (see the game's ParticleSystem and ParticleVertex). RotateSpeed is accepted
        /// but the quads do not spin.
        /// </summary>
        private static void WriteParticle(string path)
        {
            Parameter[] parameters =
            {
                MatrixParameter("View"),
                MatrixParameter("Projection"),
                FloatParameter("ViewportScale", 2),
                FloatParameter("CurrentTime", 1),
                FloatParameter("Duration", 1),
                FloatParameter("DurationRandomness", 1),
                FloatParameter("Gravity", 3),
                FloatParameter("EndVelocity", 1),
                FloatParameter("MinColor", 4),
                FloatParameter("MaxColor", 4),
                FloatParameter("EndColor", 4),
                FloatParameter("RotateSpeed", 2),
                FloatParameter("StartSize", 2),
                FloatParameter("EndSize", 2),
                TextureParameter("Texture"),
                FloatParameter("Tint", 3),
            };
            var vertex = new Stage(
                new[]
                {
                    "View", "Projection", "ViewportScale", "CurrentTime", "Duration", "DurationRandomness",
                    "Gravity", "EndVelocity", "MinColor", "MaxColor", "EndColor", "StartSize", "EndSize", "Tint",
                },
                new string[0],
                new[]
                {
                    new VertexInput("vec2", "corner", Position, 0),
                    new VertexInput("vec3", "startPosition", Position, 1),
                    new VertexInput("vec3", "velocity", Normal, 0),
                    new VertexInput("vec4", "random", Color, 0),
                    new VertexInput("float", "birthTime", TextureCoordinate, 0),
                },
                """
                varying vec4 colour;
                varying vec2 uv;

                void main()
                {
                    float age = (CurrentTime - birthTime) * (1.0 + random.x * DurationRandomness);
                    float normalizedAge = clamp(age / Duration, 0.0, 1.0);

                    // The speed goes from the start velocity to EndVelocity times it over the life.
                    float travel = age * (1.0 + (EndVelocity - 1.0) * normalizedAge / 2.0);
                    vec3 position = startPosition + velocity * travel + Gravity * age * age / 2.0;
                    mat4 projection = Projection;
                    vec4 clipPosition = vec4(position, 1.0) * View * projection;

                    float startSize = mix(StartSize.x, StartSize.y, random.y);
                    float endSize = mix(EndSize.x, EndSize.y, random.w);
                    float size = mix(startSize, endSize, normalizedAge) * projection[1][1];
                    clipPosition.xy += corner * size * ViewportScale;
                    gl_Position = ToOpenGL(clipPosition);

                    colour = mix(mix(MinColor, MaxColor, random.z), EndColor, normalizedAge);
                    colour.rgb *= Tint;
                    colour.a *= 1.0 - normalizedAge;
                    uv = (corner + 1.0) / 2.0;
                }
                """);
            var pixel = new Stage(
                new string[0],
                new[] { "Texture" },
                new VertexInput[0],
                """
                varying vec4 colour;
                varying vec2 uv;

                void main()
                {
                    gl_FragColor = texture2D(Texture, uv) * colour;
                }
                """);
            WriteEffect(path, "Particles", parameters, vertex, pixel);
        }

        private static Parameter MatrixParameter(string name)
        {
            return new Parameter(name, Matrix, Single, 4, 4);
        }

        private static Parameter FloatParameter(string name, byte columns)
        {
            return new Parameter(name, columns == 1 ? Scalar : Vector, Single, 1, columns);
        }

        private static Parameter TextureParameter(string name)
        {
            return new Parameter(name, Object, Texture2D, 0, 0);
        }

        /// <summary>
        /// Writes an effect of one technique with one pass and no render states. MonoGame caches
        /// effects by the key in the MGFX header, so the key is a hash of the rest of the effect.
        /// </summary>
        private static void WriteEffect(string path, string technique, Parameter[] parameters, Stage vertex, Stage pixel)
        {
            var body = new MemoryStream();
            var writer = new BinaryWriter(body, Encoding.UTF8);

            // The constant buffers: each stage's uniform array, if it has one.
            Stage[] withUniforms = new[] { vertex, pixel }.Where(stage => stage.Uniforms.Length > 0).ToArray();
            writer.Write(withUniforms.Length);
            foreach (Stage stage in withUniforms)
            {
                writer.Write(UniformArrayName(stage == vertex));
                writer.Write((short)(16 * RegisterCount(stage, parameters)));
                writer.Write(stage.Uniforms.Length);
                int register = 0;
                foreach (string name in stage.Uniforms)
                {
                    writer.Write(IndexOf(parameters, name));
                    writer.Write((ushort)(16 * register));
                    register += RegisterCount(Find(parameters, name));
                }
            }

            writer.Write(2);
            WriteShader(writer, vertex, true, parameters, 0);
            WriteShader(writer, pixel, false, parameters, vertex.Uniforms.Length > 0 ? 1 : 0);

            writer.Write(parameters.Length);
            foreach (Parameter parameter in parameters)
            {
                writer.Write(parameter.Class);
                writer.Write(parameter.Type);
                writer.Write(parameter.Name);
                writer.Write(""); // semantic
                writer.Write(0); // annotations
                writer.Write(parameter.Rows);
                writer.Write(parameter.Columns);
                writer.Write(0); // array elements
                writer.Write(0); // structure members
                if (parameter.Type == Single)
                {
                    for (int i = 0; i < parameter.Rows * parameter.Columns; i++)
                    {
                        writer.Write(0f);
                    }
                }
            }

            writer.Write(1);
            writer.Write(technique);
            writer.Write(0); // annotations
            writer.Write(1);
            writer.Write("P0");
            writer.Write(0); // annotations
            writer.Write(0); // vertex shader
            writer.Write(1); // pixel shader
            writer.Write(false); // no blend state
            writer.Write(false); // no depth-stencil state
            writer.Write(false); // no rasterizer state
            writer.Flush();

            byte[] effect = body.ToArray();
            int key = unchecked((int)2166136261); // FNV-1a
            foreach (byte b in effect)
            {
                key = unchecked((key ^ b) * 16777619);
            }

            Xnb.Write(path, new[] { "Microsoft.Xna.Framework.Content.EffectReader" }, 0, xnb =>
            {
                xnb.Write7BitEncodedInt(1);
                xnb.Write(10 + effect.Length + 4);
                xnb.Write(Encoding.ASCII.GetBytes("MGFX"));
                xnb.Write((byte)10); // MGFX version
                xnb.Write((byte)0); // profile: OpenGL
                xnb.Write(key);
                xnb.Write(effect);
                xnb.Write(Encoding.ASCII.GetBytes("MGFX"));
            });
        }

        /// <summary>
        /// Writes one shader: its GLSL, then the tables of samplers, constant buffers and vertex
        /// attributes that MonoGame binds by name.
        /// </summary>
        private static void WriteShader(BinaryWriter writer, Stage stage, bool isVertex, Parameter[] parameters, int constantBuffer)
        {
            writer.Write(isVertex);
            byte[] code = Encoding.ASCII.GetBytes(Glsl(stage, isVertex, parameters));
            writer.Write(code.Length);
            writer.Write(code);

            writer.Write((byte)stage.Textures.Length);
            for (int i = 0; i < stage.Textures.Length; i++)
            {
                writer.Write((byte)0); // a 2D sampler
                writer.Write((byte)i); // texture unit
                writer.Write((byte)i); // sampler state slot
                writer.Write(false); // no sampler state: the device's is used
                writer.Write(stage.Textures[i]); // the GLSL sampler's name
                writer.Write((byte)IndexOf(parameters, stage.Textures[i]));
            }

            if (stage.Uniforms.Length > 0)
            {
                writer.Write((byte)1);
                writer.Write((byte)constantBuffer);
            }
            else
            {
                writer.Write((byte)0);
            }

            writer.Write((byte)stage.Inputs.Length);
            foreach (VertexInput input in stage.Inputs)
            {
                writer.Write(input.Name);
                writer.Write(input.Usage);
                writer.Write(input.UsageIndex);
                writer.Write((short)0); // location, looked up when the program is linked
            }
        }

        /// <summary>
        /// The stage's code after its declarations. Each uniform parameter is a #define for its place
        /// in the uniform array, so the code uses the parameters' names.
        /// </summary>
        private static string Glsl(Stage stage, bool isVertex, Parameter[] parameters)
        {
            var glsl = new StringBuilder();
            string array = UniformArrayName(isVertex);
            if (stage.Uniforms.Length > 0)
            {
                glsl.AppendLine($"uniform vec4 {array}[{RegisterCount(stage, parameters)}];");
            }
            int register = 0;
            foreach (string name in stage.Uniforms)
            {
                Parameter parameter = Find(parameters, name);
                if (parameter.Class == Matrix)
                {
                    glsl.AppendLine($"#define {name} mat4({array}[{register}], {array}[{register + 1}], {array}[{register + 2}], {array}[{register + 3}])");
                }
                else
                {
                    glsl.AppendLine($"#define {name} {array}[{register}].{"xyzw".Substring(0, parameter.Columns)}");
                }
                register += RegisterCount(parameter);
            }
            foreach (string name in stage.Textures)
            {
                glsl.AppendLine($"uniform sampler2D {name};");
            }
            foreach (VertexInput input in stage.Inputs)
            {
                glsl.AppendLine($"attribute {input.GlslType} {input.Name};");
            }
            glsl.AppendLine();
            if (isVertex)
            {
                glsl.AppendLine(PositionFixup);
                glsl.AppendLine();
            }
            glsl.AppendLine(stage.Code);
            return glsl.ToString();
        }

        private static string UniformArrayName(bool isVertex)
        {
            return isVertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4";
        }

        /// <summary>
        /// The vec4 registers a parameter takes. A matrix is stored transposed, one column a
        /// register, so `position * matrix` in GLSL is XNA's row-vector product.
        /// </summary>
        private static int RegisterCount(Parameter parameter)
        {
            return parameter.Class == Matrix ? 4 : 1;
        }

        private static int RegisterCount(Stage stage, Parameter[] parameters)
        {
            return stage.Uniforms.Sum(name => RegisterCount(Find(parameters, name)));
        }

        private static Parameter Find(Parameter[] parameters, string name)
        {
            return parameters[IndexOf(parameters, name)];
        }

        private static int IndexOf(Parameter[] parameters, string name)
        {
            return System.Array.FindIndex(parameters, parameter => parameter.Name == name);
        }
    }
}
