#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using MiGMadness.GameStateManagement;
using MiGMadness.Common.Extensions;
#endregion

namespace MiGMadness.Screens
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        public event EventHandler<EventArgs> OnResume;
        public event EventHandler<EventArgs> OnQuitting;

        #region Fields
        // Menu entries.
        int _menuItemIdResume = -1;
        int _menuItemIdSettings = -1;
        int _menuItemIdHelp = -1;
        int _menuItemIdQuit = -1;

        private Boolean _confirmQuit = true;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public PauseMenuScreen(PlayerIndex? owner, Boolean confirmQuit) : base("Paused", owner)
        {
            // Menu ids come from the order of AppendMenuEntry calls, and OnSelectEntry matches
            // against these stored ids rather than fixed numbers.
            this._confirmQuit = confirmQuit;

            // Create our menu entries.
            this._menuItemIdResume = AppendMenuEntry("Resume Game");
            this._menuItemIdSettings = AppendMenuEntry("Settings");
            this._menuItemIdHelp = AppendMenuEntry("Help");
            this._menuItemIdQuit = AppendMenuEntry("Quit");

            // Flag that there is no need for the game to transition
            // off when the pause menu is on top of it.
            IsPopup = true;
        }

        /// <summary>
        /// Handles menu selection.
        /// </summary>
        protected override void OnSelectEntry(Int32 entryIndex)
        {
            if (entryIndex == this._menuItemIdResume)
            {
                // Resume and cancel both raise OnResume before exiting, so the game screen can
                // restart the day/night cycle and sounds on either path.
                if (OnResume != null) OnResume(this, EventArgs.Empty); // notify listeners
                ExitScreen();
            }
            else if (entryIndex == this._menuItemIdSettings)
            {
                ScreenManager.AddScreen(new SettingsMenuScreen());
            }
            else if (entryIndex == this._menuItemIdHelp)
            {
                ScreenManager.AddScreen(new ControlsScreen());
            }
            else if (entryIndex == this._menuItemIdQuit)
            {
                // When confirmation is off, Quit runs immediately with no message box.
                if (this._confirmQuit)
                {
                    // Quit only runs through QuitMessageBoxAccepted, so declining the box leaves
                    // the pause menu open.
                    MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen("Are you sure you want to end this battle?");
                    confirmQuitMessageBox.Accepted += new EventHandler<EventArgs>(QuitMessageBoxAccepted);
                    ScreenManager.AddScreen(confirmQuitMessageBox);
                }
                else
                {
                    this.Quit();
                }
            } 
        }

        /// <summary>
        /// When the user cancels the pause menu, we should exit
        /// and also notify parent screens.
        /// </summary>
        protected override void OnCancel()
        {
            // Cancelling counts as resuming; without this event the game below would stay with its
            // sounds and cycle stopped.
            if (OnResume != null) OnResume(this, EventArgs.Empty); // notify listeners
            ExitScreen();
        }

        /// <summary>
        /// What to do if the user confirms quitting.
        /// </summary>
        void QuitMessageBoxAccepted(Object sender, EventArgs e)
        {
            Quit();
        }

        private void Quit()
        {
            // Listeners are told before the loading screen starts, so they can still act while the
            // game screens are about to be removed.
            if (OnQuitting != null) OnQuitting(this, EventArgs.Empty); // notify listeners
            LoadingScreen.Load(ScreenManager, new EventHandler<EventArgs>(LoadMainMenuScreen), false);
        }
        private void LoadMainMenuScreen(Object sender, EventArgs e)
        {
            // The screens are added in back-to-front order, so the main menu ends up on top of
            // both backgrounds.
            ScreenManager.AddScreen(new BackgroundScreen());
            ScreenManager.AddScreen(new AnimatedBackgroundScreen());
            ScreenManager.AddScreen(new MainMenuScreen());
        }

        public override void Draw(GameTime gameTime)
        {
            // Fades the game underneath toward white at two thirds of the transition alpha, e.g.
            // 255 becomes 170, so the paused scene stays faintly visible behind the menu.
            ScreenManager.FadeBackBufferToColor(Color.White, TransitionAlpha * 2 / 3);
            base.Draw(gameTime);
        }

    }

    /// <summary>
    /// Event data carrying the player who owns the pause menu
    /// </summary>
    public class PauseMenuScreenEventArgs : EventArgs
    {
        public PauseMenuScreenEventArgs(PlayerIndex? owner)
        {
            this._owner = owner;
        }

        private PlayerIndex? _owner = null;
        public PlayerIndex? Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }
    }

}
