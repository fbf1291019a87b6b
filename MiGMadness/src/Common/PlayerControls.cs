using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

using MiGMadness.GameStateManagement;

namespace MiGMadness.Common
{
    /// <summary>
    /// Implements IMenuControls interface to provide keyboard, gamepad and multiple input entry hooks for controlling the game.
    /// </summary>
    public class PlayerControls : IMenuControls
    {
        #region private member variables

        /// <summary>
        /// Trigger values below this count as no input when deciding whether the right trigger
        /// fires in the default scheme.
        /// </summary>
        public const float ANALOG_DEADZONE = 0.1f;
        bool _isGamePadConnected;
        bool _anyButton;
        bool _backPressed;
        bool _changeView;
        bool _dropPowerup;
        float _directionAngle;
        float _lookDirectionAngle;
        bool _directionClockWise;
        bool _directionCounterClockWise;
        DirectionKeysState _directionKeysState;
        float _directionOffset;
        Vector2 _directionVector;
        Vector2 _freeLookVector;
        bool _escapePressed;
        bool _helpPressed;
        bool _menuCancel;
        bool _menuAltSelect;
        bool _menuMarketplaceSelect;
        bool _menuDown;
        bool _menuSelect;
        bool _menuUp;
        bool _menuLeft;
        bool _menuRight;
        bool _movementDetected;
        bool _pauseGame;
        PlayerIndex _controllerIndex;
        bool _screenShotPressed;
        bool _shoot;
        bool _shootPressed;
        bool _shootSecondary;
        bool _startPressed;
        float _throttle;
        string _name = "Player";

        #endregion

        #region public properties

        /// <summary>
        /// Access the control scheme state.
        /// </summary>
        public ControlScheme ControlScheme { get; set; }

        /// <summary>
        /// Gets the gamepad air-breaking throttle.
        /// </summary>
        public bool AirBreakingThrottle { get; set; }

        /// <summary>
        /// Gets the name to display for the left/right indicators in GameScreen.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="controllerIndex">Defines the <see cref="PlayerIndex"/> of the player that instantiated the object.</param>
        public PlayerControls(PlayerIndex controllerIndex)
        {
            _controllerIndex = controllerIndex;
            _name = Player.FormatUnknownPlayerName(controllerIndex);
            this.ControlScheme = ControlScheme.Normal;
            this.AirBreakingThrottle = false;
        }

        #region Public properties

        /// <summary>
        /// Gets the Direction Angle in degrees.
        /// </summary>
        public float DirectionAngle
        {
            get { return _directionAngle; }
            set { _directionAngle = value; }
        }

        /// <summary>
        /// Gets the Look direction angle in degrees.
        /// </summary>
        public float LookDirectionAngle
        {
            get { return _lookDirectionAngle; }
            set { _lookDirectionAngle = value; }
        }

        /// <summary>
        /// Gets the Direction Offset from center in degrees.
        /// </summary>
        public float DirectionOffset
        {
            get { return _directionOffset; }
            set { _directionOffset = value; }
        }

        /// <summary>
        /// Gets a value indicating if gamepad is connected.
        /// </summary>
        public bool IsGamePadConnected { get { return _isGamePadConnected; } }

        /// <summary>
        /// Gets a value indicating if any button has been pressed for buttons A, B, X, Y, L, R, START, UP, DOWN, LEFT, RIGHT
        /// </summary>
        public bool AnyButton
        {
            get { return _anyButton; }
            set { _anyButton = value; }
        }

        /// <summary>
        /// Gets a value indicating if throttle is used.
        /// </summary>
        public float Throttle
        {
            get { return _throttle; }
            set { _throttle = value; }
        }

        /// <summary>
        /// Gets a value indicating if direction clock wise.
        /// </summary>
        public bool DirectionClockWise
        {
            get { return _directionClockWise; }
            set { _directionClockWise = value; }
        }

