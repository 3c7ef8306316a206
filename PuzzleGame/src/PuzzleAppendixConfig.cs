/*
 * Describes the appendix on one side of a puzzle piece and turns it into ten control points in the
 * piece's image coordinates. GenerateControlPoints finds the side's two endpoints, the direction
 * along the edge, and an outward direction scaled by MaxAppendixSize. It then walks from a quarter
 * of the way along the side, out through a narrow neck to a wider head and back, ending a quarter
 * from the far end. An Inside appendix is mirrored into the piece.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PuzzleGame
{
    /// <summary>
    /// Class used to build the characteristics of an appendix of this puzzle
    /// </summary>
    public class PuzzleAppendixConfig
    {
        // configuration constants
        public const float MaxAppendixHeightProp = 0.25f;

        // configuration members
        public PuzzleAppendixType AppendixType;
        public PuzzlePieceSide Side = PuzzlePieceSide.Bottom;
        /// <summary>
        /// Fractions along the side for the outline. The neck spans 0.425 to 0.575, and the head,
        /// reached halfway out, spans the wider 0.35 to 0.65.
        /// </summary>
        public float[] Dist = new float[4];
        /// <summary>
        /// Depth of the appendix in image coordinates; half of it is spent on the neck and half on
        /// the head.
        /// </summary>
        public float MaxAppendixSize = 1;

        public PuzzleAppendixConfig() 
        {
            Dist[0] = 0.425f;
            Dist[1] = 0.35f;
            Dist[2] = 0.65f;
            Dist[3] = 0.575f;
        }

        // tomar en cuenta que aqui de deberia manejar piezas de tamano maximo mayor a altura de la pieza. (SUPONEMOS QUE NO, pues la pieza se sale de su linea.)
        public void GenerateControlPoints(PuzzlePiece piece, out List<Vector2> controlPoints)
        {
            // A NoAppendix (flat) side yields an empty list, so callers must handle no control points.
            controlPoints = new List<Vector2>();

            if (AppendixType == PuzzleAppendixType.NoAppendix)
            {
                return;
            }

            Vector2 start = Vector2.Zero;
            Vector2 end = Vector2.Zero;
            Vector2 dir = Vector2.Zero;
            Vector2 appendixDir = Vector2.Zero;

            // Top and Left edges are inset one unit inside the piece, while Bottom and Right use
            // Height - 1 or Width - 1; appendixDir always points away from the piece.
            switch (Side)
            {
                case PuzzlePieceSide.Top:
                    start = new Vector2(piece.Offset.X, piece.Offset.Y + 1);
                    end = new Vector2(piece.Offset.X + piece.ImagePos.Width - 1, piece.Offset.Y + 1);
                    dir = end - start;
                    appendixDir = new Vector2(0, -MaxAppendixSize);
                    break;
                case PuzzlePieceSide.Bottom:
                    start = new Vector2(piece.Offset.X, piece.Offset.Y + piece.ImagePos.Height - 1);
                    end = new Vector2(piece.Offset.X + piece.ImagePos.Width - 1, piece.Offset.Y + piece.ImagePos.Height - 1);
                    dir = end - start;
                    appendixDir = new Vector2(0, MaxAppendixSize);
                    break;
                case PuzzlePieceSide.Left:
                    start = new Vector2(piece.Offset.X + 1, piece.Offset.Y);
                    end = new Vector2(piece.Offset.X + 1, piece.Offset.Y + piece.ImagePos.Height - 1);
                    dir = end - start;
                    appendixDir = new Vector2(-MaxAppendixSize, 0);
                    break;
                case PuzzlePieceSide.Right:
                    start = new Vector2(piece.Offset.X + piece.ImagePos.Width - 1, piece.Offset.Y);
                    end = new Vector2(piece.Offset.X + piece.ImagePos.Width - 1, piece.Offset.Y + piece.ImagePos.Height - 1);
                    dir = end - start;
                    appendixDir = new Vector2(MaxAppendixSize, 0);
                    break;
                default:
                    break;
            }

            // Normalized before the Inside flip, so it still points outward.
            Vector2 normAppendixDir = appendixDir;
            normAppendixDir.Normalize();

            // An Inside appendix starts 2 units further out, and its bulge then points into the
            // piece.
            if (AppendixType == PuzzleAppendixType.Inside)
            {
                start += 2 * normAppendixDir;
                end += 2 * normAppendixDir;
                appendixDir =  -appendixDir;
            }

            // generate up the points
            Vector2 controlPoint = start + MaxAppendixHeightProp * dir;
            // For a Bottom side with dir (100, 0) and MaxAppendixSize 20, the points relative to
            // start are (25,0), (42.5,0), (42.5,10), (35,10), (35,20), (65,20), (65,10),
            // (57.5,10), (57.5,0) and (75,0).
            controlPoints.Add(controlPoint);            
            controlPoint = start + Dist[0] * dir;
            controlPoints.Add(controlPoint);            
            controlPoint += 0.5f * appendixDir;
            controlPoints.Add(controlPoint);            
            controlPoint += (Dist[1] - Dist[0]) * dir;
            controlPoints.Add(controlPoint);
            controlPoint += 0.5f * appendixDir;
            controlPoints.Add(controlPoint);            
            controlPoint += (Dist[2] - Dist[1]) * dir;
            controlPoints.Add(controlPoint);            
            controlPoint -= 0.5f * appendixDir;
            controlPoints.Add(controlPoint);            
            controlPoint += (Dist[3] - Dist[2]) * dir;
            controlPoints.Add(controlPoint);            
            controlPoint -= 0.5f * appendixDir;
            controlPoints.Add(controlPoint);            
            // The last point mirrors the first, a quarter of the side before end.
            controlPoint = end - MaxAppendixHeightProp * dir;
            controlPoints.Add(controlPoint);
        }
    }
}
