/*
 * Source of control input for an aircraft. It exposes a turn angle, throttle, free-look direction
 * and action flags, and its Update takes the game time and the aircraft.
 */
using Microsoft.Xna.Framework.Input;

using Microsoft.Xna.Framework;

namespace MiGMadness
{
	public interface IPilot
	{
		bool Enabled { get; set; }

		float TurnToAngle { get; set; }
		bool Maneuver { get; set; }
		bool Shoot { get; set; }
		bool ShootSecondary { get; set; }
		bool ChangeView { get; set; }
		bool DropPowerup { get; set; }
		Vector2 FreeLookDirection { get; set; }

    float Throttle { get; set; }


		void Update(GameTime gameTime, AircraftInGame aircraft);
	}
}
