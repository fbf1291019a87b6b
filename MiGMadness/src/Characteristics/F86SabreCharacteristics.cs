/*
 * Supplies fixed flight and gun tuning for the F86 Sabre: a 2D control model built with set turn
 * and speed limits, gun heat and cooldown rates, and a settable sound cue and vehicle tag.
 * Disposing releases the control model once and nulls the field, so later calls skip it.
 */
using System;
using Microsoft.Xna.Framework;
using MiGMadness.ControlModels;

namespace MiGMadness.Characteristics
{
    public class F86SabreCharacteristics : CharacteristicsBase, IAircraftCharacteristics, IDisposable
    {
        /// <summary>
        /// Built per instance with these tuning values. This object disposes whatever model the
        /// field holds, including one assigned through ControlModel.
        /// </summary>
        private IControlModel _controlModel = 
            new AircraftControlModel2D(
                turnVelocityMaxPerSecond: 100, moveSpeedPerSecond: 16f,
                maxMoveSpeedPerSecond: 25f,
                extraRevsAdjustmentPerSecond: 0.02f,
                turnAccelerationPerSecond: 150
                );

        public float GunHeatRatePerSec { get { return 0.2f; } } // 5 seconds of fire
        /// <summary>
        /// Cooling at 0.3 per second is faster than heating at 0.2, so heat clears in about two
        /// thirds of the time it took to build.
        /// </summary>
        public float GunCooldownRatePerSec { get { return 0.3f; } }

        private SoundCues _gunSoundCue = SoundCues.MachineGunLoop; public SoundCues GunSoundCue { get { return this._gunSoundCue; } set { this._gunSoundCue = value; } }
        private PlayerVehicle _playerVehicle = PlayerVehicle.F86Sabre; public PlayerVehicle PlayerVehicle { get { return _playerVehicle; } set { this._playerVehicle = value; } }
        public IControlModel ControlModel { get { return this._controlModel; } set { _controlModel = value; } }



        #region IDisposable Members

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag is not consulted, so the model is released on both the Dispose and finalizer
        /// paths; nulling the field makes a repeat call do nothing.
        /// </summary>
        protected virtual void Dispose(bool all)
        {
            if (_controlModel != null)
            {
                _controlModel.Dispose();
                _controlModel = null;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~F86SabreCharacteristics()
        {
            Dispose(false);
        }
        #endregion
    }
}
