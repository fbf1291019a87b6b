/*
 * An aircraft maneuver updated with game time; it exposes the target angle, the rotation, an
 * optional throttle and its current phase for the aircraft it steers.
 */
using Microsoft.Xna.Framework;

using MiGMadness.ControlModels;

namespace MiGMadness.ControlModels
{
    internal interface IManeuver
    {
        float TurnToAngle { get; set; }
        float Angle { get; set; }
        Vector3 Rotation { get; set; }
        float? Throttle { get; set; }
        AircraftManeuverPhase Phase { get; set; }
        AircraftInGame Aircraft { get; set; }

        void Update(GameTime gameTime);
    }
}