        /// <summary>
        /// Gets a value indicating if direction counter clock wise.
        /// </summary>
        public bool DirectionCounterClockWise
        {
            get { return _directionCounterClockWise; }
            set { _directionCounterClockWise = value; }
        }

        public Vector2 DirectionVector
        {
            get { return _directionVector; }
            set { _directionVector = value; }
        }

        /// <summary>
        /// Gets a value indicating the direction vector for free look..
        /// </summary>
        public Vector2 FreeLookVector
        {
            get { return _freeLookVector; }
            set { _freeLookVector = value; }
        }

        /// <summary>
        /// Gets a value indicating if movement  is detected, using either control strick or direction keys.
        /// </summary>
        public bool MovementDetected
        {
            get { return _movementDetected; }
            set { _movementDetected = value; }
        }

        /// <summary>
        /// Gets a value indicating if continuous shoot is used.
        /// </summary>
        public bool Shoot
        {
            get { return _shoot; }
            set { _shoot = value; }
        }

        /// <summary>
        /// Gets a value indicating shoot key pressed, required when only pressing on the ones.
        /// </summary>
        public bool ShootPressed
        {
            get { return _shootPressed; }
            set { _shootPressed = value; }
        }

        /// <summary>
        /// Gets a value indicating if continuous secondary shoot is used.
        /// </summary>
        public bool ShootSecondary
        {
            get { return _shootSecondary; }
            set { _shootSecondary = value; }
        }

        /// <summary>
        /// Gets a value indicating if change view is used.
        /// </summary>
        public bool ChangeView
        {
            get { return _changeView; }
            set { _changeView = value; }
        }

        /// <summary>
        /// Gets a value indicating if dropping of powerups is used.
        /// </summary>
        public bool DropPowerup
        {
            get { return _dropPowerup; }
            set { _dropPowerup = value; }
        }

        /// <summary>
        /// Gets a value indicating if game paus key has been pressed.
        /// </summary>
        public bool PauseGame
        {
            get { return _pauseGame; }
            set { _pauseGame = value; }
        }

        /// <summary>
        /// Gets a value indicating if start key has been pressed.
        /// </summary>
        public bool StartPressed
        {
            get { return _startPressed; }
            set { _startPressed = value; }
        }

        /// <summary>
        /// Gets a value indicating if help key has been pressed.
        /// </summary>
        public bool HelpPressed
        {
            get { return _helpPressed; }
            set { _helpPressed = value; }
        }

        /// <summary>
        /// Gets a value indicating if back key has been pressed.
        /// </summary>
        public bool BackPressed
        {
            get { return _backPressed; }
            set { _backPressed = value; }
        }

        /// <summary>
        /// Gets a value indicating if escape key has been pressed.
        /// </summary>
        public bool EscapePressed
        {
            get { return _escapePressed; }
            set { _escapePressed = value; }
        }

        /// <summary>
        /// Gets a value indicating if screen shot key has been pressed.
        /// </summary>
        public bool ScreenShotPressed
        {
            get { return _screenShotPressed; }
            set { _screenShotPressed = value; }
        }

        /// <summary>
        /// Gets the current state of which direction keys are being pressed on the keyboard.
        /// </summary>
        public DirectionKeysState DirectionKeysState
        {
            get { return _directionKeysState; }
            set { _directionKeysState = value; }
        }

        /// <summary>
        /// Gets the results of GamePad State before current update.
        /// </summary>
        public GamePadState GamePadStateBefore
        {
            // Previous-frame state is kept in XInputHelper for each controller, so edge detection
            // here depends on XInputHelper being updated once per frame before this.
            get { return XInputHelper.GamePads[_controllerIndex].StateBefore; }
        }

        /// <summary>
        /// Gets GamePad State at current Update.
        /// </summary>
        public GamePadState GamePadStateNow
        {
            get { return XInputHelper.GamePads[_controllerIndex].StateNow; }
        }

