/*
 * An on-screen message that renders itself, with a display duration in seconds, an animation style
 * and an optional sound cue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiGMadness.Common;
using MiGMadness.ContentTypes;
using MiGMadness.Shapes;

namespace MiGMadness.Messages
{
    public interface IMessage
    {
        void Render();

        float DurationSeconds { get; set; }
        MessageAnimationStyle AnimationStyle { get; set; }
        SoundCues? MessageSound { get; set; }
    }
}
