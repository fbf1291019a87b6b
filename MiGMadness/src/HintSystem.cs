/*
 * Keeps a shuffled rotation of gameplay hints. Randomize, called from the constructor, fills a
 * queue with every Hints value from EarnRockets through CoopRescues in random order. Each
 * DequeueNextHint takes the front hint, puts it back at the end, and builds a GlobalHint text
 * message for it. Hints therefore cycle in one fixed shuffled order until Randomize is called
 * again and replaces the queue.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using MiGMadness.Common;
using MiGMadness.Messages;

namespace MiGMadness
{
    public class HintSystem
    {
        private Queue<Hints> _hintsQueue;


        public HintSystem()
        {
            this.Initialise();
        }

        private void Initialise()
        {
            this.Randomize();
        }

        public void Randomize() 
        {
            Hints first = Hints.EarnRockets;
            Hints last = Hints.CoopRescues;

            //fill
            List<Hints> unshuffled = new List<Hints>();
            // Walks the enum numerically from first to last, so any Hints value outside that range
            // is never queued, and any number inside it without a case in GetHint yields a null
            // message.
            for (Hints i = first; i <= last; i++) { unshuffled.Add(i); }

            //shuffle
            for (int i = unshuffled.Count - 1; i > 0; i--)
            {
                int j = RandomHelper.GetRandomInt(0, i + 1);
                if (j != i)
                {
                    Hints tmp = unshuffled[j];
                    unshuffled[j] = unshuffled[i];
                    unshuffled[i] = tmp;
                }
            }

            //now randomized so initialise queue and return
            _hintsQueue = new Queue<Hints>(unshuffled);
        }

        /// <summary>
        /// The queue keeps its size because each dequeued hint is enqueued again; with hints A, B
        /// and C, successive calls return A, B, C, A and so on.
        /// </summary>
        public IMessage DequeueNextHint(MessageSystem messageSystem)
        {
            //get first
            Hints hint = _hintsQueue.Dequeue();

            //effectively recycle many to back of queue
            _hintsQueue.Enqueue(hint);

            return GetHint(hint, messageSystem);
        }

        /// <summary>
        /// Maps a hint to its message text. Messages that contain {0} pass a one-element string
        /// array to fill the placeholder. GunsOverheat and CoopRescues pass an extra 0.8f argument.
        /// Values without a case return null, which callers must handle.
        /// </summary>
        private IMessage GetHint(Hints hint, MessageSystem messageSystem)
        {
            IMessage returnValue;


            switch (hint)
            {
                case Hints.EarnRockets:
                    returnValue = new GenericTextMessage(messageSystem, MessageAnimationStyle.GlobalHint, Constants.HintDurationSeconds, "Pick up Rockets & Health from exploded aircraft.");
                    break;

                case Hints.ControlToSteer:
                    returnValue = new GenericTextMessage(messageSystem, 
                                                         MessageAnimationStyle.GlobalHint, 
                                                         Constants.HintDurationSeconds, "Use {0} to turn. Point it where you want to fly.",
                                                         new string[] { " " });

                    break;

                case Hints.ControlToFireGuns:
                    returnValue = new GenericTextMessage(messageSystem,
                                                        MessageAnimationStyle.GlobalHint,
                                                        Constants.HintDurationSeconds, "{0} fires your primary weapon (guns, cannon etc...)",
                                                        new string[] { "+" });

                    break;

                case Hints.ControlToFireRockets:
                    returnValue = new GenericTextMessage(messageSystem,
                                                        MessageAnimationStyle.GlobalHint,
                                                        Constants.HintDurationSeconds, "{0} fires secondary weapons (rockets, missile etc...)",
                                                        new string[] { "*" });

                    break;

                case Hints.ControlToSpeedUp:
                    returnValue = new GenericTextMessage(messageSystem,
                                                        MessageAnimationStyle.GlobalHint,
                                                        Constants.HintDurationSeconds, "Hold {0} to speed up.",
                                                        new string[] { "," });
                    break;

                case Hints.GunsOverheat:
                    returnValue = new GenericTextMessage(messageSystem, MessageAnimationStyle.GlobalHint, Constants.HintDurationSeconds, "Guns can overheat. Use short bursts & remember your rockets.", 0.8f);
                    break;

                case Hints.PromoteFlightSchool:
                    returnValue = new GenericTextMessage(messageSystem, MessageAnimationStyle.GlobalHint, Constants.HintDurationSeconds, "Practice the controls in Flight school mode.");
                    break;

                case Hints.DropPowerup:
                    returnValue = new GenericTextMessage(messageSystem,
                                                        MessageAnimationStyle.GlobalHint,
                                                        Constants.HintDurationSeconds, "Press {0} to drop an unwanted power-up.",
                                                        new string[] { "(" });
                    break;

                case Hints.CoopRescues:
                    returnValue = new GenericTextMessage(messageSystem, MessageAnimationStyle.GlobalHint, Constants.HintDurationSeconds, "In Co-op play, defeat a wave to rescue fallen comrades.", 0.8f);
                    break;

                default:
                    returnValue = null;
                    break;
            }

            return returnValue;
        }

    }
}
