/*
 * Nine anchor points: top, middle and bottom rows, each with left, centre and right.
 */
namespace MiGMadness.Common
{
	public enum PointAlignment
	{
		TopLeft,
		TopCenter,
		TopRight,

		MiddleLeft,
		MiddleCenter,
		MiddleRight,

		BottomLeft,
		BottomCenter,
		BottomRight
	}
}
