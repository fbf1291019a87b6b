/*
 * A lobby player's state: inactive, customizing or ready.
 */
namespace MiGMadness.Screens
{
    public enum LobbyPlayerState
    {
        Inactive,
        Customize,
        Ready
    }
}
