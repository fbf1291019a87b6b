/*
 * Kinds of threat: none, proximity or enemy.
 */
namespace MiGMadness
{
	public enum ThreatTypes
	{
		None,
		Proximity,
		Enemy
	}
}
