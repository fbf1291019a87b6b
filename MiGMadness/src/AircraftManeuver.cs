/*
 * Lists aircraft maneuvers: none, four evasion directions, flying to an angle, and following.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    public enum AircraftManeuver
    {
        None,

        EvadeUp,
        EvadeRight,
        EvadeDown,
        EvadeLeft,

        FlyToAngle,

        Follow,
    }
}
