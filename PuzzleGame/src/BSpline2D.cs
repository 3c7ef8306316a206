/*
 * Samples a clamped uniform cubic B-spline through a list of 2D control points. GeneratePoints
 * walks Count + 1 segments and weights four consecutive control points for each sample.
 * ControlPoint clamps out-of-range indices to the first or last point, so the curve starts on the
 * first control point and ends on the last.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PuzzleGame
{
    /// <summary>
    /// A bspline of 3rd degree in a 2D space
    /// </summary>
    public class BSpline2D
    {
        public const int SplineDegree = 3;

        private List<Vector2> controlPoints;
        private List<float> intervalPoints;

        public BSpline2D(List<Vector2> controlPoints)
        {
            this.controlPoints = controlPoints;

            intervalPoints = new List<float>();
            for (int i = 0; i < controlPoints.Count; i++)
            {
                intervalPoints.Add(((float)i) / (controlPoints.Count - 1));
            }
        }

        /// <summary>
        /// Returns (Count + 1) * nLod + 1 points: 10 control points with nLod 4 give 45. At least
        /// one control point is required, since both ends of the curve index into the list.
        /// </summary>
        public void GeneratePoints(int nLod, out List<Vector2> points)
        {
            int numSplines = controlPoints.Count + 1;

            points = new List<Vector2>();

            // Starting at -3 makes the first segment use indices -3..0, which all clamp to the
            // first point; at t = 0 the weights 1/6, 4/6, 1/6 and 0 then sum to exactly that
            // point.
            int controlPointIndex = -3;
            for (int i = 0; i < numSplines; i++)
            {
                for (int j = 0; j < nLod; j++)
                {
                    // t covers [0, 1), so neighbouring segments don't repeat their shared joint;
                    // the final point is appended after the loop instead.
                    float t = ((float)j) / nLod;
                    float oneMinusT = 1 - t;
                    float c0 = oneMinusT * oneMinusT * oneMinusT / 6;
                    float c1 = (3 * t * t * t - 6 * t * t + 4) / 6;
                    float c2 = (-3 * t * t * t + 3 * t * t + 3 * t + 1) / 6;
                    float c3 = t * t * t / 6;

                    Vector2 v = 
                        c0 * ControlPoint(controlPointIndex) +
                        c1 * ControlPoint(controlPointIndex + 1) +
                        c2 * ControlPoint(controlPointIndex + 2) +
                        c3 * ControlPoint(controlPointIndex + 3);

                    points.Add(v);
                }

                controlPointIndex++;
            }

            points.Add(controlPoints[controlPoints.Count-1]);
        }


        /// <summary>
        /// Clamping repeats the end points rather than reading outside the list.
        /// </summary>
        private Vector2 ControlPoint(int i)
        {
            if (i < 0)
            {
                return controlPoints[0];
            }
            else if (i >= controlPoints.Count)
            {
                return controlPoints[controlPoints.Count - 1];
            }

            return controlPoints[i];
        }
    }
}
