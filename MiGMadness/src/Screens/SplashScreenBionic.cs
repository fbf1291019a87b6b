/*
 * Plays a timed intro animation and then replaces itself with SplashScreen. Update advances an
 * animation position from 0 toward 1 over six seconds and steadily shrinks the icon. Once the
 * position passes 1, it adds the next screen and exits, and the IsExiting check keeps that from
 * repeating during the transition off. Draw takes its layout from that position. The icon drifts
 * and rotates under the screen's transition alpha from the start. After one third of the timeline,
 * a title image and two lines of small text are drawn with an alpha from PositionToAlpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.Common;
using MiGMadness.GameStateManagement;

namespace MiGMadness.Screens
{
    /// <summary>
    /// This screen shows the studio logo
    /// </summary>
    class SplashScreenBionic : GameScreen
    {
		/// <summary>
		/// The animation position reaches 1, and the screen moves on, after this many seconds.
		/// </summary>
		const float SLIDE_DURATION_SECONDS = 6;

        ContentManager content;

        Texture2D _sharkTexture;
        Texture2D _titleTexture;

        /// <summary>
        /// The only cell of a one-by-one layout grid, used to anchor the text to its bottom-right
        /// corner.
        /// </summary>
        Rectangle _bodyRegion;
        float _animationPosition = 0.0f;
        float _sharkScaleFactor = 1.0f;

        public SplashScreenBionic()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            LayoutManager layoutManager = LayoutManager.Instance;
            Rectangle[,] playerRectangles = layoutManager.GetCellRectangles(
                new string[]{"*"}, new string[]{"*"},
                true);
            _bodyRegion = playerRectangles[0, 0];
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services);

            _sharkTexture = ScreenManager.Content.Load<Texture2D>("Content/Textures/evnovan");
            _titleTexture = ScreenManager.Content.Load<Texture2D>("Content/Textures/evnovanstudios-text");
        }

        public override void UnloadContent()
        {
            content.Unload();
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            _animationPosition += (float)gameTime.ElapsedGameTime.TotalSeconds / SLIDE_DURATION_SECONDS;
            // The icon shrinks by 0.04 of its base scale per second, so at the end of the six
            // seconds it is drawn at about 0.76.
            _sharkScaleFactor -= (float)gameTime.ElapsedGameTime.TotalSeconds*0.04f;
            // IsExiting stops the next screen from being added again on the frames while this one
            // transitions off.
            if (_animationPosition > 1.0f && !IsExiting)
            {
                this.ScreenManager.AddScreen(new SplashScreen());
                ExitScreen();
            }
        }

		/// <summary>
		/// The title begins at position 0.33. The factor, 1/0.67 or about 1.49, stretches the
		/// remaining span back to 0..1.
		/// </summary>
		const float TitleStartPosition = 0.33f;
		const float TitleStartLength = 1 - TitleStartPosition;
		const float TitleStartFactor = 1 / TitleStartLength;


		public override void Draw(GameTime gameTime)
		{
			// This game has a blue background. Why? Because!
			ScreenManager.Game.GraphicsDevice.Clear(new Color(0, 5, 15));

			Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
			ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			float firstShapePositionScaleFactor = 0;
			byte firstShapeAlpha = 0;
			if (_animationPosition > TitleStartPosition)
			{
				// At position 0.665 this gives (0.665 - 0.33) × 1.49 ≈ 0.5, and at position 1.0 it
				// gives 1.
				firstShapePositionScaleFactor = (_animationPosition - TitleStartPosition) * TitleStartFactor;
				firstShapeAlpha = PositionToAlpha(1-firstShapePositionScaleFactor);
			}
			float introLogoPositionScaleFactor = 1 - firstShapePositionScaleFactor;
			byte introLogoAlpha = PositionToAlpha(1-introLogoPositionScaleFactor);
			float SPLASH_SCALE = MiGMadnessGame.FixedDrawingScale;

			// Draw intro shape.
			{
				Vector2 center = new Vector2(
						viewport.Bounds.Center.X,
						viewport.Bounds.Center.Y
						);

				// SmoothStep eases the icon's vertical offset from 125 to 180 and its rotation
				// from 30° to 20° across the whole animation. Only the offset is multiplied by the
				// drawing scale.
				float introLogoOffsetY = MathHelper.SmoothStep(125, 180, _animationPosition);
				Vector2 introLogoPosition = center + SPLASH_SCALE * new Vector2(-45, introLogoOffsetY);
				// The icon's alpha follows the screen's transition, not the animation position.
				Color currentColor = new Color(255, 255, 255, (int)TransitionAlpha);
				// A centred origin makes rotation and scaling pivot around the middle of the
				// texture.
				Vector2 origin = new Vector2(_sharkTexture.Bounds.Center.X, _sharkTexture.Bounds.Center.Y);
				float introLogoOrigin = MathHelper.SmoothStep(MathHelper.ToRadians(30), MathHelper.ToRadians(20), _animationPosition);
				ScreenManager.SpriteBatch.Draw(
						_sharkTexture,
						introLogoPosition, null, 
						currentColor, 
						introLogoOrigin, 
						origin, 
						SPLASH_SCALE* _sharkScaleFactor, 
						SpriteEffects.None, 0.0f);

				// Draw studio name.
				if (_animationPosition > TitleStartPosition)
				{
					float firstShapeOffset = SPLASH_SCALE * MathHelper.SmoothStep(15, -20, _animationPosition);
					Vector2 firstShapePosition = new Vector2(
						center.X, 
						center.Y + SPLASH_SCALE * MathHelper.SmoothStep(15,-20, _animationPosition));
					currentColor = new Color(255, 255, 255, (int)firstShapeAlpha);
					origin = new Vector2(_titleTexture.Bounds.Center.X, _titleTexture.Bounds.Center.Y);
					// The title grows from 1.0 to 1.15 times its size across its own 0..1 span.
					float firstShapeOrigin = MathHelper.SmoothStep(1.000f, 1.15f, firstShapePositionScaleFactor);
					ScreenManager.SpriteBatch.Draw(_titleTexture, 
						firstShapePosition, null, 
						currentColor, 0.0f, origin, 
						SPLASH_SCALE*firstShapeOrigin, SpriteEffects.None, 0.0f);
					Color textColor = Color.White;
					textColor.A = firstShapeAlpha;
					TextContext textContext = new TextContext();
					textContext.SpriteBatch = ScreenManager.SpriteBatch;
					textContext.Font = MiGMadnessGame.FontManager.SmallFont;
					textContext.Color = textColor;
					// The text is anchored 16 pixels in from the region's bottom-right corner.
					Vector2 textPosition = LayoutManager.GetPositionInRegion(_bodyRegion, PointAlignment.BottomRight);
					textContext.Scale = 0.7f;
					textPosition.X -= 16;
					textPosition.Y -= 16;
					Vector2 textOffset = LayoutManager.DrawText(
						textContext,
						0, textPosition, PointAlignment.BottomRight,
						"http://studio.example");
					// Moving up by the first line's height stacks the second line directly above
					// it.
					textPosition.Y -= textOffset.Y;
					textOffset = LayoutManager.DrawText(
						textContext,
						0, textPosition, PointAlignment.BottomRight,
						"Twitter @StudioHandle");

				}


				ScreenManager.SpriteBatch.End();
			}

		}//EndFunction

        /// <summary>
        /// Input is ignored, so the screen runs its full duration.
        /// </summary>
        public override void HandleInput(GameControls input)
        {
        }
    }
}
