/*
 * Loads one texture per vehicle in Constants.AllVehicles when the device is created, and returns
 * the one matching SkinVehicle through Texture.
 */
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace MiGMadness.Shapes
{
    public class AircraftShape : ModelShape
    {
        Dictionary<int, Texture2D> _aircraftTextures;

        public PlayerVehicle SkinVehicle { get; set; }

        public override void OnCreateDevice()
        {
            _aircraftTextures = new Dictionary<int, Texture2D>(Constants.AllVehicles.Length);
            foreach (PlayerVehicle playerVehicle in Constants.AllVehicles)
		    {
                // The dictionary is keyed by the enum value, and the asset name is the vehicle's
                // enum name.
                _aircraftTextures[(int)playerVehicle] = MiGMadnessGame.ContentManager.Load<Texture2D>("Content/Textures/" + playerVehicle);
	        }

            base.OnCreateDevice();
        }

        protected Texture2D Texture
        {
            get
            {
                // OnCreateDevice must have run, and SkinVehicle must be one of AllVehicles.
                // Otherwise the dictionary lookup throws.
                Texture2D aircraftTexture = _aircraftTextures[(int)SkinVehicle];
                return (aircraftTexture);
            }
        }
    }
}
