using Microsoft.Xna.Framework.Input;


namespace MiGMadness.Common
{
	/// <summary>
	/// The keyboard helper is used for easy checking if
	/// individual keys on the keyboard is pressed.
	/// 
	/// It is actually a singleton, as it acesses the static
	/// function Keyboard.GetState(), so there will be only
	/// one instance of this object in memory.
	/// </summary>
	public class KeyboardHelper
	{
		/// <summary>
		/// Created lazily on first access with no locking, so it relies on being reached from a
		/// single thread, such as the game loop.
		/// </summary>
		private static KeyboardHelper _instance;

		/// <summary>
		/// Holds the snapshot from the previous Update call. It starts as a default state with no
		/// keys down, so a key held at the first update counts as a new press.
		/// </summary>
		private KeyboardState _stateBefore;
		/// <summary>
		/// Holds the snapshot taken by the latest Update call. All held and pressed queries read
		/// from it, so they stay the same within one frame.
		/// </summary>
		private KeyboardState _stateNow;

		/// <summary>
		/// Singleton for the keyboard handling
		/// </summary>
		public static KeyboardHelper Instance
		{
			get
			{
				if (_instance == null)
					_instance = new KeyboardHelper();

				return _instance;
			}
		}

		/// <summary>
		/// Gets the current state of the keyboard.
		/// </summary>
		public KeyboardState State
		{
			get
			{
				// Returns the snapshot taken at the last Update, not a live reading of the
				// keyboard.
				return _stateNow;
			}
		}

