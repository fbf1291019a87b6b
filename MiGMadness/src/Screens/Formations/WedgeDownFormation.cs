/*
 * Two formation setups draw aircraft from the director, place them in a row relative to the
 * player, respawn them facing a set angle, start a timed fly-to-angle maneuver, register them with
 * their world and append them to the caller's list. Higher difficulty puts them closer and
 * shortens the maneuver. Setup stops early when the director has no aircraft left.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MiGMadness.Screens.Formations
{
    public class WedgeDownFormation : FormationBase
    {
        public WedgeDownFormation(Director director)
            : base(director)
        {
        }

        public void Setup(List<AircraftInGame> aircraftInFormation, Vector3 playerCentre,
            float formationSize, float difficulty)
        {
            int i = 0;
            // Difficulty 0 gives 70 units ahead and 3 s, difficulty 1 gives 60 and 2, and 0.5
            // gives 65 and 2.5.
            float distanceInFront = MathHelper.Lerp(70, 60, difficulty);
            float duration = MathHelper.Lerp(3, 2, difficulty);
            // formationSize is a float, so 4.5 still creates five aircraft, i from 0 to 4.
            for (; i < formationSize; i++)
            {
                AircraftInGame aircraft = Director.Add();
                if (aircraft == null)
                {
                    // no more aircraft available
                    break; //for
                }

                float x = 0;
                float y = 0;
                float z = 0;
                // Slot 3 is the point of the wedge at offset (0,0); i=0 sits at (-30,30) and i=6
                // at (30,30), each slot rising 10 on y per step away from 3.
                x = (i - 3) * 10;
                y = Math.Abs(i - 3) * 10;
                z = 0;
                Vector3 startPos = new Vector3(x, y + distanceInFront, z);
                // X and Y follow the player, but Z is the fixed Constants.AircraftPositionCentreZ,
                // not the player's Z.
                startPos = startPos + new Vector3(playerCentre.X, playerCentre.Y, Constants.AircraftPositionCentreZ);

                float angle = 90;
                aircraft.Respawn(startPos, angle, false, false, false);
                aircraft.BeginManeuverFlyToAngle(angle, duration);
                aircraft.World.RegisterEntity(aircraft);
                aircraftInFormation.Add(aircraft);
            }
        }
    }

    /// <summary>
    /// Same flow as the wedge, but the aircraft form a straight line along y, set out on x and
    /// facing 180.
    /// </summary>
    public class LineRightFormation : FormationBase
    {
        public LineRightFormation(Director director)
            : base(director)
        {
        }

        public void Setup(List<AircraftInGame> aircraftInFormation, Vector3 playerCentre,
            float formationSize, float difficulty)
        {
            int i = 0;
            float distanceInFront = MathHelper.Lerp(70, 60, difficulty);
            float duration = MathHelper.Lerp(3, 2, difficulty);
            for (; i < formationSize; i++)
            {
                AircraftInGame aircraft = Director.Add();
                if (aircraft == null)
                {
                    // no more aircraft available
                    break; //for
                }

                float x = 0;
                float y = 0;
                float z = 0;
                x = 0;
                // Spaced 10 apart and centred on slot 3: i=0 at y -30 and i=6 at y 30, all
                // distanceInFront along x from the player.
                y = (i - 3) * 10;
                z = 0;
                Vector3 startPos = new Vector3(x + distanceInFront, y, z);
                startPos = startPos + new Vector3(playerCentre.X, playerCentre.Y, Constants.AircraftPositionCentreZ);

                float angle = 180;
                aircraft.Respawn(startPos, angle, false, false, false);
                aircraft.BeginManeuverFlyToAngle(angle, duration);
                aircraft.World.RegisterEntity(aircraft);
                aircraftInFormation.Add(aircraft);
            }
        }
    }
}
