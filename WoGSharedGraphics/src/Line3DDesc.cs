/*
 * A plain value type describing one coloured 3D line segment from iniPos to endPos; the
 * constructor only copies its three arguments.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WoGShared.Graphics
{
    public struct Line3DDesc
    {
        public Vector3 iniPos;
        public Vector3 endPos;
        public Color color;

        public Line3DDesc(Vector3 iniPos, Vector3 endPos, Color color)
        {
            this.iniPos = iniPos;
            this.endPos = endPos;
            this.color = color;
        }
    }
}
