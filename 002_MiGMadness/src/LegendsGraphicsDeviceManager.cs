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

        /// <summary>
        /// The only change from the base class is the RankDevices override below.
        /// </summary>
        public LegendsGraphicsDeviceManager(Game game)
            : base(game)
        {
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Override of RankDevices method
        /// </summary>
        protected override void RankDevices(List<GraphicsDeviceInformation> foundDevices)
        {
            // Ranking is left to the base class, so foundDevices is ordered as the base leaves it.
            base.RankDevices(foundDevices);
        }
        #endregion
    }
}
