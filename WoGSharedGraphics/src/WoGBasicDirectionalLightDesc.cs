/*
 * A value type holding a directional light's on flag, direction and colour; a default instance is
 * inactive. WoGWater.SetLighting normalizes a copy of the direction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace WoGShared.Graphics
{
    public struct WoGBasicDirectionalLightDesc
    {
        bool active;
        Vector3 direction;
        Microsoft.Xna.Framework.Graphics.Color color;

        public bool Active { get { return active; } set { active = value; } }
        public Vector3 Direction { get { return direction; } set { direction = value; } }
        public Microsoft.Xna.Framework.Graphics.Color Color { get { return color; } set { color = value; } }
    }
}
