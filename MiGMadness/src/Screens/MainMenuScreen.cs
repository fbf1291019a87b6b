using System;
using MiGMadness.Common;
using MiGMadness.Common.Extensions;
using MiGMadness.GameStateManagement;
using MiGMadness.Shapes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Screens
{
	/// <summary>
	///     The main menu screen is the first thing displayed when the game starts up.
	/// </summary>
	internal class MainMenuScreen : MenuScreen
	{
		/// <summary>
		/// Main menu; its entry indexes come from AppendMenuEntry, so their order sets both display
		/// and dispatch.
		/// </summary>
		public SceneItem Scene;
		private float _angle;
		private int _menuEntryHelp;
		private int _menuEntryHighscores;
		private int _menuEntryPlayGame;
		private int _menuEntrySettings;
		private int _menuEntryCredits;
		private int _menuEntryExit;

		/// <summary>
		///     Constructor fills in the menu contents.
		/// </summary>
		public MainMenuScreen()
			: base("Main menu")
		{
			_menuEntryPlayGame = AppendMenuEntry("Play Game");
			_menuEntryHighscores = AppendMenuEntry("Top Guns");
			_menuEntryHelp = AppendMenuEntry("Help");
			_menuEntrySettings = AppendMenuEntry("Settings");
			_menuEntryCredits = AppendMenuEntry("Credits");
			_menuEntryExit = AppendMenuEntry("Exit");

			// Switches to the main theme and resumes it each time this screen is built.
			MiGMadnessGame.MusicManager.Theme = MusicThemeCues.MainTheme;
			MiGMadnessGame.MusicManager.Resume();

			Scene = new SceneItem();
		}

		/// <summary>
		///     Event handler for when a menu entry is selected.
		/// </summary>
		protected override void OnSelectEntry(int entryIndex)
		{
			if (entryIndex == _menuEntryPlayGame)
			{
				ScreenManager.AddScreen(new PlayMenuScreen());
			}
			else if (entryIndex == _menuEntryHighscores)
			{
				ScreenManager.AddScreen(new HighscoresScreen());
			}
			else if (entryIndex == _menuEntryHelp)
			{
				ScreenManager.AddScreen(new ControlsScreen());
			}
			else if (entryIndex == _menuEntryCredits)
			{
				ScreenManager.AddScreen(new CreditsScreen());
			}
			else if (entryIndex == _menuEntrySettings)
			{
				ScreenManager.AddScreen(new SettingsMenuScreen());
			}
			else if (entryIndex == _menuEntryExit)
			{
				// Exit goes through the same confirmation path as cancelling.
				OnCancel();
			}
		}

		/// <summary>
		///     When the user cancels the main menu, ask if they want to exit the game.
		/// </summary>
		protected override void OnCancel()
		{
			// Without the full game the buy screen is shown in place of the quit prompt; accepting
			// it still exits.
			if (MiGMadnessGame.IsNotFullGame)
			{
				var buyScreen = new BuyScreen();
				buyScreen.Accepted += ExitMessageBoxAccepted;
				ScreenManager.AddScreen(buyScreen);
			}
			else
			{
				var messageBox = new MessageBoxScreen("Are you sure you want to quit?");
				messageBox.Accepted += ExitMessageBoxAccepted;
				ScreenManager.AddScreen(messageBox);
			}
		}

		/// <summary>
		///     Event handler for when the user selects ok on the "are you sure
		///     you want to exit" message box.
		/// </summary>
		private void ExitMessageBoxAccepted(object sender, EventArgs e)
		{
			ScreenManager.Game.Exit();
		}

		/// <summary>
		///     Draws the main menu screen, advancing the background rotation angle
		///     before drawing the standard menu display.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			// Spins at a quarter turn per second, wrapped to stay below TwoPi so the float does
			// not grow without bound.
			_angle += (float) (MathHelper.PiOver4 * gameTime.ElapsedGameTime.TotalSeconds);
			_angle = _angle % MathHelper.TwoPi;
			var xSin = (float) Math.Sin(-_angle);
			var zCos = (float) Math.Cos(_angle);

			base.Draw(gameTime);
		}
	}
}
