/*
 * Draws one message as white text centred on a point that MessageAnimation moves, scales and fades
 * each frame, optionally followed by button glyphs. The constructors chain into MessageBase, and
 * Render reads style and scale back, updates the animation from MessageSystem.TransitionPosition
 * and draws inside its own Begin/End pair.
 */
using MiGMadness.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Messages
{
    public class GenericTextMessage : MessageBase
    {
        string _text;
        string[] _buttonParms;
        /// <summary>
        /// Mutable struct held as a field, so Perform in Render updates this stored value in place;
        /// copying it to a local first would leave these fields stale.
        /// </summary>
        MessageAnimation _animation = new MessageAnimation();
        bool _hasButtons;
        bool _useHeadingFont;

        public GenericTextMessage(MessageSystem messageSystem, MessageAnimationStyle animationStyle, float durationSeconds, string text) : this(messageSystem, animationStyle, durationSeconds, text, 1.0f, null, false)
        {
        }

        public GenericTextMessage(MessageSystem messageSystem, MessageAnimationStyle animationStyle, float durationSeconds, string text, float scale) : this(messageSystem, animationStyle, durationSeconds, text, scale, null, false)
        {
        }

        public GenericTextMessage(MessageSystem messageSystem, MessageAnimationStyle animationStyle, float durationSeconds, string text, float scale, SoundCues? messageSound) : this(messageSystem, animationStyle, durationSeconds, text, scale, messageSound, false)
        {
        }

        public GenericTextMessage(MessageSystem messageSystem, MessageAnimationStyle animationStyle, float durationSeconds, string text, float scale, SoundCues? messageSound, bool useHeadingFont) : base(messageSystem, animationStyle, durationSeconds, scale, messageSound)
        {
            _text = text;
            _useHeadingFont = useHeadingFont;
        }

        /// <summary>
        /// Chains through the four-argument constructor, so button messages always get scale 1.0,
        /// no sound and the normal font. A call with no button strings binds to that plain
        /// constructor instead of this one.
        /// </summary>
        public GenericTextMessage(MessageSystem messageSystem, MessageAnimationStyle animationStyle, float durationSeconds, string text, params string[] buttonParms) : this(messageSystem, animationStyle, durationSeconds, text)
        {
            _buttonParms = buttonParms;
            _hasButtons = _buttonParms.Length > 0;
        }

        public override void Render()
        {
            // NonPremultiplied blending lets the alpha in the straight white colours below fade
            // the text.
            MessageSystem.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            var textContext = new TextContext();
            textContext.SpriteBatch = MessageSystem.SpriteBatch;

            if (_useHeadingFont)
            {
                textContext.Font = MessageSystem.HeadingMessageFont;
            }
            else
            {
                textContext.Font = MessageSystem.MessageFont;
            }

            // Perform overwrites Scale every frame, so applying the message's own Scale afterwards
            // never compounds; an eased scale of 0.8 with Scale 1.5 draws at 1.2.
            _animation.Perform(AnimationStyle, LayoutManager.Instance, MessageSystem.TransitionPosition, MessageSystem.Viewport);
            _animation.Scale = _animation.Scale * Scale;

            if (_hasButtons)
            {
                var buttonContext = new TextContext();
                buttonContext.SpriteBatch = MessageSystem.SpriteBatch;
                buttonContext.Font = MessageSystem.ButtonFont;
                buttonContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, _animation.TransitionAlpha);
                // Buttons follow the same animation scale, adjusted by a fixed ratio.
                buttonContext.Scale = _animation.Scale * Constants.ButtonsToControlsScaleRatio;

                textContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, _animation.TransitionAlpha);
                textContext.Scale = _animation.Scale;

                LayoutManager.DrawComboText(textContext, _animation.Position, PointAlignment.MiddleCenter, _text, buttonContext, _buttonParms);
            }
            else
            {
                textContext.Color = new Color(Color.White.R, Color.White.G, Color.White.B, _animation.TransitionAlpha);
                textContext.Scale = _animation.Scale;

                LayoutManager.DrawText(textContext, 0.0f, _animation.Position, PointAlignment.MiddleCenter, _text);
            }

            MessageSystem.SpriteBatch.End();
        }
    }
}
