using System;
using System.Collections.Generic;
using MiGMadness.Common;

using Microsoft.Xna.Framework;

namespace MiGMadness.Screens.Formations
{
    /// <summary>
    /// This formation places the pilots in a wedge below the players.
    /// </summary>
    public class WedgeUpFormation : FormationBase
    {
        public WedgeUpFormation(Director director) : base(director)
        {
        }

        /// <summary>
        /// Adds pilots to the formation, positioned in a wedge relative to the player centre.
        /// </summary>
        public void Setup(List<AircraftInGame> aircraftInFormation, Vector3 playerCentre, float formationSize, float difficulty)
        {
            int count = 0;

            // Difficulty is expected in 0..1. At 0 the wedge sits 70 units below the player centre
            // and turns for 3 s; at 1 it sits 60 below and turns for 2 s.
            float yDivision = MathHelper.Lerp(70.0f, 60.0f, difficulty);

            float duration = MathHelper.Lerp(3.0f, 2.0f, difficulty);

            // Add all our pilots to the roster.
            while (count < formationSize)
            {
                AircraftInGame aircraftInFF = Director.Add();

                // Adding stops early when the Director returns no aircraft, so fewer than
                // formationSize pilots may be placed.
                if (aircraftInFF == null)
                {
                    break;
                }

                float x = 0.0f;
                float y = 0.0f;
                float z = 0.0f;

                // For count 0..6, x runs from -30 to 30 and y is -30, -20, -10, 0, -10, -20, -30.
                // The apex is at count 3, so seven pilots form a symmetric wedge. Beyond that, x
                // keeps growing and y keeps dropping.
                x = (count - 3) * 10;
                y = -(Math.Abs(count - 3) * 10);
                z = 0;

                Vector3 pos = new Vector3(x, y - yDivision, z);
                pos = pos + new Vector3(playerCentre.X, playerCentre.Y, Constants.AircraftPositionCentreZ);

                float xAngle = 270.0f;

                aircraftInFF.Respawn(pos, xAngle, false, false, false);
                aircraftInFF.BeginManeuverFlyToAngle(xAngle, duration);
                // Registration comes after Respawn, so the World records the aircraft's team
                // vehicle and files it as human or enemy.
                aircraftInFF.World.RegisterEntity(aircraftInFF);
                aircraftInFormation.Add(aircraftInFF);

                count++;
            }
        }
    }
}
