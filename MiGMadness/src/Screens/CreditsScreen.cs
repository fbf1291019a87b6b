/*
 * Shows the credits as two message queues running side by side, one for headings and one for the
 * names under them, both drawn over the whole viewport. The constructor enqueues every message,
 * and LoadContent loads each queue's content. Update advances both queues and closes the screen
 * once both are empty; menu select or cancel closes it early. Each heading's duration matches the
 * total time of the names queued under it, so the two queues stay aligned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiGMadness.Common;
using MiGMadness.GameStateManagement;
using MiGMadness.Messages;

namespace MiGMadness.Screens
{
    class CreditsScreen : GameScreen
    {
        /// <summary>
        /// Base display time for one name; the headings and most names are multiples of it.
        /// </summary>
        private const float CreditNameDuration = 4.0f;

        public CreditsScreen()
        {
            _creditHeadingSystem = new MessageSystem();
            _creditHeadingSystem.Viewport = MiGMadnessGame.EntireViewport;

            _creditNameSystem = new MessageSystem();
            _creditNameSystem.Viewport = MiGMadnessGame.EntireViewport;

            LoadCreditMessages();
        }

        /// <summary>
        /// Both queues were filled in the constructor, so only their content needs loading here
        /// before the first Draw.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            _creditHeadingSystem.DoLoadContent();
            _creditNameSystem.DoLoadContent();
        }

        /// <summary>
        /// Each heading lasts count times a per-name time, where count is the number of names
        /// queued under it. For example, 16 thanks names at 2 each match a heading of 32, and 6
        /// sound names at 2 each match 12. Both queues total 70, so neither empties before the
        /// other.
        /// </summary>
        private void LoadCreditMessages()
        {
            int count;
            // Switches names between the CreditName and CreditNameAlt styles; it is passed by ref
            // so the switching carries across every AddNameCredit call.
            bool nameAlt = false;
            // Per-name time for the long lists, half of CreditNameDuration, so many names fit
            // under one heading.
            float headingMultiplier = 2f;

            count = 1;
            _creditHeadingSystem.EnqueueMessage(new GenericTextMessage(_creditHeadingSystem, MessageAnimationStyle.CreditHeading, count * CreditNameDuration * 1.5f, "MiG Madness was created by:"));
            // The first name is enqueued directly, in Countdown style, at 1.5 times the base time
            // to match its heading's 6, and it does not flip nameAlt.
            _creditNameSystem.EnqueueMessage(new GenericTextMessage(_creditNameSystem, MessageAnimationStyle.Countdown, CreditNameDuration * 1.5f, "Alex \"Ace\" Marlow"));
            count = 1;
            _creditHeadingSystem.EnqueueMessage(new GenericTextMessage(_creditHeadingSystem, MessageAnimationStyle.CreditHeading, count * CreditNameDuration , "with music by:"));
            AddNameCredit("Robin \"Tempo\" Vance", ref nameAlt);

            count = 16;
            _creditHeadingSystem.EnqueueMessage(new GenericTextMessage(_creditHeadingSystem, MessageAnimationStyle.CreditHeading, count * headingMultiplier, "Special thanks to the following people\r\nfor their support and ideas:"));
            AddNameCredit("Nora & Felix Marlow", headingMultiplier, ref nameAlt);
            AddNameCredit("Dr Owen \"Pixel\" Grant", headingMultiplier, ref nameAlt);
            AddNameCredit("Flt Lt Ian \"Comet\" Fairley RAF (Ret'd)", headingMultiplier, ref nameAlt);
            AddNameCredit("Theo, Iris & Mara Whitcombe", headingMultiplier, ref nameAlt);
            AddNameCredit("Casey Dunmore", headingMultiplier, ref nameAlt);
            AddNameCredit("Evan Ashby", headingMultiplier, ref nameAlt);
            AddNameCredit("Quinn Ralston", headingMultiplier, ref nameAlt);
            AddNameCredit("Lena Corbett", headingMultiplier, ref nameAlt);
            AddNameCredit("Paul Stanwick", headingMultiplier, ref nameAlt);
            AddNameCredit("Colin Hartley", headingMultiplier, ref nameAlt);
            AddNameCredit("Luke Draper", headingMultiplier, ref nameAlt);
            AddNameCredit("Neil Prescott", headingMultiplier, ref nameAlt);
            AddNameCredit("Kit Abernathy", headingMultiplier, ref nameAlt);
            AddNameCredit("Tom Ellery", headingMultiplier, ref nameAlt);
            AddNameCredit("Ray Holloway", headingMultiplier, ref nameAlt);
            AddNameCredit("Dean \"Big Spoon\" Whitlock", headingMultiplier, ref nameAlt);

            count = 1;
            _creditHeadingSystem.EnqueueMessage(new GenericTextMessage(_creditHeadingSystem, MessageAnimationStyle.CreditHeading, count * CreditNameDuration, "For the excellent Button images:"));
            AddNameCredit("XNA Button Pack images\r\nMiles Fenwick\r\nhttp://buttonpack.example", CreditNameDuration, ref nameAlt);

            count = 6;
            _creditHeadingSystem.EnqueueMessage(new GenericTextMessage(_creditHeadingSystem, MessageAnimationStyle.CreditHeading, count * headingMultiplier, "For various sound effects:"));
            AddNameCredit("http://www.soundsnap.com", headingMultiplier, ref nameAlt);
            AddNameCredit("http://www.flashkit.com", headingMultiplier, ref nameAlt);
            AddNameCredit("http://www.a1freesoundeffects.com", headingMultiplier, ref nameAlt);
            AddNameCredit("http://www.partnersinrhyme.com", headingMultiplier, ref nameAlt);
            AddNameCredit("http://www.sounddogs.com", headingMultiplier, ref nameAlt);
            AddNameCredit("http://www.soundfxnow.com", headingMultiplier, ref nameAlt);

            count = 2;
            _creditHeadingSystem.EnqueueMessage(new GenericTextMessage(_creditHeadingSystem, MessageAnimationStyle.CreditHeading, count * headingMultiplier, "For sky and explosion textures:"));
            AddNameCredit("http://www.cgtextures.com/", headingMultiplier, ref nameAlt);
            AddNameCredit("http://www.boogaholler.com/freeweb/", headingMultiplier, ref nameAlt);

            count = 2;
            _creditHeadingSystem.EnqueueMessage(new GenericTextMessage(_creditHeadingSystem, MessageAnimationStyle.CreditHeading, count * CreditNameDuration, "Thanks for playing \"MiG Madness\""));
            // The closing lines also skip AddNameCredit, so they use Countdown style and leave
            // nameAlt unchanged; two lines at 4 each match the heading's 2 × 4.
            _creditNameSystem.EnqueueMessage(new GenericTextMessage(_creditNameSystem, MessageAnimationStyle.Countdown, CreditNameDuration, "Twitter @SampleStudio"));
            _creditNameSystem.EnqueueMessage(new GenericTextMessage(_creditNameSystem, MessageAnimationStyle.Countdown, CreditNameDuration, "http://studio.example"));
        }

        private void AddNameCredit(string text, ref bool nameAlt)
        {
            AddNameCredit(text, CreditNameDuration, ref nameAlt);
        }

        /// <summary>
        /// Enqueues a name in the current style, then flips nameAlt so the next name uses the other
        /// style.
        /// </summary>
        private void AddNameCredit(string text, float duration, ref bool nameAlt)
        {
            MessageAnimationStyle style;
            
            if (nameAlt)
            {
                style = MessageAnimationStyle.CreditNameAlt;
            }
            else
            {
                style = MessageAnimationStyle.CreditName;
            }

            _creditNameSystem.EnqueueMessage(new GenericTextMessage(_creditNameSystem, style, duration,
                text));

            nameAlt = !nameAlt;
        }

        private MessageSystem _creditHeadingSystem;
        private MessageSystem _creditNameSystem;
        private Skybox _skybox;
        private float _angle;

        private void DoCancel()
        {
            ExitScreen();
        }

        public override void HandleInput(GameControls input)
        {
            base.HandleInput(input);

            if (GameControls.Instance.MenuSelect || GameControls.Instance.MenuCancel)
            {
                DoCancel();
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            _creditHeadingSystem.Update(gameTime);
            _creditNameSystem.Update(gameTime);

            // Waiting for both queues to empty keeps the screen up until the longer queue
            // finishes; the matching totals make the two end together.
            if (_creditNameSystem.Count == 0 && _creditHeadingSystem.Count == 0)
            {
                DoCancel();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            _creditHeadingSystem.Draw(gameTime);
            _creditNameSystem.Draw(gameTime);
        }
    }
}
