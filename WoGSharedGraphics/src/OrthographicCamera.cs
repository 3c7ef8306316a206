/*
 * An orthographic camera defined by a centre, a view direction, an up vector and a view size. Each
 * property setter rebuilds both matrices; Direction, Up, Width and Height skip the rebuild when
 * the value is unchanged. SetCamera changes the centre and size together with a single rebuild.
 */
using System;
using Microsoft.Xna.Framework;

namespace WoGShared.Graphics
{
    public class OrthographicCamera : BaseCamera
    {
        public Vector3 Center { get { return center; } 
                                set { center = value; RecalcMatrices(); } }
        public Vector3 Direction { get { return direction; } 
                                    set { if(direction != value) { direction = value; RecalcMatrices(); }}}
        public Vector3 Up { get { return up; } 
                            set { if (up != value) { up = value; RecalcMatrices(); } }}
        public float Width { get { return width; } set { if(width != value) { width = value; RecalcMatrices(); }}}
        public float Height { get { return height; }
                                set { if (height != value) { height = value; RecalcMatrices(); } } }

        Vector3 center = new Vector3(0,0,0);
        Vector3 direction = new Vector3(0, 0, -1);
        Vector3 up = new Vector3(0, 1, 0);
        float width = 1.0f;
        float height = 1.0f;

        
        public OrthographicCamera()
        {
            RecalcMatrices();
        }

        public void SetCamera(Vector3 center, float width, float height)
        {
            this.center = center;
            this.width = width;
            this.height = height;
            RecalcMatrices();
        }

        /// <summary>
        /// Gets the center of a camera that has its "leftUpCorner" in the given position
        /// </summary>
        /// <param name="leftUpCorner"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public Vector3 GetCenter(Vector3 leftUpCorner, float width, float height)
        {
            Vector3 center = leftUpCorner;
            // Right is direction × up. For the defaults (0,0,-1) and (0,1,0) it is (1,0,0), so a
            // corner at the origin with width 4 and height 2 gives the centre (2,-1,0).
            Vector3 right = Vector3.Cross(direction, up);
            right.Normalize();
            center += 0.5f * width * right;
            center -= 0.5f * height * up;

            return center;
        }

        protected void RecalcMatrices()
        {
            // The eye is placed 5000 units behind the centre, so with a unit direction the 0.1 to
            // 10000 depth range covers about 5000 units on each side of the centre.
            pos = center - 5000.0f * direction;
            viewMatrix = Matrix.CreateLookAt(pos, pos + direction, up);
            projMatrix = Matrix.CreateOrthographic(width, height, 0.1f, 10000.0f);
        }
    }
}
