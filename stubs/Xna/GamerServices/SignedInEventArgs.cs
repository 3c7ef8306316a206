// Stand-in of XNA 3.1's Microsoft.Xna.Framework.GamerServices.SignedInEventArgs: the gamer who
// signed in.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class SignedInEventArgs : EventArgs
    {
        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }
}
