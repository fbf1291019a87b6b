/*
 * Tracks one team's counters for score, shots, hits, kills, deaths and rocket progress, plus
 * per-wave running totals and best-wave records, and derives accuracy and death ratios from them.
 * Each Add method increments or adds, then returns the new total. The best-wave fields are static,
 * so AddScore or AddKill on any instance can raise them, and ResetWaveScore or Reset on any
 * instance clears them for all.
 */
namespace MiGMadness
{
    public class TeamStats : IStats
    {
        #region Score

        /// <summary>
        /// Static: one value is shared by every TeamStats instance, not kept per team.
        /// </summary>
        private static int _topWaveScore = 0;
        private static int _topWaveKills = 0;
        private int _bulletHitsAgainst = 0;
        private int _bulletHitsFor = 0;
        private int _teamDamage = 0;
        private int _bulletsFired = 0;
        private int _rocketsFired = 0;
        private int _rocketProgress = 0;
        private int _deaths = 0;
        private int _kills = 0;
        private int _score = 0;
        private int _waveScore = 0;
        private int _waveKills = 0;
        private int _suicides = 0;
        /// <summary>
        /// Starts at 1, not 0, and ResetRocketAwardLevel returns it to 1.
        /// </summary>
        private int _rocketAwardLevel = 1;

        public int Score
        {
            get { return _score; }
        }

        public int WaveScore
        {
            get { return _waveScore; }
        }

        public int WaveKills
        {
            get { return _waveKills; }
        }

        public int TopWaveScore
        {
            get { return _topWaveScore; }
        }

        public int TopWaveKills
        {
            get { return _topWaveKills; }
        }

        public int BulletsFired
        {
            get { return _bulletsFired; }
        }

        public int RocketsFired
        {
            get { return _rocketsFired; }
        }

        public int BulletHitsFor
        {
            get { return _bulletHitsFor; }
        }

        public int BulletHitsAgainst
        {
            get { return _bulletHitsAgainst; }
        }
        
        public int TeamDamage
        {
            get { return _teamDamage; }
        }

        public int RocketProgress
        {
            get { return _rocketProgress; }
        }

        public int RocketAwardLevel
        {
            get { return _rocketAwardLevel; }
        }

        public int Kills
        {
            get { return _kills; }
        }

        public int Deaths
        {
            get { return _deaths; }
        }

        public int Suicides
        {
            get { return _suicides; }
        }

        /// <summary>
        /// Clears all counters, including the wave totals and the shared best-wave records, through
        /// the helper calls.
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
            ResetWaveScore();
            ResetRocketProgress();
            ResetRocketAwardLevel();
        }

        /// <summary>
        /// Clears the static best-wave records as well as this instance's wave totals, so the
        /// records only cover play since the last call on any instance.
        /// </summary>
        public void ResetWaveScore()
        {
            _waveScore = 0;
            _waveKills = 0;
            _topWaveScore = 0;
            _topWaveKills = 0;
        }

        public void ResetRocketProgress()
        {
            _rocketProgress = 0;
        }

        public void ResetRocketAwardLevel()
        {
            _rocketAwardLevel = 1;
        }

        /// <summary>
        /// Example: score 100, wave score 40, top 50, award 20 gives score 120 and wave score 60,
        /// and top rises to 60. A negative award lowers both totals but never lowers the top.
        /// </summary>
        public int AddScore(int award)
        {
            _score += award;
            _waveScore += award;
            if (_waveScore > _topWaveScore)
            {
                _topWaveScore = _waveScore;
            }
            return _score;
        }

        /// <summary>
        /// Adds to the total only; wave score and the best-wave record are left unchanged.
        /// </summary>
        public int AddBonusScore(int award)
        {
            _score += award;
            return _score;
        }

        public int AddBulletsFired()
        {
            _bulletsFired++;
            return _bulletsFired;
        }

        public int AddRocketsFired()
        {
            _rocketsFired++;
            return _rocketsFired;
        }

        public int AddBulletHitsFor()
        {
            _bulletHitsFor++;
            return _bulletHitsFor;
        }

        public int AddBulletHitsAgainst()
        {
            _bulletHitsAgainst++;
            return _bulletHitsAgainst;
        }

        public int AddTeamDamage()
        {
            _teamDamage++;
            return _teamDamage;
        }

        public int AddRocketProgress()
        {
            _rocketProgress++;
            return _rocketProgress;
        }

        public int AddRocketAwardLevel()
        {
            _rocketAwardLevel++;
            return _rocketAwardLevel;
        }

        /// <summary>
        /// Example: wave kills 3 with top 3 becomes 4, and top becomes 4.
        /// </summary>
        public int AddKill()
        {
            _kills++;
            _waveKills++;
            if (_waveKills > _topWaveKills)
            {
                _topWaveKills = _waveKills;
            }
            return _kills;
        }

        /// <summary>
        /// A suicide is also counted as a death, so AddDeath keeps suicides at or below deaths.
        /// </summary>
        public int AddDeath(bool isSuicide)
        {
            _deaths++;
            if (isSuicide)
            {
                _suicides++;
            }
            return _deaths;
        }

        #endregion

        #region Stats

        public float Accuracy
        {
            get
            {
                // Rockets count as shots, but only bullet hits count as hits. Example: 8 bullets,
                // 2 rockets and 5 bullet hits give 5/10 = 0.5.
                var shots = (float)(_bulletsFired + _rocketsFired);

                // Without this check, 0/0 in float would give NaN.
                if (shots == 0f)
                {
                    return 0f;
                }
                return _bulletHitsFor / shots;
            }
        }

        public float KillDeathPercentage
        {
            get
            {
                // Zero deaths returns 0 even when kills exist. Otherwise the result is a plain
                // ratio, not scaled to 100: 6 kills and 4 deaths give 1.5.
                if (_deaths == 0)
                {
                    return 0f;
                }
                return (float)_kills/_deaths;
            }
        }

        public float SuicidesPerDeath
        {
            get 
            {
                if (_deaths == 0)
                {
                    return 0f;
                }
                // Since each suicide also goes through AddDeath, the result stays between 0 and 1.
                // Example: 2 suicides out of 8 deaths give 0.25.
                return (float)_suicides/_deaths;
            }
        }

        #endregion
    }
}
