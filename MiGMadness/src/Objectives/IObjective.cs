/*
 * A game objective advanced with game time and flagged complete. Its heading is built from a
 * format string and parameters, and it can queue its body messages to a message system.
 */
using MiGMadness.Objectives;
using Microsoft.Xna.Framework;
using MiGMadness.Messages;
using MiGMadness.Common;

namespace MiGMadness.Objectives
{
    public interface IObjective
    {
        #region Properties

        bool IsComplete { get; set; }

        string HeadingFormatText { get; set; }
        string[] HeadingFormatParams { get; set; }

        #endregion

        #region Public Methods

        void Update(GameTime gameTime);

        void QueueBodyMessages(MessageSystem messageSystem);

        #endregion
    }
}
