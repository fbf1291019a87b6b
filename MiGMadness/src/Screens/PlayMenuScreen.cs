/*
 * Game-mode menu with Play and Flight School entries; constructing it switches the music to the
 * main theme. Choosing an entry records which player pressed select and hands a loader callback to
 * LoadingScreen. That callback adds the next screens, passing the player on, and exits this menu.
 * Draw puts a one-line hint for the highlighted entry in a fixed layout cell.
 */
#region Using Statements

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using MiGMadness.Common;
using MiGMadness.GameStateManagement;

#endregion

#region Nameespace Declarations

namespace MiGMadness.Screens
{
    #region Class Declaration

    class PlayMenuScreen : MenuScreen
    {
        #region Fields

        public SceneItem Scene;

        Rectangle _hintRegion;

        /// <summary>
        /// Indices returned by AppendMenuEntry, compared against the chosen index in OnSelectEntry
        /// and against SelectedEntry in Draw.
        /// </summary>
        int _menuEntryPlay;
        int _menuEntryFlightSchool;

        /// <summary>
        /// Both loader callbacks read _menuSelector.Value, so they rely on OnSelectEntry having
        /// stored a player before starting the load.
        /// </summary>
        PlayerIndex? _menuSelector = null;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayMenuScreen() : base("Game mode")
        {
            _menuEntryPlay = AppendMenuEntry("Play");
            _menuEntryFlightSchool = AppendMenuEntry("Flight School");
            
            MiGMadnessGame.MusicManager.Theme = MusicThemeCues.MainTheme;
            MiGMadnessGame.MusicManager.Resume();

            Scene = new SceneItem();

            LayoutManager layoutManager = LayoutManager.Instance;
            // The screen is split into one column and three rows: a star row taking the remaining
            // space and two rows sized 0.1. Cell [0, 1] becomes the hint area.
            Rectangle[,] combinedRegion =
                layoutManager.GetCellRectangles(new string[] { "*" },
                                                new string[] { "*", "0.1", "0.1"},
                                                true);

            _hintRegion = combinedRegion[0, 1];
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            _menuSelector = GameControls.Instance.MenuSelectWho;

            // When no player can be identified as the one who pressed select, the choice is
            // ignored and the menu stays.
            if (_menuSelector.HasValue)
            {
                if (entryIndex == _menuEntryPlay)
                {
                    LoadingScreen.Load(ScreenManager, LoadLobbyScreen, false);
                }
                else if (entryIndex == _menuEntryFlightSchool)
                {
                    // Flight School sets all four player slots to the F86Sabre before loading.
                    MiGMadnessGame.PlayerManager[0].Vehicle = PlayerVehicle.F86Sabre;
                    MiGMadnessGame.PlayerManager[(PlayerIndex)1].Vehicle = PlayerVehicle.F86Sabre;
                    MiGMadnessGame.PlayerManager[(PlayerIndex)2].Vehicle = PlayerVehicle.F86Sabre;
                    MiGMadnessGame.PlayerManager[(PlayerIndex)3].Vehicle = PlayerVehicle.F86Sabre;
                    LoadingScreen.Load(ScreenManager, LoadFlightSchoolScreen, true, 0.0f);
                }
            }
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }

        /// <summary>
        /// Adds the background before the lobby and hands the lobby the player who made the choice.
        /// </summary>
        void LoadLobbyScreen(Object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new LobbyScreen(false, _menuSelector.Value));
            ExitScreen();
        }

        void LoadFlightSchoolScreen(Object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new PlayFlightSchoolScreen(_menuSelector.Value));
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            string hint = null;

            if (SelectedEntry == _menuEntryPlay)
            {
                hint = "Hold out against the ever increasing waves of enemy aircraft.";
            }
            else if (SelectedEntry == _menuEntryFlightSchool)
            {
                hint = "Learn to fly.";
            }

            if (!String.IsNullOrEmpty(hint))
            {
                // Draw the hint text.
                ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                TextContext textContext = new TextContext();
                textContext.Font = MiGMadnessGame.FontManager.Heading2;
                textContext.Scale = 0.75f;
                // The hint's alpha follows TransitionAlpha, so it fades in and out with the menu.
                textContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);
                textContext.SpriteBatch = ScreenManager.SpriteBatch;

                LayoutManager.DrawText(textContext, 0.0f, _hintRegion, PointAlignment.TopCenter, PointAlignment.TopCenter, hint);
                ScreenManager.SpriteBatch.End();
            }

            // The base menu is drawn after the hint's own sprite batch has ended.
            base.Draw(gameTime);
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        #endregion Methods
    }

    #endregion Class Declaration
}

#endregion Namespace Definitions
