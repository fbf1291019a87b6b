/*
 * Turns a wave number into difficulty settings read from six curves. The constructor loads the
 * curves, and each assignment to Wave evaluates them at that wave, rounds the counts and clamps
 * the results into the public properties. Until Wave is set, the properties keep their default
 * values.
 */
using System;
using Microsoft.Xna.Framework;
using MiGMadness.Common;

namespace MiGMadness.Screens
{
    /// <summary>
    /// Script class containing details about various types of waves.
    /// </summary>
    public class WaveScript
    {
        #region Private member variables...
        int _wave;
        private Curve _curvesAircraftCountByWave;
        private Curve _curvesAceAircraftPercentByWave;
        private Curve _curvesFormationSizeByWave;
        private Curve _curvesFormationDelayByWave;
        private Curve _curvesBonusTimeByWave;
        private Curve _curvesAverageAIRocketsByWave;
        #endregion

        #region Public properties...
        public int TotalAircraftCount { get; private set; }
        /// <summary>
        /// Despite the name, this holds a fraction clamped to 0..1.
        /// </summary>
        public float AceAircraftPercent { get; private set; }
        public float FormationStartDelay { get; private set; }
        public int FormationSize { get; private set; }
        public float BonusTime { get; private set; }
        public float AverageAIRocketCount { get; private set; }

        public int Wave
        {
            get { return _wave; }
            // Every assignment recomputes all properties, even when the value is unchanged.
            set 
            { 
                _wave = value; 
                Refresh(); 
            }
        }
        #endregion

        #region Private mehtods...
        /// <summary>
        /// The locals reuse the property names, so the final assignments need this. to reach the
        /// properties. Math.Round(x, 0) rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        private void Refresh()
        {
            int TotalAircraftCount = (int)Math.Round(_curvesAircraftCountByWave.Evaluate(_wave), 0);
            float AceAircraftFraction = _curvesAceAircraftPercentByWave.Evaluate(_wave);
            int FormationSize = (int)Math.Round(_curvesFormationSizeByWave.Evaluate(_wave), 0);
            float AverageAIRocketCount = _curvesAverageAIRocketsByWave.Evaluate(_wave);
            float FormationStartDelay = _curvesFormationDelayByWave.Evaluate(_wave);
            float BonusTime = _curvesBonusTimeByWave.Evaluate(_wave);

            // Check for max bounds...
            TotalAircraftCount = (int)MathHelper.Clamp(TotalAircraftCount, 1, MiGMadnessGame.Settings.EnemyAircraftMax);
            AceAircraftFraction = MathHelper.Clamp(AceAircraftFraction, 0, 1);
            // Order matters here: the total is clamped to 1..EnemyAircraftMax first, so it can
            // then cap the formation size. With a maximum of 10, a curve value of 12 gives 10
            // aircraft, and a formation of 15 becomes 10.
            FormationSize = (int)MathHelper.Clamp(FormationSize, 1, TotalAircraftCount);
            // The delay is limited to 0..30 and the bonus time to 0..360; the rocket average is
            // stored exactly as evaluated.
            FormationStartDelay = MathHelper.Clamp(FormationStartDelay, 0, 30);
            BonusTime = MathHelper.Clamp(BonusTime, 0, 360);

            // Update properties...
            this.TotalAircraftCount = TotalAircraftCount;
            this.AceAircraftPercent = AceAircraftFraction;
            this.FormationSize = FormationSize;
            this.FormationStartDelay = FormationStartDelay;
            this.AverageAIRocketCount = AverageAIRocketCount;
            this.BonusTime = BonusTime;
        }
        #endregion

        #region Public methods...
        /// <summary>
        /// Loads the six curves through the shared content manager. The constructor calls this
        /// virtual method, so an override runs before the derived class's constructor body.
        /// </summary>
        public virtual void OnCreateDevice()
        {
            // Load...
            _curvesAircraftCountByWave = MiGMadnessGame.ContentManager.Load<Curve>("Content/Curves/AircraftCountByWave");
            _curvesAceAircraftPercentByWave = MiGMadnessGame.ContentManager.Load<Curve>("Content/Curves/AceAircraftPercentByWave");
            _curvesFormationSizeByWave = MiGMadnessGame.ContentManager.Load<Curve>("Content/Curves/FormationSizeByWave");
            _curvesFormationDelayByWave = MiGMadnessGame.ContentManager.Load<Curve>("Content/Curves/FormationDelayByWave");
            _curvesBonusTimeByWave = MiGMadnessGame.ContentManager.Load<Curve>("Content/Curves/BonusTimeByWave");
            _curvesAverageAIRocketsByWave = MiGMadnessGame.ContentManager.Load<Curve>("Content/Curves/AverageAIRocketsByWave");
        }
        #endregion

        public WaveScript()
        {
            OnCreateDevice();
        }
    }
}
