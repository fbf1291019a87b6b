/*
 * Builds a vertical column of aircraft to the left of the player. Setup takes each aircraft from
 * the Director, respawns it, starts a fly-to-angle maneuver, registers it with its world and adds
 * it to the caller's list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MiGMadness.Screens.Formations
{
	public class LineLeftFormation : FormationBase
	{
		public LineLeftFormation(Director director)
			: base(director)
		{
		}

		public void Setup(List<AircraftInGame> aircraftInFormation, Vector3 playerCentre, float formationSize,
			float difficulty)
		{
			var count = 0;
			// Higher difficulty starts the column closer and slower, e.g. difficulty 0.5 gives
			// xOffset 65 and duration 2.5.
			var xOffset = MathHelper.Lerp(70, 60f, difficulty);
			var duration = MathHelper.Lerp(3f, 2f, difficulty);
			for (; count < formationSize; count++)
			{
				// The Director can run out of aircraft; the loop then stops early, so the list can
				// gain fewer than formationSize entries.
				var backAircraft = Director.Add();

				if (backAircraft == null)
				{
					break;
				}

				var x = 0f;

				// Spaces aircraft 10 units apart vertically with the fourth one at the player's
				// height: count 0 gives -30, count 5 gives 20.
				var y = (count - 3) * 10f;
				var z = 0f;
				x = 0f;

				var startPosition = new Vector3(x - xOffset, y, z);
				// X and Y follow the player, but Z is always the shared aircraft centre depth, not
				// the player's.
				startPosition += new Vector3(playerCentre.X, playerCentre.Y, Constants.AircraftPositionCentreZ);

				var startYaw = 0f;

				// Respawn first so the maneuver and world registration act on the new position and
				// yaw.
				backAircraft.Respawn(startPosition, startYaw, clearParticles: false, resetSecondaryAmmo: false, enableInvulnerability: false);
				backAircraft.BeginManeuverFlyToAngle(startYaw, duration);
				backAircraft.World.RegisterEntity(backAircraft);
				aircraftInFormation.Add(backAircraft);
			}
		}
	}
}
