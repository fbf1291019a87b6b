using Microsoft.Xna.Framework;

namespace MiGMadness.Objectives
{
    /// <summary>
    /// A flight school tutorial objective which checks
    /// the player has fired the guns.
    /// </summary>
    class FlightSchoolObjectiveFireGuns : IObjective
    {
        /// <summary>
        /// A value indicating whether this instance is complete.
        /// </summary>
        private bool _isComplete;
        /// <summary>
        /// Text for the heading - parameterized text.
        /// </summary>
        private string _headingFormatText;
        /// <summary>
        /// The heading text values for parameterized string.
        /// </summary>
        private string[] _headingFormatParams;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FlightSchoolObjectiveFireGuns"/> class.
        /// </summary>
        public FlightSchoolObjectiveFireGuns()
        {                        
            // {0} is filled from _headingFormatParams, so the number of placeholders must match
            // the number of parameters.
            _headingFormatText = "Hold {0} to fire your guns.";
            // The parameter is a glyph key string for the heading text.
            _headingFormatParams = new string[] { "+" };
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is complete.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is complete; otherwise, <c>false</c>.
        /// </value>
        public bool IsComplete
        {
            get { return _isComplete; }
            set { _isComplete = value; }
        }
        /// <summary>
        /// Gets or sets the heading format text.
        /// </summary>
        /// <value>
        /// The heading format text.
        /// </value>
        public string HeadingFormatText
        {
            get { return _headingFormatText; }
            set { _headingFormatText = value; }
        }
        /// <summary>
        /// Gets or sets the heading format params.
        /// </summary>
        /// <value>
        /// The heading format params.
        /// </value>
        public string[] HeadingFormatParams
        {
            get { return _headingFormatParams; }
            set { _headingFormatParams = value; }
        }

        /// <summary>
        /// Updates the objective.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            
        }
        /// <summary>
        /// Queues the body messages.
        /// </summary>
        /// <param name="messageSystem">The message system.</param>
        public void QueueBodyMessages(Messages.MessageSystem messageSystem)
        {
            // Clearing first drops any messages left over from the previous objective before these
            // two are queued.
            messageSystem.Clear();
            // The float argument is passed to each message along with its text.
            messageSystem.EnqueueMessage(new Messages.GenericTextMessage(messageSystem, Messages.MessageAnimationStyle.FlightSchoolBody, 9f, "Your guns do overheat so use short bursts."));
            // Line breaks use \r\n so the message shows as three lines.
            messageSystem.EnqueueMessage(new Messages.GenericTextMessage(messageSystem, Messages.MessageAnimationStyle.FlightSchoolBody, 10f, "If they do overheat they will fail.\r\nCease firing briefly\r\nso that they cool down."));            
        }
    }
}
