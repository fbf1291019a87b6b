// Part of the content stand-in (see Program.cs): XACT audio. XACT projects are built by a Windows-only
// tool, so this writes silent placeholder XACT files, laid out as MonoGame's XACT readers expect: the
// global settings, and for sounds and music an in-memory wave bank holding one silent wave plus a
// sound bank whose cues all play that wave.
using System.IO;
using System.Text;

namespace ContentStandIn
{
    internal static class Xact
    {
        private const ushort ToolVersion = 46;

        // Category indices in Audio.xgs.
        private const ushort DefaultCategory = 1;
        private const ushort MusicCategory = 2;

        // Variable flags; a variable without the instance flag is global to the engine.
        private const byte Public = 0x01;
        private const byte Instance = 0x04;
        private const byte Reserved = 0x08;

        // XACT's encoded volume byte for 0 dB.
        private const byte ZeroDecibels = 0xB4;

        // The one wave: a tenth of a second of 16-bit mono silence.
        private const int SampleRate = 22050;
        private const int SampleCount = SampleRate / 10;
        private const int BlockAlign = 2;

        // A play-wave event's loop count that means "forever".
        private const byte LoopForever = 255;

        /// <summary>
        /// Writes Audio.xgs and the sound and music banks. A sound cue loops when the game holds it and
        /// stops it later (see <see cref="IsHeld"/>); music always loops.
        /// </summary>
        public static void Write(string folder, string[] soundCues, string[] musicCues)
        {
            Directory.CreateDirectory(folder);
            WriteSettings(Path.Combine(folder, "Audio.xgs"));
            WriteWaveBank(Path.Combine(folder, "WaveBank.xwb"), "WaveBank");
            WriteSoundBank(Path.Combine(folder, "SoundBank.xsb"), "SoundBank", "WaveBank", DefaultCategory, soundCues, false);
            WriteWaveBank(Path.Combine(folder, "WaveBankMusic.xwb"), "WaveBankMusic");
            WriteSoundBank(Path.Combine(folder, "SoundBankMusic.xsb"), "SoundBankMusic", "WaveBankMusic", MusicCategory, musicCues, true);
        }

        /// <summary>
        /// Engines, fires, gun loops and the cannon play until the game stops them.
        /// </summary>
        private static bool IsHeld(string cue)
        {
            return cue.Contains("Loop") || cue.Contains("Burn") || cue.Contains("Engine") || cue == "Cannon";
        }

        /// <summary>
        /// Global settings: the categories, and the cue-instance variables that Cue.Apply3D and the
        /// game's engine sound set by name. There are no RPC curves and no reverb.
        /// </summary>
        private static void WriteSettings(string path)
        {
            string[] categories = { "Global", "Default", "Music" };
            string[] variables = { "Distance", "OrientationAngle", "EngineRevs" };
            byte[] flags = { Public | Instance | Reserved, Public | Instance | Reserved, Public | Instance };
            float[] minimums = { 0, -180, 0 };
            float[] maximums = { 1000000, 180, 100 };

            const int headerSize = 77;
            const int categorySize = 10;
            const int variableSize = 13;
            int categoriesOffset = headerSize;
            int variablesOffset = categoriesOffset + categories.Length * categorySize;
            int categoryNamesOffset = variablesOffset + variables.Length * variableSize;
            int variableNamesOffset = categoryNamesOffset + NameListSize(categories);

            using (var writer = new BinaryWriter(File.Create(path)))
            {
                WriteHeader(writer, "XGSF", 42);
                writer.Write((ushort)categories.Length);
                writer.Write((ushort)variables.Length);
                writer.Write((ushort)0);
                writer.Write((ushort)0);
                writer.Write((ushort)0); // RPC curves
                writer.Write((ushort)0); // DSP presets
                writer.Write((ushort)0); // DSP parameters
                writer.Write(categoriesOffset);
                writer.Write(variablesOffset);
                writer.Write(0);
                writer.Write(0); // category name index
                writer.Write(0);
                writer.Write(0); // variable name index
                writer.Write(categoryNamesOffset);
                writer.Write(variableNamesOffset);
                writer.Write(0); // RPC curves
                writer.Write(0); // DSP presets
                writer.Write(0); // DSP parameters

                for (int i = 0; i < categories.Length; i++)
                {
                    writer.Write((byte)255); // no instance limit
                    writer.Write((ushort)0); // fade in, ms
                    writer.Write((ushort)0); // fade out, ms
                    writer.Write((byte)0); // crossfade and instance behaviour
                    writer.Write((ushort)(i == 0 ? 0xFFFF : 0)); // parent: Global is the root
                    writer.Write(ZeroDecibels);
                    writer.Write((byte)(i == MusicCategory ? 0x03 : 0x02)); // public, background music
                }

                for (int i = 0; i < variables.Length; i++)
                {
                    writer.Write(flags[i]);
                    writer.Write(0f); // initial value
                    writer.Write(minimums[i]);
                    writer.Write(maximums[i]);
                }

                WriteNameList(writer, categories);
                WriteNameList(writer, variables);
            }
        }

        /// <summary>
        /// An in-memory wave bank with one silent PCM wave. The sound bank finds it by the name in its
        /// header.
        /// </summary>
        private static void WriteWaveBank(string path, string name)
        {
            const int headerSize = 52;
            const int bankDataSize = 96;
            const int entrySize = 24;
            const int waveSize = SampleCount * BlockAlign;
            int bankDataOffset = headerSize;
            int entriesOffset = bankDataOffset + bankDataSize;
            int waveOffset = entriesOffset + entrySize;

            // PCM codec (0), then channels, sample rate, block align and the 16-bit flag.
            uint format = (1u << 2) | ((uint)SampleRate << 5) | ((uint)BlockAlign << 23) | (1u << 31);

            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("WBND"));
                writer.Write(46); // version
                writer.Write(44); // header version
                writer.Write(bankDataOffset);
                writer.Write(bankDataSize);
                writer.Write(entriesOffset);
                writer.Write(entrySize);
                writer.Write(waveOffset); // seek tables: none
                writer.Write(0);
                writer.Write(waveOffset); // entry names: none
                writer.Write(0);
                writer.Write(waveOffset);
                writer.Write(waveSize);

