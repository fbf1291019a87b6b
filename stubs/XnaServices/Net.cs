// Stand-in for Microsoft.Xna.Framework.Net's packet classes, which MonoGame does not have. There is
// no network session: a PacketWriter writes into memory, and a PacketReader reads bytes handed to it.
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }

        /// <summary>
        /// The bytes written so far, as a session would send them.
        /// </summary>
        public byte[] GetData()
        {
            Flush();
            return ((MemoryStream)BaseStream).ToArray();
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader(byte[] data)
            : base(new MemoryStream(data))
        {
        }
    }
}
