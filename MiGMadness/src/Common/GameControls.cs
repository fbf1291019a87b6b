/*
 * Keeps one shared object that polls the keyboard and four gamepad player slots, and answers menu
 * and game queries from them. Update does the polling: it refreshes the keyboard helper, then the
 * gamepad helper, then each PlayerControls, and caches the escape and any-key flags. Most queries
 * check the keyboard first and then players one to four in order, stopping at the first hit. The
 * "Who" queries return the PlayerIndex of that first hit, or null when nothing was pressed. Apart
 * from AnyKey and EscapePressed, the queries read the keyboard helper and player objects each time
 * they are called instead of caching results.
 */
using MiGMadness.GameStateManagement;
using Microsoft.Xna.Framework;

namespace MiGMadness.Common
{
    /// <summary>
    /// Merges keyboard input and all four players' controls into one set of menu queries; Update
    /// must run once per frame before any of them are read.
    /// </summary>
    public class GameControls : IMenuControls
    {
        /// <summary>
        /// Created eagerly when the type initializes. The constructor is private, so Instance is
        /// the only way to reach an object of this class.
        /// </summary>
        private static GameControls _instance = new GameControls();
        /// <summary>
        /// Only Update changes this. It becomes true when Space or Enter is pressed on the
        /// keyboard, or when any player's AnyButton is true.
        /// </summary>
        private bool _anyKey;
        private bool _escapePressed;

        /// <summary>
        /// Slots 0 to 3 hold PlayerIndex One to Four in order. The indexer and every (PlayerIndex)i
        /// cast below depend on that order.
        /// </summary>
        private PlayerControls[] _playerControls;

        private GameControls()
        {
            _playerControls = new PlayerControls[]
            {
                new PlayerControls(PlayerIndex.One), new PlayerControls(PlayerIndex.Two),
                new PlayerControls(PlayerIndex.Three), new PlayerControls(PlayerIndex.Four),
            };
        }

        /// <summary>
        /// These two return values cached by the last Update, while the other queries ask the
        /// helpers at call time.
        /// </summary>
        public bool AnyKey { get { return _anyKey; } }
        public bool EscapePressed { get { return _escapePressed; } }
        public static GameControls Instance { get { return _instance; } }

        public PlayerControls this[PlayerIndex controllerIndex]
        {
            // There is no check beyond the array bounds, so a PlayerIndex outside One to Four
            // throws IndexOutOfRangeException.
            get { return _playerControls[(int)controllerIndex]; }
        }

        public PlayerControls ControllerOne
        {
            get { return this[PlayerIndex.One]; }
        }

        public PlayerControls ControllerTwo
        {
            get { return this[PlayerIndex.Two]; }
        }

        public PlayerControls ControllerThree
        {
            get { return this[PlayerIndex.Three]; }
        }

        public PlayerControls ControllerFour
        {
            get { return this[PlayerIndex.Four]; }
        }

        /// <summary>
        /// Has no keyboard equivalent. It is true if any of the four players reports Start.
        /// </summary>
        public bool StartPressed
        {
            get
            {
                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].StartPressed)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// When several players press at once, the lowest player index wins.
        /// </summary>
        public PlayerIndex? StartPressedWho
        {
            get
            {
                PlayerIndex? who = null;
                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].StartPressed)
                    {
                        // The loop index becomes the player number, so i = 2 reports
                        // PlayerIndex.Three.
                        who = (PlayerIndex)i;
                        break;
                    }
                }

