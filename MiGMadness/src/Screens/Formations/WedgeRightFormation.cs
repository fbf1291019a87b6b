/*
 * Spawns up to formationSize aircraft from the Director in a wedge offset to the right of the
 * player. Each aircraft is respawned facing 180, starts a fly-to-angle maneuver, is registered
 * with its world and is added to the caller's list.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace MiGMadness.Screens.Formations
{
	public class WedgeRightFormation : FormationBase
	{
		public WedgeRightFormation(Director director)
			: base(director)
		{

		}

		public void Setup(List<AircraftInGame> aircraftInFormation, Vector3 playerCentre, float formationSize, float difficulty)
		{
			int i = 0;
			// Difficulty from 0 to 1 tightens the spacing from 70 to 60 and shortens the maneuver
			// from 3 s to 2 s. A difficulty of 0.5 gives 65 and 2.5 s.
			float aircraftSeparationBetweenPlanes = MathHelper.Lerp(70f, 60f, difficulty);
			float duration = MathHelper.Lerp(3f, 2f, difficulty);

			// set up default formation and flight models
			for (; i < formationSize; i++)
			{
				AircraftInGame aircraftInGame = Director.Add();

				// When the Director has no aircraft to give, the formation stops short of
				// formationSize.
				if (aircraftInGame == null)
				{
					break;
				}

				float x = 0;
				float xIndent = 0;
				float xOffset = 0;

				// Aircraft 3 is the wedge tip. Aircraft 0 gets an indent of 30 and an offset of
				// -30, and aircraft 5 gets 20 and 20. X is the indent plus the spacing, Y is the
				// offset, and the player's centre and a fixed Z are added next.
				xIndent = Math.Abs(i - 3) * 10f;
				xOffset = (i - 3) * 10f;
				x = 0;

                Vector3 position = new Vector3(xIndent + aircraftSeparationBetweenPlanes, xOffset, x);
                position += new Vector3(playerCentre.X, playerCentre.Y, Constants.AircraftPositionCentreZ);

                float angle = 180f;
                aircraftInGame.Respawn(position, angle, false, false, false);
                aircraftInGame.BeginManeuverFlyToAngle(angle, duration);
                aircraftInGame.World.RegisterEntity(aircraftInGame);
                aircraftInFormation.Add(aircraftInGame);
			}
		}
	}
}
