/*
 * Loops a scenery aircraft for a backdrop: StartAnimation restarts it 140 units up Z from its
 * start at speed 60, Update wraps Z up by 190 whenever it falls below -50, and StopAnimation parks
 * it back at its start with speed 0.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    public class AircraftInBackground : AircraftInGameBase
    {
        public Vector3 StartPosition { get; set; }

        public AircraftInBackground(World world, PlayerVehicle playerVehicle, Vector3 initialPosition, int maxBullets, float bulletScaleModifier, int maxRockets)
            : base(world, playerVehicle, initialPosition, maxBullets, bulletScaleModifier, maxRockets)
        {
            StartPosition = initialPosition;
        }

        public void ResetPosition()
        {
            Position = StartPosition;
        }
        
        public void StartAnimation()
        {
            ResetPosition();
            Position.Z += 140;
            Speed = 60f;
        }

        public void StopAnimation()
        {
            ResetPosition();
            Speed = 0.0f;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Position.Z < -50)
            {
                // Example: Z of -55 becomes 135.
                Position.Z = Position.Z + 190;
            }
        }
    }
}