                return who;
            }
        }

        public bool BackPressed
        {
            get
            {
                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].BackPressed)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Uses the same first-match rule as StartPressedWho: the lowest player index wins, and the
        /// result is null when nobody pressed Back.
        /// </summary>
        public PlayerIndex? BackPressedWho
        {
            get
            {
                PlayerIndex? who = null;
                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].BackPressed)
                    {
                        who = (PlayerIndex)i;
                        break;
                    }
                }

                return who;
            }
        }

        /// <summary>
        /// Reads only the keyboard tilde key; pads cannot toggle the console.
        /// </summary>
        public bool ToggleConsolePressed
        {
            get
            {
                if (KeyboardHelper.Instance.TildePressed) return true;
                return false;
            }
        }

        /// <summary>
        /// Reads only the pads, with no keyboard key for screenshots.
        /// </summary>
        public bool ScreenShotPressed
        {
            get
            {
                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].ScreenShotPressed)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Escape counts here and also in MenuCancel and MenuCancelWho, so one Escape press in a
        /// frame reports both a pause and a menu cancel.
        /// </summary>
        public bool PauseGame
        {
            get
            {
                if (KeyboardHelper.Instance.EscapePressed) return true;

                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].PauseGame) return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Keyboard Enter or Space counts as player one and takes precedence over any pad.
        /// </summary>
        public PlayerIndex? MenuSelectWho
        {
            get
            {
                PlayerIndex? who = null;
                // enter & space key for keyboard always works
                if (KeyboardHelper.Instance.EnterPressed || KeyboardHelper.Instance.SpacePressed)
                {
                    who = PlayerIndex.One;
                }
                else
                {
                    for (int i = 0; i < _playerControls.Length; i++)
                    {
                        if (_playerControls[i].MenuSelect)
                        {
                            who = (PlayerIndex)i;
                            break;
                        }
                    }
                }

                return who;
            }
        }

        /// <summary>
        /// Escape is reported as player one ahead of any controller cancel.
        /// </summary>
        public PlayerIndex? MenuCancelWho
        {
            get
            {
                PlayerIndex? who = null;
                if (KeyboardHelper.Instance.EscapePressed)
                {
                    who = PlayerIndex.One;
                }
                else
                {
                    for (int i = 0; i < _playerControls.Length; i++)
                    {
                        if (_playerControls[i].MenuCancel)
                        {
                            who = (PlayerIndex)i;
                            break;
                        }
                    }
                }

                return who;
            }
        }

        /// <summary>
        /// F12 on the keyboard is reported as player one.
        /// </summary>
        public PlayerIndex? MenuMarketplaceSelectWho
        {
            get
            {
                PlayerIndex? who = null;
                if (KeyboardHelper.Instance.F12Pressed)
                {
                    who = PlayerIndex.One;
                }
                else
                {
                    for (int i = 0; i < _playerControls.Length; i++)
                    {
                        if (_playerControls[i].MenuMarketplaceSelect)
                        {
                            who = (PlayerIndex)i;
                            break;
                        }
                    }
                }

                return who;
            }
        }

        /// <summary>
        /// Checks the same inputs as MenuSelectWho, so this is true exactly when MenuSelectWho is
        /// not null.
        /// </summary>
        public bool MenuSelect
        {
            get
            {
                if (KeyboardHelper.Instance.EnterPressed ||
                    KeyboardHelper.Instance.SpacePressed) return true;

                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].MenuSelect)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Each direction is tested on its own, so MenuUp and MenuDown can both be true in the same
        /// frame if different inputs press them.
        /// </summary>
        public bool MenuUp
        {
            get
            {
                if (KeyboardHelper.Instance.CursorUpPressed) return true;
                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].MenuUp)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool MenuDown
        {
            get
            {
                if (KeyboardHelper.Instance.CursorDownPressed) return true;

                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].MenuDown)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool MenuLeft
        {
            get
            {
                if (KeyboardHelper.Instance.CursorLeftPressed) return true;

                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].MenuLeft)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool MenuRight
        {
            get
            {
                if (KeyboardHelper.Instance.CursorRightPressed) return true;

                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].MenuRight)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Checks the same inputs as MenuCancelWho, so this is true exactly when MenuCancelWho is
        /// not null.
        /// </summary>
        public bool MenuCancel
        {
            get
            {
                if (KeyboardHelper.Instance.EscapePressed) return true;

                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].MenuCancel)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool MenuAltSelect
        {
            get
            {
                // F1 is the keyboard key for the alternate select.
                if (KeyboardHelper.Instance.F1Pressed) return true;

                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].MenuAltSelect)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Unlike the other menu queries, this one has no keyboard shortcut; only the pads are
        /// checked.
        /// </summary>
        public bool MenuMarketplaceSelect
        {
            get
            {
                // MenuMarketplaceSelectWho also accepts F12, so it can return PlayerIndex.One
                // while this property is false.
                for (int i = 0; i < _playerControls.Length; i++)
                {
                    if (_playerControls[i].MenuMarketplaceSelect)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Flags are reset and then recomputed after the keyboard and pads are polled, so they only
        /// reflect the current frame.
        /// </summary>
        public void Update()
        {
            // Both flags are cleared first because the code below only ever sets them to true.
            // Without the reset, a single press would leave them true on every later frame.
            _escapePressed = false;
            _anyKey = false;

            // The helpers are refreshed before their keys are read below, so the Escape, Space and
            // Enter checks use this frame's keyboard state.
            KeyboardHelper.Instance.Update();
            XInputHelper.Update();

            if (KeyboardHelper.Instance.EscapePressed)
            {
                _escapePressed = true;
            }

            // Only Space and Enter count toward AnyKey from the keyboard. Escape and the arrow
            // keys do not set it.
            if (KeyboardHelper.Instance.SpacePressed ||
                KeyboardHelper.Instance.EnterPressed)
            {
                _anyKey = true;
            }

            for (int i = 0; i < _playerControls.Length; i++)
            {
                // Each player is updated before its AnyButton is read, so the flag reflects this
                // frame's buttons for that player.
                _playerControls[i].Update();

                if (_playerControls[i].AnyButton)
                {
                    _anyKey = true;
                }
            }
        }
    }
}
