/*
 * Purchase eligibility: not signed in, not on Xbox Live, lacking privilege, or able to buy.
 */
namespace MiGMadness
{
    public enum PlayerBuyStates
    {
        PlayerNotSignedIn,
        PlayerNotOnXboxLive,
        PlayerLacksPrivilage,
        PlayerCanBuy
    }
}
