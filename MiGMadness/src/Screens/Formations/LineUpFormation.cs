/*
 * Places a row of aircraft taken from the Director at a set distance below the player on Y, sends
 * each into a fly-to-angle maneuver at 270 degrees, and appends them to the caller's list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Screens;
using MiGMadness.Common;

namespace MiGMadness.Screens.Formations
{
    public class LineUpFormation : FormationBase
    {
        public LineUpFormation(Director director)
            : base(director)
        {
        }

        public void Setup(List<AircraftInGame> aircraftInFormation, Vector3 playerCentre, float formationSize, float difficulty)
        {
            int i;
            float aircraftDistance;

            i = 0;
            // Difficulty runs from 0 to 1. Harder spawns the line closer (70 down to 60 units
            // away) and changes the duration argument from 3 to 2.
            aircraftDistance = MathHelper.Lerp(70f, 60f, difficulty);
            float duration = MathHelper.Lerp(3f, 2f, difficulty);
            
            // formationSize is a float, so a value of 4.5 runs i from 0 to 4; the loop stops early
            // once Director.Add returns null.
            for (i = 0; i < formationSize; ++i)
            {
                AircraftInGame aircraft = Director.Add();
                if (aircraft == null)
                {
                    break;
                }

                float x;
                float y;
                float z;

                // Spacing is 10 units with i of 3 at the centre, so seven aircraft span -30 to 30
                // while four span -30 to 0.
                x = ((float)i - 3f) * 10f;
                y = 0;
                z = 0;

                Vector3 position;

                position = new Vector3(x, y - aircraftDistance, z);
                // Z comes from AircraftPositionCentreZ, not from playerCentre.Z.
                position += new Vector3(playerCentre.X, playerCentre.Y, Constants.AircraftPositionCentreZ);

                float respawnAngle;

                respawnAngle = 270;

                // Respawn places the aircraft before the maneuver starts and before it is
                // registered with the world.
                aircraft.Respawn(position, respawnAngle, false, false, false);
                aircraft.BeginManeuverFlyToAngle(respawnAngle, duration);
                aircraft.World.RegisterEntity(aircraft);
                aircraftInFormation.Add(aircraft);
            }
        }
    }
}
