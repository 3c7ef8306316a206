using System;
using Microsoft.Xna.Framework;

namespace WoGShared.Graphics
{
    public class MathUtils
    {
        public static float PI = (float)Math.PI;
        public static float TwoPI = 2 * PI;
        public static float PIOver2 = 0.5f * PI;

        /// <summary>
        /// Unit vector implied by the provided axis
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        public static Vector3 GetVectorFromAxis(EAxis axis)
        {
            // Any value other than X, Y or Z yields the zero vector rather than throwing.
            switch (axis)
            {
                case EAxis.X: return new Vector3(1, 0, 0);
                case EAxis.Y: return new Vector3(0, 1, 0);
                case EAxis.Z: return new Vector3(0, 0, 1);
                default: return new Vector3(0, 0, 0);
            }
        }
        /// <summary>
        /// Returns the u and v unit vector for the given axis normal face
        /// </summary>
        /// <param name="normal"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        public static void GetUAndVForAxisNormal(EAxis normal, out Vector3 u, out Vector3 v)
        {
            // The u and v vectors span the face perpendicular to the given axis; an unknown axis
            // sets both to zero so the out parameters are always assigned.
            switch (normal)
            {
                case EAxis.X:
                {
                    u = new Vector3(0, 0, 1);
                    v = new Vector3(0, 1, 0);
                } break;

                case EAxis.Y:
                {
                    u = new Vector3(1, 0, 0);
                    v = new Vector3(0, 0, 1);
                } break;

                case EAxis.Z:
                {
                    u = new Vector3(1, 0, 0);
                    v = new Vector3(0, 1, 0);
                } break;

                default:
                {
                    u = new Vector3(0,0,0);
                    v = new Vector3(0,0,0);
                } break;
            }
        }

        public static float Deg2Rad(float angleInDeg)
        {
            return angleInDeg * (MathUtils.PI / 180.0f);
        }

        /// <summary>
        /// The parameter is an angle in radians; for example PI gives 180.
        /// </summary>
        public static float Rad2Deg(float angleInRad)
        {
            return angleInRad * (180.0f / MathUtils.PI);
        }
    }
}
