/*
 * A plain value type describing one coloured triangle by its three corners; the constructor only
 * copies its arguments into the public fields.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WoGShared.Graphics
{
    public struct TriangleDesc
    {
        public Vector3 p0;
        public Vector3 p1;
        public Vector3 p2;
        public Color color;

        public TriangleDesc(Vector3 p0, Vector3 p1, Vector3 p2, Color color)
        {
            this.p0 = p0;
            this.p1 = p1;
            this.p2 = p2;
            this.color = color;
        }
    }
}
