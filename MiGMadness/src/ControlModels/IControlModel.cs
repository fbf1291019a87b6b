/*
 * Contract for a flight model that turns input into aircraft motion. It picks a turn direction
 * toward a desired angle, changes the turn rate and extra revs over game time, applies a turn to
 * the current angle, and converts an angle to a direction vector and extra revs to a speed. The
 * methods that scale rates or speed take a modifier, which matches the modifiers in the aircraft
 * characteristics.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiGMadness.ControlModels
{
    public interface IControlModel : IDisposable
    {
        #region Public Methods

        float TryDirectionAngle(
          float modifier, GameTime gameTime, float currentAngle,
          float desiredAngle);

        float GetTurnRate(
          float modifier, GameTime gameTime, float currentTurnRate,
          int turnDirection, float attemptedTurn);

        int GetTurnDirection(float currentAngle, float desiredAngle);

        float GetAngle(float currentAngle, int turnDirection, float turnRate);

        float GetAngle(float currentAngle, float turnRate);

        float GetExtraRevs(
          float modifier, float currentExtraRevs,
          float attemptedThrottle, GameTime gameTime);

        Vector3 GetVectorForDirectionAngle(float angle);

        float GetSpeed(float modifier, float extraRevs);

        float GetRotationDegreesPerSecond(float modifier);

        #endregion

        #region Accessor Methods

        float MaxMoveSpeedPerSecond { get; set; }
        float TurnVelocityMaxPerSecond { get; set; }
        float ExtraRevsAdjustmentPerSecond { get; set; }
        float TurnAccelerationPerSecond { get; set; }

        #endregion
    }
}
