/*
 * Owns the four local player slots and the shared camera, and handles game-wide concerns around
 * them: counting active players and lives, checking whether a pad's signed-in profile may buy the
 * game, and loading and saving high scores through MiGMadnessGame.SaveDevice. Storage loading is a
 * chain of callbacks: PromptForStorageDevice clears a flag and shows a progress screen that polls
 * PromptForStorageDeviceCanClose, and only the innermost callback of LoadStorage sets that flag,
 * after preferences and then high scores have finished. RecordScores adds each active player's
 * result to the solo or co-op list and saves straight away.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace MiGMadness
{
    public class PlayerManager
    {
        private Camera _camera;
        private PlayerIndex _primaryPlayerIndex;

        private Teams _team = Teams.Allies;
        private Preferences _preferences = new Preferences();
        /// <summary>
        /// Polled by the progress screen as its close check; false from PromptForStorageDevice
        /// until LoadStorage has finished both load steps.
        /// </summary>
        private bool _promptForStorageDeviceCanClose = false;

        /// <summary>
        /// Null until LoadHighscores builds it from the file or as a new empty container; while the
        /// save device is not ready it is left untouched.
        /// </summary>
        private Highscores.TopScoreListContainer _highscores;
        public Preferences Preferences { get { return _preferences; } }
        public Highscores.TopScoreListContainer Highscores { get { return _highscores; } }

        public PlayerIndex PrimaryPlayerIndex
        {
            get { return _primaryPlayerIndex; }
            set { _primaryPlayerIndex = value; }
        }

        /// <summary>
        /// Slot order must match PlayerIndex, since the indexer uses (int)PlayerIndex, One = 0
        /// through Four = 3, as the array position.
        /// </summary>
        private Player[] _players = new Player[]
        {
            new Player(PlayerIndex.One, PlayerVehicle.F86Sabre, false),
            new Player(PlayerIndex.Two, PlayerVehicle.F86SabreRed, false),
            new Player(PlayerIndex.Three, PlayerVehicle.F86SabreGreen, false),
            new Player(PlayerIndex.Four, PlayerVehicle.F86SabrePurple, false)
        };
        
        public PlayerManager(float fov, float aspectRatio, float nearPlane, float farPlane)
        {
            _camera = new Camera(fov, aspectRatio, nearPlane, farPlane, true);
            SetProjections(fov, aspectRatio, nearPlane, farPlane);
        }
        
        public Player[] Players
        {
            get
            {
                return _players;
            }
        }

        public Teams Team
        {
            get
            {
                return _team;
            }
        }

        public Teams EnemyTeam
        {
            get
            {
                return MiGMadness.Team.GetOppositeTeam(_team);
            }
        }

        /// <summary>
        /// Setting replaces the whole Player in that slot; the loops below reach all four slots
        /// through this indexer.
        /// </summary>
        public Player this[PlayerIndex participantIndex]
        {
            get
            {
                return _players[(int)participantIndex];
            }
            set
            {
                _players[(int)participantIndex] = value;
            }
        }

        /// <summary>
        /// Only the not-signed-in, not-on-Live and lacking-privilege states get special handling;
        /// PlayerCanBuy and any other state open the marketplace for this pad. Sign-in is offered
        /// for one pane without requiring an online profile.
        /// </summary>
        public static void HandleBuyGame(PlayerIndex playerIndex)
        {
            PlayerBuyStates state = CanPlayerBuyGame(playerIndex);

            String message = null;
            const Boolean widescreen = true;

            switch (state)
            {
                case PlayerBuyStates.PlayerNotSignedIn:
                    Guide.ShowSignIn(1, onlineOnly: false);
                    break;
                case PlayerBuyStates.PlayerNotOnXboxLive:
                    message = "An Xbox Live profile is required\r\n" +
                        "to unlock the full game.\r\nPlease try again using a profile\r\n" +
                        "signed-in to Xbox Live.";
                    var notOnLiveMessage = new MiGMadness.Screens.MessageBoxScreen(message, widescreen, false);
                    MiGMadnessGame.ScreenManager.AddScreen(notOnLiveMessage);
                    break;
                case PlayerBuyStates.PlayerLacksPrivilage:
                    message = "Your profile is unable\r\n" +
                        "to unlock the full game\r\n(it may be a child profile).\r\n" +
                        "Please try again using an\r\n" +
                        "unrestricted Xbox Live profile.";
                    var cannotBuyMessage = new MiGMadness.Screens.MessageBoxScreen(message, widescreen, false);
                    MiGMadnessGame.ScreenManager.AddScreen(cannotBuyMessage);
                    break;
                default:
                    Guide.ShowMarketplace(playerIndex);
                    break;
            }
        }

        /// <summary>
        /// Checks run in order and the first failure decides the state: SignedInGamers gives null
        /// for a pad with no signed-in gamer, then Live sign-in is checked, then the purchase
        /// privilege.
        /// </summary>
        public static PlayerBuyStates CanPlayerBuyGame(PlayerIndex playerIndex)
        {
            var _player = Gamer.SignedInGamers[playerIndex];

            if (_player == null)
            {
                return PlayerBuyStates.PlayerNotSignedIn;
            }
            if (!_player.IsSignedInToLive)
            {
                return PlayerBuyStates.PlayerNotOnXboxLive;
            }
            if (!_player.Privileges.AllowPurchaseContent)
            {
                return PlayerBuyStates.PlayerLacksPrivilage;
            }

            return PlayerBuyStates.PlayerCanBuy;
        }

        public Player DefaultPlayer
        {
            get
            {
                // Reads from the game-wide MiGMadnessGame.PlayerManager instead of this instance's
                // array, so it matches this object only when this is that shared manager.
                var player = MiGMadnessGame.PlayerManager[_primaryPlayerIndex];

                return player;
            }
        }

        /// <summary>
        /// Sums Lives over active players only; inactive slots add nothing whatever their Lives
        /// value.
        /// </summary>
        public int PlayersActiveLivesCount
        {
            get
            {
                int lives = 0;

                for (int i = 0; i <= 3; i++)
                {
                    var player = this[(PlayerIndex)i];

                    if (player.Active)
                    {
                        lives += player.Lives;
                    }
                }
                return lives;
            }
        }

        public int PlayersActiveCount
        {
            get
            {
                int count = 0;

                for (int i = 0; i <= 3; i++)
                {
                    var player = this[(PlayerIndex)i];

                    if (player.Active)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Starts false, so with no active player it reports false. Otherwise it stops at the first
        /// active player who still has lives: One active and out with Two active and alive gives
        /// false, while One and Three both active and out gives true.
        /// </summary>
        public bool AllActivePlayersOutOfLives
        {
            get
            {
                var outOfLives = false;

                for (int i = 0; i <= 3; i++)
                {
                    var player = this[(PlayerIndex)i];

                    if (player.Active)
                    {
                        outOfLives = player.OutOfLives;
                        if (!outOfLives)
                            break;
                    }
                }

                return outOfLives;
            }
        }

        /// <summary>
        /// With no active players both IsSinglePlayer and IsCoop are false.
        /// </summary>
        public bool IsSinglePlayer
        {
            get
            {
                return PlayersActiveCount == 1;
            }
        }

        public bool IsCoop
        {
            get
            {
                return PlayersActiveCount > 1;
            }
        }

        public Camera Camera
        {
            get
            {
                return _camera;
            }
            set
            {
                _camera = value;
            }
        }
        
        public void SetProjections(float fieldOfView, float aspectRatio, float nearPlane, float farPlane)
        {
            _camera.SetProjections(fieldOfView, aspectRatio, nearPlane, farPlane);
        }

        public void SetView(Vector3 vector3)
        {
            _camera.SetView(vector3);
        }

        public void SetView(Vector3 position, Vector3 lookAt)
        {
            _camera.SetView(position, lookAt);
        }

        public void SetCameraPositionPhysicsDefault()
        {
            _camera.SetCameraPositionPhysicsDefault();
        }

        public void SetCameraPositionPhysics(float stiffness, float damping, float mass)
        {
            _camera.SetCameraPositionPhysics(stiffness, damping, mass);
        }

        public float GetDistanceFromCameraForPlayers(Vector3 position)
        {
            var distance = GetDistanceFromCamera(_camera, position);

            return distance;
        }

        /// <summary>
        /// Straight-line distance between the camera position and the point.
        /// </summary>
        public float GetDistanceFromCamera(Camera camera, Vector3 position)
        {
            return Math.Abs((camera.Position - position).Length());
        }

        public void UpdateAllPlayerStats(GameTime gameTime)
        {
            for (int i = 0; i <= 3; i++)
            {
                this[(PlayerIndex)i].Stats.Update(gameTime);
            }
        }

        internal void ResetAllPlayersHUDMessages()
        {
            this[PlayerIndex.One].HUDMessage = null;
            this[PlayerIndex.Two].HUDMessage = null;
            this[PlayerIndex.Three].HUDMessage = null;
            this[PlayerIndex.Four].HUDMessage = null;
        }

        internal void ResetAllPlayersWaveScores()
        {
            this[PlayerIndex.One].Stats.ResetWaveScore();
            this[PlayerIndex.Two].Stats.ResetWaveScore();
            this[PlayerIndex.Three].Stats.ResetWaveScore();
            this[PlayerIndex.Four].Stats.ResetWaveScore();
        }

        internal void BroadcastMessage(string message)
        {
            this[PlayerIndex.One].HUDMessage = message;
            this[PlayerIndex.Two].HUDMessage = message;
            this[PlayerIndex.Three].HUDMessage = message;
            this[PlayerIndex.Four].HUDMessage = message;
        }
        
        /// <summary>
        /// Keeps only active players, then sorts with Player's own comparison, so the ranking order
        /// is whatever that comparison defines; List.Sort throws if Player provides none.
        /// </summary>
        public List<Player> GetPlayersRanked()
        {
            var query = from player in _players
                         where player.Active
                         select player;

            var playerList = new List<Player>(query);
            playerList.Sort();

            return playerList;
        }


        public void DeactivateAllPlayers()
        {
            this[PlayerIndex.One].Active = false;
            this[PlayerIndex.Two].Active = false;
            this[PlayerIndex.Three].Active = false;
            this[PlayerIndex.Four].Active = false;
        }

        public void ResetAllPlayers()
        {
            this[PlayerIndex.One].Reset();
            this[PlayerIndex.Two].Reset();
            this[PlayerIndex.Three].Reset();
            this[PlayerIndex.Four].Reset();
        }

        /// <summary>
        /// Clearing the flag first keeps the progress screen open until LoadStorage sets it again;
        /// the screen itself runs SaveDevice.PromptForDevice.
        /// </summary>
        public void PromptForStorageDevice()
        {
            _promptForStorageDeviceCanClose = false;

            MiGMadness.Screens.ActionComplete cancelCheck = PromptForStorageDeviceCanClose;
            MiGMadness.Screens.ProgressScreen.Run(MiGMadnessGame.ScreenManager, "Loading Highscores...", MiGMadnessGame.SaveDevice.PromptForDevice, cancelCheck, loadingIsSlow: false, minimumDurationSeconds: 2.0f);
        }

        public bool PromptForStorageDeviceCanClose()
        {
            return _promptForStorageDeviceCanClose;
        }

        public void SavePreferences()
        {
        }

        public void SaveHighscores()
        {
            // Nothing is written while no storage device is ready, and the call returns without
            // reporting it. The write happens in SaveAsync's callback, and disposing the
            // BinaryWriter also disposes the stream it wraps.
            if (MiGMadnessGame.SaveDevice.IsReady)
            {
                MiGMadnessGame.SaveDevice.SaveAsync(StorageContainerName, HighscoresFileName, stream =>
                {
                    using (var writer = new BinaryWriter(stream))
                    {
                        _highscores.Save(writer);
                    }
                });
            }
        }

        /// <summary>
        /// Order matters: preferences first, then high scores, and only then the can-close flag and
        /// the caller's callback, which may be null.
        /// </summary>
        public void LoadStorage(Action finishedCallback)
        {
            LoadPreferences(() =>
            {
                LoadHighscores(() =>
                {
                    _promptForStorageDeviceCanClose = true;

                    if (finishedCallback != null)
                    {
                        finishedCallback();
                    }
                });
            });
        }

        /// <summary>
        /// Completes synchronously: preferences return to their defaults and the callback runs
        /// before this method returns.
        /// </summary>
        public void LoadPreferences(Action finishedCallback)
        {
            _preferences.ResetToDefaults();

            if (finishedCallback != null)
            {
                finishedCallback();
            }
        }

        /// <summary>
        /// Each path calls finishedCallback once: with a file, inside LoadAsync's callback after
        /// the container is rebuilt from it; without a file, after creating an empty container of 2
        /// lists of up to 50 entries; with no ready device, immediately, leaving _highscores as it
        /// was.
        /// </summary>
        public void LoadHighscores(Action finishedCallback)
        {
            try
            {
                if (MiGMadnessGame.SaveDevice.IsReady)
                {
                    if (MiGMadnessGame.SaveDevice.FileExists(StorageContainerName, HighscoresFileName))
                    {
                        MiGMadnessGame.SaveDevice.LoadAsync(StorageContainerName, HighscoresFileName, stream =>
                        {
                            using (var reader = new BinaryReader(stream))
                            {
                                _highscores = new Highscores.TopScoreListContainer(reader);
                            }

                            if (finishedCallback != null)
                            {
                                finishedCallback();
                            }

                        });
                    }
                    else
                    {
                        _highscores = new Highscores.TopScoreListContainer(HighscoresListsCount, HighscoreMaxEntriesPerList);

                        if (finishedCallback != null)
                        {
                            finishedCallback();
                        }
                    }
                }
                else
                {
                    if (finishedCallback != null)
                    {
                        finishedCallback();
                    }
                }
            }
            catch
            {
                // A synchronous failure still runs the callback so the waiting load chain can
                // continue, and then the exception is rethrown to the caller.
                if (finishedCallback != null)
                {
                    finishedCallback();
                }
                throw;
            }
        }

        public void RecordScores(int waves)
        {
            // One active player records to Solo and two or more to Coop; with none, the loop below
            // adds nothing but the save still runs.
            var playersCount = PlayersActiveCount;
            var highScoreList = HighscoreList.Solo;
            if (playersCount > 1)
            {
                highScoreList = HighscoreList.Coop;
            }

            // PlayerIndex values are consecutive, so incrementing the enum visits One through
            // Four.
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
                var player = this[i];
                if (player.Active)
                {
                    var playerScore = new Highscores.TopScoreEntry(player.Name, waves, player.Stats.Score);
                    // The enum's integer value picks which of the HighscoresListsCount lists
                    // receives the entry.
                    _highscores.AddEntry((int)highScoreList, playerScore, null);
                }
            }

            SaveHighscores();
        }

        #region Constants

        /// <summary>
        /// Sizes used when no high-score file exists yet: two lists, which RecordScores fills as
        /// Solo or Coop, of at most 50 entries each.
        /// </summary>
        private const int HighscoresListsCount = 2;
        private const int HighscoreMaxEntriesPerList = 50;
        /// <summary>
        /// Container and file names passed to the save device for both saving and loading high
        /// scores.
        /// </summary>
        private const string StorageContainerName = "MiG Madness Data";
        private const string HighscoresFileName = "Highscores";
        private const string PreferencesFileName = "Preferences";

        #endregion
    }
}
