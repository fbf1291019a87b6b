/*
 * Draws a powerup pickup as two screen-space sprites, a spinning starburst behind the powerup's
 * icon, placed at the projected world position and faded by Life. Update advances the spin, and
 * Render draws both sprites in one SpriteBatch pass.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness
{
    public class PowerupPickup : PickupBase<PowerupType>
    {
        private static Texture2D _starburstTexture;
        private float _starburstRotation;

        public float LifeOnActivation { get; set; }

        public PowerupPickup()
        {
            LifeOnActivation = 1f;
            LifeDecayPerSecond = Constants.PowerupPickupDecayPerSecond;
            LoadContent();
        }

        public override void LoadContent()
        {
            _starburstTexture = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/powerup-starburst");
        }

        public override void Render()
        {
            if ((RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                var powerupTexture = PowerupTextureFactory.GetTexture(Value);

                // Life maps linearly onto alpha, so Life 0.5 gives the icon 127 and the starburst
                // 84; the starburst tops out at 168, so it stays fainter than the icon.
                var alpha = (byte)MathHelper.Lerp(0f, 255f, Life);
                var iconColor = new Color(Color.White.R, Color.White.G, Color.White.B, alpha);

                alpha = (byte)MathHelper.Lerp(0f, 168f, Life);
                var starburstColor = new Color(Color.White.R, Color.White.G, Color.White.B, alpha);

                // A camera ScaleFactor of 0 keeps full size and 1 shrinks to 0.55; at 0.5 the
                // factor is 0.775, which makes the icon scale about 0.17 and the starburst about
                // 0.70.
                var scaleFactor = MathHelper.Lerp(1f, 0.55f, MiGMadnessGame.PlayerManager.Camera.ScaleFactor);
                var iconScale = scaleFactor * 0.22f;
                var starburstScale = scaleFactor * 0.9f;

                var projectedPosition = SceneItem.Project(Position);
                // Deferred mode draws in call order, so the starburst goes first and the icon
                // lands on top of it.
                DrawPickupTexture(spriteBatch, _starburstTexture, projectedPosition, _starburstRotation, starburstScale, starburstColor);
                DrawPickupTexture(spriteBatch, powerupTexture, projectedPosition, 0f, iconScale, iconColor);

                spriteBatch.End();
            }
            base.Render();
        }

        public override void Update(GameTime gameTime)
        {
            // 180 degrees per second is half a turn each second, and the modulo keeps the angle
            // between 0 and 360.
            _starburstRotation += 180f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            _starburstRotation %= 360f;
            base.Update(gameTime);
        }

        public static void DrawPickupTexture(SpriteBatch spriteBatch, Texture2D texture, Vector2 projectedPosition2D, float angle, float scale, Color color)
        {
            var radians = MathHelper.ToRadians(angle);
            // Centering the origin makes the sprite rotate and scale about its middle over the
            // projected point.
            var origin = new Vector2(texture.Width / 2f, texture.Height / 2f);
            spriteBatch.Draw(texture, projectedPosition2D, null, color, radians, origin, scale, SpriteEffects.None, 0f);
        }
    }
}
