using System;



namespace MiGMadness
{
	/// <summary>
	/// Bit flags for where a threat lies; the combined values pair front or behind with above or
	/// below.
	/// </summary>
	[Flags]
	public enum ThreatZones
	{
		None = 0,

		Front = 1,
		Below = 2,
		Behind = 4,
		Above = 8,

		FrontAndBelow = Front | Below,
		BehindAndBelow = Behind | Below,
		BehindAndAbove = Behind | Above,
		FrontAndAbove = Front | Above
	}
}
