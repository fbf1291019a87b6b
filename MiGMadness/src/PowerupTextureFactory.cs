/*
 * Lazily loads and caches one texture per power-up type in a static array indexed by the enum
 * value. Preload requests all nine types up front so later GetTexture calls find them cached.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness
{
    public class PowerupTextureFactory
    {
        /// <summary>
        /// There are nine slots, so power-up enum values must fall in 0–8.
        /// </summary>
        static Texture2D[] _items = new Texture2D[9];

        public static Texture2D GetTexture(PowerupType powerupType)
        {
            Texture2D texture = _items[(int)powerupType];

            if (texture == null)
            {
                // The asset name comes from the enum name, so Ammo loads
                // "Content/Textures/PowerUp-Ammo".
                texture = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/PowerUp-" + powerupType);
                _items[(int)powerupType] = texture;
            }

            return texture;
        }

        public static void Preload()
        {
            GetTexture(PowerupType.Pyro);
            GetTexture(PowerupType.Ammo);
            GetTexture(PowerupType.CannonX1);
            GetTexture(PowerupType.ExtraLife);
            GetTexture(PowerupType.GunsX3);
            GetTexture(PowerupType.GunsX4);
            GetTexture(PowerupType.CannonX5);
            GetTexture(PowerupType.Missile);
            GetTexture(PowerupType.Mortar);
        }
    }
}
