/*
 * Draws a rocket pickup as one text glyph at its position and angle, fading it with the remaining
 * life and shrinking it as the camera scale factor grows, then hands on to the base pickup's
 * rendering.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.Common;
using Microsoft.Xna.Framework.GamerServices;

namespace MiGMadness
{
    public class RocketPickup : PickupBase<int>
    {
        public RocketPickup()
            : base()
        {
            LifeDecayPerSecond = Constants.RocketPickupDecayPerSecond;
        }

        public override void Render()
        {
            // Self-drawing depends on the RenderSelf flag, but base.Render runs either way.
            if ((RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                var textContext = new TextContext()
                {
                    SpriteBatch = spriteBatch,
                    Font = MiGMadnessGame.ScreenManager.ButtonFont

                };

                // Life maps linearly to alpha: 1 gives 255 and 0.5 gives 127.
                var downAlpha = (byte)MathHelper.Lerp(0F, 255F, Life);
                textContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, downAlpha);

                // A camera scale factor of 0 gives 0.37, and 1 gives 0.2.
                var scale = MathHelper.Lerp(0.37F, 0.2F, MiGMadnessGame.PlayerManager.Camera.ScaleFactor);


                textContext.Scale = scale;

                var text = "7";
                SceneItem.DrawText(textContext, Position, Angle, text);

                spriteBatch.End();

            }

            base.Render();
        }

    }
}
