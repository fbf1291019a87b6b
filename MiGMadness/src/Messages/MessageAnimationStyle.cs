/*
 * Animation styles for messages: in-game player text, credits, hints, countdowns, remaining time
 * and flight-school body text.
 */
using MiGMadness.Messages;

namespace MiGMadness.Messages
{
    public enum MessageAnimationStyle
    {
        Default,
        PlayerInGame,
        CreditHeading,
        CreditName,
        CreditNameAlt,
        GlobalHint,
        Countdown,

        ResumeCountdown,

        TimeRemaining,
        FlightSchoolBody

    }
}