		/// <summary>
		/// If LeftAlt is is currently being pressed, this will be true
		/// </summary>
		public bool LeftAlt
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.LeftAlt);
			}
		}

		/// <summary>
		/// If RightAlt is is currently being pressed, this will be true
		/// </summary>
		public bool RightAlt
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.RightAlt);
			}
		}

		/// <summary>
		/// If Left Control is being pressed, this will be true
		/// </summary>
		public bool LeftControl
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.LeftControl);
			}
		}

		/// <summary>
		/// True if LC is pressed, and not being held down.
		/// </summary>
		public bool LeftControlPressed
		{
			get
			{
				// True for exactly one Update interval: the first frame in which the key is down
				// after a frame in which it was up.
				return IsNewKeyPress(Keys.LeftControl);
			}
		}

		/// <summary>
		/// If left Shift is being pressed, this will be true
		/// </summary>
		public bool LeftShift
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.LeftShift);
			}
		}

		/// <summary>
		/// True while Caps Lock is physically held down; this does not report the lock toggle.
		/// </summary>
		public bool CapsLock
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.CapsLock);
			}
		}

		/// <summary>
		/// If right LC is being pressed, this will be true
		/// </summary>
		public bool RightControl
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.RightControl);
			}
		}
		/// <summary>
		/// If Space is being pressed, this will be true
		/// </summary>
		public bool Space
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.Space);
			}
		}

		/// <summary>
		/// True if Space is pressed, and not being held down.
		/// </summary>
		public bool SpacePressed
		{
			get
			{
				return IsNewKeyPress(Keys.Space);
			}
		}

		/// <summary>
		/// If tilde (~) is being pressed, this will be true
		/// </summary>
		public bool Tilde
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.OemTilde);
			}
		}

		/// <summary>
		/// True if tilde (~) is pressed, and not being held down
		/// </summary>
		public bool TildePressed
		{
			get
			{
				return IsNewKeyPress(Keys.OemTilde);
			}
		}

		/// <summary>
		/// 1
		/// </summary>
		public bool D1
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.D1);
			}
		}

		public bool D1Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.D1);
			}
		}

		/// <summary>
		/// 2
		/// </summary>
		public bool D2
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.D2);
			}
		}

		public bool D2Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.D2);
			}
		}

		/// <summary>
		/// B is being pressed
		/// </summary>
		public bool B
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.B);
			}
		}

		public bool BPressed
		{
			get
			{
				return IsNewKeyPress(Keys.B);
			}
		}

		/// <summary>
		/// N is being pressed
		/// </summary>
		public bool N
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.N);
			}
		}

		/// <summary>
		/// M is being pressed
		/// </summary>
		public bool M
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.M);
			}
		}

		/// <summary>
		/// E
		/// </summary>
		public bool E
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.E);
			}
		}

		public bool EPressed
		{
			get
			{
				return IsNewKeyPress(Keys.E);
			}
		}

		public bool P
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.P);
			}
		}

		public bool O
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.O);
			}
		}

		/// <summary>
		/// , - Lesser than
		/// </summary>
		public bool Comma
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.OemComma);
			}
		}
		/// <summary>
		/// [
		/// </summary>
		public bool OpenBrackets
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.OemOpenBrackets);
			}
		}

		/// <summary>
		/// ]
		/// </summary>
		public bool CloseBrackets
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.OemCloseBrackets);
			}
		}

		public bool CloseBracketsPressed
		{
			get
			{
				return IsNewKeyPress(Keys.OemCloseBrackets);
			}
		}

		/// <summary>
		/// Semicolon (;)
		/// </summary>
		public bool SemiColon
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.OemSemicolon);
			}
		}

		/// <summary>
		/// Enter
		/// </summary>
		public bool Enter
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.Enter);
			}
		}

		public bool EnterPressed
		{
			get
			{
				return IsNewKeyPress(Keys.Enter);
			}
		}

		public bool Escape
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.Escape);
			}
		}

		public bool EscapePressed
		{
			get
			{
				return IsNewKeyPress(Keys.Escape);
			}
		}

		public bool F1
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.F1);
			}
		}

		public bool F12
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.F12);
			}
		}

		/// <summary>
		/// True because F1 pressed now
		/// </summary>
		public bool F1Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.F1);
			}
		}

		/// <summary>
		/// True because F12 pressed now
		/// </summary>
		public bool F12Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.F12);
			}
		}

		public bool F2
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.F2);
			}
		}

		public bool F2Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.F2);
			}
		}

		public bool F3Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.F3);
			}
		}

		public bool F4Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.F4);
			}
		}

		/// <summary>
		/// True if PrintScreen is pressed.
		/// </summary>
		public bool PrintScreen
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.PrintScreen);
			}
		}
		/// <summary>
		/// Cursor Left ( left arrow )
		/// </summary>
		public bool CursorLeft
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.Left);
			}
		}

		/// <summary>
		/// Cursor Right ( right arrow )
		/// </summary>
		public bool CursorRight
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.Right);
			}
		}

		/// <summary>
		/// Cursor Up
		/// </summary>
		public bool CursorUp
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.Up);
			}
		}

		public bool CursorUpPressed
		{
			get
			{
				return IsNewKeyPress(Keys.Up);
			}
		}

		public bool CursorLeftPressed
		{
			get
			{
				return IsNewKeyPress(Keys.Left);
			}
		}

		public bool CursorRightPressed
		{
			get
			{
				return IsNewKeyPress(Keys.Right);
			}
		}

		/// <summary>
		/// Cursor Down
		/// </summary>
		public bool CursorDown
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.Down);
			}
		}

		public bool CursorDownPressed
		{
			get
			{
				return IsNewKeyPress(Keys.Down);
			}
		}

		public bool A
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.A);
			}
		}

		public bool D
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.D);
			}
		}

		public bool W
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.W);
			}
		}

		public bool WPressed
		{
			get
			{
				return IsNewKeyPress(Keys.W);
			}
		}

		public bool APressed
		{
			get
			{
				return IsNewKeyPress(Keys.A);
			}
		}
		public bool DPressed
		{
			get
			{
				return IsNewKeyPress(Keys.D);
			}
		}
		public bool S
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.S);
			}
		}

		public bool SPressed
		{
			get
			{
				return IsNewKeyPress(Keys.S);
			}
		}

		/// <summary>
		/// Numpad4
		/// </summary>
		public bool NumPad4
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.NumPad4);
			}
		}

		/// <summary>
		/// Numpad6
		/// </summary>
		public bool NumPad6
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.NumPad6);
			}
		}

		/// <summary>
		/// Numpad7
		/// </summary>
		public bool NumPad7
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.NumPad7);
			}
		}

		public bool NumPad7Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.NumPad7);
			}
		}
		/// <summary>
		/// Numpad8
		/// </summary>
		public bool NumPad8
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.NumPad8);
			}
		}

		public bool NumPad8Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.NumPad8);
			}
		}

		public bool NumPad4Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.NumPad4);
			}
		}

		public bool NumPad6Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.NumPad6);
			}
		}

		/// <summary>
		/// Numpad5
		/// </summary>
		public bool NumPad5
		{
			get
			{
				return _stateNow.IsKeyDown(Keys.NumPad5);
			}
		}

		/// <summary>
		/// Numpad5 pressed for a single "frame"
		/// </summary>
		public bool NumPad5Pressed
		{
			get
			{
				return IsNewKeyPress(Keys.NumPad5);
			}
		}


		/// <summary>
		/// Updates the KeyboardHelper. -- should be called once per frame!
		/// </summary>
		public void Update()
		{
			// The order matters. The old current state must become the previous state before the
			// new one is read, otherwise IsNewKeyPress compares a state with itself and never
			// reports a press.
			_stateBefore = _stateNow;
			// Calling this more than once per frame makes both snapshots nearly equal, so the
			// Pressed properties can miss a press. Skipping a frame stretches the press window
			// instead.
			_stateNow = Keyboard.GetState();
		}

		private bool IsNewKeyPress(Keys key)
		{
			// Edge detection: down now and up at the previous Update. Holding the key gives true
			// only on the first frame.
			return _stateNow.IsKeyDown(key) && _stateBefore.IsKeyUp(key);
		}


		/// <summary>
		/// Gets a currently active combination of direction keys given a selected support mapping.
		/// </summary>
		public DirectionKeysState GetDirectionKeysState(DirectionKeysMapping mapping)
		{
			// With no mapping flags set, or no mapped keys held, this stays None.
			DirectionKeysState keysState = DirectionKeysState.None;

			// Each mapping is tested as a whole flag, so several schemes can be active at once and
			// their keys are OR-ed together. Up from the cursor keys and Up from W give one Up.
			if ((mapping & DirectionKeysMapping.CursorKeys) == DirectionKeysMapping.CursorKeys)
			{
				// Opposite keys are not cancelled. Holding Up and Down together sets both flags,
				// and the caller must resolve that.
				if (CursorUp)
					keysState |= DirectionKeysState.Up;
				if (CursorRight)
					keysState |= DirectionKeysState.Right;
				if (CursorDown)
					keysState |= DirectionKeysState.Down;
				if (CursorLeft)
					keysState |= DirectionKeysState.Left;
			}

			if ((mapping & DirectionKeysMapping.WSADKeys) == DirectionKeysMapping.WSADKeys)
			{
				if (W)
					keysState |= DirectionKeysState.Up;
				if (D)
					keysState |= DirectionKeysState.Right;
				if (S)
					keysState |= DirectionKeysState.Down;
				if (A)
					keysState |= DirectionKeysState.Left;
			}

			if ((mapping & DirectionKeysMapping.NumPad) == DirectionKeysMapping.NumPad)
			{
				if (NumPad8)
					keysState |= DirectionKeysState.Up;
				if (NumPad6)
					keysState |= DirectionKeysState.Right;
				// NumPad5, not NumPad2, maps to Down, giving an 8/4/5/6 cluster shaped like
				// W/A/S/D.
				if (NumPad5)
					keysState |= DirectionKeysState.Down;
				if (NumPad4)
					keysState |= DirectionKeysState.Left;
			}
			return keysState;
		}
	}
}
