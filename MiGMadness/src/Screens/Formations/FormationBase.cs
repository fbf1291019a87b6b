/*
 * Base for formations, holding the Director they draw aircraft from.
 */
namespace MiGMadness.Screens.Formations
{
	public class FormationBase
	{
		public Director Director { get; private set; }

		public FormationBase(Director director)
		{
			Director = director;
		}
	}
}
