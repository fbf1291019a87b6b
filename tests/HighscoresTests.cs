using System.IO;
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
            container.AddEntry((int)HighscoreList.Solo, new TopScoreEntry("Low", 2, 100), null);
            container.AddEntry((int)HighscoreList.Solo, new TopScoreEntry("High", 9, 900), null);
            container.AddEntry((int)HighscoreList.Solo, new TopScoreEntry("Middle", 5, 500), null);
            container.AddEntry((int)HighscoreList.Coop, new TopScoreEntry("Pilot 2", 3, 300), null);

            var stream = new MemoryStream();
            container.Save(new BinaryWriter(stream));
            stream.Position = 0;
            var loaded = new TopScoreListContainer(new BinaryReader(stream));

            var page = new TopScoreEntry[4];
            loaded.FillPageFromFullList((int)HighscoreList.Solo, 0, page);
            Assert.Equal(3, loaded.GetFullListSize((int)HighscoreList.Solo));
            Assert.Equal(new[] { "High", "Middle", "Low" }, new[] { page[0].Gamertag, page[1].Gamertag, page[2].Gamertag });
            Assert.Equal(new[] { 1, 2, 3 }, new[] { page[0].RankAtLastPageFill, page[1].RankAtLastPageFill, page[2].RankAtLastPageFill });
            Assert.Null(page[3]);

            loaded.FillPageFromFullList((int)HighscoreList.Coop, 0, page);
            Assert.Equal(1, loaded.GetFullListSize((int)HighscoreList.Coop));
            Assert.Equal(("Pilot 2", 3, 300), (page[0].Gamertag, page[0].Waves, page[0].Score));
        }
    }
}
