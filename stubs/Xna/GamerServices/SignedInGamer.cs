// Stand-in of XNA 3.1's Microsoft.Xna.Framework.GamerServices.SignedInGamer: a local gamer at a
// PlayerIndex, allowed to buy content, and the static SignedIn and SignedOut events.
// GamerServicesComponent signs the gamer in; nothing signs out.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class SignedInGamer : Gamer
    {
        readonly GamerPrivileges privileges = new GamerPrivileges();

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public GamerPrivileges Privileges
        {
            get { return privileges; }
        }

        public static event EventHandler<SignedInEventArgs> SignedIn;

#pragma warning disable 67 // raised by nothing: the stand-in never signs a gamer out
        public static event EventHandler<SignedOutEventArgs> SignedOut;
#pragma warning restore 67

        internal static void SignIn(PlayerIndex playerIndex, string gamertag)
        {
            SignedInGamer gamer = SignedInGamers[playerIndex];
            if (gamer == null)
            {
                gamer = new SignedInGamer(gamertag, playerIndex);
                SignedInGamers.Add(gamer);
            }
            if (SignedIn != null)
                SignedIn(null, new SignedInEventArgs(gamer));
        }
    }
}
