/*
 * Tracks one player's running counters: score, kills, deaths, suicides, shots, hits, team damage
 * and rocket progress, plus per-wave score and kills with best-wave records. Each Add method bumps
 * a counter and returns the new total. Accuracy and the ratios are computed on demand, with guards
 * against division by zero. LastScore sums recent awards and fades out through LastScoreRelevance,
 * which Update decays over time. The best-wave records are static and so are shared by every
 * instance.
 */
using Microsoft.Xna.Framework;

namespace MiGMadness
{
    public class PlayerStats : IStats
    {
        #region Constructors

        public PlayerStats()
        {
        }

        #endregion
        #region Data Members

        /// <summary>
        /// These fields are static, so each PlayerStats instance reads and raises the same
        /// best-wave records.
        /// </summary>
        private static int _topWaveScore;
        private static int _topWaveKills;
        private int _bulletHitsAgainst;
        private int _teamDamage;
        private int _bulletHitsFor;
        private int _bulletsFired;
        private int _rocketsFired;
        private int _rocketProgress;
        /// <summary>
        /// The award level starts at 1, and ResetRocketAwardLevel restores 1 rather than 0.
        /// </summary>
        private int _rocketAwardLevel = 1;
        private int _deaths;
        private int _kills;
        private int _score;
        private int _suicides;
        private int _lastScore;
        private int _waveScore;
        private int _waveKills;

        /// <summary>
        /// The value ranges from 0 to 1. AddScore sets it to 1 and Update decays it linearly to 0.
        /// A new instance starts at 1, but Reset sets it to 0.
        /// </summary>
        private float _lastScoreRelevance = 1;

        #endregion
        #region Static Members
        #endregion
        #region Overrides
        #endregion
        #region Methods
        #endregion
        #region IStats Members

        /// <summary>
        /// With a 2-second display time, a 0.5 s frame would remove 0.25. At zero, the accumulated
        /// LastScore is cleared and decay stops until the next AddScore.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (_lastScoreRelevance > 0)
            {
                _lastScoreRelevance -= (float)gameTime.ElapsedGameTime.TotalSeconds / Constants.LastScoreDisplaySeconds;
                if (_lastScoreRelevance <= 0)
                {
                    _lastScoreRelevance = 0;
                    _lastScore = 0;
                }
            }
        }

        public int Score { get { return _score; } }
        public int WaveScore { get { return _waveScore; } }
        public int WaveKills { get { return _waveKills; } }
        public int TopWaveScore { get { return _topWaveScore; } }
        public int TopWaveKills { get { return _topWaveKills; } }
        public int BulletsFired { get { return _bulletsFired; } }
        public int RocketsFired { get { return _rocketsFired; } }
        public int BulletHitsFor { get { return _bulletHitsFor; } }
        public int BulletHitsAgainst { get { return _bulletHitsAgainst; } }
        public int TeamDamage { get { return _teamDamage; } }
        public int RocketProgress { get { return _rocketProgress; } }
        public int RocketAwardLevel { get { return _rocketAwardLevel; } }
        public int Kills { get { return _kills; } }
        public int Deaths { get { return _deaths; } }
        public int Suicides { get { return _suicides; } }
        public int LastScore { get { return _lastScore; } }
        public float LastScoreRelevance { get { return _lastScoreRelevance; } }
        /// <summary>
        /// Because this calls ResetWaveScore, it also clears the shared static best-wave records.
        /// </summary>
        public void Reset()
        {
            _score = 0;
            _bulletsFired = 0;
            _rocketsFired = 0;
            _bulletHitsFor = 0;
            _bulletHitsAgainst = 0;
            _teamDamage = 0;
            _kills = 0;
            _deaths = 0;
            _suicides = 0;
            _lastScore = 0;
            _lastScoreRelevance = 0;
            ResetWaveScore();
            ResetRocketProgress();
            ResetRocketAwardLevel();
        }
        /// <summary>
        /// This clears the best-wave records for all instances, not just this player's current
        /// wave.
        /// </summary>
        public void ResetWaveScore()
        {
            _waveScore = 0;
            _waveKills = 0;
            _topWaveScore = 0;
            _topWaveKills = 0;
        }
        public void ResetRocketProgress() { _rocketProgress = 0; }
        public void ResetRocketAwardLevel() { _rocketAwardLevel = 1; }
        /// <summary>
        /// For example, a wave score of 40 with a best of 50 becomes 60 and a best of 60 after an
        /// award of 20. Awards arriving before the relevance fades add together in LastScore, so
        /// two quick 10-point awards show 20.
        /// </summary>
        public int AddScore(int award)
        {
            _score += award;
            _waveScore += award;
            if (_waveScore > _topWaveScore) { _topWaveScore = _waveScore; }
            _lastScore += award;
            _lastScoreRelevance = 1;

            return _score;
        }
        /// <summary>
        /// Only the total changes. Wave score, best wave and the LastScore display are left alone.
        /// </summary>
        public int AddBonusScore(int award)
        {
            _score += award;
            
            return _score;
        }
        public int AddBulletsFired() { _bulletsFired++; return _bulletsFired; }
        public int AddRocketsFired() { _rocketsFired++; return _rocketsFired; }
        public int AddBulletHitsFor() { _bulletHitsFor++; return _bulletHitsFor; }
        public int AddTeamDamage() { _teamDamage++; return _teamDamage; }
        public int AddBulletHitsAgainst() { _bulletHitsAgainst++; return _bulletHitsAgainst; }
        public int AddRocketProgress() { _rocketProgress++; return _rocketProgress; }
        public int AddRocketAwardLevel() { _rocketAwardLevel++; return _rocketAwardLevel; }
        /// <summary>
        /// The best wave kill count rises with the current wave count in the same way that AddScore
        /// raises the best wave score.
        /// </summary>
        public int AddKill()
        {
            _kills++;
            _waveKills++;
            if (_waveKills > _topWaveKills) { _topWaveKills = _waveKills; }
            return _kills;
        }
        /// <summary>
        /// A suicide is also counted as a death, so Suicides never exceeds Deaths.
        /// </summary>
        public int AddDeath(bool isSuicide)
        {
            _deaths++;
            if (isSuicide) { _suicides++; }
            return _deaths;
        }
        /// <summary>
        /// Rockets count as shots but only bullet hits count as hits. For example, 30 bullets, 10
        /// rockets and 20 hits give 0.5, and zero shots gives 0.
        /// </summary>
        public float Accuracy
        {
            get
            {
                int shots = _bulletsFired + _rocketsFired;
                if (shots == 0) { return 0f; }
                return (float)_bulletHitsFor / (float)shots;
            }
        }
        /// <summary>
        /// This is a plain ratio, not scaled by 100: 6 kills and 3 deaths give 2.0. With zero
        /// deaths it returns 0 however many kills there are.
        /// </summary>
        public float KillDeathPercentage
        {
            get
            {
                if (_deaths == 0) { return 0f; }
                return (float)_kills / (float)_deaths;
            }
        }
        /// <summary>
        /// For example, 1 suicide out of 4 deaths gives 0.25, and zero deaths gives 0.
        /// </summary>
        public float SuicidesPerDeath
        {
            get
            {
                if (_deaths == 0) { return 0f; }
                return (float)_suicides / (float)_deaths;
            }
        }

        #endregion
        #region IMessageParticipant Members
        #endregion
        #region IEnumerable Members
        #endregion
    }
}
