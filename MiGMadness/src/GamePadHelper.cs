/*
 * Wraps one controller's input for a single player, keeping the current and previous polled states
 * so callers can tell a held button from a fresh press. Update must run once per frame before any
 * property is read. It moves the current state into the previous slot and then polls again with a
 * circular dead zone. Thumbstick and new-press queries report nothing while the pad is
 * disconnected.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace MiGMadness
{
    public class GamePadHelper
    {
        /// <summary>
        /// Both states start as default structs that report disconnected, so every gated query
        /// stays idle until Update has run.
        /// </summary>
        private GamePadState _stateBefore;
        private GamePadState _stateNow;
        private PlayerIndex player;

        public GamePadHelper(PlayerIndex player)
        {
            this.player = player;
        }

        public GamePadState StateBefore { get { return _stateBefore; } }
        public GamePadState StateNow { get { return _stateNow; } }

        public bool IsConnected { get { return _stateNow.IsConnected; } }

        /// <summary>
        /// Any nonzero axis counts, which works because the circular dead zone passed to GetState
        /// already zeroes small deflections.
        /// </summary>
        public bool ThumbStickLeftMovementDetected { get { return System.Math.Abs(ThumbStickLeft.X) > 0f || System.Math.Abs(ThumbStickLeft.Y) > 0f; } }
        /// <summary>
        /// Atan2 returns radians from −π to π. Converting to degrees and adding 180 maps this to
        /// 0..360: right (1,0) gives 180, up (0,1) gives 270, and left (−1,0) gives 360. A centred
        /// stick also yields 180, so check the movement flag first.
        /// </summary>
        public float ThumbStickLeftDegrees { get { float degrees = 0f; double value = System.Math.Atan2(ThumbStickLeft.Y, ThumbStickLeft.X); degrees = (float)(value * 57.29577951308232); degrees += 180; return degrees; } }
        public Vector2 ThumbStickLeft { get { Vector2 value = Vector2.Zero; if (_stateNow.IsConnected) value = _stateNow.ThumbSticks.Left; return value; } }
        public float ThumbStickLeftX { get { float value = 0f; if (_stateNow.IsConnected) value = _stateNow.ThumbSticks.Left.X; return value; } }
        public float ThumbStickLeftY { get { float value = 0f; if (_stateNow.IsConnected) value = _stateNow.ThumbSticks.Left.Y; return value; } }

        public bool ThumbStickRightMovementDetected { get { return System.Math.Abs(ThumbStickRight.X) > 0f || System.Math.Abs(ThumbStickRight.Y) > 0f; } }
        public Vector2 ThumbStickRight { get { Vector2 value = Vector2.Zero; if (_stateNow.IsConnected) value = _stateNow.ThumbSticks.Right; return value; } }
        public float ThumbStickRightDegrees { get { float degrees = 0f; double value = System.Math.Atan2(ThumbStickRight.Y, ThumbStickRight.X); degrees = (float)(value * 57.29577951308232); degrees += 180; return degrees; } }
        public float ThumbStickRightX { get { float value = 0f; if (_stateNow.IsConnected) value = _stateNow.ThumbSticks.Right.X; return value; } }
        public float ThumbStickRightY { get { float value = 0f; if (_stateNow.IsConnected) value = _stateNow.ThumbSticks.Right.Y; return value; } }

        /// <summary>
        /// Analogue trigger values are read without a connection check, unlike the thumbsticks.
        /// </summary>
        public float LeftTrigger { get { return _stateNow.Triggers.Left; } }
        public bool LeftTriggerPressed { get { return IsNewPress(_stateNow.Triggers.Left, _stateBefore.Triggers.Left); } }
        public float RightTrigger { get { return _stateNow.Triggers.Right; } }
        public bool RightTriggerPressed { get { return IsNewPress(_stateNow.Triggers.Right, _stateBefore.Triggers.Right); } }
        /// <summary>
        /// Only the four face buttons count; shoulders, stick clicks, Start and Back are not
        /// included.
        /// </summary>
        public bool AnyButton { get { return ADown || BDown || YDown || XDown; } }
        public bool ADown { get { return _stateNow.Buttons.A == ButtonState.Pressed; } }
        public bool RightShoulderDown { get { return _stateNow.Buttons.RightShoulder == ButtonState.Pressed; } }
        public bool LeftShoulderDown { get { return _stateNow.Buttons.LeftShoulder == ButtonState.Pressed; } }
        public bool LeftShoulderPressed { get { return IsNewPress(_stateNow.Buttons.LeftShoulder , _stateBefore.Buttons.LeftShoulder ); } }

        public bool APressed { get { return IsNewPress(_stateNow.Buttons.A, _stateBefore.Buttons.A); } }
        public bool BDown { get { return _stateNow.Buttons.B == ButtonState.Pressed; } }
        public bool BPressed { get { return IsNewPress(_stateNow.Buttons.B, _stateBefore.Buttons.B); } }
        public bool YDown { get { return _stateNow.Buttons.Y == ButtonState.Pressed; } }
        public bool YPressed { get { return IsNewPress(_stateNow.Buttons.Y, _stateBefore.Buttons.Y); } }
        public bool XDown { get { return _stateNow.Buttons.X == ButtonState.Pressed; } }
        public bool XPressed { get { return IsNewPress(_stateNow.Buttons.X, _stateBefore.Buttons.X); } }
        public bool LeftStickDown { get { return _stateNow.Buttons.LeftStick == ButtonState.Pressed; } }
        public bool LeftStickPressed { get { return IsNewPress(_stateNow.Buttons.LeftStick, _stateBefore.Buttons.LeftStick); } }

        public bool StartPressed { get { return IsNewPress(_stateNow.Buttons.Start, _stateBefore.Buttons.Start); } }
        public bool BackPressed { get { return IsNewPress(_stateNow.Buttons.Back, _stateBefore.Buttons.Back); } }

        public bool UpPressed { get { return IsNewPress(_stateNow.DPad.Up, _stateBefore.DPad.Up); } }
        public bool DownPressed { get { return IsNewPress(_stateNow.DPad.Down, _stateBefore.DPad.Down); } }
        public bool LeftPressed { get { return IsNewPress(_stateNow.DPad.Left, _stateBefore.DPad.Left); } }
        public bool RightPressed { get { return IsNewPress(_stateNow.DPad.Right, _stateBefore.DPad.Right); } }

        /// <summary>
        /// A press is new when the button is down now and, on the previous poll, was up or the pad
        /// was disconnected. A button held through a reconnect therefore fires once.
        /// </summary>
        private bool IsNewPress(ButtonState now, ButtonState before)
        {
            return _stateNow.IsConnected && now == ButtonState.Pressed && (_stateBefore.IsConnected == false || before == ButtonState.Released);
        }

        /// <summary>
        /// Trigger variant: any nonzero pull counts as down, with no threshold, and only exactly 0
        /// counts as released.
        /// </summary>
        private bool IsNewPress(float now, float before)
        {
            return _stateNow.IsConnected && now != 0 && (_stateBefore.IsConnected == false || before == 0);
        }

        /// <summary>
        /// Order matters: copying before polling is what makes StateBefore exactly one poll old. A
        /// second call in the same frame can hide presses, because both states then match.
        /// </summary>
        public void Update()
        {
            _stateBefore = _stateNow;
            _stateNow = GamePad.GetState(player, GamePadDeadZone.Circular);
        }
    }
}
