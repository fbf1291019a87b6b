/*
 * Which viewport a camera renders to: the whole screen or one split-screen half.
 */
namespace MiGMadness
{
	public enum CameraManagerRenderMode
	{
		EntireViewport,
		TopViewport,
		BottomViewport
	}
}
