// Part of the content stand-in (see Program.cs): the reflection cube map, which mgcb could only build
// from a cube-map source image. The game loads it but binds it to nothing, so it is a small grey cube.
using System.IO;

namespace ContentStandIn
{
    internal static class CubeMap
    {
        private const int Size = 4;

        public static void Write(string path)
        {
            Xnb.Write(path, new[] { "Microsoft.Xna.Framework.Content.TextureCubeReader" }, 0, writer =>
            {
                writer.Write7BitEncodedInt(1);
                writer.Write(0); // SurfaceFormat.Color
                writer.Write(Size);
                writer.Write(1); // mip levels
                for (int face = 0; face < 6; face++)
                {
                    writer.Write(Size * Size * 4);
                    for (int i = 0; i < Size * Size; i++)
                    {
                        writer.Write(new byte[] { 128, 128, 128, 255 });
                    }
                }
            });
        }
    }
}
