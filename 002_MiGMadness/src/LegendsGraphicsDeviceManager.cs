using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace MiGMadness
{
    /// <summary>
    /// Derived GraphicsDeviceManager subclass that uses Legends specific device selection criteria
    /// </summary>
    public class LegendsGraphicsDeviceManager : GraphicsDeviceManager
    {
        #region Constructors

        public LegendsGraphicsDeviceManager(Game game)
            : base(game)
        {
        }

        #endregion
    }
}
