/*
 * An entity that is an aircraft, with its vehicle, flight state and threats list.
 */
namespace MiGMadness
{
	public interface IAircraftEntity : IEntity
	{
		PlayerVehicle PlayerVehicle { get; set; }
		AircraftState AircraftState { get; set; }
		ThreatsList Threats { get; }
	}

}
