/*
 * A plain value type for a piece of 2D text at a screen position with a colour; the two-argument
 * constructor uses white as the colour.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WoGShared.Graphics
{
    public struct PosText2DDesc
    {
        public Vector2 pos;
        public string str;
        public Color color;

        public PosText2DDesc(Vector2 pos, string str, Color color)
        {
            this.pos = pos;
            this.str = str;
            this.color = color;
        }
        public PosText2DDesc(Vector2 pos, string str)
        {
            this.pos = pos;
            this.str = str;
            this.color = Color.White;
        }
    }
}
