// Stand-in of XNA 3.1's Microsoft.Xna.Framework.GamerServices.GamerServicesComponent: on its first
// Update one local gamer, "Player1", is signed in at PlayerIndex.One and SignedInGamer.SignedIn is
// raised for it (again for a gamer already signed in by an earlier component, as XNA raises
// SignedIn for the gamers signed in when gamer services start).
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        bool started;

        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (!started)
            {
                started = true;
                SignedInGamer.SignIn(PlayerIndex.One, "Player1");
            }
            base.Update(gameTime);
        }
    }
}
