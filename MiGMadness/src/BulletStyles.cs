/*
 * Declares the rockets-fired event delegate and the gun and cannon bullet styles.
 */
namespace MiGMadness
{
	public delegate void RocketsFiredEventDelegate(object sender, RocketsFiredEventArgs e);

	public enum BulletStyles
	{
		Default,

		CannonX1,

		GunsX3,
		GunsX4,

		CannonX5
	}
}
