// Stand-in of XNA 3.1's Microsoft.Xna.Framework.GamerServices.Gamer: a gamertag, and the gamers
// signed in on this machine.
namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag { get; internal set; }
    }
}
