// Stand-in of XNA 3.1's Microsoft.Xna.Framework.GamerServices.GamerPrivileges: the local gamer may
// purchase content.
namespace Microsoft.Xna.Framework.GamerServices
{
    public sealed class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }
}
