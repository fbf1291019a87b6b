using Microsoft.Xna.Framework;

namespace MiGMadness
{
	/// <summary>
	/// Phases of a maneuver: none, lead-in, perform, lead-out or abort.
	/// </summary>
	public enum AircraftManeuverPhase
	{
		None,

		LeadIn,
		Perform,
		LeadOut,
		Abort
	}
}
