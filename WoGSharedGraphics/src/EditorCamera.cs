/*
 * An orthographic look-at camera whose settings are plain stored values. Changing Pos, Target,
 * Width, AspectRatio or the planes leaves ViewMatrix and ProjMatrix as they were until
 * RecalcMatrices rebuilds both. Height is not stored but derived from Width and AspectRatio.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace WoGShared.Graphics
{
    public class EditorCamera : BaseCamera
    {
        #region Members
        Vector3 target;

        float aspectRatio;
        float width;
        float nearPlane;
        float farPlane;
        #endregion
        #region Properties

        public Vector3 Target { get { return target; } set { target = value; } }
        public float AspectRatio { get { return aspectRatio; } set { aspectRatio = value; } }
        public float Width { get { return width; } set { width = value; } }
        /// <summary>
        /// Computed on each read, so it follows Width and AspectRatio; with Width 8 and the default
        /// 4/3 ratio it returns 6.
        /// </summary>
        public float Height { get { return width / aspectRatio; } }
        public float NearPlane { get { return nearPlane; } set { nearPlane = value; } }
        public float FarPlane { get { return farPlane; } set { farPlane = value; } }

        #endregion
        #region Constructors
        public EditorCamera()
        {
            aspectRatio = 4.0f / 3.0f;
            pos = new Vector3(0, 1, 1);
            target = Vector3.Zero;
            nearPlane = 1.0f;
            farPlane = 1000.0f;

            viewMatrix = Matrix.CreateLookAt(pos, target, Vector3.Up);
            projMatrix = Matrix.CreateOrthographic(width, width/aspectRatio, nearPlane, farPlane);
        }
        #endregion
        #region Methods

        /// <summary>
        /// Recalc both view and projection matrices
        /// </summary>
        public void RecalcMatrices()
        {
            Vector3 upVector = Vector3.Up;
            Vector3 dir = target - pos;
            dir.Normalize();
            // When the view direction is within about 0.0001 of straight up or down, Up would be
            // parallel to it and give CreateLookAt no usable side axis. From (0,10,0) toward the
            // origin the dot is -1, so Backward is used instead.
            if (1.0f - Math.Abs(Vector3.Dot(dir, Vector3.Up)) < 0.0001f)
            {
                upVector = Vector3.Backward;
            }
            viewMatrix = Matrix.CreateLookAt(pos, target, upVector);
            projMatrix = Matrix.CreateOrthographic(width, width / aspectRatio, nearPlane, farPlane);
        }
        #endregion
    }
}
