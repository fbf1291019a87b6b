/*
 * Stretches one texture over the whole back buffer. When a next state is set, Update returns that
 * state once the timeout has passed or a key or menu-select input arrives; otherwise it defers to
 * the base screen's Update. The countdown starts on the first Update, not at construction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using MiGMadness.Common;

namespace MiGMadness
{
	public class FullScreenSplash : Screen
	{
		/// <summary>
		/// Leaves timeout at zero, so a screen built this way has no time-based exit.
		/// </summary>
		protected FullScreenSplash (string textureName)
		{
			setTexture(textureName);
		}
		
		public FullScreenSplash (string textureName, TimeSpan timeoutSpan, GameState nextState)
		{
			setTexture(textureName);
			timeout = timeoutSpan.TotalSeconds;
			this.nextState = nextState;
		}
 
        void setTexture(string textureName)
        {
            this.textureName = textureName;
        }

        public override GameState Update(GameTime gameTime)
        {
            // if this is the first update, set end time
            if (endTime < 0)
            {
                // endTime stays -1 until the first Update, so the clock starts here; for example a
                // first Update at 12.0 s with a 3 s timeout sets endTime to 15.0.
                endTime = gameTime.TotalGameTime.TotalSeconds + timeout;
            }

            // check if there's no going to a state from this state, don't bother resetting the screen
            if (nextState != GameState.None)
            {
                // A zero timeout disables the time-based exit, so only input can move on.
                if ((timeout != 0 && gameTime.TotalGameTime.TotalSeconds > endTime) || (GameControls.Instance.AnyKey || GameControls.Instance.MenuSelect))
                {
                    return nextState;
                }
            }

            return base.Update(gameTime);
        }

        public override void Render()
        {
            // draw the right stuff
            GraphicsDevice gd = MiGMadnessGame.Instance.GraphicsDevice;
            SpriteBatch.Begin();
            SpriteBatch.Draw(MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/" + textureName), new Rectangle(0, 0, gd.PresentationParameters.BackBufferWidth, gd.PresentationParameters.BackBufferHeight), Color.White);
            SpriteBatch.End();
            // call the base class rendering
            base.Render();
        }

		private string textureName;
		private double timeout;
		private double endTime = -1;
		private GameState nextState;
	}
}
