/*
 * A popup screen that shows a controls picture, chosen by the current page value and fitted into a
 * central content region, with a back hint in the right footer cell. Menu cancel closes it through
 * the inherited fade-off.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MiGMadness.GameStateManagement;
using MiGMadness.Common;

namespace MiGMadness.Screens
{
    internal class ControlsScreen : GameScreen
    {
        private ControlsScreenPages _page = ControlsScreenPages.Controls1;

        private Rectangle _region;
        private Rectangle _titleRegion;
        private Rectangle _footerLeftRegion;
        private Rectangle _footerRightRegion;


        public ControlsScreen()
            : base()
        {
            IsPopup = true;
            LayoutManager lm = LayoutManager.Instance;
            // Row and column sizes for a 3x3 grid that mixes fixed fractions with * cells; cell
            // [1,1] is the middle cell.
            Rectangle[,] rects = lm.GetCellRectangles(new string[3] { "0.05", "*", "0.05" }, new string[3] { "0.05", "*", "0.05" }, true);
            _region = rects[1, 1];//the blue region
            lm = LayoutManager.Instance;
            rects = lm.GetCellRectangles(new string[3] { "*", "0.15", "*" }, new string[3] { "0.1", "*", "0.1" }, true);
            _titleRegion = rects[1, 0];
            _footerLeftRegion = rects[0, 2];
            _footerRightRegion = rects[2, 2];
        }

        public override void HandleInput(MiGMadness.Common.GameControls input)
        {
            if (input.MenuSelect)
            {
                // Select is swallowed, and returning here also ignores a cancel pressed in the
                // same frame.
                return;
            }

            if (input.MenuCancel)
            {
                PlayMenuClick();
                // ExitScreen lets the inherited transition fade the popup off before removal.
                ExitScreen();
            }
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            // Whitens what lies behind the popup at 80% of the transition alpha; for example, 255
            // gives 204.
            ScreenManager.FadeBackBufferToColor(Color.White, (int)(this.TransitionAlpha * 0.8f));


            ScreenManager.GraphicsDevice.Viewport = MiGMadnessGame.EntireViewport;
            // Ratios against a 1024x768 reference: a 1280x720 back buffer gives 1.25 and 0.9375,
            // so x is 160, y 90, width 960 and height 540.
            float widthRatio = ((float)ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 1024f);
            float heightRatio = ((float)ScreenManager.GraphicsDevice.PresentationParameters.BackBufferHeight / 768f);
            int y = Convert.ToInt32(heightRatio * 96f);
            int x = Convert.ToInt32(widthRatio * 128f);
            int width = Convert.ToInt32(768f * widthRatio);
            int height = Convert.ToInt32(576f * heightRatio);
            int middleX = Convert.ToInt32(width / 2);

            // NonPremultiplied blending lets the straight alpha in alphaWhite fade the text.
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);



            Rectangle messageStart = new Rectangle(x, y, width, height);


            // The page enum's name forms the asset path, so Controls1 loads
            // Content/Textures/Controls1.
            Texture2D tex = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/" + this._page.ToString());
            // Fits the texture inside _region, centred, keeping its aspect ratio.
            Rectangle src = LayoutManager.GetAspectCorrectRectForTexture(tex, PointAlignment.MiddleCenter, _region);
            ScreenManager.SpriteBatch.Draw(tex, src, Color.White);

            // The text carries the transition alpha so it fades with the screen, while the picture
            // above is drawn with opaque white.
            Color alphaWhite = new Color(Color.White.R, Color.White.G, Color.White.B, TransitionAlpha);




            TextContext tc = new TextContext();
            tc.SpriteBatch = ScreenManager.SpriteBatch;
            tc.Font = ScreenManager.HintFont;


            TextContext tcImageFont = new TextContext();
            tcImageFont.SpriteBatch = ScreenManager.SpriteBatch;
            tcImageFont.Font = ScreenManager.ButtonFont;
            tcImageFont.Color = alphaWhite;
            tcImageFont.Scale = Constants.ButtonsFontScale;



            tc.Color = alphaWhite;
            tc.Scale = Constants.ControlsFontScale;

            LayoutManager.DrawControlsTextOptimised(tc, tcImageFont, _footerRightRegion, PointAlignment.MiddleCenter, PointAlignment.MiddleCenter, " Back", ")");

            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }


    }
}
