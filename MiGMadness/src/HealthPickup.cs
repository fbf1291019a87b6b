/*
 * Draws a health pickup as a text glyph whose opacity follows its remaining Life and whose size
 * follows the camera scale factor, in its own sprite batch pass, then hands on to the base pickup
 * rendering. The constructor takes its decay rate from Constants.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.GameStateManagement;

using MiGMadness.Common;

namespace MiGMadness
{
    public class HealthPickup : PickupBase<float>
    {
        public HealthPickup()
        {
            this.LifeDecayPerSecond = Constants.HealthPickupDecayPerSecond;
        }

        public override void Render()
        {
            // The glyph is drawn only when the RenderSelf flag is set; base.Render still runs
            // either way.
            if ((RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Update the text context to reflect the scale etc.
                TextContext textContext = new TextContext();
                textContext.SpriteBatch = spriteBatch;
                textContext.Font = MiGMadnessGame.ScreenManager.ButtonFont;
                // Life is mapped linearly onto the alpha channel, so a Life of 0.5 gives 127.5,
                // truncated to 127.
                byte alpha = (byte)MathHelper.Lerp(0.0f, 255.0f, Life);
                textContext.Color = new Color((int)Color.White.R, (int)Color.White.G, (int)Color.White.B, (int)alpha);
                // A ScaleFactor of 0 gives scale 0.33 and a ScaleFactor of 1 gives 0.18, so the
                // text shrinks as the factor grows.
                float scale = MathHelper.Lerp(0.33f, 0.18f, MiGMadnessGame.PlayerManager.Camera.ScaleFactor);
                textContext.Scale = scale;
                string health = "8";
                SceneItem.DrawText(textContext, Position, Angle, health);
                spriteBatch.End();
            }

            base.Render();
        }
    }
}
