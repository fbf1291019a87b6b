/*
 * Supplies the fixed per-aircraft values for the MIG15 type: gun heat and cooldown rates, the gun
 * sound cue, the vehicle identity and a control model built with each instance. The object owns
 * whatever control model the field holds when it is disposed, including one assigned through the
 * ControlModel setter.
 */
using System;
using Microsoft.Xna.Framework;	
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.ControlModels;
using MiGMadness.Common;

namespace MiGMadness.Characteristics
{
	/// <summary>
	/// A fast, cruiser class fighter. She can dance and shoot.
	/// </summary>
	public class MIG15Characteristics : CharacteristicsBase, IAircraftCharacteristics, IDisposable
	{
        public float GunHeatRatePerSec { get { return 0.2f; }}
        public float GunCooldownRatePerSec { get { return 0.3f; } }
		/// <summary>
		/// Each instance builds its own control model, so disposing one characteristics object
		/// never releases another's.
		/// </summary>
		IControlModel _controlModel = new AircraftControlModel2D(100,16,25,0.02f,150);
        SoundCues _gunSoundCue = SoundCues.MachineGunLoop;
        public SoundCues GunSoundCue { get { return _gunSoundCue; } set { _gunSoundCue = value; } }
        PlayerVehicle _playerVehicle = PlayerVehicle.MIG15;
        public PlayerVehicle PlayerVehicle 
		{
            get { return _playerVehicle; }
            set { _playerVehicle = value; } 
        }
		public IControlModel ControlModel
		{
			get { return _controlModel; }
			set {_controlModel = value;}
		}

        #region IDisposable
        public virtual void Dispose()
        {
            Dispose(true);
            // Once Dispose has run, the finalizer is skipped, so the release path runs only once
            // in the normal case.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Nulling the field after disposing it makes any later call, from Dispose or the
        /// finalizer, a no-op.
        /// </summary>
        protected virtual void Dispose(bool all)
        {
            if (_controlModel != null)
            {
                _controlModel.Dispose();
                _controlModel = null;
            }
        }
        ~MIG15Characteristics()
        {
            Dispose(false);
        }
        #endregion

	}
}
