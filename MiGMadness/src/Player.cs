/*
 * Holds one player's match state: controller slot, chosen vehicle, lives, stats, HUD message and a
 * timed HUD tip. The HUD colour and the team are both derived from the vehicle, so setting Vehicle
 * refreshes the colour and Team follows without extra calls. Name comes from the controls bound to
 * the player's slot when the player is active, and is "CPU" otherwise. Reset restores lives from
 * the game settings and clears stats and HUD text. CompareTo orders players by score, then kills,
 * then slot.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.Common;

namespace MiGMadness
{
    public class Player : IComparable<Player>
    {
        private bool _active;
        private PlayerIndex _playerIndex;
        private Color _hudColor;
        private PlayerStats _stats;
		private PlayerVehicle _vehicle;

        private string _hudMessage;

        private string _hudTip;
        private string _hudTipControl;
        /// <summary>
        /// Seconds the tip remains; ApplyHUDTip sets it to 5 and ResetHUDTip to 0.
        /// </summary>
        private float _hudTipTimeRemaining;

        private float _scoreHighlight;
		private int _lives;
		public int Lives
		{
			get {return _lives;}
			set { _lives = value; }
		}
		public bool OutOfLives
		{
			// Zero or negative both count as out, so lives that drop below zero still read as out.
			get { return _lives <= 0; }
		}
        public Color HUDColor { get { return _hudColor; } }
        public string HUDTip
        {
            get { return _hudTip; }
            set { _hudTip = value; }
        }
        public string HUDTipControl
        {
            get { return _hudTipControl; }
            set { _hudTipControl = value; }
        }
        public float HUDTipTimeRemaining
        {
            get { return _hudTipTimeRemaining; }
            set { _hudTipTimeRemaining = value; }
        }
        public float ScoreHighlight
        {
            get { return _scoreHighlight; }
            set { _scoreHighlight = value; }
        }
        public void ApplyHUDTip(string tip, string control)
        {
            _hudTip = tip;
            _hudTipControl = control;
            _hudTipTimeRemaining = 5f;
        }
        public void ResetHUDTip()
        {
            _hudTip = null;
            _hudTipControl = null;
            _hudTipTimeRemaining = 0;
        }

        public string HUDMessage
        {
            get { return _hudMessage; }
            set { _hudMessage = value; }
        }
        public string Name
        {
            get
            {
                return _active ? Controls.Name : "CPU";
            }
        }
        public static string FormatUnknownPlayerName(PlayerIndex playerControlIndex)
        {
            // PlayerIndex is zero-based, so PlayerIndex.One (value 0) becomes "Pilot 1".
            return "Pilot " + ((int)playerControlIndex + 1);
        }
        public Player(
			PlayerIndex playerIndex, 
			PlayerVehicle vehicle,
			bool active
			)
        {
            _active = active;
            _playerIndex = playerIndex;
            _vehicle = vehicle;
			// Starting lives are read from the global settings at construction, so a later change
			// to MaxLives takes effect only through Reset.
			_lives = MiGMadnessGame.Settings.MaxLives;
			InitHUDColor();
            _stats = new PlayerStats();
		}
		public PlayerIndex PlayerIndex { get { return _playerIndex; }}
        public PlayerControls Controls
        {
            // The controls are looked up in the shared GameControls on every access rather than
            // stored.
            get { return GameControls.Instance[_playerIndex]; }
        }
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }
		public PlayerVehicle Vehicle
		{
			get { return _vehicle; }
			set
			{
				_vehicle = value;
				// Recomputed here so the HUD colour always matches the current vehicle.
				InitHUDColor();
			}
		}
		private void InitHUDColor()
		{
			_hudColor = ConstantExtensions.PlayerVehiclePlayerColor(_vehicle);
		}
		public PlayerStats Stats
		{
			get { return _stats; }
		}
		public int TeamAsIndex
		{
			// Subtracts one from the team enum's integer value, so a team valued 1 becomes index
			// 0.
			get { return (int)Team - 1;}
		}
		public Teams Team
		{
			get {return MiGMadness.Team.GetTeamFromVehicle(_vehicle);}
		}
		public void Reset()
		{
			this._lives = MiGMadnessGame.Settings.MaxLives;
			this._stats.Reset();
			this._hudMessage = null;
            this.ResetHUDTip();
		}
		public int CompareTo(Player other)
		{
			// Negation sorts higher scores first. Ties fall to kills, also highest first, and then
			// to player index ascending. For example, scores 300 and 200 put the 300 player first,
			// and equal scores and kills put PlayerIndex.One before PlayerIndex.Two.
			int result = -this.Stats.Score.CompareTo(other.Stats.Score);
			if (result == 0) // Compare kills next.
			{
				result = -this.Stats.Kills.CompareTo(other.Stats.Kills);
				if (result == 0) // Compare player number last.
					result = this.PlayerIndex.CompareTo(other.PlayerIndex);	
			}
			return result;

		}
    }

}
