// Stand-in for Microsoft.Xna.Framework.GamerServices (Xbox LIVE profiles, sign-in and the
// Marketplace), which MonoGame does not have. Sign-in and the Marketplace are not rebuilt: nobody
// is ever signed in, and the Marketplace sells nothing, so the game stays a trial. Only a test's own
// call (through InternalsVisibleTo) can set the full game.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        private static readonly SignedInGamerCollection _signedInGamers = new SignedInGamerCollection();

        public Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public string Gamertag { get; private set; }

        /// <summary>
        /// The profiles signed in on this machine; with no sign-in service it stays empty.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return _signedInGamers; }
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; }
    }

    public class FriendGamer : Gamer
    {
        public FriendGamer(string gamertag)
            : base(gamertag)
        {
        }
    }

    public class FriendCollection : ReadOnlyCollection<FriendGamer>
    {
        public FriendCollection(IList<FriendGamer> friends)
            : base(friends)
        {
        }
    }

    public class SignedInGamer : Gamer
    {
        private readonly List<FriendGamer> _friends = new List<FriendGamer>();

        public SignedInGamer(string gamertag, PlayerIndex playerIndex)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public bool IsSignedInToLive { get; }

        public GamerPrivileges Privileges { get; private set; }

        public FriendCollection GetFriends()
        {
            return new FriendCollection(_friends.ToArray());
        }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }

        /// <summary>
        /// The gamer signed in on that controller, or null when nobody is.
        /// </summary>
        public SignedInGamer this[PlayerIndex playerIndex]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == playerIndex)
                    {
                        return gamer;
                    }
                }
                return null;
            }
        }
    }

    public static class Guide
    {
        static Guide()
        {
            IsTrialMode = true;
        }

        /// <summary>
        /// True until a purchase is made, and no purchase can be made here.
        /// </summary>
        public static bool IsTrialMode { get; internal set; }

        /// <summary>
        /// There is no sign-in service, so the request ends with nobody signed in.
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        /// <summary>
        /// There is no Marketplace, so nothing is bought and the game stays a trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
