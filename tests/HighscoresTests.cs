/*
 * Checks the high-score lists at three levels: a container of lists written with a BinaryWriter
 * and read back, a single list's ranking and admission rules, and the transfer of a list's entries
 * as packets into another list. Each test reads results by filling a page array, which leaves
 * unused slots null and numbers entries by rank as it fills them.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Net;
using MiGMadness;
using MiGMadness.Highscores;
using Xunit;

namespace MiGMadness.Tests
{
    public class HighscoresTests
    {
        [Fact]
        public void SavedListsReadBackInRankOrder()
        {
            var container = new TopScoreListContainer(2, 50);
            // Entries go in out of score order, so the read-back shows ranking rather than
            // insertion order.
            container.AddEntry((int)HighscoreList.Solo, new TopScoreEntry("Low", 2, 100), null);
            container.AddEntry((int)HighscoreList.Solo, new TopScoreEntry("High", 9, 900), null);
            container.AddEntry((int)HighscoreList.Solo, new TopScoreEntry("Middle", 5, 500), null);
            container.AddEntry((int)HighscoreList.Coop, new TopScoreEntry("Pilot 2", 3, 300), null);

            var stream = new MemoryStream();
            container.Save(new BinaryWriter(stream));
            // Rewinds the stream so the reader starts at the first byte written, not at the end.
            stream.Position = 0;
            var loaded = new TopScoreListContainer(new BinaryReader(stream));

            // One slot more than the three Solo entries, so the last slot shows that a short page
            // ends in null.
            var page = new TopScoreEntry[4];
            loaded.FillPageFromFullList((int)HighscoreList.Solo, 0, page);
            Assert.Equal(3, loaded.GetFullListSize((int)HighscoreList.Solo));
            Assert.Equal(new[] { "High", "Middle", "Low" }, new[] { page[0].Gamertag, page[1].Gamertag, page[2].Gamertag });
            Assert.Equal(new[] { 1, 2, 3 }, new[] { page[0].RankAtLastPageFill, page[1].RankAtLastPageFill, page[2].RankAtLastPageFill });
            Assert.Null(page[3]);

            // The Coop entry stays out of the Solo list and keeps its own waves and score.
            loaded.FillPageFromFullList((int)HighscoreList.Coop, 0, page);
            Assert.Equal(1, loaded.GetFullListSize((int)HighscoreList.Coop));
            Assert.Equal(("Pilot 2", 3, 300), (page[0].Gamertag, page[0].Waves, page[0].Score));
        }

        /// <summary>
        /// Reads the first page, up to ten entries, and formats each as its gamertag and score,
        /// skipping empty slots.
        /// </summary>
        private static string[] Names(TopScoreList list)
        {
            var page = new TopScoreEntry[10];
            list.FillPageFromFullList(0, page);
            return page.Where(entry => entry != null).Select(entry => entry.Gamertag + " " + entry.Score).ToArray();
        }

        [Fact]
        public void AListKeepsEachNamesBestScoreInRankOrderUpToItsSize()
        {
            var list = new TopScoreList(3);
            Assert.True(list.AddEntry(new TopScoreEntry("Able", 1, 100)));
            Assert.True(list.AddEntry(new TopScoreEntry("Baker", 3, 300)));
            Assert.True(list.AddEntry(new TopScoreEntry("Charlie", 2, 200)));

            // A lower score for a name already listed is refused, and a higher one replaces it, so
            // Baker moves from 300 to 400.
            Assert.False(list.AddEntry(new TopScoreEntry("Able", 1, 50)));
            Assert.True(list.AddEntry(new TopScoreEntry("Baker", 4, 400)));
            Assert.Equal(new[] { "Baker 400", "Charlie 200", "Able 100" }, Names(list));

            // Full: a lower score stays out, a higher one pushes the lowest off, which may then
            // come back.
            Assert.False(list.AddEntry(new TopScoreEntry("Dog", 1, 50)));
            // Easy at 500 pushes out the lowest entry, Able at 100. Able then comes back at 900
            // and pushes out Charlie at 200.
            Assert.True(list.AddEntry(new TopScoreEntry("Easy", 5, 500)));
            Assert.Equal(new[] { "Easy 500", "Baker 400", "Charlie 200" }, Names(list));
            Assert.True(list.AddEntry(new TopScoreEntry("Able", 9, 900)));
            Assert.Equal(new[] { "Able 900", "Easy 500", "Baker 400" }, Names(list));

            // Both are refused despite a top score: one for its name, the other for negative
            // waves.
            Assert.False(list.AddEntry(new TopScoreEntry("Bad name!", 1, 1000)));
            Assert.False(list.AddEntry(new TopScoreEntry("Negative", -1, 1000)));

            var page = new TopScoreEntry[2];
            // The page number is multiplied by the page length: page 1 of length 2 starts at rank
            // 3, which is Baker, and nothing follows it.
            list.FillPageFromFullList(1, page);
            Assert.Equal(("Baker", 3), (page[0].Gamertag, page[0].RankAtLastPageFill));
            Assert.Null(page[1]);
        }

        [Fact]
        public void ScoresSentByPacketMergeIntoAnotherList()
        {
            var sender = new TopScoreList(10);
            sender.AddEntry(new TopScoreEntry("Able", 1, 100));
            sender.AddEntry(new TopScoreEntry("Baker", 2, 200));
            var receiver = new TopScoreList(10);
            receiver.AddEntry(new TopScoreEntry("Baker", 3, 300));

            // Sets the list up for transfer before the first entry is written.
            sender.InitForTransfer();
            var writer = new PacketWriter();
            // Each call writes one entry and returns the index to pass next; a negative return
            // ends the loop. The 1 is the value that comes back as the second byte before each
            // entry.
            for (int next = 0; next >= 0;)
            {
                next = sender.WriteNextTransferEntry(writer, 1, next);
            }

            var reader = new PacketReader(writer.GetData());
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal((0, 1), (reader.ReadByte(), reader.ReadByte()));
                receiver.ReadTransferEntry(reader);
            }
            // The receiver keeps Baker's 300 over the incoming 200 and adds Able at 100.
            Assert.Equal(new[] { "Baker 300", "Able 100" }, Names(receiver));
            var page = new TopScoreEntry[2];
            receiver.FillPageFromFullList(0, page);
            // Able arrived by packet, so the entry is not marked as local.
            Assert.False(page[1].IsLocalEntry);
        }
    }
}
