// Content stand-in: writes the game's assets that MonoGame's content pipeline cannot build on these
// machines. mgcb's effect compiler needs Windows' shader compiler, its model importers need a native
// Assimp that Debian 12's glibc cannot load, and XACT projects are built by a Windows-only tool. So
// this program writes plain placeholders straight in the formats MonoGame reads: effects, models, the
// reflection cube map and the XACT audio files. The game's build runs it after compiling the game,
// and the cue names are read from the compiled game itself.
using System;
using System.IO;
using System.Reflection;

namespace ContentStandIn
{
    internal static class Program
    {
        /// <summary>
        /// Arguments: the compiled game assembly, and the folder that receives Content/.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ContentStandIn <game assembly> <output folder>");
                return 2;
            }

            Assembly game = Assembly.LoadFrom(Path.GetFullPath(args[0]));
            string[] soundCues = (string[])game.GetType("MiGMadness.Constants").GetField("SoundCuesNames").GetValue(null);
            string[] musicCues = Enum.GetNames(game.GetType("MiGMadness.MusicThemeCues"));

            string content = Path.Combine(args[1], "Content");
            Effects.Write(Path.Combine(content, "Shaders"));
            Models.Write(Path.Combine(content, "Meshes"));
            CubeMap.Write(Path.Combine(content, "Textures", "reflection_cubemap.xnb"));
            Xact.Write(Path.Combine(content, "Audio"), soundCues, musicCues);
            return 0;
        }
    }
}
