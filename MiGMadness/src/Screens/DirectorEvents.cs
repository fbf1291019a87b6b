/*
 * Delegates for director events: next wave, wave defeated and start of wave cooldown, each
 * carrying DirectorEventArgs.
 */
namespace MiGMadness.Screens
{
	public delegate void DirectorNextWaveEventDelegate(object sender, DirectorEventArgs e);
	public delegate void DirectorWaveDefeatedEventDelegate(object sender, DirectorEventArgs e);
	public delegate void DirectorBeginWaveCooldownEventDelegate(object sender, DirectorEventArgs e);
}
