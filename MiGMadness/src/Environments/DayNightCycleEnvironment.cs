/*
 * Blends lighting and a pair of skybox types across a repeating day cycle. A cycle position in the
 * range 0 to 1 is split into four quarter phases. For each phase, CalculateProperties fetches two
 * neighbouring lighting environments from the environment manager and interpolates them into a
 * single owned rig. Update advances the position while the cycle runs and recomputes after every
 * step. Restart, Set and Start also recompute immediately. The ILightingRig members read and write
 * that blended rig.
 */
using Microsoft.Xna.Framework;
using MiGMadness.ContentTypes;

namespace MiGMadness.Environments
{
    public class DayNightCycleEnvironment : ILightingRig
    {
        #region Constructors

        public DayNightCycleEnvironment()
        {
        }

        #endregion
        #region Data Members

        /// <summary>
        /// Lerp writes into this rig on every recompute. ToLighting returns this same instance, so
        /// holders of it see later blends.
        /// </summary>
        LightingRig _lighting = new LightingRig();
        private bool _dayNightCycleRunning;
        /// <summary>
        /// This is the fraction of a full cycle. Update wraps it back below 1, but the public
        /// setter neither wraps it nor recomputes.
        /// </summary>
        private float _dayNightCyclePosition;
        /// <summary>
        /// This is the fraction through the current quarter phase, used as the interpolation weight
        /// between the two environments.
        /// </summary>
        private float _dayNightCyclePhasePosition;
        /// <summary>
        /// These initial skies match phase 0 of the switch in CalculateProperties.
        /// </summary>
        SkyboxTypes _skyType1 = SkyboxTypes.SkyboxNight;
        SkyboxTypes _skyType2 = SkyboxTypes.SkyboxHeavy;

        #endregion
        #region Static Members
        #endregion
        #region Overrides
        #endregion
        #region Methods

        public SkyboxTypes SkyType1 { get { return _skyType1; } }
        public SkyboxTypes SkyType2 { get { return _skyType2; } }
        public void DayNightCycleRestart() { DayNightCycleRestart(0); }
        /// <summary>
        /// CalculateProperties runs here and again inside DayNightCycleStart. Unlike
        /// DayNightCycleSet, the position is not wrapped here.
        /// </summary>
        public void DayNightCycleRestart(float position)
        {
            _dayNightCyclePosition = position;
            CalculateProperties();
            DayNightCycleStart();
        }
        /// <summary>
        /// This freezes the cycle at a given point, for example 1.3 becomes 0.3. The lighting is
        /// recomputed at once, so the frozen state is visible without any Update call.
        /// </summary>
        public void DayNightCycleSet(float position)
        {
            _dayNightCycleRunning = false;
            _dayNightCyclePosition = position % 1;
            CalculateProperties();
        }
        public float DayNightCyclePosition
        {
            get { return _dayNightCyclePosition; }
            set { _dayNightCyclePosition = value; }
        }
        public float DayNightCyclePhasePosition
        {
            get { return _dayNightCyclePhasePosition; }
            // Setting this triggers a recompute, which derives the phase position from
            // DayNightCyclePosition again.
            set
            {
                _dayNightCyclePhasePosition = value;
                CalculateProperties();
            }
        }
        public void CalculateProperties()
        {
            // For example, position 0.6 gives phaseIndex 2.4, phase 2 and a phase position of 0.4.
            // phaseNext is then 3, so RenderStyle values 5 and 6 are blended 40% toward the
            // second, with the Blue and Dusk skies. Phase 3 wraps its next phase to 0, so the last
            // quarter blends back into the first.
            float phaseIndex = _dayNightCyclePosition * 4;
            int phase = ((int)phaseIndex) % 4;
            _dayNightCyclePhasePosition = phaseIndex - phase;
            int phaseNext = (phase + 1) % 4;
            ILightingRig env1 = MiGMadnessGame.EnvironmentManager[(RenderStyle)(3 + phase)];
            ILightingRig env2 = MiGMadnessGame.EnvironmentManager[(RenderStyle)(3 + phaseNext)];
            LightingRig.Lerp(env1, env2, _dayNightCyclePhasePosition, _lighting);

            switch (phase)
            {
                // The default branch serves phase 0 and any value outside 1 to 3.
                default:
                    _skyType1 = SkyboxTypes.SkyboxNight;
                    _skyType2 = SkyboxTypes.SkyboxHeavy;
                    break;
                case 1:
                    _skyType1 = SkyboxTypes.SkyboxHeavy;
                    _skyType2 = SkyboxTypes.SkyboxBlue;
                    break;
                case 2:
                    _skyType1 = SkyboxTypes.SkyboxBlue;
                    _skyType2 = SkyboxTypes.SkyboxDusk;
                    break;
                case 3:
                    _skyType1 = SkyboxTypes.SkyboxDusk;
                    _skyType2 = SkyboxTypes.SkyboxNight;
                    break;
            }
        }
        public void DayNightCycleStart()
        {
            CalculateProperties();
            _dayNightCycleRunning = true;
        }
        public void DayNightCycleStop()
        {
            _dayNightCycleRunning = false;
        }
        public void Update(GameTime gameTime)
        {
            if (_dayNightCycleRunning)
            {
                // The cycle only advances while it is running. Crossing 1 subtracts 1, which keeps
                // the motion continuous, for example 0.98 plus 0.05 gives 0.03.
                _dayNightCyclePosition += Constants.DayNightCycleSpeedPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (_dayNightCyclePosition >= 1f)
                {
                    _dayNightCyclePosition -= 1f;
                }
                CalculateProperties();
            }
        }

        #endregion

        #region ILightingRig Members

        public LightingRig ToLighting()
        {
            return _lighting;
        }

        /// <summary>
        /// Writes through these members change the blended rig directly, but the next
        /// CalculateProperties call overwrites them.
        /// </summary>
        public Vector3 SpecularColor
        {
            get { return _lighting.SpecularColor; }
            set { _lighting.SpecularColor = value; }
        }
        public LightingRigDirectionalLight DirectionalLight0
        {
            get { return _lighting.DirectionalLight0; }
            set { _lighting.DirectionalLight0 = value; }
        }
        public LightingRigDirectionalLight DirectionalLight1
        {
            get { return _lighting.DirectionalLight1; }
            set { _lighting.DirectionalLight1 = value; }
        }
        public LightingRigDirectionalLight DirectionalLight2
        {
            get { return _lighting.DirectionalLight2; }
            set { _lighting.DirectionalLight2 = value; }
        }
        public Vector3 AmbientLightColor
        {
            get { return _lighting.AmbientLightColor; }
            set { _lighting.AmbientLightColor = value; }
        }
        public float SpecularPower
        {
            get { return _lighting.SpecularPower; }
            set { _lighting.SpecularPower = value; }
        }
        public Vector3 DiffuseColor
        {
            get { return _lighting.DiffuseColor; }
            set { _lighting.DiffuseColor = value; }
        }
        public Vector3 EmissiveColor
        {
            get { return _lighting.EmissiveColor; }
            set { _lighting.EmissiveColor = value; }
        }
        public float Alpha
        {
            get { return _lighting.Alpha; }
            set { _lighting.Alpha = value; }
        }

        #endregion
    }
}
