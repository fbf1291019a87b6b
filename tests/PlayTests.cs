/*
 * Plays through the lobby, battles, co-op, pause menu, game over and flight school by key presses,
 * reading the screens' private fields through GameFixture.Field to check the results. The helpers
 * build on each other: ToLobby reaches the lobby, StartBattle readies the aircraft and waits for
 * an active PlayScreen, WorldOf and AircraftOf fetch the world and one player's aircraft, and
 * EndWave pushes the director on by downing every live enemy each step. Damage and controller
 * changes run inside Invoke. Each test that starts a battle or flight school ends back on the main
 * menu, so the next test in the shared collection starts from there.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiGMadness.GameStateManagement;
using MiGMadness.Highscores;
using MiGMadness.Screens;
using Xunit;

namespace MiGMadness.Tests
{
    /// <summary>
    /// The play jobs, from the lobby to game over and flight school, through the real screens.
    /// </summary>
    [Collection("Game")]
    public class PlayTests
    {
        /// <summary>
        /// Positions in the menu that opens under Play: the battle, then flight school.
        /// </summary>
        private const int PlayGame = 0, FlightSchool = 1;

        private readonly GameFixture _game;

        public PlayTests(GameFixture game)
        {
            _game = game;
        }

        private static Player PlayerOne
        {
            // PlayerManager is indexed by controller, so this is whoever holds controller one.
            get { return MiGMadnessGame.PlayerManager[PlayerIndex.One]; }
        }

        private void ToLobby()
        {
            _game.ChooseFromMainMenu(PlayGame);
            // Enter picks the first entry of the play menu, which is the battle.
            _game.Press(Keys.Enter);
            // Waiting for Active as well as for the type lets the lobby finish its transition
            // before keys are sent to it.
            _game.StepUntil(() => _game.Top is LobbyScreen && _game.Top.ScreenState == ScreenState.Active, 600);
        }

        /// <summary>
        /// Player one readies the F-86 (and player two joins and readies, for co-op), the hints
        /// run, and the battle starts.
        /// </summary>
        private PlayScreen StartBattle(bool coop)
        {
            ToLobby();
            // The vehicle is set directly to the F-86, which the lobby test shows can be readied
            // in the trial.
            PlayerOne.Vehicle = PlayerVehicle.F86Sabre;
            if (coop)
            {
                // The first press brings player two into the lobby and the second readies them.
                _game.Press(Keys.OemCloseBrackets);
                _game.Press(Keys.OemCloseBrackets);
            }
            // Player one readies. With everyone ready, the loading screen runs and then the battle
            // starts.
            _game.Press(Keys.B);
            _game.StepUntil(() => _game.Top is PlayScreen && _game.Top.ScreenState == ScreenState.Active, 900);
            return (PlayScreen)_game.Top;
        }

        private static World WorldOf(GameScreen screen)
        {
            return GameFixture.Field<World>(screen, "_world");
        }

        private static AircraftInGame AircraftOf(World world, PlayerIndex player)
        {
            // Single throws unless exactly one human aircraft belongs to the given controller.
            return world.HumanAircraft.Cast<AircraftInGame>().Single(aircraft => ((HumanPilot)aircraft.Pilot).PlayerIndex == player);
        }

        /// <summary>
        /// Shoots down every enemy in the air, as the given aircraft.
        /// </summary>
        private static void ShootDownEnemies(World world, AircraftInGame shooter)
        {
            // The live enemies are gathered into a list first, so the set being shot is fixed
            // before any damage lands.
            foreach (AircraftInGame enemy in world.EnemyAircraft.Cast<AircraftInGame>().Where(enemy => enemy.IsAlive).ToList())
            {
                // The shooter is passed so that the kill is credited; the solo test relies on this
                // for a positive score.
                enemy.TakeDamage(10f, shooter, true);
            }
        }

        private void EndWave(PlayScreen play, AircraftInGame shooter)
        {
            Director director = GameFixture.Field<Director>(play, "_playDirector");
            int wave = director.Wave;
            // The shooting is repeated on every step so that enemies which appear after the first
            // volley are downed too. The loop ends once the wave number goes up.
            _game.StepUntil(() =>
            {
                _game.Invoke(() => ShootDownEnemies(WorldOf(play), shooter));
                return director.Wave > wave;
            }, 3000);
        }

        private void QuitToMainMenu()
        {
            _game.Press(Keys.Escape, 30);
            Assert.IsType<PauseMenuScreen>(_game.Top);
            // From the first entry, Resume, one Up wraps to the last entry, Quit.
            _game.Press(Keys.Up, 1);
            _game.Press(Keys.Enter, 30);
            // A battle asks for confirmation before quitting. Flight school does not, so the
            // second Enter is only pressed when a message box is showing.
            if (_game.Top is MessageBoxScreen)
            {
                _game.Press(Keys.Enter, 30);
            }
            _game.StepUntil(() => _game.Top is MainMenuScreen, 600);
        }

        [Fact]
        public void LobbyLocksFullGameAircraftInTheTrialAndStartsWhenEveryoneIsReady()
        {
            ToLobby();
            var lobby = (LobbyScreen)_game.Top;
            var states = GameFixture.Field<LobbyPlayerState[]>(lobby, "_playersLobbyState");
            // Only player one starts out customizing; the other three seats are inactive.
            Assert.Equal(new[] { LobbyPlayerState.Customize, LobbyPlayerState.Inactive, LobbyPlayerState.Inactive, LobbyPlayerState.Inactive }, states);

            PlayerOne.Vehicle = PlayerVehicle.F86Sabre;
            _game.Press(Keys.Up);
            // Up from the F-86 selects the MiG-15, which is locked in the trial.
            Assert.Equal(PlayerVehicle.MIG15USA, PlayerOne.Vehicle);
            _game.Press(Keys.B);
            // Neither ready (B) nor F1 moves player one on while a locked aircraft is chosen.
            Assert.Equal(LobbyPlayerState.Customize, states[0]);
            _game.Press(Keys.F1);
            Assert.Equal(LobbyPlayerState.Customize, states[0]);

            _game.Press(Keys.Down);
            Assert.Equal(PlayerVehicle.F86Sabre, PlayerOne.Vehicle);
            _game.Press(Keys.B);
            var loading = Assert.IsType<LoadingScreen>(_game.Top);

            // Next hint starts the countdown over; Play NOW cuts it short once the menus have gone.
            _game.StepUntil(() => GameFixture.Field<bool>(loading, "_loadingComplete"), 300);
            // Extra steps after loading completes let the countdown run down a little. The check
            // below can then tell that F1 set it back to almost the full hint duration, within a
            // 0.1 second margin.
            _game.Step(60);
            _game.Press(Keys.F1, 0);
            Assert.True(GameFixture.Field<float>(loading, "_timeRemaining") > Constants.HintDurationSeconds - 0.1f);
            // Enter is Play NOW, which skips the rest of the countdown.
            _game.Press(Keys.Enter, 30);
            _game.StepUntil(() => _game.Top is PlayScreen, 60);
            Assert.True(MiGMadnessGame.PlayerManager.IsSinglePlayer);

            QuitToMainMenu();
        }

        [Fact]
        public void SoloWavesAreFoughtScoredAndLivesSpentOnRespawn()
        {
            PlayScreen play = StartBattle(false);
            World world = WorldOf(play);
            AircraftInGame aircraft = AircraftOf(world, PlayerIndex.One);
            Director director = GameFixture.Field<Director>(play, "_playDirector");

            _game.StepUntil(() => world.EnemyAircraft.Any(enemy => enemy.IsAlive), 1200);
            // Enemies are flying, and it is still wave 1.
            Assert.Equal(1, director.Wave);
            EndWave(play, aircraft);
            Assert.Equal(2, director.Wave);
            // The score comes from the kills that EndWave credits to the player's aircraft.
            Assert.True(PlayerOne.Stats.Score > 0);

            int lives = PlayerOne.Lives;
            // Damage is applied only once the aircraft is no longer invulnerable, here and in the
            // other tests.
            _game.StepUntil(() => !aircraft.IsInvulnerable, 600);
            _game.Invoke(() =>
            {
                // Rolled past three quarters of a turn, a crash rolls on to 450 degrees.
                aircraft.Rotation.X = MathHelper.ToRadians(300f);
                // Life at the pilot floor means the small hit that follows brings down the
                // aircraft.
                aircraft.Life = AircraftInGame.LifeOfPilotFloor;
                aircraft.TakeDamage(0.1f, null, true);
            });
            // 300° is past three quarters of a turn (270°), so the crash target is 450°, another
            // 150° on. The comparison uses four decimal places.
            Assert.Equal(MathHelper.ToRadians(450f), GameFixture.Field<Vector3>(aircraft, "_rotationLerpTarget").X, 4);
            // The 10-point hit after the crash is what costs the life.
            _game.Invoke(() => aircraft.TakeDamage(10f, null, true));
            // The respawn has to take exactly one life and bring the same aircraft back alive.
            _game.StepUntil(() => PlayerOne.Lives == lives - 1 && aircraft.IsAlive, 900);

            QuitToMainMenu();
        }

        [Fact]
        public void CoopPlayersFightTogetherAndAFallenPilotIsRescuedAfterTheWave()
        {
            PlayScreen play = StartBattle(true);
            World world = WorldOf(play);
            Assert.True(MiGMadnessGame.PlayerManager.IsCoop);
            AircraftInGame one = AircraftOf(world, PlayerIndex.One);
            AircraftInGame two = AircraftOf(world, PlayerIndex.Two);

            Player playerTwo = MiGMadnessGame.PlayerManager[PlayerIndex.Two];
            // With one life left, player two's death puts them out of lives.
            playerTwo.Lives = 1;
            _game.StepUntil(() => !two.IsInvulnerable, 600);
            _game.Invoke(() => two.TakeDamage(10f, null, true));
            _game.StepUntil(() => playerTwo.OutOfLives && !two.IsAlive, 900);

            EndWave(play, one);
            // After the wave ends, the fallen pilot returns with one life, without any lives
            // having been spent.
            _game.StepUntil(() => two.IsAlive, 900);
            Assert.Equal(1, playerTwo.Lives);

            QuitToMainMenu();
        }

        [Fact]
        public void PauseMenuResumesOpensSettingsAndHelpAndQuitsAfterConfirming()
        {
            StartBattle(false);

            _game.Press(Keys.Escape, 30);
            Assert.IsType<PauseMenuScreen>(_game.Top);
            // Enter on the first entry resumes the battle.
            _game.Press(Keys.Enter, 30);
            _game.StepUntil(() => _game.Top is PlayScreen && _game.Top.ScreenState == ScreenState.Active, 300);

            // Settings: the storage device can be changed from the pause menu too.
            _game.Press(Keys.Escape, 30);
            _game.Press(Keys.Down, 1);
            _game.Press(Keys.Enter, 30);
            Assert.IsType<SettingsMenuScreen>(_game.Top);
            // Enter on the first settings entry changes the storage device, as it does from the
            // main menu.
            _game.Press(Keys.Enter);
            Assert.IsType<ProgressScreen>(_game.Top);
            _game.StepUntil(() => _game.Top is SettingsMenuScreen, 600);
            _game.Press(Keys.Escape, 30);

            // Back from Settings, the selection is still on Settings, so one Down reaches Help.
            _game.Press(Keys.Down, 1);
            _game.Press(Keys.Enter, 30);
            Assert.IsType<ControlsScreen>(_game.Top);
            _game.Press(Keys.Escape, 30);

            // Quit asks first; Back keeps the battle going.
            _game.Press(Keys.Down, 1);
            _game.Press(Keys.Enter, 30);
            Assert.IsType<MessageBoxScreen>(_game.Top);
            // Escape on the quit question returns to the pause menu, and the battle goes on.
            _game.Press(Keys.Escape, 30);
            Assert.IsType<PauseMenuScreen>(_game.Top);
            // The selection is still on Quit: Enter asks again, and the second Enter confirms.
            _game.Press(Keys.Enter, 30);
            _game.Press(Keys.Enter, 30);
            _game.StepUntil(() => _game.Top is MainMenuScreen, 600);
        }

        [Fact]
        public void ALostControllerPausesTheBattleUntilItIsBack()
        {
            PlayScreen play = StartBattle(false);
            Director director = GameFixture.Field<Director>(play, "_playDirector");
            // Waiting until the warm-up is over, because a controller lost during warm-up does not
            // pause the battle.
            _game.StepUntil(() => !director.IsInWaveWarmup, 600);

            try
            {
                // The warm-up before a wave waits for nobody.
                _game.Invoke(() => VirtualGamePads.Detach(0));
                _game.StepUntil(() => _game.Top is ReconnectScreen, 600);
                int pad = 0;
                // Attach returns the new pad's index, which is the one detached again below.
                _game.Invoke(() => pad = VirtualGamePads.Attach());
                _game.StepUntil(() => _game.Top is PlayScreen, 120);

                // Gone for good: Escape leaves the battle.
                _game.Invoke(() => VirtualGamePads.Detach(pad));
                _game.StepUntil(() => _game.Top is ReconnectScreen, 600);
                _game.Press(Keys.Escape);
                _game.StepUntil(() => _game.Top is MainMenuScreen, 600);
            }
            finally
            {
                // A pad is attached again if the test ended without one, so that player one has a
                // controller in later tests. The two steps let the game notice the new pad.
                if (!PlayerOne.Controls.IsGamePadConnected)
                {
                    _game.Invoke(() => VirtualGamePads.Attach());
                    _game.Step(2);
                }
            }
        }

        [Fact]
        public void GameOverRecordsAndSavesTheScoreAndCanPlayAgain()
        {
            PlayScreen play = StartBattle(false);
            World world = WorldOf(play);
            AircraftInGame aircraft = AircraftOf(world, PlayerIndex.One);

            // With one life left, this death ends the game.
            PlayerOne.Lives = 1;
            _game.StepUntil(() => !aircraft.IsInvulnerable, 600);
            _game.Invoke(() => aircraft.TakeDamage(10f, null, true));
            _game.StepUntil(() => _game.Top is GameOverScreen, 900);

            // What the next start of the game loads from the save device.
            string saved = Path.Combine(_game.SaveRoot, "MiG Madness Data", "Highscores");
            TopScoreListContainer highscores;
            // The file is read with the same TopScoreListContainer reader the game loads with, so
            // the check covers the saved format.
            using (var reader = new BinaryReader(File.OpenRead(saved)))
            {
                highscores = new TopScoreListContainer(reader);
            }
            var solo = new TopScoreEntry[50];
            highscores.FillPageFromFullList((int)HighscoreList.Solo, 0, solo);
            Assert.Contains(solo, entry => entry != null && entry.Gamertag == PlayerOne.Name && entry.Score == PlayerOne.Stats.Score);

            // Input waits five seconds; then Play again starts over with the same pilot.
            _game.Step(330);
            _game.Press(Keys.Enter, 30);
            _game.StepUntil(() => _game.Top is PlayScreen && _game.Top.ScreenState == ScreenState.Active, 300);
            // Play again starts the same pilot over with the full lives setting.
            Assert.Equal(MiGMadnessGame.Settings.MaxLives, PlayerOne.Lives);
            Assert.True(PlayerOne.Active);

            // The aircraft found before the restart is used again, so this part relies on Play
            // again keeping the same aircraft object.
            PlayerOne.Lives = 1;
            _game.StepUntil(() => !aircraft.IsInvulnerable, 600);
            _game.Invoke(() => aircraft.TakeDamage(10f, null, true));
            _game.StepUntil(() => _game.Top is GameOverScreen, 900);
            _game.Step(330);
            // From game over, Escape goes to the main menu instead of playing again.
            _game.Press(Keys.Escape);
            _game.StepUntil(() => _game.Top is MainMenuScreen, 600);
        }

        [Fact]
        public void FlightSchoolTeachesItsFourLessonsInOrder()
        {
            _game.ChooseFromMainMenu(PlayGame);
            // Down once selects flight school, the second entry of the play menu.
            _game.Press(Keys.Down, 1);
            _game.Press(Keys.Enter);
            _game.StepUntil(() => _game.Top is PlayFlightSchoolScreen && _game.Top.ScreenState == ScreenState.Active, 600);
            var school = (PlayFlightSchoolScreen)_game.Top;

            var lessons = GameFixture.Field<System.Collections.Generic.List<Objectives.IObjective>>(school, "_objectives");
            Assert.Equal(new[] { "FlightSchoolObjectiveTurn", "FlightSchoolObjectiveThrottle", "FlightSchoolObjectiveFireGuns", "FlightSchoolObjectiveFireRockets" },
                lessons.Select(lesson => lesson.GetType().Name));

            // Next moves through each lesson's messages, then on to the next lesson.
            for (int lesson = 0; lesson < lessons.Count; lesson++)
            {
                Assert.Equal(lesson, GameFixture.Field<int>(school, "_objectiveIndex"));
                // F12 moves on through the lesson. At most 20 presses are made per lesson, so a
                // lesson that never ends fails the next assertion instead of hanging the test.
                for (int i = 0; i < 20 && GameFixture.Field<int>(school, "_objectiveIndex") == lesson; i++)
                {
                    _game.Press(Keys.F12);
                }
            }
            Assert.Equal(lessons.Count, GameFixture.Field<int>(school, "_objectiveIndex"));

            // One more press after the last lesson wraps the index back to the first lesson.
            _game.Press(Keys.F12);
            Assert.Equal(0, GameFixture.Field<int>(school, "_objectiveIndex"));

            // The menu leaves without asking.
            _game.Press(Keys.Escape, 30);
            Assert.IsType<PauseMenuScreen>(_game.Top);
            // Up from Resume wraps to Quit. Flight school quits without a message box.
            _game.Press(Keys.Up, 1);
            _game.Press(Keys.Enter);
            _game.StepUntil(() => _game.Top is MainMenuScreen, 600);
        }

        [Fact]
        public void WavesFollowTheCurvesWithinTheirLimits()
        {
            int enemyAircraftMax = MiGMadnessGame.Settings.EnemyAircraftMax;
            try
            {
                _game.Invoke(() =>
                {
                    var waves = new WaveScript();
                    waves.Wave = 1;
                    // Wave 1 sends 3 aircraft in formations of 2.
                    Assert.Equal((3, 2), (waves.TotalAircraftCount, waves.FormationSize));

                    // The curves ask for more than the sky may hold: the wave and its formations
                    // are cut to the limit.
                    MiGMadnessGame.Settings.EnemyAircraftMax = 5;
                    waves.Wave = 20;
                    // At wave 20, with a limit of 5, the total and the formation size are both cut
                    // to 5.
                    Assert.Equal((5, 5), (waves.TotalAircraftCount, waves.FormationSize));
                    Assert.InRange(waves.AceAircraftPercent, 0f, 1f);

                    // Before the first wave the first keys hold.
                    waves.Wave = 0;
                    // Wave 0 lies before the curves' first key, so it gets the same count as wave
                    // 1.
                    Assert.Equal(3, waves.TotalAircraftCount);
                });
            }
            finally
            {
                // The limit is restored so that later tests in the shared fixture see the original
                // setting.
                MiGMadnessGame.Settings.EnemyAircraftMax = enemyAircraftMax;
            }
        }
    }
}
