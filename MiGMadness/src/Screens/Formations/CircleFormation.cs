using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace MiGMadness.Screens.Formations
{
    /// <summary>
    /// Logic for a circle formation
    ///
    /// Arrange the formation around the a circle centred around the player
    /// </summary>
    public class CircleFormation : FormationBase
    {
        #region Public Constructors
        /// <summary>
        /// Creates a circle formation with the specified object director.
        /// </summary>
        /// <param name="director">A Director implementation</param>
        public CircleFormation(Director director) : base(director) { }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets up the formation
        /// </summary>
        /// <param name="aircraftInFormation">List of AircraftInGame that users have directly control over</param>
        /// <param name="playerCentre">Center vector for the formation</param>
        /// <param name="formationSize">Number of units in formation</param>
        public void Setup(List<AircraftInGame> aircraftInFormation, Vector3 playerCentre, float formationSize, float difficulty)
        {
            // This is the angular spacing between units; for example, 8 units give 45 degrees
            // each. A formation size of zero never enters the loop.
            float degreesPerUnit = 360f / formationSize;
            float currentAngle = 0f;
            

            int unit = 0;
            // The radius shrinks as difficulty rises: difficulty 0 gives 120, difficulty 1 gives
            // 110, and 0.5 gives 115.
            float distanceFromCentre = MathHelper.Lerp(120f, 110f, difficulty);
            float baseAngleJitter = Common.RandomHelper.GetRandomFloat(0f, 15f);
            float degreesToPointAtPlayer = 0;
            // The value passed to BeginManeuverFlyToAngle goes from 2 at difficulty 0 to 1.5 at
            // difficulty 1.
            float duration = MathHelper.Lerp(2f, 1.5f, difficulty);

            baseAngleJitter *= Common.RandomHelper.GetNegate();
 
            while(unit < formationSize)
            {
                AircraftInGame enemy = Director.Add(); // Ask director to add an AIG to the Game
                // Director.Add returns null when no more aircraft can be added, so the formation
                // may end up smaller than formationSize.
                if(enemy == null)
                {
                    break; // Max capacity
                }

                // Sin gives x and Cos gives y, so angle 0 lies on the +Y axis from the player.
                float x = (float)Math.Sin(MathHelper.ToRadians(currentAngle));
                float y = (float)Math.Cos(MathHelper.ToRadians(currentAngle));
                float z = 0f;


                Vector3 directionNormal = new Vector3(x, y, z);
                
                // Every unit uses the shared aircraft Z rather than the player's Z.
                Vector3 position = new Vector3(playerCentre.X, playerCentre.Y, Constants.AircraftPositionCentreZ);  // Create initial position
                position +=  directionNormal * distanceFromCentre; // Try it out on the outside of the circle

                Vector3 pointingVector = playerCentre - position;
                pointingVector.Normalize();

                degreesToPointAtPlayer = Common.MathHelperExtended.DegreesFromVector(pointingVector);
                degreesToPointAtPlayer += Math.Abs(baseAngleJitter);
                // Keeps the heading below 360, since Abs makes the added jitter non-negative.
                degreesToPointAtPlayer %= 360;

                enemy.Respawn(position, degreesToPointAtPlayer, false, false, false);
                enemy.BeginManeuverFlyToAngle(degreesToPointAtPlayer, duration);

                enemy.World.RegisterEntity(enemy); // Register in world

                currentAngle += degreesPerUnit;

                aircraftInFormation.Add(enemy);
                unit++;
            }
        } 
        #endregion
    }
}
