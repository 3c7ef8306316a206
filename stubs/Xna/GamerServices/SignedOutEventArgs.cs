// Stand-in of XNA 3.1's Microsoft.Xna.Framework.GamerServices.SignedOutEventArgs: the gamer who
// signed out.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }
}
