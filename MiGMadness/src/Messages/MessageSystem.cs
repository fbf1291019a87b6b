/*
 * Shows queued messages one at a time, first in, first out. Update times the head message by
 * advancing a transition position from 0 toward 1 by elapsed time over the message's duration, and
 * drops the message once the position passes 1. Draw asks the head message to render itself. A
 * sound cue plays when the head's position is zero, preferring the message's own cue over the
 * system default. Fonts and the sprite batch are loaded by DoLoadContent from the game's content
 * manager and exposed as properties. Clear, NextMessage and a kill-current enqueue all reset the
 * position so the next message starts fresh.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Messages
{
    public class MessageSystem
    {
        private SpriteBatch _spriteBatch;
        private SpriteFont _headingMessageFont;
        private SpriteFont _messageFont;
        private SpriteFont _buttonFont;
        private Viewport _viewport;
        private Queue<IMessage> _messageQueue;
        private float _transitionPosition;
        public SoundCues? MessageSound
        {
            get { return _messageSound; }
            set { _messageSound = value; }
        }

        /// <summary>
        /// Null means no default cue, so Update plays only cues set on individual messages.
        /// </summary>
        private SoundCues? _messageSound = null;
        private string _messageFontName = "Heading2";
        private string _headingFontName = "Title1";
        public MessageSystem()
            : this(null)
        {
        }

        /// <summary>
        /// Chains to the sound constructor with no default cue, then replaces the default font
        /// names.
        /// </summary>
        public MessageSystem(string messageFontName, string headingFontName)
            : this(null)
        {
            _messageFontName = messageFontName;
            _headingFontName = headingFontName;
        }

        /// <summary>
        /// Every constructor ends up here, so the queue exists even before content is loaded.
        /// </summary>
        public MessageSystem(SoundCues? messageSound)
        {
            _messageQueue = new Queue<IMessage>();
            _messageSound = messageSound;
        }

        public Viewport Viewport
        {
            get { return _viewport; }
            set { _viewport = value; }
        }

        public int Count
        {
            get { return _messageQueue.Count; }
        }

        public void Clear()
        {
            _messageQueue.Clear();
            _transitionPosition = 0;
        }

        public SpriteBatch SpriteBatch
        {
            get { return _spriteBatch; }
        }

        public SpriteFont MessageFont
        {
            get { return _messageFont; }
        }

        public SpriteFont HeadingMessageFont
        {
            get { return _headingMessageFont; }
        }

        public SpriteFont ButtonFont
        {
            get { return _buttonFont; }
        }

        public float TransitionPosition
        {
            get { return _transitionPosition; }
        }

        public byte TransitionAlpha
        {
            get { return PositionToAlpha(_transitionPosition); }
        }

        /// <summary>
        /// Alpha is 255 × 6.7 × p(1−p)², which fades in fast and out slowly: p=0 gives 0, p=1/3
        /// peaks near 253, p=0.5 gives about 213, and p=1 returns to 0.
        /// </summary>
        private byte PositionToAlpha(float position)
        {
            float a = position * (1 - position) * (1 - position);
            float b = 1 - a * 6.7f;
            return (byte)(255 - b * 255);
        }

        /// <summary>
        /// Public entry point that defers to the overridable LoadContent, so subclasses can replace
        /// or extend what gets loaded.
        /// </summary>
        public virtual void DoLoadContent()
        {
            LoadContent();
        }

        protected virtual void LoadContent()
        {
            // Needs the game's graphics device and content manager to exist; the message and
            // heading font names come from the constructor, while the button font is fixed.
            _spriteBatch = new SpriteBatch(MiGMadnessGame.Instance.GraphicsDevice);
            _messageFont = MiGMadnessGame.Instance.Content.Load<SpriteFont>("Content/Fonts/" + _messageFontName);
            _headingMessageFont = MiGMadnessGame.Instance.Content.Load<SpriteFont>("Content/Fonts/" + _headingFontName);
            _buttonFont = MiGMadnessGame.Instance.Content.Load<SpriteFont>("Content/Fonts/xboxControllerSpriteFont");
        }

        public void EnqueueMessage(IMessage message)
        {
            EnqueueMessage(message, false);
        }

        /// <summary>
        /// Skips the message being shown; on an empty queue it does nothing.
        /// </summary>
        public void NextMessage()
        {
            if (_messageQueue.Count > 0)
            {
                _messageQueue.Dequeue();
                _transitionPosition = 0;
            }
        }

        /// <summary>
        /// With killCurrent set, the head message is removed first, but the new message still waits
        /// behind any others already queued.
        /// </summary>
        public void EnqueueMessage(IMessage message, bool killCurrent)
        {
            // Dispose of the current message
            if (killCurrent == true)
            {
                if (_messageQueue.Count > 0)
                {
                    _messageQueue.Dequeue();
                    _transitionPosition = 0;
                }
            }

            _messageQueue.Enqueue(message);
        }

        public virtual void Update(GameTime gameTime)
        {
            if (_messageQueue.Count > 0)
            {
                IMessage message = _messageQueue.Peek();
                // A position of zero marks the start of a message, which is when its cue plays;
                // the message's own cue wins over the default.
                if (_transitionPosition == 0)
                {
                    if (message.MessageSound != null)
                    {
                        MiGMadnessGame.AudioManager.PlayCue(message.MessageSound.Value);
                    }
                    else if (_messageSound != null)
                    {
                        MiGMadnessGame.AudioManager.PlayCue(_messageSound.Value);
                    }
                }
                // For example, a 4-second message updated every 1/60 s gains about 0.0042 per
                // update and is removed after roughly 240 updates.
                _transitionPosition += (float)gameTime.ElapsedGameTime.TotalSeconds / (float)(message.DurationSeconds);
                // Removing the message and zeroing the position lets the next message's cue play
                // on the following Update.
                if (TransitionPosition > 1)
                {
                    _messageQueue.Dequeue();
                    _transitionPosition = 0;
                }
            }
        }

        public void Draw(GameTime gameTime)
        {
            if (_messageQueue.Count > 0)
            {
                IMessage message = _messageQueue.Peek();
                // Only the head message renders; an empty queue draws nothing.
                message.Render();
            }
        }
    }
}
