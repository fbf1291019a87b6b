/*
 * Flight school objective for turning: it supplies a heading template whose {0} is filled from
 * HeadingFormatParams, and queues two body messages about holding a direction. It has no
 * completion logic of its own, so IsComplete changes only through its setter.
 */
using System;
using Microsoft.Xna.Framework;

namespace MiGMadness.Objectives
{
    internal class FlightSchoolObjectiveTurn : IObjective
    {
        private Boolean _isComplete;
        private string _headingFormatText;
        private string[] _headingFormatParams;


        public FlightSchoolObjectiveTurn()
        {
            _headingFormatText = "Hold {0} in the direction you want to fly. ";
            _headingFormatParams = new String[] { " " };
        }

        #region Public Properties
        public Boolean IsComplete
        {
            get { return _isComplete; }
            set { _isComplete = value; }
        }
        public string HeadingFormatText
        {
            get { return _headingFormatText; }
            set { _headingFormatText = value; }
        }

        public string[] HeadingFormatParams
        {
            get { return _headingFormatParams; }
            set { _headingFormatParams = value; }
        }
        #endregion Public Properties

        public void Update(GameTime gameTime)
        {
            // Nothing...
        }

        public void QueueBodyMessages(Messages.MessageSystem messageSystem)
        {
            // Clearing first makes these two messages replace anything already queued.
            messageSystem.Clear();

            // Text
            Messages.IMessage message = new Messages.GenericTextMessage(messageSystem, MiGMadness.Messages.MessageAnimationStyle.FlightSchoolBody, 9f, "While held your aircraft will turn until\r\nit reaches your chosen direction.");
            messageSystem.EnqueueMessage(message);

            // Like the heading, this message passes a single-space parameter array.
            message = new Messages.GenericTextMessage(messageSystem, MiGMadness.Messages.MessageAnimationStyle.FlightSchoolBody, 9f, "Moving it in a circular motion works well.", new String[] { " " });
            messageSystem.EnqueueMessage(message);
        }
    }
}
