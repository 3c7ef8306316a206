using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WoGShared.Graphics
{
    /// <summary>
    /// Top-down perspective camera that looks at the target with +Z as screen up, so X and Z map to
    /// the screen axes.
    /// </summary>
    public class WoGGameCamera : BaseCamera
    {
        Vector3 target;
        float fov;
        float aspectRatio;
        float nearPlane;
        float farPlane;

        public Vector3 Target { get { return target; } set { target = value; } }
        public float FOV { get { return fov; } set { fov = value; } }
        public float AspectRatio { get { return aspectRatio; } set { aspectRatio = value; } }
        public float NearPlane { get { return nearPlane; } set { nearPlane = value; } }
        public float FarPlane { get { return farPlane; } set { farPlane = value; } }

        public WoGGameCamera()
        {
            fov = MathHelper.ToRadians(60);
            aspectRatio = 4.0f / 3.0f;
            target = new Vector3(0, 0, 0);
            // Places the camera straight above the target, high enough to show a width of 100.
            // With 60 degrees and 4:3 that is 100 / (2 * 1.333 * 0.577), about 65.
            pos = target + (GetCameraHeightToFitWidth(100) * Vector3.Up);
            nearPlane = 1.0f;
            farPlane = 1000.0f;

            viewMatrix = Matrix.CreateLookAt(pos, target, Vector3.UnitZ);
            projMatrix = Matrix.CreatePerspectiveFieldOfView(fov, aspectRatio, nearPlane, farPlane);

        }

        /// <summary>
        /// Recalc both view and projection matrices
        /// </summary>
        public void RecalcMatrices()
        {
            // Matrices are only rebuilt here or in the other Recalc methods; setting properties
            // alone does not update them.
            viewMatrix = Matrix.CreateLookAt(pos, target, Vector3.UnitZ);
            projMatrix = Matrix.CreatePerspectiveFieldOfView(fov, aspectRatio, nearPlane, farPlane);
        }

        /// <summary>
        /// Recalc only the view matrix
        /// </summary>
        public void RecalcViewMatrix()
        {
            viewMatrix = Matrix.CreateLookAt(pos, target, Vector3.UnitZ);
        }

        public void RecalcProjectionMatrix()
        {
            projMatrix = Matrix.CreatePerspectiveFieldOfView(fov, aspectRatio, nearPlane, farPlane);
        }

        /// <summary>
        /// Returns the height needed for the camera to fit a given width considering our FOV and aspect ratio
        /// </summary>
        /// <param name="widthToFix"></param>
        /// <returns></returns>
        public float GetCameraHeightToFitWidth(float widthToFix)
        {
            // Solves width = 2 * aspect * height * tan(fov/2) for height. This assumes the camera
            // looks straight down.
            return (float)(widthToFix / (2 * aspectRatio * Math.Tan(fov / 2)));
        }

        /// <summary>
        /// Gets the camera min and max pos (x & Z) at the elevation of the target.
        /// </summary>
        /// <param name="minPos"></param>
        /// <param name="maxPos"></param>
        public void GetCameraWindowAtTargetHeight(out Vector2 minPos, out Vector2 maxPos)
        {
            // Assumes the camera looks straight down; the window is centred on pos X and Z, not on
            // the target.
            float heightView = pos.Y - target.Y;
            float halfHeight = (float)(heightView * Math.Tan(fov / 2));
            float halfWidth = aspectRatio * halfHeight;
            minPos = new Vector2(pos.X - halfWidth, pos.Z - halfHeight);
            maxPos = new Vector2(pos.X + halfWidth, pos.Z + halfHeight);
        }

        /// <summary>
        /// Gets the camera min and max pos (x & Z) at the given height.
        /// </summary>
        /// <param name="height"></param>
        /// <param name="minPos"></param>
        /// <param name="maxPos"></param>
        public void GetCameraWindowAtHeight(float height, out Vector2 minPos, out Vector2 maxPos)
        {
            float heightView = pos.Y - height;
            float halfHeight = (float)(heightView * Math.Tan(fov / 2));
            float halfWidth = aspectRatio * halfHeight;
            minPos = new Vector2(pos.X - halfWidth, pos.Z - halfHeight);
            maxPos = new Vector2(pos.X + halfWidth, pos.Z + halfHeight);
        }

    }
}
