/*
 * Loads the game's named sprite fonts through the game's shared content manager and keeps them for
 * reuse. Preload must run after that content manager exists and before any property is read; until
 * then every property returns null. Each font's asset path comes from its Fonts enum name.
 */
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness
{
    public class FontManager
    {
        private SpriteFont _consoleFont; public SpriteFont ConsoleFont { get { return this._consoleFont; } }
        private SpriteFont _heading1; public SpriteFont Heading1 { get { return this._heading1; } }
        private SpriteFont _heading2; public SpriteFont Heading2 { get { return this._heading2; } }
        private SpriteFont _heading3; public SpriteFont Heading3 { get { return this._heading3; } }
        private SpriteFont _infoTitle1; public SpriteFont InfoTitle1 { get { return this._infoTitle1; } }
        private SpriteFont _smallFont; public SpriteFont SmallFont { get { return this._smallFont; } }
        private SpriteFont _subHeading1; public SpriteFont SubHeading1 { get { return this._subHeading1; } }
        private SpriteFont _title1; public SpriteFont Title1 { get { return this._title1; } }
        private SpriteFont _title2; public SpriteFont Title2 { get { return this._title2; } }
        private SpriteFont _xboxControllerSpriteFont; public SpriteFont XboxControllerSpriteFont { get { return this._xboxControllerSpriteFont; } }

        /// <summary>
        /// Builds the asset path from the enum member name, e.g. Fonts.Heading1 loads
        /// "Content/Fonts/Heading1", so each enum name must match its asset name exactly, including
        /// the lower-case xboxControllerSpriteFont.
        /// </summary>
        public static SpriteFont LoadFont(Fonts font)
        {
            return MiGMadnessGame.ContentManager.Load<SpriteFont>("Content/Fonts/" + font.ToString());
        }

        /// <summary>
        /// Loads all ten fonts in one pass; a repeat call reloads each one and reassigns every
        /// field.
        /// </summary>
        public void Preload()
        {
            _consoleFont = LoadFont(Fonts.ConsoleFont);
            _heading1 = LoadFont(Fonts.Heading1);
            _heading2 = LoadFont(Fonts.Heading2);
            _heading3 = LoadFont(Fonts.Heading3);
            _infoTitle1 = LoadFont(Fonts.InfoTitle1);
            _smallFont = LoadFont(Fonts.SmallFont);
            _subHeading1 = LoadFont(Fonts.SubHeading1);
            _title1 = LoadFont(Fonts.Title1);
            _title2 = LoadFont(Fonts.Title2);
            _xboxControllerSpriteFont = LoadFont(Fonts.xboxControllerSpriteFont);
        }
    }
}
