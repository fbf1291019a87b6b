/*
 * Team sides: neutral, allies and axis.
 */
namespace MiGMadness
{
	public enum Teams
	{
		Neutral,
		Allies,
		Axis
	}
}
