/*
 * Gameplay statistics: totals for score, kills, deaths, hits, shots fired and rocket progress,
 * plus wave and best-wave values and accuracy. The Add methods return an int, the score adds take
 * an award amount, and AddDeath takes a suicide flag. The Reset methods clear everything or a
 * single group.
 */
namespace MiGMadness
{
	public interface IStats
	{
		int Score { get; }
		int WaveScore { get; }
		int WaveKills { get; }
		int TopWaveScore { get; }
		int TopWaveKills { get; }
		int BulletsFired { get; }
		int RocketsFired { get; }
		int BulletHitsFor { get; }
		int BulletHitsAgainst { get; }
		int TeamDamage { get; }
		int RocketProgress { get; }
		int RocketAwardLevel { get; }
		int Kills { get; }
		int Deaths { get; }
		int Suicides { get; }
		float Accuracy { get; }

		void Reset();

		void ResetWaveScore();
		void ResetRocketProgress();
		void ResetRocketAwardLevel();

		int AddScore(int award);
		int AddBonusScore(int award);
		int AddBulletsFired();
		int AddRocketsFired();
		int AddBulletHitsFor();
		int AddBulletHitsAgainst();
		int AddTeamDamage();
		int AddRocketProgress();
		int AddRocketAwardLevel();
		int AddKill();
		int AddDeath(bool isSuicide);
	}
}
