/*
 * Carries a powerup's type and a float life value as event data; both are set once by the
 * constructor and only exposed through getters.
 */
using System;

namespace MiGMadness
{
    public class PowerupEventArgs : EventArgs
    {
        private PowerupType _powerupType;

        public PowerupType PowerupType
        {
            get { return _powerupType; }
        }

        private float _life;

        public float Life
        {
            get { return _life; }
        }

        public PowerupEventArgs(PowerupType powerupType, float life)
        {
            _powerupType = powerupType;
            _life = life;
        }
    }
}
