/*
 * Places a group of aircraft, taken one at a time from the director, in a fixed pattern around the
 * player and starts each on a fly-to-angle maneuver at its start heading. Setup stops early when
 * the director returns null, so the caller's list may receive fewer than formationSize aircraft.
 * Difficulty interpolates linearly between an offset of 70 and a duration of 3 at difficulty 0,
 * and 60 and 2 at difficulty 1. One formation is a V facing heading 0, and the other is a line
 * facing heading 90.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiGMadness.Common;
using MiGMadness.ContentTypes;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.Characteristics;
using MiGMadness.Shapes;

namespace MiGMadness.Screens.Formations
{
    public class WedgeLeftFormation: FormationBase
    {
        #region Constructor
        public WedgeLeftFormation(Director director)
            : base(director)
        {
        }
        #endregion

        public void Setup(List<AircraftInGame> aircraftInFormation, Vector3 playerCentre, float formationSize, float difficulty)
        {
            int index = 0;
            
			// V axis angles in this formation kick off-centre so this is dithered toward the player's flight path as difficulty
			// increases.
			float offsetZ = MathHelper.Lerp(70, 60, difficulty);
			float duration = MathHelper.Lerp(3, 2, difficulty);
            // formationSize is a float, so a size of 4.5 still places indices 0 to 4, which is
            // five aircraft.
            while (index < formationSize)
            {
                AircraftInGame aircraft = this.Director.Add();
                if (aircraft == null)
                    break;
                float PositionX = 0;
                float PositionY = 0;
                float PositionZ = 0;


               // Index 3 is the point of the V at (0, 0), index 0 sits at (-30, -30) and index 6
               // at (-30, 30), so both arms trail behind the point along X.
               PositionX = -Math.Abs(index - 3) * 10;
               PositionY = (index - 3) * 10;
               PositionZ = 0;

				// The whole wedge is shifted back along X by the difficulty offset, then centred
				// on the player in X and Y, with Z set to the shared aircraft plane.
				Vector3 startPosition = new Vector3(PositionX - offsetZ, PositionY, PositionZ);
				startPosition += new Vector3(playerCentre.X, playerCentre.Y, Constants.AircraftPositionCentreZ);
                float startRotation = 0;
                aircraft.Respawn(startPosition, startRotation, false, false, false);
				// The maneuver targets the same heading the aircraft was respawned with.
				aircraft.BeginManeuverFlyToAngle(startRotation, duration);
                aircraft.World.RegisterEntity(aircraft);
                aircraftInFormation.Add(aircraft);
                ++index;
            }
        }
    }

    public class LineDownFormation : FormationBase
    {
        #region Constructor
        public LineDownFormation(Director director)
            : base(director)
        {
        }
        #endregion

        public void Setup(List<AircraftInGame> aircraftInFormation, Vector3 playerCentre, float formationSize, float difficulty)
        {
            int index = 0;
			// V axis angles in this formation kick off-centre so this is dithered toward the player's flight path as difficulty
			// increases.
			float offsetX = MathHelper.Lerp(70, 60, difficulty);
			float duration = MathHelper.Lerp(3, 2, difficulty);
            while (index < formationSize)
            {
                AircraftInGame aircraft = this.Director.Add();
                if (aircraft == null)
                    break;
                float PositionX = 0;
                float PositionY = 0;
                float PositionZ = 0;

				// Aircraft are spaced 10 units apart along X with index 3 at the player's X: index
				// 0 is at -30 and index 6 at +30.
				PositionX = (index - 3) * 10;
				PositionY = 0;
				PositionZ = 0;

				Vector3 startPosition = new Vector3(PositionX, PositionY + offsetX, PositionZ);
				startPosition += new Vector3(playerCentre.X, playerCentre.Y, Constants.AircraftPositionCentreZ);
                float startRotation = 90;
                aircraft.Respawn(startPosition, startRotation, false, false, false);
				aircraft.BeginManeuverFlyToAngle(startRotation, duration);
                aircraft.World.RegisterEntity(aircraft);
                aircraftInFormation.Add(aircraft);
                ++index;
            }
        }
    }
}
