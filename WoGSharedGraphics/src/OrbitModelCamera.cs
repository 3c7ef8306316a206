/*
 * A perspective camera that orbits a focus point. Its position is never set directly but is
 * computed from yaw, pitch and distance around the focus. Every property setter and every Orbit
 * call stores the new value and then rebuilds both matrices through RecalcMatrices, so ViewMatrix
 * and ProjMatrix stay current.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WoGShared.Graphics
{
    public class OrbitModelCamera : BaseCamera
    {
        #region Members
        Vector3 focus = Vector3.Zero;

        /// <summary>
        /// The default orbit radius; with yaw and pitch at zero, the default constructor places the
        /// camera at (0,0,20) relative to the focus.
        /// </summary>
        float distance = 20.0f;
        float yaw;
        float pitch;
        float fov = MathUtils.PI / 3.0f;
        float aspectRatio = 4.0f / 3.0f;
        float nearPlane = 1.0f;
        float farPlane = 1000.0f;
        #endregion

        #region Properties
        public Vector3 Focus
        {
            get
            {
                return focus;
            }
            set
            {
                focus = value;
                RecalcMatrices();
            }
        }

        public float Yaw {
            get
            {
                return yaw;
            }
            set
            {
                yaw = value;
                RecalcMatrices();
            }
        }
        public float Pitch
        {
            get
            {
                return pitch;
            }
            set
            {
                pitch = value;
                RecalcMatrices();
            }
        }
        /// <summary>
        /// Negative distances are stored as their absolute value, so -5 behaves like 5.
        /// </summary>
        public float Distance { get { return distance; } set { distance = Math.Abs(value); RecalcMatrices(); } }
        public float FOV { get { return fov; } set { fov = value; RecalcMatrices(); } }
        public float AspectRatio { get { return aspectRatio; } set { aspectRatio = value; RecalcMatrices(); } }
        public float NearPlane { get { return nearPlane; } set { nearPlane = value; RecalcMatrices(); } }
        public float FarPlane { get { return farPlane; } set { farPlane = value; RecalcMatrices(); } }
        /// <summary>
        /// Assignments are ignored; the position comes only from focus, yaw, pitch and distance in
        /// RecalcMatrices.
        /// </summary>
        public override Vector3 Pos { get { return pos; } set { } }
        #endregion
        #region Constructors
        public OrbitModelCamera()
        {
            RecalcMatrices();
        }
        public OrbitModelCamera(float iniDist, float iniYaw, float iniPitch, Vector3 focus)
        {
            // Stored as given, without the Math.Abs that the Distance setter applies.
            distance = iniDist;
            yaw = iniYaw;
            pitch = iniPitch;
            this.focus = focus;

            RecalcMatrices();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Makes the camera orbit around the focus point. Adds the two quantities provided to yaw and pitch (in rad) and keeps the result between 0 and PI*2
        /// </summary>
        /// <param name="incYaw"></param>
        /// <param name="incPitch"></param>
        public void Orbit(float incYaw, float incPitch)
        {
            // Each angle is wrapped by at most one whole turn per call: yaw 6.0 plus 0.5 gives
            // 6.5, which is above 2π (about 6.283), so about 0.217 is kept.
            yaw += incYaw;
            if (yaw > MathUtils.TwoPI)
            {
                yaw -= MathUtils.TwoPI;
            }
            else if (yaw < -MathUtils.TwoPI)
            {
                yaw += MathUtils.TwoPI;
            }

            pitch += incPitch;
            // Pitch is wrapped by a whole turn, like yaw, so the orientation does not change.
            if (pitch > MathUtils.TwoPI)
            {
                pitch -= MathUtils.TwoPI;
            }
            else if (pitch < -MathUtils.TwoPI)
            {
                pitch += MathUtils.TwoPI;
            }

            RecalcMatrices();
        }

        protected void RecalcMatrices()
        {
            // Rotating by yaw and pitch and taking the Backward row gives the unit offset
            // direction from the focus; at yaw and pitch 0 that is (0,0,1).
            Matrix view = Matrix.CreateFromYawPitchRoll(yaw, pitch, 0);
            // The position is computed around the origin and then moved to the focus, which is the
            // orbit centre.
            pos = focus + view.Backward * distance;
            Vector3 up;
            // When the camera lies almost straight above or below the focus, the squared
            // horizontal offset is under 0.00001 and UnitY would be parallel to the view
            // direction, so UnitZ serves as up. At pitch π/2 this holds for any yaw.
            if ((pos.X - focus.X) * (pos.X - focus.X) + (pos.Z - focus.Z) * (pos.Z - focus.Z) < 0.00001f)
            {
                up = Vector3.UnitZ;
            }
            else
            {
                up = Vector3.UnitY;
            }
            viewMatrix = Matrix.CreateLookAt(pos, focus, up);
            projMatrix = Matrix.CreatePerspectiveFieldOfView(fov, aspectRatio, nearPlane, farPlane);
        }
        #endregion
    }
}
