/*
 * Shows a floating message whose Life, worn down each frame, drives its fade, size, rise and
 * movement. Update wears Life down and, once it falls below SpringStartPos, springs the position
 * toward Target. Render reads Life to fade, scale and lift the text, and below the same threshold
 * draws an optional hint, with a control glyph when HintControl is set.
 */
using MiGMadness.Common;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiGMadness.SceneGraph
{
    public class HypeMessage : SceneItem
    {
        /// <summary>
        /// Kept between frames so the pull toward Target builds up and damps smoothly; it stays
        /// zero until Life drops below SpringStartPos.
        /// </summary>
        private Vector3 _springVelocity = Vector3.Zero;
        private const float SpringStartPos = 0.75f;
        /// <summary>
        /// Above this Life the message is in its pop-in phase.
        /// </summary>
        private const float ImpactStartPos = 0.95f;

        public IEntity Target { get; set; }
        public string Message { get; set; }

        public string Hint { get; set; }
        public string HintControl { get; set; }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The damage is scaled by frame time, so Life, which every later step keys off, wears
            // down per second rather than per frame.
            TakeDamage(0.3f * dt, null, false);

            if (Life < SpringStartPos)
            {
                // Target must be set by now; it is read every frame once this phase begins.
                _springVelocity = MathHelperExtended.ApplySpringPhysicsToVelocity(gameTime, _springVelocity, this.Position, Target.WorldPosition, 5.0f, 1.0f, 1.0f);
                this.Position += _springVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            base.Update(gameTime);
        }

        public override void Render()
        {
            if ((RenderUpdateBehavior & SceneItemRenderUpdateBehavior.RenderSelf) == SceneItemRenderUpdateBehavior.RenderSelf)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                #region Message Body

                byte alpha = 255;
                
                Color messageColor = new Color(Color.White.R, Color.White.G, Color.White.B, alpha);
                
                TextContext messageContext = new TextContext();
                messageContext.SpriteBatch = spriteBatch;
                messageContext.Font = MiGMadnessGame.ScreenManager.Font;
                // Opacity tracks Life directly: Life 0.5 gives alpha 127.
                messageColor.A = (byte)MathHelper.Lerp(0.0f, 255.0f, Life);
                messageContext.Color = messageColor;
                                
                Vector2 messagePosition = SceneItem.Project(Position);
                // At Life 1 the text sits 20 units above the projected point, and it rises
                // smoothly to 110 above as Life falls to 0.
                messagePosition.Y += MathHelper.SmoothStep(-110.0f, -20.0f, Life);

                float messageScale = 0.0f;
                
                if (Life > ImpactStartPos)
                {
                    // Life 1.0 gives scale 0, Life 0.975 gives 0.45, and Life 0.95 gives the full
                    // 0.9.
                    float impactScale = 1.0f - ((Life - ImpactStartPos) / 0.05f);
                    
                    messageScale = 0.90f * impactScale;
                }
                else
                {
                    if (Life > SpringStartPos)
                    {
                        messageScale = 0.9f;
                    }
                    else
                    {
                        // Maps Life 0..0.75 onto 0..1, so scale shrinks from 0.9 to 0.45; Life
                        // 0.375 gives 0.675.
                        float t = Life * (1.0f / SpringStartPos);
                        messageScale = MathHelper.Lerp(0.45f, 0.9f, t);
                    }
                }
                messageContext.Scale = messageScale;
            
                // The returned size is kept so the hint can sit directly under the message.
                Vector2 messageRenderSize = SceneItem.DrawText(messageContext, messagePosition, 0.0f, Message);

                #endregion

                #region Hint Body

                if (Life < SpringStartPos && !string.IsNullOrEmpty(Hint))
                {
                    // At Life 0.75 this is 0.9375, giving alpha about 239 and a text scale near
                    // 0.81; as Life falls the hint fades while its scale grows toward 0.95.
                    float hintScale = Life * 1.25f;

                    TextContext hintContext = new TextContext();
                    hintContext.SpriteBatch = spriteBatch;
                    hintContext.Font = MiGMadnessGame.ScreenManager.InfoTitle1Font;
                    // The message has already been drawn, so reusing messageColor here only
                    // affects the hint.
                    messageColor.A = (byte)MathHelper.Lerp(0.0f, 255.0f, hintScale);
                    hintContext.Color = messageColor;

                    Vector2 hintPosition = messagePosition;
                    hintPosition.Y += messageRenderSize.Y;

                    hintContext.Scale = MathHelper.Lerp(ImpactStartPos, 0.8f, hintScale);
                    
                    if (string.IsNullOrEmpty(HintControl))
                    {
                        SceneItem.DrawText(hintContext, hintPosition, 0.0f, Hint);
                    }
                    else
                    {
                        TextContext hintContextButton = new TextContext();
                        hintContextButton.SpriteBatch = spriteBatch;
                        hintContextButton.Font = MiGMadnessGame.ScreenManager.ButtonFont;
                        hintContextButton.Color = messageColor;
                        // The control glyph is drawn at three quarters of the hint text scale.
                        hintContextButton.Scale = hintContext.Scale * SpringStartPos;

                        SceneItem.DrawComboTextOptimised(hintContext, hintPosition, Hint, hintContextButton, HintControl);
                    }
                }

                #endregion

                spriteBatch.End();
            }

            // Reached whether or not this item drew itself.
            base.Render();
        }
    }
}
