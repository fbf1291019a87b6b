/*
 * Lifecycle of a screen: transitioning on, active, transitioning off and hidden.
 */
namespace MiGMadness.GameStateManagement
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden
    }
}
