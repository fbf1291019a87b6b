/*
 * Computes, for one frame, where a message sits, how large it is and how opaque it is, from a
 * transition value supplied by MessageSystem. Perform picks one routine by style, and each routine
 * follows the same recipe: pick a start and end point on the viewport or a layout grid cell, ease
 * the transition with 1 − (1 − t)^5, lerp position and scale with that eased value, and turn the
 * raw transition into alpha through PositionToAlpha. Results land in the public fields, which the
 * caller reads right after the call.
 */
using MiGMadness.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.Messages
{
    public struct MessageAnimation
    {
        public Vector2 Position;
        public float Scale;
        public byte TransitionAlpha;
        
        /// <summary>
        /// Only writes the fields and never reads them, so a frame's result does not depend on the
        /// previous frame.
        /// </summary>
        public void Perform(MessageAnimationStyle style, LayoutManager layout, float transition, Viewport viewport)
        {
            // Any style without its own case falls back to the global hint animation.
            switch (style)
            {
                case MessageAnimationStyle.PlayerInGame:
                    PerformInGameAnimation(layout, transition, viewport);
                    break;
                case MessageAnimationStyle.CreditHeading:
                    PerformCreditHeadingAnimation(layout, transition, viewport);
                    break;
                case MessageAnimationStyle.CreditName:
                    PerformCreditNameAnimation(layout, transition, viewport, false);
                    break;
                case MessageAnimationStyle.CreditNameAlt:
                    PerformCreditNameAnimation(layout, transition, viewport, true);
                    break;
                case MessageAnimationStyle.GlobalHint:
                    PerformGlobalHintAnimation(layout, transition, viewport);
                    break;
                case MessageAnimationStyle.Countdown:
                    PerformCountdownAnimation(layout, transition, viewport);
                    break;
                case MessageAnimationStyle.ResumeCountdown:
                    PerformResumeCountdownAnimation(layout, transition, viewport);
                    break;
                case MessageAnimationStyle.TimeRemaining:
                    PerformTimeRemainingAnimation(layout, transition, viewport);
                    break;
                case MessageAnimationStyle.FlightSchoolBody:
                    PerformFlightSchoolBodyAnimation(layout, transition, viewport);
                    break;
                default:
                    PerformGlobalHintAnimation(layout, transition, viewport);
                    break;
            }
        }
        
        private void PerformInGameAnimation(LayoutManager layout, float transition, Viewport viewport)
        {
            const float minScale = 0.25f;
            const float maxScale = 1.0f;

            var scoreRegion = new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);

            // One column and two rows, indexed [column, row] since the only column is index 0;
            // result[0, 1] is the lower row, so the message rises from that row's bottom edge to
            // its centre.
            var result = layout.GetCellRectangles(new string[] { "*" }, new string[] { "0.5", "0.5" }, scoreRegion);
            Vector2 startPosition = LayoutManager.GetPositionInRegion(result[0, 1], PointAlignment.BottomCenter);
            Vector2 endPosition = LayoutManager.GetPositionInRegion(result[0, 1], PointAlignment.MiddleCenter);

            // Ease-out curve, fast at first and settling at the end: for t = 0.5, 1 − 0.5^5 =
            // 0.96875, so movement and growth are about 97% done halfway through.
            var positionLerp = 1f - (float)System.Math.Pow(1f - transition, 5);
            var minScaleLerp = minScale;
            var maxScaleLerp = maxScale;

            TransitionAlpha = PositionToAlpha(transition);
            Position = Vector2.Lerp(startPosition, endPosition, positionLerp);
            // Starts at a quarter size; at t = 0.5 the scale is 0.25 + 0.75 × 0.96875 ≈ 0.977.
            Scale = MathHelper.Lerp(minScaleLerp, maxScaleLerp, positionLerp);
        }

        private void PerformCreditHeadingAnimation(LayoutManager layout, float transition, Viewport viewport)
        {
            var viewportRegion = new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);
            // This overload takes a flag in place of the viewport rectangle; the heading moves
            // from the top edge of the upper of the two rows to that row's centre while growing
            // from 1.0 to 1.2.
            var result = layout.GetCellRectangles(new string[] { "*" }, new string[] { "*", "*" }, true);
            var startPosition = LayoutManager.GetPositionInRegion(result[0, 0], PointAlignment.TopCenter);
            var endPosition = LayoutManager.GetPositionInRegion(result[0, 0], PointAlignment.MiddleCenter);

            var positionLerp = 1f - (float)System.Math.Pow(1f - transition, 5);
            var minScaleLerp = 1.0f;
            var maxScaleLerp = 1.2f;

            TransitionAlpha = PositionToAlpha(transition);
            Position = Vector2.Lerp(startPosition, endPosition, positionLerp);
            Scale = MathHelper.Lerp(minScaleLerp, maxScaleLerp, positionLerp);
        }

        private void PerformCreditNameAnimation(LayoutManager layout, float transition, Viewport viewport, bool isAlternate)
        {
            var viewportRegion = new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);

            var startPosition = Vector2.Zero;
            // Alternate names enter from the bottom-right corner, normal names from the
            // bottom-left.
            if (isAlternate)
            {
                startPosition = LayoutManager.GetPositionInRegion(viewportRegion, PointAlignment.BottomRight);
            }
            else
            {
                startPosition = LayoutManager.GetPositionInRegion(viewportRegion, PointAlignment.BottomLeft);
            }

            var endPosition = LayoutManager.GetPositionInRegion(viewportRegion, PointAlignment.MiddleCenter);

            var positionLerp = 1f - (float)System.Math.Pow(1f - transition, 5);
            // Credit names grow from 0.7 to full size while heading for the viewport centre.
            var minScaleLerp = 0.7f;
            var maxScaleLerp = 1.0f;

            TransitionAlpha = PositionToAlpha(transition);
            Position = Vector2.Lerp(startPosition, endPosition, positionLerp);
            Scale = MathHelper.Lerp(minScaleLerp, maxScaleLerp, positionLerp);
        }
        
        private void PerformGlobalHintAnimation(LayoutManager layout, float transition, Viewport viewport)
        {
            const float minScale = 0.95f;
            const float maxScale = 1.0f;

            var viewportRegion = new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);
            var startPosition = LayoutManager.GetPositionInRegion(viewportRegion, PointAlignment.MiddleCenter);
            // Start and end are the same centre point, so only scale (0.95 to 1.0) and alpha
            // change.
            var endPosition = LayoutManager.GetPositionInRegion(viewportRegion, PointAlignment.MiddleCenter);

            var positionLerp = 1f - (float)System.Math.Pow(1f - transition, 5);
            var minScaleLerp = minScale;
            var maxScaleLerp = maxScale;

            TransitionAlpha = PositionToAlpha(transition);
            Position = Vector2.Lerp(startPosition, endPosition, positionLerp);
            Scale = MathHelper.Lerp(minScaleLerp, maxScaleLerp, positionLerp);
        }

        private void PerformTimeRemainingAnimation(LayoutManager layout, float transition, Viewport viewport)
        {
            const float minScale = 0.5f;
            const float maxScale = 1.5f;

            var viewportRegion = new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);
            // Stays centred; the text grows from half size to one and a half times its size.
            var startPosition = LayoutManager.GetPositionInRegion(viewportRegion, PointAlignment.MiddleCenter);
            var endPosition = LayoutManager.GetPositionInRegion(viewportRegion, PointAlignment.MiddleCenter);

            var positionLerp = 1f - (float)System.Math.Pow(1f - transition, 5);
            var minScaleLerp = minScale;
            var maxScaleLerp = maxScale;

            TransitionAlpha = PositionToAlpha(transition);
            Position = Vector2.Lerp(startPosition, endPosition, positionLerp);
            Scale = MathHelper.Lerp(minScaleLerp, maxScaleLerp, positionLerp);
        }

        private void PerformCountdownAnimation(LayoutManager layout, float transition, Viewport viewport)
        {
            // Starting at scale 0 makes the text grow out of nothing, reaching 1.75 when the eased
            // transition completes.
            const float minScale = 0.0f;
            const float maxScale = 1.75f;

            var viewportRegion = new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);

            var result = layout.GetCellRectangles(new string[] { "*" }, new string[] { "0.5", "0.5" }, viewportRegion);
            var startPosition = LayoutManager.GetPositionInRegion(result[0, 1], PointAlignment.BottomCenter);
            var endPosition = LayoutManager.GetPositionInRegion(result[0, 1], PointAlignment.MiddleCenter);

            var positionLerp = 1f - (float)System.Math.Pow(1f - transition, 5);
            var minScaleLerp = minScale;
            var maxScaleLerp = maxScale;

            TransitionAlpha = PositionToAlpha(transition);
            Position = Vector2.Lerp(startPosition, endPosition, positionLerp);
            Scale = MathHelper.Lerp(minScaleLerp, maxScaleLerp, positionLerp);
        }
        
        private void PerformResumeCountdownAnimation(LayoutManager layout, float transition, Viewport viewport)
        {
            const float minScale = 0.0f;
            const float maxScale = 1.75f;

            var viewportRegion = new Rectangle(viewport.X, viewport.Y, viewport.Width, viewport.Height);
            // Three-by-three grid with "0.1" entries for the last two columns and rows; the text
            // travels from the bottom-right corner of cell [2, 2] to the centre of cell [1, 1].
            var columnWidths = new string[] { "*", "0.1", "0.1" };
            var rowHeights = new string[] { "*", "0.1", "0.1" };

            var result = layout.GetCellRectangles(columnWidths, rowHeights, viewportRegion);

            var startPosition = LayoutManager.GetPositionInRegion(result[2, 2], PointAlignment.BottomRight);
            var endPosition = LayoutManager.GetPositionInRegion(result[1, 1], PointAlignment.MiddleCenter);

            var positionLerp = 1f - (float)System.Math.Pow(1f - transition, 5);
            var minScaleLerp = minScale;
            var maxScaleLerp = maxScale;

            TransitionAlpha = PositionToAlpha(transition);
            Position = Vector2.Lerp(startPosition, endPosition, positionLerp);
            Scale = MathHelper.Lerp(minScaleLerp, maxScaleLerp, positionLerp);
        }
        
        private void PerformFlightSchoolBodyAnimation(LayoutManager layout, float transition, Viewport viewport)
        {
            const float minScale = 0.95f;
            const float maxScale = 1.0f;

            // Integer division: for a 720-pixel viewport partialHeight is 180, giving a band from
            // Y + 360 to Y + 540, the third quarter, whose centre Y + 450 is both start and end.
            var partialHeight = viewport.Height / 4;
            var viewportRegion = new Rectangle(viewport.X, viewport.Y + partialHeight * 2, viewport.Width, partialHeight);
            var startPosition = LayoutManager.GetPositionInRegion(viewportRegion, PointAlignment.MiddleCenter);
            var endPosition = LayoutManager.GetPositionInRegion(viewportRegion, PointAlignment.MiddleCenter);

            var positionLerp = 1f - (float)System.Math.Pow(1f - transition, 5);
            var minScaleLerp = minScale;
            var maxScaleLerp = maxScale;

            TransitionAlpha = PositionToAlpha(transition);
            Position = Vector2.Lerp(startPosition, endPosition, positionLerp);
            Scale = MathHelper.Lerp(minScaleLerp, maxScaleLerp, positionLerp);
        }

        /// <summary>
        /// The result simplifies to 255 × 6.7 × p(1 − p)²: 0 at p = 0 and p = 1, and largest at p =
        /// 1/3, where p(1 − p)² = 4/27 and the byte is about 253, so the 6.7 factor keeps the peak
        /// under 255. At p = 0.5 it is 255 × 6.7 × 0.125 ≈ 213.6, which the cast truncates to 213.
        /// </summary>
        private static byte PositionToAlpha(float position)
        {
            // This curve essentially goes between 0 when it is leaving, 1 when it is
            // on screen, and 0 again when it is going away.  The parabolic horizontal
            // position curve helps this be a smooth transition.
            float fade = position * (1 - position) * (1 - position);
            float alpha = 1f - (fade * 6.7f);

            return (byte)(255f - ((alpha) * 255));
        }
    }
}