                writer.Write(0); // flags: in-memory bank, no names
                writer.Write(1); // entries
                WriteFixedName(writer, name);
                writer.Write(entrySize);
                writer.Write(0); // entry name size
                writer.Write(4); // alignment
                writer.Write(0); // compact format, unused
                writer.Write(0L); // build time

                writer.Write(SampleCount << 4); // duration in samples, above four flag bits
                writer.Write(format);
                writer.Write(0); // play offset, from the wave data segment
                writer.Write(waveSize);
                writer.Write(0); // loop start
                writer.Write(0); // loop length

                writer.Write(new byte[waveSize]);
            }
        }

        /// <summary>
        /// A sound bank with one simple cue per name. Each cue refers to one of two complex sounds,
        /// whose single clip plays wave 0 of the bank's wave bank either once or forever. Only complex
        /// sounds can loop in MonoGame, through the clip's play-wave event.
        /// </summary>
        private static void WriteSoundBank(string path, string name, string waveBankName, ushort category, string[] cues, bool allLoop)
        {
            const int headerSize = 138;
            const int soundSize = 19;
            const int clipSize = 17;
            const int cueSize = 5;
            int waveBankNamesOffset = headerSize;
            int soundsOffset = waveBankNamesOffset + 64;
            int clipsOffset = soundsOffset + 2 * soundSize;
            int cuesOffset = clipsOffset + 2 * clipSize;
            int cueNamesOffset = cuesOffset + cues.Length * cueSize;

            using (var writer = new BinaryWriter(File.Create(path)))
            {
                WriteHeader(writer, "SDBK", 43);
                writer.Write((ushort)cues.Length); // simple cues
                writer.Write((ushort)0); // complex cues
                writer.Write((ushort)0);
                writer.Write((ushort)cues.Length); // all cues
                writer.Write((byte)1); // wave banks
                writer.Write((ushort)2); // sounds
                writer.Write((ushort)NameListSize(cues));
                writer.Write((ushort)0);
                writer.Write(cuesOffset);
                writer.Write(0); // complex cues
                writer.Write(cueNamesOffset);
                writer.Write(0);
                writer.Write(0); // variation tables
                writer.Write(0);
                writer.Write(waveBankNamesOffset);
                writer.Write(0); // cue name hash table
                writer.Write(0); // cue name hash values
                writer.Write(soundsOffset);
                WriteFixedName(writer, name);

                WriteFixedName(writer, waveBankName);

                // Sound 0 plays once, sound 1 loops.
                for (int sound = 0; sound < 2; sound++)
                {
                    writer.Write((byte)0x01); // complex: plays clips
                    writer.Write(category);
                    writer.Write(ZeroDecibels);
                    writer.Write((short)0); // pitch
                    writer.Write((byte)0); // priority
                    writer.Write((ushort)0); // unused by MonoGame
                    writer.Write((byte)1); // clips
                    writer.Write(ZeroDecibels);
                    writer.Write(clipsOffset + sound * clipSize);
                    writer.Write((ushort)0); // filter off
                    writer.Write((ushort)0); // filter frequency
                }

                for (int sound = 0; sound < 2; sound++)
                {
                    writer.Write((byte)1); // events
                    writer.Write(1); // play-wave event at time 0
                    writer.Write((ushort)0); // random offset
                    writer.Write((byte)0);
                    writer.Write((byte)0); // event flags
                    writer.Write((ushort)0); // wave index
                    writer.Write((byte)0); // wave bank index
                    writer.Write(sound == 1 ? LoopForever : (byte)0);
                    writer.Write((ushort)0); // pan angle
                    writer.Write((ushort)0); // pan arc
                }

                foreach (string cue in cues)
                {
                    bool loops = allLoop || IsHeld(cue);
                    writer.Write((byte)0); // flags
                    writer.Write(soundsOffset + (loops ? soundSize : 0));
                }

                WriteNameList(writer, cues);
            }
        }

        /// <summary>
        /// Bank names are stored in 64 bytes, padded with zeros.
        /// </summary>
        /// <summary>
        /// The start shared by the settings and sound bank files.
        /// </summary>
        private static void WriteHeader(BinaryWriter writer, string magic, ushort formatVersion)
        {
            writer.Write(Encoding.ASCII.GetBytes(magic));
            writer.Write(ToolVersion);
            writer.Write(formatVersion);
            writer.Write((ushort)0); // crc, not checked
            writer.Write(0L); // last modified
            writer.Write((byte)1); // platform
        }

        private static void WriteFixedName(BinaryWriter writer, string name)
        {
            var bytes = new byte[64];
            Encoding.ASCII.GetBytes(name, 0, name.Length, bytes, 0);
            writer.Write(bytes);
        }

        /// <summary>
        /// Category, variable and cue names are stored one after another, each ending in a zero.
        /// </summary>
        private static void WriteNameList(BinaryWriter writer, string[] names)
        {
            foreach (string name in names)
            {
                writer.Write(Encoding.ASCII.GetBytes(name));
                writer.Write((byte)0);
            }
        }

        private static int NameListSize(string[] names)
        {
            int size = 0;
            foreach (string name in names)
            {
                size += name.Length + 1;
            }
            return size;
        }
    }
}