        /// <summary>
        /// Sets the gamer for the leaderboard name on the hud.
        /// </summary>
        public void SetGamer(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Sets the gamer for the leaderboard name on the hud.
        /// </summary>
        public void SetGamer(SignedInGamer gamer)
        {
            // Errors from reading the gamertag are swallowed, and the previous name stays in
            // place.
            try
            {
                if (gamer != null)
                {
                    SetGamer(gamer.Gamertag);
                }
            }
            catch (Exception)
            {
                // Just eat it.
            }
        }

        /// <summary>
        /// Gets a value indicating select was pressed.
        /// </summary>
        public bool MenuSelect
        {
            get { return _menuSelect; }
            set { _menuSelect = value; }
        }

        /// <summary>
        /// Gets a value indicating UI down was pressed.
        /// </summary>
        public bool MenuDown
        {
            get { return _menuDown; }
            set { _menuDown = value; }
        }

        /// <summary>
        /// Gets a value indicating UI UP was pressed.
        /// </summary>
        public bool MenuUp
        {
            get { return _menuUp; }
            set { _menuUp = value; }
        }

        /// <summary>
        /// Gets a value indicating if UI Left was pressed.
        /// </summary>
        public bool MenuLeft
        {
            get { return _menuLeft; }
            set { _menuLeft = value; }
        }

        /// <summary>
        /// Gets a value indicating if UI Right was pressed.
        /// </summary>
        public bool MenuRight
        {
            get { return _menuRight; }
            set { _menuRight = value; }
        }

        /// <summary>
        /// Gets a value indicating if UI Cancel was pressed.
        /// </summary>
        public bool MenuCancel
        {
            get { return _menuCancel; }
            set { _menuCancel = value; }
        }

        /// <summary>
        /// Gets a value indicating if alt select key was pressed.
        /// </summary>
        public bool MenuAltSelect
        {
            get { return _menuAltSelect; }
            set { _menuAltSelect = value; }
        }

        /// <summary>
        /// Gets a value indicating if marketplace select key was pressed.
        /// </summary>
        public bool MenuMarketplaceSelect
        {
            get { return _menuMarketplaceSelect; }
            set { _menuMarketplaceSelect = value; }
        }

        #endregion

        /// <summary>
        /// Implements the IMenuController.Updates the values of the sub properties of the class. 
        /// Immediate mode and should be refreshed at the time before the value is actually required so as to prevent issues during long iterrupts etc.
        /// </summary>
        public void Update()
        {
            // General defaults.
            _movementDetected = false;
            _isGamePadConnected = false;
            _anyButton = false;
            _shoot = false;
            _shootPressed = false;
            _shootSecondary = false;
            _changeView = false;
            _dropPowerup = false;
            _menuSelect = false;
            _menuUp = false;
            _menuDown = false;
            _menuLeft = false;
            _menuRight = false;
            _menuCancel = false;
            _menuAltSelect = false;
            _menuMarketplaceSelect = false;
            _pauseGame = false;
            _startPressed = false;
            _helpPressed = false;
            _backPressed = false;
            _escapePressed = false;
            _screenShotPressed = false;
            _directionAngle = 0.0f;
            _lookDirectionAngle = 0.0f;
            _directionVector = Vector2.Zero;
            _freeLookVector = Vector2.Zero;
            _directionOffset = 0.0f;
            _throttle = 0.0f;
            _directionCounterClockWise = false;
            _directionClockWise = false;
            _directionKeysState = DirectionKeysState.None;

            // Are we connected.
            _isGamePadConnected = XInputHelper.GamePads[_controllerIndex].IsConnected;
            // With bots enabled every slot reports as connected, whatever the hardware says.
            if (MiGMadnessGame.Settings.BotsPlayersEnabled)
            {
                _isGamePadConnected = true;
            }

            // Are any controller buttons pressed?
            if (XInputHelper.GamePads[_controllerIndex].AnyButton)
            {
                _anyButton = true;
            }

            // Are any keyboard buttons pressed?
            if (KeyboardHelper.Instance.EscapePressed)
            {
                _escapePressed = true;
            }

            // The Original scheme uses the right trigger for throttle, so it cannot also fire. The
            // default scheme fires on the right trigger and uses the left trigger for throttle.
            switch (this.ControlScheme)
            {
                case ControlScheme.Original:
                    {
                        _shoot = XInputHelper.GamePads[_controllerIndex].ADown;
                        _shootSecondary = XInputHelper.GamePads[_controllerIndex].BDown;
                        if (XInputHelper.GamePads[_controllerIndex].RightTrigger > 0)
                        {
                            _throttle = XInputHelper.GamePads[_controllerIndex].RightTrigger;
                        }
                        break;
                    }
                default:
                    {
                        _shoot = XInputHelper.GamePads[_controllerIndex].ADown || XInputHelper.GamePads[_controllerIndex].RightTrigger >= ANALOG_DEADZONE;
                        _shootSecondary = (XInputHelper.GamePads[_controllerIndex].BDown || XInputHelper.GamePads[_controllerIndex].RightShoulderDown);
                        if (XInputHelper.GamePads[_controllerIndex].LeftTrigger > 0)
                        {
                            _throttle = XInputHelper.GamePads[_controllerIndex].LeftTrigger;
                        }
                        break;
                    }
            }
            _menuSelect = XInputHelper.GamePads[_controllerIndex].APressed || KeyboardHelper.Instance.EnterPressed || KeyboardHelper.Instance.SpacePressed;
            if (XInputHelper.GamePads[_controllerIndex].UpPressed || KeyboardHelper.Instance.CursorUpPressed)
            {
                _menuUp = true;
            }
            if (XInputHelper.GamePads[_controllerIndex].DownPressed || KeyboardHelper.Instance.CursorDownPressed)
            {
                _menuDown = true;
            }
            if (XInputHelper.GamePads[_controllerIndex].LeftPressed || KeyboardHelper.Instance.CursorLeftPressed)
            {
                _menuLeft = true;
            }
            if (XInputHelper.GamePads[_controllerIndex].RightPressed || KeyboardHelper.Instance.CursorRightPressed)
            {
                _menuRight = true;
            }

            // The stick acts as a menu d-pad. A direction registers only when that axis passes
            // 0.5, the other axis stays under 0.5, and the axis was at or below 0.5 in the
            // previous frame. This gives one step per push instead of repeating every frame.
            float leftThreshold = 0.5f;
            float rightThreshold = 0.5f;

            if (Math.Abs(XInputHelper.GamePads[_controllerIndex].StateNow.ThumbSticks.Left.X) < rightThreshold)
            {
                if (XInputHelper.GamePads[_controllerIndex].StateNow.ThumbSticks.Left.Y > leftThreshold)
                {
                    // Up and right allow exactly 0.5 in the previous frame; down and left require
                    // below 0.5. So a stick resting at exactly 0.5 re-triggers only in the
                    // positive directions.
                    if (Math.Abs(XInputHelper.GamePads[_controllerIndex].StateBefore.ThumbSticks.Left.Y) <= rightThreshold)
                    {
                        _menuUp = true;
                    }
                }
                if (XInputHelper.GamePads[_controllerIndex].StateNow.ThumbSticks.Left.Y < -leftThreshold)
                {
                    if (Math.Abs(XInputHelper.GamePads[_controllerIndex].StateBefore.ThumbSticks.Left.Y) < rightThreshold)
                    {
                        _menuDown = true;
                    }
                }
            }
            else
            {
                if (Math.Abs(XInputHelper.GamePads[_controllerIndex].StateNow.ThumbSticks.Left.Y) < rightThreshold)
                {
                    if (XInputHelper.GamePads[_controllerIndex].StateNow.ThumbSticks.Left.X > leftThreshold)
                    {
                        if (Math.Abs(XInputHelper.GamePads[_controllerIndex].StateBefore.ThumbSticks.Left.X) <= rightThreshold)
                        {
                            _menuRight = true;
                        }
                    }
                    if (XInputHelper.GamePads[_controllerIndex].StateNow.ThumbSticks.Left.X < -leftThreshold)
                    {
                        if (Math.Abs(XInputHelper.GamePads[_controllerIndex].StateBefore.ThumbSticks.Left.X) < rightThreshold)
                        {
                            _menuLeft = true;
                        }
                    }
                }
            }

            // Back both cancels menus and pauses, so a screen that checks both will react to it
            // twice.
            _menuCancel = XInputHelper.GamePads[_controllerIndex].BPressed || XInputHelper.GamePads[_controllerIndex].BackPressed || KeyboardHelper.Instance.EscapePressed;
            _menuAltSelect = XInputHelper.GamePads[_controllerIndex].XPressed;
            _menuMarketplaceSelect = XInputHelper.GamePads[_controllerIndex].YPressed || KeyboardHelper.Instance.F12Pressed;
            _pauseGame = XInputHelper.GamePads[_controllerIndex].BackPressed || XInputHelper.GamePads[_controllerIndex].StartPressed;
            _dropPowerup = XInputHelper.GamePads[_controllerIndex].YDown;
            if (KeyboardHelper.Instance.PrintScreen)
            {
                _screenShotPressed = true;
            }
            _shootPressed = XInputHelper.GamePads[_controllerIndex].APressed;
            _startPressed = XInputHelper.GamePads[_controllerIndex].StartPressed;
            // Help is mapped to the d-pad up press, the same input as menu up.
            _helpPressed = XInputHelper.GamePads[_controllerIndex].UpPressed;
            _backPressed = XInputHelper.GamePads[_controllerIndex].BackPressed;
            // The keyboard is shared. Player One uses cursor or WSAD keys plus letters, Player Two
            // uses the numpad and brackets, and Players Three and Four only get a start/pause key.
            switch (_controllerIndex)
            {
                case PlayerIndex.One:
                    {
                        _directionKeysState = KeyboardHelper.Instance.GetDirectionKeysState(DirectionKeysMapping.CursorAndWSADKeys);
                        if (KeyboardHelper.Instance.B || KeyboardHelper.Instance.Space || KeyboardHelper.Instance.LeftControl)
                        {
                            _shoot = true;
                        }
                        if (KeyboardHelper.Instance.M || KeyboardHelper.Instance.CapsLock)
                        {
                            _shootSecondary = true;
                        }
                        // A keyboard fire press also counts as menu select, so the player can
                        // confirm menus with the fire key.
                        if (KeyboardHelper.Instance.BPressed || KeyboardHelper.Instance.LeftControlPressed)
                        {
                            _shootPressed = true;
                            _menuSelect = true;
                        }
                        if (KeyboardHelper.Instance.EPressed)
                        {
                            _menuAltSelect = true;
                        }
                        if (KeyboardHelper.Instance.CursorUpPressed || KeyboardHelper.Instance.WPressed)
                        {
                            _menuUp = true;
                        }
                        if (KeyboardHelper.Instance.CursorDownPressed || KeyboardHelper.Instance.SPressed)
                        {
                            _menuDown = true;
                        }
                        if (KeyboardHelper.Instance.CursorLeftPressed || KeyboardHelper.Instance.APressed)
                        {
                            _menuLeft = true;
                        }
                        if (KeyboardHelper.Instance.CursorRightPressed || KeyboardHelper.Instance.DPressed)
                        {
                            _menuRight = true;
                        }
                        if (KeyboardHelper.Instance.E)
                        {
                            _dropPowerup = true;
                        }
                        if (KeyboardHelper.Instance.N || KeyboardHelper.Instance.LeftShift || KeyboardHelper.Instance.LeftAlt || KeyboardHelper.Instance.RightAlt)
                        {
                            // Keyboard throttle is all or nothing and overrides any trigger value
                            // read earlier.
                            _throttle = 1.0f;
                        }
                        if (KeyboardHelper.Instance.F1Pressed)
                        {
                            _startPressed = true;
                            _pauseGame = true;
                        }
                        break;
                    }
                case PlayerIndex.Two:
                    {
                        // Keyboard Player Two controls.
                        _directionKeysState = KeyboardHelper.Instance.GetDirectionKeysState(DirectionKeysMapping.NumPad);
                        if (KeyboardHelper.Instance.CloseBrackets)
                        {
                            _shoot = true;
                        }
                        if (KeyboardHelper.Instance.P)
                        {
                            _shootSecondary = true;
                        }
                        if (KeyboardHelper.Instance.CloseBracketsPressed)
                        {
                            _shootPressed = true;
                            _menuSelect = true;
                        }
                        if (KeyboardHelper.Instance.NumPad7Pressed)
                        {
                            _menuAltSelect = true;
                        }
                        if (KeyboardHelper.Instance.NumPad8Pressed)
                        {
                            _menuUp = true;
                        }
                        if (KeyboardHelper.Instance.NumPad5Pressed)
                        {
                            _menuDown = true;
                        }
                        if (KeyboardHelper.Instance.NumPad4Pressed)
                        {
                            _menuLeft = true;
                        }
                        if (KeyboardHelper.Instance.NumPad6Pressed)
                        {
                            _menuRight = true;
                        }
                        if (KeyboardHelper.Instance.NumPad7)
                        {
                            _dropPowerup = true;
                        }
                        if (KeyboardHelper.Instance.OpenBrackets)
                        {
                            _throttle = 1.0f;
                        }
                        if (KeyboardHelper.Instance.F2Pressed)
                        {
                            _startPressed = true;
                            _pauseGame = true;
                        }

                        break;
                    }
                case PlayerIndex.Three:
                    {
                        if (KeyboardHelper.Instance.F3Pressed)
                        {
                            _startPressed = true;
                            _pauseGame = true;
                        }

                        break;
                    }
                case PlayerIndex.Four:
                    {
                        if (KeyboardHelper.Instance.F4Pressed)
                        {
                            _startPressed = true;
                            _pauseGame = true;
                        }

                        break;
                    }
            }

            // Thumbstick input takes priority over key presses.
            if (XInputHelper.GamePads[_controllerIndex].ThumbStickLeftMovementDetected)
            {
                _movementDetected = true;
                _directionAngle = XInputHelper.GamePads[_controllerIndex].ThumbStickLeftDegrees;
                _directionVector = XInputHelper.GamePads[_controllerIndex].ThumbStickLeft;
            }
            else
            {
                switch (_directionKeysState)
                {
                    // Left and up both turn one way (+45), right and down the other (-45). Other
                    // combinations, such as UpRight, register no movement.
                    case DirectionKeysState.Left:
                    case DirectionKeysState.Up:
                    case DirectionKeysState.UpLeft:
                        {
                            _movementDetected = true;
                            _directionOffset = 45.0f;
                            break;
                        }
                    case DirectionKeysState.Right:
                    case DirectionKeysState.Down:
                    case DirectionKeysState.DownRight:
                        {
                            _movementDetected = true;
                            _directionOffset = -45.0f;
                            break;
                        }
                }
            }

            if (XInputHelper.GamePads[_controllerIndex].ThumbStickRightMovementDetected)
            {
                _lookDirectionAngle = XInputHelper.GamePads[_controllerIndex].ThumbStickRightDegrees;
                _freeLookVector = XInputHelper.GamePads[_controllerIndex].ThumbStickRight;
            }

            // Inverts the throttle after all sources are merged: no input gives full throttle, a
            // full press gives none, and 0.3 becomes 0.7.
            if (this.AirBreakingThrottle)
            {
                _throttle = MathHelper.Clamp((1.0f - _throttle), 0.0f, 1.0f);
            }
        }
    }
}
