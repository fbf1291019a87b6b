/*
 * A flight-school objective for the throttle: the heading text has one placeholder filled from
 * HeadingFormatParams, and QueueBodyMessages clears the queue and adds two tips. Update does
 * nothing, so IsComplete changes only through its setter.
 */
using MiGMadness.Messages;
using Microsoft.Xna.Framework;

namespace MiGMadness.Objectives
{
	class FlightSchoolObjectiveThrottle : IObjective
	{
		private bool _isComplete;
		private string _headingFormatText;
		private string[] _headingFormatParams;

		public FlightSchoolObjectiveThrottle()
		{
			_headingFormatText = "Hold {0} to speed up.";
			_headingFormatParams = new string[] { "," };
		}

		public bool IsComplete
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

		public void Update(GameTime gameTime)
		{
		}

		public void QueueBodyMessages(MessageSystem messageSystem)
		{
			messageSystem.Clear();

			messageSystem.EnqueueMessage(new GenericTextMessage(messageSystem, MessageAnimationStyle.FlightSchoolBody, 9, "Use speed to your advantage during battle!"));
			// The \r\n sequences split this message across three lines.
			messageSystem.EnqueueMessage(new GenericTextMessage(messageSystem, MessageAnimationStyle.FlightSchoolBody, 9, "Zip into battle quicker, \r\nor make a hasty escape and\r\nready yourself for another attack."));
		}
	}
}
