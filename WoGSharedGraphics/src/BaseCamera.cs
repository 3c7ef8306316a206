/*
 * Holds the view matrix, projection matrix and position that the camera subclasses fill in; Pos is
 * virtual so a subclass can replace its getter and setter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WoGShared.Graphics
{
    public class BaseCamera
    {
        protected Matrix viewMatrix;
        protected Matrix projMatrix;

        protected Vector3 pos;
        public Matrix ViewMatrix{get { return viewMatrix; }}
        public Matrix ProjMatrix { get { return projMatrix; } }
        public virtual Vector3 Pos { get { return pos; } set { pos = value; } }

        public BaseCamera()
        {
            
        }
    }
}
