/*
 * Base class for one menu or game screen, with show and hide transitions and removal through its
 * ScreenManager. Update is given focus and cover flags. It moves transitionPosition between 1
 * (fully off) and 0 (fully on) through UpdateTransition, and sets ScreenState from where the
 * position ends up. ExitScreen either removes the screen at once or sets isExiting, so a later
 * Update fades the screen off and then removes it. A resume countdown and an input delay are plain
 * time spans for other code to set and read, and a helper unprojects a screen rectangle into the
 * 3D scene through the player camera.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Common;

namespace MiGMadness.GameStateManagement
{
    public abstract class GameScreen
    {
        private bool isExiting;
        private bool isPopup;
        private bool otherScreenHasFocus;
        private ScreenManager screenManager;
        private ScreenState screenState;
        private TimeSpan transitionOffTime = TimeSpan.Zero;
        private TimeSpan _timeToHandleInput = TimeSpan.Zero;
        private TimeSpan _timeToResumeCountdown = TimeSpan.Zero;
        private TimeSpan transitionOnTime = TimeSpan.Zero;
        /// <summary>
        /// Starts at 1, the fully-off end, so a new screen fades on from nothing; 0 means fully on.
        /// </summary>
        private float transitionPosition = 1f;

        public event EventHandler<EventArgs> OnResumeComplete;

        public TimeSpan TimeToResumeCountdown
        {
            get { return _timeToResumeCountdown; }
            set { _timeToResumeCountdown = value; }
        }
        public int TimeToResumeCountdownSecond
        {
            // Rounds up to whole seconds: 2.1 s left gives 3, 0.4 s gives 1, and zero or negative
            // time gives 0.
            get { 
                int timeToResume = 0;                
                if (_timeToResumeCountdown > TimeSpan.Zero)
                {
                    timeToResume = (int)Math.Ceiling(_timeToResumeCountdown.TotalSeconds);
                }
                return timeToResume;
            }
        }

        public TimeSpan TimeToHandleInput
        {
            get { return _timeToHandleInput; }
            set { _timeToHandleInput = value; }
        }

        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }

        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }

        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }

        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }

        public byte TransitionAlpha
        {
            get { return PositionToAlpha(TransitionPosition); }
        }
        public byte CalcOpacityAlpha(float opacity)
        {
            return PositionToAlpha(opacity);
        }

        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }

        public bool IsExiting
        {
            get { return isExiting; }
            protected set { isExiting = value; }
        }

        public bool IsActive
        {
            get
            {
                // Needs both conditions: no other screen had focus in the last Update, and the
                // state is TransitionOn or Active. A screen that is still fading in already counts
                // as active.
                return !otherScreenHasFocus &&
                    (screenState == ScreenState.TransitionOn ||
                     screenState == ScreenState.Active);
            }
        }

        public bool IsInTimeToResumeCountdown
        {
            get
            {
                return _timeToResumeCountdown > TimeSpan.Zero;
            }
        }

        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }


        public byte PositionToAlpha(float position)
        {
            return MathHelperExtended.TransitionFloatToAlphaByte(position);
        }
        public byte PositionToAlpha(float position, float opacity)
        {

            // Scales the alpha byte by opacity and truncates it: alpha 255 with opacity 0.5 gives
            // 127.5, which is cast to 127.
            float alphaFloat = PositionToAlpha(position) * opacity;
            return (byte)alphaFloat;
        }

        /*
         *
             LoadContent is called when the screen should create its content.
        */
        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                      bool coveredByOtherScreen)
        {
            // Stored so IsActive reflects the focus flag passed in on the latest frame.
            this.otherScreenHasFocus = otherScreenHasFocus;

            // Exiting is checked before being covered, so an exiting screen fades off whether or
            // not anything covers it.
            if (isExiting)
            {
                // If the screen is going away to die, it should transition off.
                screenState = ScreenState.TransitionOff;

                // The screen is removed once, when the fade-off ends. isExiting stays set, so the
                // rest of this last update still sees the screen as exiting.
                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // When the transition finishes, remove the screen.
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // If the screen is covered by another, it should transition off.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {

                // Otherwise the screen should transition on and become active.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    // Still busy transitioning.
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    // Transition finished!
                    screenState = ScreenState.Active;
                }
            }
        }


        /// <summary>
        /// Moves transitionPosition by one frame's step and returns true while it is still strictly
        /// between 0 and 1. Direction -1 moves toward 0 (on) and +1 toward 1 (off). With a 500 ms
        /// time and a 16.7 ms frame the step is about 0.033, so a full fade takes about 30 frames.
        /// A zero time makes the step 1, which reaches an end in a single call.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            if (time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            }

            transitionPosition += transitionDelta * direction;

            // Did we reach the end of the transition?
            if (transitionPosition <= 0 || transitionPosition >= 1)
            {
                // Clamping leaves the position exactly at 0 or 1, so the next transition starts
                // from a clean end and TransitionAlpha never sees an out-of-range value.
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            else
            {
                // Otherwise we are still busy transitioning.
                return true;
            }
        }

        public virtual void HandleInput(GameControls input) { }

        public virtual void Draw(GameTime gameTime) { }

        public void ExitScreen()
        {
            // With no off time the screen is removed immediately. Otherwise isExiting lets later
            // Update calls fade the screen off and then remove it. Shutdown runs right away in
            // both cases, so in the second case it runs while the screen is still fading.
            if (TransitionOffTime == TimeSpan.Zero)
            {
                // If the screen has a zero transition time, remove it immediately.
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                // Otherwise flag that it should transition off and then exit.
                isExiting = true;
            }

            Shutdown();
        }

        public void RemoveScreen()
        {
            ScreenManager.RemoveScreen(this);
        }

        public virtual void Shutdown() { }

        public virtual void PlayMenuTap()
        {
            MiGMadnessGame.AudioManager.PlayCue(SoundCues.MenuTap);
        }


        public virtual void PlayMenuMessage()
        {
            MiGMadnessGame.AudioManager.PlayCue(SoundCues.Countdown);
        }
        public virtual void PlayMenuClick()
        {
            MiGMadnessGame.AudioManager.PlayCue(SoundCues.MenuClick);
        }
        public void HandleOnResumeComplete()
        {
            // Nothing in this class calls this method, so the event fires only when other code
            // invokes it, and only if a handler is attached.
            if (OnResumeComplete != null)
            {
                OnResumeComplete(this, EventArgs.Empty);
            }
        }


        //CAMERA
        public Vector3 Get3DPositionInRegionCenter(Rectangle region)
        {
            // Unprojects the region centre at depth 0 and depth 1 through EntireViewport and the
            // player camera with an identity world matrix. This gives the two ends of the ray
            // under that pixel.
            Vector3 nearSource = new Vector3(region.Center.X, region.Center.Y, 0f);
            Vector3 farSource = new Vector3(region.Center.X, region.Center.Y, 1f);
            Vector3 nearPoint, farPoint;
            Viewport viewport;

            viewport = MiGMadnessGame.EntireViewport;

            nearPoint = viewport.Unproject(nearSource,
                                       MiGMadnessGame.PlayerManager.Camera.Projection,
                                       MiGMadnessGame.PlayerManager.Camera.View,
                                       Matrix.Identity);

            farPoint = MiGMadnessGame.EntireViewport.Unproject(farSource,
                                       MiGMadnessGame.PlayerManager.Camera.Projection,
                                       MiGMadnessGame.PlayerManager.Camera.View,
                                       Matrix.Identity);

            Vector3 direction = farPoint - nearPoint;
            // Guards normalization, which would give NaN components for a zero vector.
            if (direction != Vector3.Zero)
                direction.Normalize();

            int zDepth = -40;
            // The step along the unit ray is the Z gap between the near point and -40; for
            // example, a near point at Z 10 gives a step of -50.
            float zFactor = zDepth - nearPoint.Z;

            Vector3 zeroWorldPoint = nearPoint + direction * zFactor;
            return zeroWorldPoint;
        }

    }
}
