// Part of the content stand-in (see Program.cs): the XNB container that MonoGame's ContentManager
// reads, uncompressed, for the DesktopGL platform.
using System;
using System.IO;
using System.Text;

namespace ContentStandIn
{
    internal static class Xnb
    {
        /// <summary>
        /// Writes one asset. The body starts with the primary object: its 1-based reader index, then
        /// that reader's data; shared resources, if any, follow it.
        /// </summary>
        public static void Write(string path, string[] readers, int sharedResourceCount, Action<BinaryWriter> writeBody)
        {
            var body = new MemoryStream();
            var writer = new BinaryWriter(body, Encoding.UTF8);
            writer.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                writer.Write(reader);
                writer.Write(0);
            }
            writer.Write7BitEncodedInt(sharedResourceCount);
            writeBody(writer);
            writer.Flush();

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var file = new BinaryWriter(File.Create(path)))
            {
                file.Write(Encoding.ASCII.GetBytes("XNBd"));
                file.Write((byte)5);
                file.Write((byte)0);
                file.Write(10 + (int)body.Length);
                file.Write(body.ToArray());
            }
        }
    }
}
