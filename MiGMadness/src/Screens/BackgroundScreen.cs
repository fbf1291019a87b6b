using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiGMadness.Common;

using MiGMadness.GameStateManagement;

using System;
using System.Linq;

namespace MiGMadness.Screens
{
    /// <summary>
    /// Used for title screen backgrounds only, which largely does not requires much layering on top for scene data
    /// that you'd otherwise want to mask out.
    /// </summary>
    public class BackgroundScreen : GameScreen
    {
        /// <summary>
        /// Background texture.
        /// </summary>
        private Texture2D backgroundTexture;

        /// <summary>
        /// Game World stuff.
        /// </summary>
        private World _world;

        /// <summary>
        /// Geo grid items.
        /// </summary>
        private GeoGridItems _gridItems;

        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load content
        /// </summary>
        public override void LoadContent()
        {
            backgroundTexture = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/background");
        }

        /// <summary>
        /// Run the scene graph.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen keeps this backdrop transitioning and drawn
            // even while other screens sit on top.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Used for the background typically in the pause screen.
        /// </summary>
        /// <param name="gameTime">Game time</param>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            
            Rectangle screenRectangle = LayoutManager.GetAspectCorrectRectForTexture(this.backgroundTexture, PointAlignment.MiddleCenter, viewport);

            byte fade = TransitionAlpha;

            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            float xScale = (float)viewport.Width / (float)this.backgroundTexture.Width;
            float yScale = (float)viewport.Height / (float)this.backgroundTexture.Height;
            // The larger axis ratio makes the texture cover both dimensions, and the extra 1.25
            // leaves margin so the sway never exposes an edge. For example, a 1280x720 viewport
            // with a 1024x512 texture gives max(1.25, 1.40625) * 1.25 = 1.758.
            float scale = Math.Max(xScale, yScale) * 1.25f;
            // The backdrop sways by up to plus or minus pi/96 radians (about 1.9 degrees), with a
            // period of 2 pi seconds of game time.
            float orientation = (float)Math.Cos(gameTime.TotalGameTime.TotalSeconds) * (MathHelper.Pi / 96.0f);
            Vector2 position = new Vector2(viewport.Width * 0.1f, viewport.Height * 0.8f);

            // The origin sits at the same fractions of the texture as the position does of the
            // viewport. The pivot therefore lands at the lower-left point it would occupy
            // unscaled.
            Vector2 origin = new Vector2(this.backgroundTexture.Width * 0.1f, this.backgroundTexture.Height * 0.8f);

            // The fade is written into RGB rather than alpha, so transitions darken toward black
            // instead of turning transparent.
            ScreenManager.SpriteBatch.Draw(backgroundTexture, position, null, new Color(fade, fade, fade), orientation, origin, scale, SpriteEffects.None, 1.0f);

            ScreenManager.SpriteBatch.End();
        }
    }
}
