/*
 * Names gameplay hints, from earning rockets to co-op rescues, placed between the BEGIN and END
 * markers.
 */
namespace MiGMadness
{
    public enum Hints
    {
        BEGIN,

        EarnRockets,
        ControlToSteer,
        ControlToFireGuns,
        ControlToFireRockets,
        ControlToSpeedUp,
        GunsOverheat,
        PromoteFlightSchool,
        DropPowerup,
        CoopRescues,

        END
    }
}
