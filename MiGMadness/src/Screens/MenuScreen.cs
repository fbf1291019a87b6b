/*
 * Base for menu screens: subclasses add entries with AppendMenuEntry and keep the returned
 * indices, HandleInput moves a wrapping selection and calls their OnSelectEntry or OnCancel, and
 * Draw lays out the entries, title and footer hints. Entry positions slide with the screen
 * transition. When Owner is set, only that player's controls drive the menu.
 */
using System;
using System.Collections.Generic;
using MiGMadness.Common;
using MiGMadness.GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Screens
{
	/// <summary>
	///     Base class for screens that contain a menu of options.
	/// </summary>
	public abstract class MenuScreen : GameScreen
	{
		#region Fields

		/// <summary>
		/// Null means the menu reads the shared input passed to HandleInput; a value restricts it
		/// to that player's controls.
		/// </summary>
		private PlayerIndex? _owner = null;

		public PlayerIndex? Owner
		{
			get { return _owner; }
			set
			{
				_owner = value;
			}
		}

		private readonly List<MenuEntry> menuEntries = new List<MenuEntry>();
		/// <summary>
		/// Index into menuEntries of the highlighted entry; HandleInput keeps it in range by
		/// wrapping.
		/// </summary>
		private int selectedEntry;
		private Rectangle _titleRegion;
		private Rectangle _footerLeftRegion;
		private Rectangle _footerRightRegion;

		private string _menuTitle;

		public string MenuTitle
		{
			get
			{
				return _menuTitle;
			}
			set
			{
				_menuTitle = value;
			}
		}

		public int SelectedEntry { get { return selectedEntry; } }

		protected IList<MenuEntry> MenuEntries
		{
			get { return menuEntries; }
		}

		#endregion

		#region Initialization

		/// <summary>
		///     Constructor.
		/// </summary>
		public MenuScreen(string menuTitle)
			: this(menuTitle, null)
		{
		}

		/// <summary>
		///     Constructor owned by a playerIndex
		/// </summary>
		public MenuScreen(string menuTitle, PlayerIndex? owner)
		{
			_menuTitle = menuTitle;
			_owner = owner;
			TransitionOnTime = TimeSpan.FromSeconds(0.50f);
			TransitionOffTime = TimeSpan.FromSeconds(0.50f);

			var layout = LayoutManager.Instance;

			// Splits the screen into a three-by-three grid; the three cells picked below are kept
			// for the title and the left and right footer hints.
			var rectangles = layout.GetCellRectangles(new[] { "*", "0.15", "*" },
				new[] { "0.1", "*", "0.1" }, true);

			_titleRegion = rectangles[1, 0];
			_footerLeftRegion = rectangles[0, 2];
			_footerRightRegion = rectangles[2, 2];
		}

		/// <summary>
		///     Load graphics content for the screen.
		/// </summary>
		public override void LoadContent()
		{
			// Forces a garbage collection each time a menu screen loads its content.
			GC.Collect();
		}

		#endregion

		#region Update and Draw

		/// <summary>
		///     Responds to user input, changing the selected entry and accepting
		///     or cancelling the menu.
		/// </summary>
		public override void HandleInput(GameControls input)
		{
			IMenuControls menuControls;
			if (_owner.HasValue)
			{
				// An owned menu ignores the input argument and polls the owner's controls from
				// PlayerManager.
				menuControls = MiGMadnessGame.PlayerManager[_owner.Value].Controls;
			}
			else
			{
				menuControls = input;
			}

			if (menuControls.MenuUp)
			{
				selectedEntry--;

				if (selectedEntry < 0)
				{
					// Wraps from the first entry to the last; moving down from the last wraps back
					// to 0.
					selectedEntry = menuEntries.Count - 1;
				}

				PlayMenuTap();
			}

			if (menuControls.MenuDown)
			{
				selectedEntry++;

				if (selectedEntry >= menuEntries.Count)
				{
					selectedEntry = 0;
				}

				PlayMenuTap();
			}

			// Select is checked before cancel, so if both are pressed in one frame only the select
			// runs.
			if (menuControls.MenuSelect)
			{
				PlayMenuClick();
				OnSelectEntry(selectedEntry);
			}
			else if (menuControls.MenuCancel)
			{
				PlayMenuClick();
				OnCancel();
			}
		}

		/// <summary>
		///     Called when this screen has selected a menu entry.
		/// </summary>
		protected abstract void OnSelectEntry(int entryIndex);

		/// <summary>
		///     Called when this screen has cancelled its menu.
		/// </summary>
		protected abstract void OnCancel();

		/// <summary>
		///     Lets the screen draw itself.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			// Forces the full-screen viewport so the percentage-based layout below is measured
			// against the whole screen.
			ScreenManager.GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;

			var viewport = ScreenManager.GraphicsDevice.Viewport;
			var startX = viewport.Width*0.4f;

			// Start at 40% of the width and 30% of the height of the screen
			var position = new Vector2(startX, ScreenManager.GraphicsDevice.Viewport.Height*0.3f);
			var viewportSize = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);
			// --- this bit offsets our position based on the menu transitioning on or off
			var uiOffset = (float)Math.Pow(TransitionPosition, 2);

			// exit animations to swoosh nicely off screen
			if (ScreenState == ScreenState.Active)
			{
				// An active screen enters from the left by up to 256 pixels; in any other state it
				// exits to the right by up to 512.
				position.X -= uiOffset*256;
			}
			else
			{
				position.X += uiOffset*512;
			}

			ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			// MENU ENTRIES
			var normalColour = new Color(Color.Blue.R, Color.Blue.G, Color.Blue.B, TransitionAlpha);

			var drawTextContext = new TextContext
			{
				SpriteBatch = ScreenManager.SpriteBatch,
				Font = ScreenManager.ButtonFont,
			};


			for (var i = 0; i < menuEntries.Count; i++)
			{
				float selectedAnimation;

				// Only the highlighted entry of an active screen pulses; sin(t*6)+1 runs 0..2, so
				// its scale swings between 1 and 1.1.
				if (IsActive && (i == selectedEntry))
				{
					// Current menu item
					var pulseTime = gameTime.TotalGameTime.TotalSeconds;
					var pulseScale = (float)Math.Sin(pulseTime * 6) + 1;
					normalColour = new Color(255, 238, 214);
					selectedAnimation = 1f + (pulseScale * 0.05f);
				}
				else
				{
					normalColour = Color.White;
					selectedAnimation = 1f;
				}

				// Re-applies the transition alpha so entries fade with the screen whichever colour
				// was chosen.
				normalColour = new Color(normalColour.R, normalColour.G, normalColour.B, TransitionAlpha);

				// Draw text, centered on the middle of each line.
				var origin = new Vector2(0f, (float)(ScreenManager.Font.LineSpacing / 2));

				ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, menuEntries[i].Text, position, normalColour, 0f, origin,
					selectedAnimation, SpriteEffects.None, 0f);

				if (menuEntries[i].ShowNew)
				{
					var textColor = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);
					var textRot = (float)Math.Sin(gameTime.TotalGameTime.TotalSeconds * 8.0f) * (MathHelper.Pi / 16.0f);

					drawTextContext.Color = textColor;
					drawTextContext.Scale = 0.55f;
					// A zero-height region spanning the left half of the entry's X at its line;
					// its middle-right point anchors the badge that wobbles by up to pi/16
					// radians.
					var textRegion = new Rectangle(0, (int)position.Y, (int)position.X / 2, 0);
					var textPosition = LayoutManager.GetPositionInRegion(textRegion, PointAlignment.MiddleRight);
					LayoutManager.DrawText(drawTextContext, textRot, textPosition, PointAlignment.MiddleCenter, "6");
				}

				// Each entry drops by one line and shifts left by a fifth of a line, giving a
				// slanted column.
				position.Y += (ScreenManager.Font.LineSpacing);
				position.X -= (float)(ScreenManager.Font.LineSpacing) * 0.2f;
			}

			// MENU TITLE
			{
				var titleColor = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);
				if (!String.IsNullOrEmpty(_menuTitle))
				{
					var drawTitleContext = new TextContext
					{
						SpriteBatch = ScreenManager.SpriteBatch,
						Font = MiGMadnessGame.FontManager.Title1,
					};

					var title = @"= " + _menuTitle + @" =";

					drawTitleContext.Color = titleColor;
					drawTitleContext.Scale = 1f;
					LayoutManager.DrawText(drawTitleContext, 0f, _titleRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, title);
				}

				var footerFontColor = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);
				var drawControlsLegendContext = new TextContext
				{
					SpriteBatch = ScreenManager.SpriteBatch,
					Font = ScreenManager.HintFont,
				};

				// Reuses the entries' text context with footer colour and scale for the button
				// glyphs in the legends below.
				drawTextContext.Color = footerFontColor;
				drawTextContext.Scale = Constants.ButtonsFontScale;

				drawControlsLegendContext.Color = footerFontColor;
				drawControlsLegendContext.Scale = Constants.ControlsFontScale;

				// Select
				LayoutManager.DrawControlsTextOptimised(drawControlsLegendContext, drawTextContext, _footerLeftRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, " Select", "'");

				// Back
				LayoutManager.DrawControlsTextOptimised(drawControlsLegendContext, drawTextContext, _footerRightRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, " Back", ")");
			}

			ScreenManager.SpriteBatch.End();
		}

		#endregion
		/// <summary>
		/// Adds an entry and returns its index, which subclasses compare against in OnSelectEntry.
		/// </summary>
		public int AppendMenuEntry( string text, bool showNew )
		{
			return AppendMenuEntry( new MenuEntry( text, showNew ) );
		}

		public int AppendMenuEntry( MenuEntry menuEntry )
		{
			MenuEntries.Add( menuEntry );
			// Indices are assigned in append order starting at 0, matching the order entries are
			// drawn.
			return MenuEntries.Count - 1;
		}

		public int AppendMenuEntry( string text )
		{
			return AppendMenuEntry( text, false );
		}
	}
}
