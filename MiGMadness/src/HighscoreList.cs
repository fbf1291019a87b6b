/*
 * Which high-score table is meant: the solo list or the co-op list.
 */
namespace MiGMadness
{
	public enum HighscoreList
	{
		Solo,
		Coop
	}
}
