/*
 * Turns one local player's controller state into the commands an IPilot exposes. On each Update it
 * reads the Controls of the Player picked by PlayerIndex from the player manager. It produces
 * view-change and powerup flags, a free-look direction that persists briefly after the stick is
 * released, a target heading, and fire and throttle commands. The public setters allow outside
 * writes, but the next Update overwrites every field except _enabled and _playerIndex.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiGMadness
{
	public class HumanPilot : IPilot
	{
        #region constants
        /// <summary>
        /// Free-look life starts at 1, so the last direction is held for about 2 seconds after the
        /// stick returns to zero, then cleared on the following Update.
        /// </summary>
        private const float FREE_LOOK_DECAY_PER_SECOND = 0.5f;

        #endregion
        #region fields
        private bool _changeView = false;
        private bool _dropPowerup = false;
        private Vector2 _freeLookDirection = Vector2.Zero;
		private bool _maneuver = false;
		private PlayerIndex _playerIndex;
		private bool _shoot = false;
        private bool _shootSecondary = false;
		private float _throttle = 0;
        private float _turnToAngle;
        private float _freeLookLife;

        #endregion
        #region constructors

        private bool _enabled = true;

        public HumanPilot(PlayerIndex playerIndex)
		{
			_playerIndex = playerIndex;
		}

        #endregion
        #region properties

        public PlayerIndex PlayerIndex
		{
			get
			{
				return _playerIndex;
			}
			set
			{
				_playerIndex = value;
			}
		}

        /// <summary>
        /// Gets or sets the direction the player controller (vertical stick) is pointing.
        /// </summary>
        public float TurnToAngle
		{
			get
			{
				return _turnToAngle;
			}
			set
			{
				_turnToAngle = value;
			}
		}

        /// <summary>
        /// Gets or sets whether the player is firing the aircraft's weapon.
        /// </summary>
        public bool Shoot
		{
			get
			{
				return _shoot;
			}
			set
			{
				_shoot = value;
			}
		}

        public bool ShootSecondary
        {
            get
            {
                return _shootSecondary;
            }
            set
            {
                _shootSecondary = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the player is attempting to do a maneuver.
        /// </summary>
        public bool Maneuver
		{
			get
			{
				return _maneuver;
			}
			set
			{
				_maneuver = value;
			}
		}

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        /// <summary>
        /// Is the player changing the point of view?
        /// </summary>
        public bool ChangeView
        {
            get
            {
                return _changeView;
            }
            set
            {
                _changeView = value;
            }
        }

        public bool DropPowerup
        {
            get
            {
                return _dropPowerup;
            }
            set
            {
                _dropPowerup = value;
            }
        }

        /// <summary>
        /// Free look means looking around, independently of the aircraft itself.
        /// Gets or sets where, relative to the aircraft, the player is looking.
        /// </summary>
        public Vector2 FreeLookDirection
        {
            get
            {
                return _freeLookDirection;
            }
            set
            {
                _freeLookDirection = value;
            }
        }

        /// <summary>
        /// Gets or sets the human player's desired throttle position
        /// </summary>
        public float Throttle
        {
            get
            {
                return _throttle;
            }
            set
            {
                _throttle = value;
            }
        }

        private Player Player
        {
            get
            {
                // Casts the PlayerIndex to an int to index Players, so that list must hold an
                // entry at this position.
                return MiGMadnessGame.PlayerManager.Players[(int)_playerIndex];
            }
        }

        #endregion
        #region public methods

        public virtual void Update(GameTime gameTime, AircraftInGame aircraft)
		{
            _changeView     = this.Player.Controls.ChangeView;
            _dropPowerup    = this.Player.Controls.DropPowerup;

            // Only the direction is kept. For example, (0.3, 0.4) normalizes to (0.6, 0.8), and
            // mirroring X below gives (-0.6, 0.8).
            if (this.Player.Controls.FreeLookVector != Vector2.Zero)
            {
                _freeLookDirection = this.Player.Controls.FreeLookVector;
                _freeLookDirection.Normalize();

                _freeLookDirection.X = -_freeLookDirection.X;

                // Any non-zero stick input refills the life to its full value of 1.
                _freeLookLife = 1;
            }
            else if (_freeLookLife > 0)
            {
                // Scaled by frame time, so at about 0.0167 s per frame the life drops by about
                // 0.0083 each frame.
                _freeLookLife -= FREE_LOOK_DECAY_PER_SECOND * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                // Reached only once the life has fallen to 0 or below, so the direction is cleared
                // one Update after the life runs out.
                _freeLookDirection = Vector2.Zero;
                _freeLookLife = 0;
            }

            // While the view is being changed, or no movement is detected, the heading is held at
            // the aircraft's current angle.
            if (!_changeView && this.Player.Controls.MovementDetected)
            {
                if (this.Player.Controls.DirectionOffset != 0)
                {
                    // The offset is relative to the current heading, and one wrap keeps the sum in
                    // 0 to 360 for offsets within a turn. For example, 350 + 20 = 370 becomes 10,
                    // and 10 - 30 = -20 becomes 340.
                    TurnToAngle = aircraft.Angle + this.Player.Controls.DirectionOffset;

                    if (TurnToAngle >= 360)
                        TurnToAngle -= 360;
                    else if (TurnToAngle < 0)
                        TurnToAngle = 360 + TurnToAngle;
                }
                else
                    TurnToAngle = this.Player.Controls.DirectionAngle;
            }
            else
            {
                TurnToAngle = aircraft.Angle;
            }

            // Weapons and throttle follow the controls only while the aircraft is not exploding,
            // crashing or landed.
            if ((aircraft.AircraftState != AircraftState.Exploding) &&
                (aircraft.AircraftState != AircraftState.Crashing) &&
                (aircraft.AircraftState != AircraftState.Landed))
            {
                _shoot = this.Player.Controls.Shoot;
                _shootSecondary = this.Player.Controls.ShootSecondary;
                // Maneuver is set to false in both branches, so Update never reports a maneuver.
                _maneuver = false;
                _throttle = this.Player.Controls.Throttle;
            }
            else
            {
                // In the blocked states all commands are forced off and throttle is set to zero,
                // whatever the controls say.
                _shoot = false;
                _shootSecondary = false;
                _maneuver = false;
                _throttle = 0;
            }
        }

        #endregion
    }
}
