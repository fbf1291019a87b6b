/*
 * Holds the settings every message shares (owning MessageSystem, animation style, duration, scale
 * and optional sound cue) and offers Render as an empty virtual that subclasses override to draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Messages
{
    public class MessageBase : IMessage
    {
        /// <summary>
        /// These initial values are always overwritten, since both constructors end in the
        /// five-argument one, which assigns every field.
        /// </summary>
        float _durationSeconds = 1.0f;
        float _scale = 1.0f;
        MessageSystem _messageSystem;
        MessageAnimationStyle _animationStyle;
        SoundCues? _messageSound = null;
        
        public float Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
            }
        }

        /// <summary>
        /// Fixed at construction; subclasses draw through its SpriteBatch and fonts.
        /// </summary>
        public MessageSystem MessageSystem
        {
            get { return _messageSystem; }
        }

        public float DurationSeconds
        {
            get
            {
                return _durationSeconds;
            }
            set
            {
                _durationSeconds = value;
            }
        }

        public MessageAnimationStyle AnimationStyle
        {
            get
            {
                return _animationStyle;
            }
            set
            {
                _animationStyle = value;
            }
        }

        public MessageBase(MessageSystem messageSystem, MessageAnimationStyle animationStyle, float durationSeconds, float scale, SoundCues? messageSound)
        {
            _messageSystem = messageSystem;
            _animationStyle = animationStyle;
            _durationSeconds = durationSeconds;
            _scale = scale;
            _messageSound = messageSound;
        }

        /// <summary>
        /// Shorthand for a message at scale 1.0 with no sound cue.
        /// </summary>
        public MessageBase(MessageSystem messageSystem, MessageAnimationStyle animationStyle, float durationSeconds) : this(messageSystem, animationStyle, durationSeconds, 1.0f, null)
        {
        }
        
        /// <summary>
        /// Draws nothing; a message type that does not override this is invisible.
        /// </summary>
        public virtual void Render()
        {
        }

        public SoundCues? MessageSound
        {
            get
            {
                return _messageSound;
            }
            set
            {
                _messageSound = value;
            }
        }
    }
}
