/*
 * Drives the menus by keyboard through the shared game fixture and checks which screen ends on top
 * after each key, along with the state a menu leaves behind: loaded highscores, the highscore
 * screen's list and page, and the count of exit requests. Most tests open an entry with
 * ChooseFromMainMenu and return to the main menu with Escape. Tests in the "Game" collection run
 * one at a time against the same GameFixture, so a screen left open or a global left changed
 * carries into later tests. That is why trial mode is put back in a finally block.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using MiGMadness.Highscores;
using MiGMadness.Screens;
using Xunit;

namespace MiGMadness.Tests
{
    /// <summary>
    /// The jobs of the menus, driven with the keyboard through the real screens.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// Positions of the main menu entries, top to bottom, as ChooseFromMainMenu expects them;
        /// they have to follow the menu's own order.
        /// </summary>
        private const int Play = 0, TopGuns = 1, Help = 2, Settings = 3, Credits = 4, Exit = 5;

        private readonly GameFixture _game;

        public MenuTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void StartShowsLogoThenTitleThenMenuAndLoadsHighscores()
        {
            // At fixture start the game pushes only the Bionic logo splash.
            Assert.Equal(new[] { typeof(SplashScreenBionic) }, _game.FirstScreens);

            // The same start again, on a machine with nothing saved yet.
            _game.Invoke(() =>
            {
                // The screen stack is rebuilt inside Invoke, the same way the other tests change
                // game objects.
                MiGMadnessGame.ScreenManager.RemoveAllScreens();
                MiGMadnessGame.ScreenManager.AddScreen(new SplashScreenBionic());
            });
            // Removing the save root before stepping means the load that follows finds no
            // highscore file, which is why the Solo list is expected to be empty below.
            if (Directory.Exists(_game.SaveRoot))
            {
                Directory.Delete(_game.SaveRoot, true);
            }
            _game.StepUntil(() => _game.Top is SplashScreen, 500);
            // Enter on the title splash is what makes player one the primary player.
            _game.Press(Keys.Enter);

            Assert.Equal(PlayerIndex.One, MiGMadnessGame.PlayerManager.PrimaryPlayerIndex);
            // Storage is opened behind a ProgressScreen before the menu appears.
            Assert.IsType<ProgressScreen>(_game.Top);
            _game.StepUntil(() => _game.Top is MainMenuScreen, 600);
            // The main menu sits on top of two background screens.
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(AnimatedBackgroundScreen), typeof(MainMenuScreen) },
                _game.Screens.Select(screen => screen.GetType()));
            Assert.True(MiGMadnessGame.SaveDevice.IsReady);
            Assert.Equal(0, MiGMadnessGame.PlayerManager.Highscores.GetFullListSize((int)HighscoreList.Solo));
        }

        [Fact]
        public void TopGunsSwitchesListsAndPages()
        {
            _game.ToMainMenu();
            // Twenty-five Coop entries. The last one added, "Pilot 24", carries the largest
            // numbers and is expected to rank first. This only fills more than one page if the
            // page size is under 25.
            for (int i = 0; i < 25; i++)
            {
                MiGMadnessGame.PlayerManager.Highscores.AddEntry((int)HighscoreList.Coop, new TopScoreEntry("Pilot " + i, i, 100 * i), null);
            }

            _game.ChooseFromMainMenu(TopGuns);
            var screen = Assert.IsType<HighscoresScreen>(_game.Top);
            // The screen always opens on the Solo list.
            Assert.Equal(HighscoreList.Solo, GameFixture.Field<HighscoreList>(screen, "_listType"));

            _game.Press(Keys.Right);
            Assert.Equal(HighscoreList.Coop, GameFixture.Field<HighscoreList>(screen, "_listType"));
            Assert.Equal("Pilot 24", GameFixture.Field<TopScoreEntry[]>(screen, "_currentPageScores")[0].Gamertag);

            _game.Press(Keys.Down);
            // Page numbers start at 1, so one Down lands on page 2.
            Assert.Equal(2, GameFixture.Field<int>(screen, "_pageNumber"));
            int pageSize = GameFixture.Field<int>(screen, "_pageSize");
            // The first entry on page 2 follows the last one on page 1. With a page size of 10,
            // for example, its rank is 11.
            Assert.Equal(pageSize + 1, GameFixture.Field<TopScoreEntry[]>(screen, "_currentPageScores")[0].RankAtLastPageFill);

            _game.Press(Keys.Up);
            _game.Press(Keys.Left);
            Assert.Equal((HighscoreList.Solo, 1), (GameFixture.Field<HighscoreList>(screen, "_listType"), GameFixture.Field<int>(screen, "_pageNumber")));

            _game.Press(Keys.Escape, 30);
            Assert.IsType<MainMenuScreen>(_game.Top);
        }

        [Fact]
        public void HelpShowsTheControlsUntilBack()
        {
            _game.ChooseFromMainMenu(Help);
            Assert.IsType<ControlsScreen>(_game.Top);

            _game.Press(Keys.Enter, 30);
            // Enter does not close the controls; only Escape goes back.
            Assert.IsType<ControlsScreen>(_game.Top);

            _game.Press(Keys.Escape, 30);
            Assert.IsType<MainMenuScreen>(_game.Top);
        }

        [Fact]
        public void CreditsRunToTheirEndAndClose()
        {
            _game.ChooseFromMainMenu(Credits);
            Assert.IsType<CreditsScreen>(_game.Top);

            // No key is pressed, so the credits have to finish and close on their own.
            _game.StepUntil(() => _game.Top is MainMenuScreen, 6000);
        }

        [Fact]
        public void ChangingTheStorageDeviceLoadsTheHighscoresAgain()
        {
            _game.ChooseFromMainMenu(Settings);
            Assert.IsType<SettingsMenuScreen>(_game.Top);
            // This entry exists only in memory. It is never saved, so a reload from storage must
            // drop it.
            MiGMadnessGame.PlayerManager.Highscores.AddEntry((int)HighscoreList.Solo, new TopScoreEntry("Unsaved", 1, 1), null);

            // Enter on the first settings entry changes the storage device, which reloads the
            // highscores behind a ProgressScreen.
            _game.Press(Keys.Enter);
            Assert.IsType<ProgressScreen>(_game.Top);
            _game.StepUntil(() => _game.Top is SettingsMenuScreen, 600);
            // A 50-slot buffer filled from rank 0 onward. Unused slots stay null, hence the null
            // check.
            var solo = new TopScoreEntry[50];
            MiGMadnessGame.PlayerManager.Highscores.FillPageFromFullList((int)HighscoreList.Solo, 0, solo);
            Assert.DoesNotContain(solo, entry => entry != null && entry.Gamertag == "Unsaved");

            _game.Press(Keys.Escape, 30);
            Assert.IsType<MainMenuScreen>(_game.Top);
        }

        [Fact]
        public void ExitInTheTrialOffersTheFullGame()
        {
            _game.ChooseFromMainMenu(Exit);
            Assert.IsType<BuyScreen>(_game.Top);

            // Unlock: nobody is signed in, so the sign-in is asked for and nothing is bought.
            _game.Press(Keys.F12, 30);
            // Still a trial after the unlock key, because nobody is signed in.
            Assert.True(MiGMadnessGame.IsNotFullGame);
            Assert.IsType<BuyScreen>(_game.Top);

            _game.Press(Keys.Escape, 30);
            Assert.IsType<MainMenuScreen>(_game.Top);

            // In the trial, Escape on the main menu opens the buy offer instead of quitting.
            _game.Press(Keys.Escape, 30);
            Assert.IsType<BuyScreen>(_game.Top);
            // ExitRequests is counted before and after, so the check holds however many exits
            // earlier tests requested.
            int exits = _game.ExitRequests;
            _game.Press(Keys.Enter);
            Assert.Equal(exits + 1, _game.ExitRequests);
        }

        [Fact]
        public void ExitInTheFullGameAsksToConfirm()
        {
            _game.ChooseFromMainMenu(Exit);
            Assert.IsType<BuyScreen>(_game.Top);
            try
            {
                // A purchase closes the offer by itself.
                Guide.IsTrialMode = false;
                // Leaving trial mode makes the buy screen close by itself, with no key pressed.
                _game.StepUntil(() => _game.Top is MainMenuScreen, 120);

                _game.Press(Keys.Escape, 30);
                // In the full game, Escape on the main menu asks for confirmation instead of
                // opening the offer.
                Assert.Equal("Are you sure you want to quit?", GameFixture.Field<string>(Assert.IsType<MessageBoxScreen>(_game.Top), "message"));
                _game.Press(Keys.Escape, 30);
                Assert.IsType<MainMenuScreen>(_game.Top);

                _game.Press(Keys.Escape, 30);
                int exits = _game.ExitRequests;
                _game.Press(Keys.Enter);
                Assert.Equal(exits + 1, _game.ExitRequests);
            }
            finally
            {
                // Trial mode is restored so that later tests in the shared fixture start in the
                // trial again.
                Guide.IsTrialMode = true;
            }
        }
    }
}
