/*
 * Menu screen with a single "Change Storage Device" entry that asks the player manager for a
 * storage device when the selecting controller can be identified. Cancel leaves the screen, and
 * each frame the back buffer is faded towards white before the menu draws.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

using MiGMadness.Common;
using MiGMadness.Common.Extensions;

namespace MiGMadness.Screens
{
    class SettingsMenuScreen : MenuScreen
    {
        #region Public members...
        public SceneItem Scene;
        #endregion

        #region Private member variables...
        private Rectangle _hintRegion;

        // Used to indicate with controller tried to select this menu (Menu in multiplayer mode)
        PlayerIndex? _menuSelector = null;

        // Entries...
        int _menuEntryBrightness;
        int _menuEntryChangeStorageDevice;
        int _menuEntryPlay;
        int _menuEntryFlightSchool;
        #endregion

        public SettingsMenuScreen() : base("Settings", null)
        {
            _menuEntryChangeStorageDevice = AppendMenuEntry("Change Storage Device");

            Scene = new SceneItem();

            LayoutManager lm = LayoutManager.Instance;
            var regions = lm.GetCellRectangles(new string[] { "*" }, new string[] { "*", "0.1", "0.1" }, true);
            // The middle of three stacked full-width rows.
            _hintRegion = regions[0, 1];
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            // Null when the selection cannot be tied to a controller; the entry then does nothing.
            _menuSelector = MiGMadness.Common.GameControls.Instance.MenuSelectWho;

            if (_menuSelector.HasValue)
            {
                if (entryIndex == _menuEntryChangeStorageDevice)
                    MiGMadnessGame.PlayerManager.PromptForStorageDevice();
            }
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            // The fade is drawn first so the menu appears over it; a TransitionAlpha of 255 gives
            // a fade alpha of 204.
            ScreenManager.FadeBackBufferToColor(Color.White, (int)(this.TransitionAlpha * 0.8f));

            base.Draw(gameTime);
        }
    }
}
