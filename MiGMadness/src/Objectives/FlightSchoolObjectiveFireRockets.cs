/*
 * A flight-school objective for firing rockets: the heading text has one placeholder filled from
 * HeadingFormatParams, and QueueBodyMessages replaces the message queue with two tips. Update does
 * nothing, so IsComplete changes only through its setter.
 */
using MiGMadness.Messages;
using Microsoft.Xna.Framework;

namespace MiGMadness.Objectives
{
	class FlightSchoolObjectiveFireRockets : IObjective
	{
		private bool _isComplete;
		private string _headingFormatText;
		private string[] _headingFormatParams;

		public FlightSchoolObjectiveFireRockets()
		{
			_headingFormatText = "Tap {0} to fire Rockets.";
			_headingFormatParams = new string[] { "*" };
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
			// Clearing first keeps leftover messages from showing ahead of these tips.
			messageSystem.Clear();

			messageSystem.EnqueueMessage(new GenericTextMessage(messageSystem, MessageAnimationStyle.FlightSchoolBody, 11, "Pickup rockets dropped when an aircraft explodes."));
			messageSystem.EnqueueMessage(new GenericTextMessage(messageSystem, MessageAnimationStyle.FlightSchoolBody, 11, "Rockets are deadly, but don't neglect your guns."));
		}
	}
}
