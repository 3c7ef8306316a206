/*
 * Cuts one jigsaw piece out of the puzzle's background picture and draws it. The constructor
 * builds a texture with a 64-pixel transparent margin around the cut rectangle. It adds or cuts
 * spline-shaped appendices in that margin, clears the corners, shades the edges, and derives a
 * blurred shadow from the result. The two Render methods and RenderShadow map that texture to the
 * screen through the puzzle's ImageScale, the piece's position and its quarter-turn orientation.
 * IsPosInPiece and IsRightPlace hit-test the piece on screen, for grabbing it and for checking
 * that it lies where it was cut from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GUI2D;

namespace PuzzleGame
{
    public class PuzzlePiece
    {
        // Graphical data
        private Puzzle puzzle;
        /// <summary>
        /// Holds the cut picture plus the margin; it is built once in the constructor and disposed
        /// by UnloadResources.
        /// </summary>
        private Texture2D pieceImage;
        /// <summary>
        /// Rectangle in background-image pixels that this piece was cut from; its size is the piece
        /// without the margin, and its position is the target that IsRightPlace checks.
        /// </summary>
        private Rectangle imagePos;
        /// <summary>
        /// Texture size including the margin on both sides; the Render methods use half of it, in
        /// texture pixels, as the rotation origin.
        /// </summary>
        private Size realSize;

        // State
        private Point currPos;
        private Point safePos;
        // Graphical offset from originalPos and actual size
        private Point offset;
        // Angle of currPos
        private int orientation;
        /// <summary>
        /// When set, IsPosInPiece never reports a hit, so the piece cannot be picked up.
        /// </summary>
        private bool isFixed = false;

        /// <summary>
        /// Black texture whose alpha is a 3x3-averaged copy of the piece's alpha, the same size as
        /// pieceImage.
        /// </summary>
        private Texture2D shadowTexture;

        public Puzzle Puzzle
        {
            get { return puzzle; }
        }

        public Texture2D PieceImage
        {
            get { return pieceImage; }
        }

        public Rectangle ImagePos
        {
            get { return imagePos; }
            internal set { imagePos = value; }
        }

        public Point Offset
        {
            get { return offset; }
        }

        public Point CurrPos
        {
            get { return currPos; }
            set
            {
                currPos = value;
            }
        }

        public Point SafePos
        {
            get { return safePos; }
            set { safePos = value; }
        }

        public int Orientation
        {
            get { return orientation; }
            set 
            {
                // Wraps into 0..359 and then rounds down to a multiple of 90, e.g. -100 becomes
                // 260 and then 180.
                int angle = value;

                while (angle < 0)
                    angle += 360;
                while (angle >= 360)
                    angle -= 360;

                angle -= angle % 90;
                orientation = angle;
            }
        }

        public bool IsFixed
        {
            set { isFixed = value; }
            get { return isFixed; }
        }

        public int Width
        {
            // On-screen size of the picture part without the margin, e.g. ImageScale.X 0.5 and a
            // 100-pixel-wide rect give 50.
            get { return (int)Math.Round(puzzle.ImageScale.X * imagePos.Width); }
        }

        public int Height
        {
            get { return (int)Math.Round(puzzle.ImageScale.Y * imagePos.Height); }
        }

        public Texture2D ShadowTexture
        {
            get { return shadowTexture; }
        }

        /// <summary>
        /// The puzzle must be set before CreatePieceTexture, because the texture build reads its
        /// background image and graphics device.
        /// </summary>
        public PuzzlePiece(Color[] colorData, Rectangle imagePieceRect,
            PuzzleAppendixConfig[] appendicesConfig, Puzzle puzzle)
        {
            this.puzzle = puzzle;
            imagePos = imagePieceRect;
            // A 64-pixel margin on each side leaves room for appendices drawn outside the cut
            // rectangle.
            offset = new Point(64,64);
            CreatePieceTexture(colorData, imagePieceRect, appendicesConfig);
            // Size of the texture including the margin, e.g. a 100x80 rect gives 228x208.
            realSize = new Size(imagePos.Width + 2 * offset.X,
                        imagePos.Height + 2 * offset.Y);
        }

        /// <summary>
        /// Disposes the piece and shadow textures made for this piece and drops the references.
        /// </summary>
        public void UnloadResources()
        {
            // After this the piece holds no puzzle or textures, so it must not be rendered or
            // hit-tested again.
            puzzle = null;
            pieceImage.Dispose();
            pieceImage = null;
            shadowTexture.Dispose();
            shadowTexture = null;
        }

        public void Render(SpriteBatch spriteBatch, Color mask)
        {
            int newX, newY;
            // Rounds up so the drawn size is never smaller than the exact scaled size.
            int width = (int)Math.Ceiling(puzzle.ImageScale.X * realSize.Width);
            int height = (int)Math.Ceiling(puzzle.ImageScale.Y * realSize.Height);

            // Unrotated, currPos is the top-left of the picture area, so the scaled margin is
            // subtracted. Rotated, the sprite turns about its texture centre, so the destination
            // point moves to where that centre falls. E.g. scale 1, margin 64, realSize 228x208
            // and currPos (100,100) give (36,36) unrotated and (150,140) rotated, which keeps the
            // same centre.
            if (orientation != 0)
            {
                newX = (int)Math.Round(currPos.X - puzzle.ImageScale.X * offset.X + 0.5f * puzzle.ImageScale.X * realSize.Width);
                newY = (int)Math.Round(currPos.Y - puzzle.ImageScale.Y * offset.Y + 0.5f * puzzle.ImageScale.Y * realSize.Height);
            }
            else
            {
                newX = (int)Math.Round(currPos.X - puzzle.ImageScale.X * offset.X);
                newY = (int)Math.Round(currPos.Y - puzzle.ImageScale.Y * offset.Y);
            }
            // Integer division counts whole quarter turns, so an orientation that is not a
            // multiple of 90 draws at the quarter turn below it, e.g. 135 draws as 90.
            float angle = (orientation / 90) * MathHelper.PiOver2;
            Rectangle destinationRect = new Rectangle(newX, newY, width, height);
            // orientation stays within 0..359, so this test matches the != 0 test above.
            if (orientation > 0)
            {
                // The origin is in texture pixels, so it is half of realSize rather than of the
                // scaled size.
                spriteBatch.Draw(pieceImage, destinationRect,
                    null, mask, angle,
                    new Vector2((float)realSize.Width / 2.0f, (float)realSize.Height / 2.0f),
                    SpriteEffects.None, 0.0f);
            }
            else
            {
                spriteBatch.Draw(pieceImage, destinationRect, mask);
            }
        }

        public void Render(SpriteBatch spriteBatch, Color mask, float scale)
        {
            int newX, newY;
            int width = (int)Math.Ceiling(puzzle.ImageScale.X * realSize.Width);
            int height = (int)Math.Ceiling(puzzle.ImageScale.Y * realSize.Height);
            int scaledWidth = (int)(width * scale);
            int scaledHeight = (int)(height * scale);
            // The rotated draw already puts the texture centre at the destination point, so
            // scaling the rectangle alone keeps that centre fixed.
            if (orientation != 0)
            {
                newX = (int)Math.Round(currPos.X - puzzle.ImageScale.X * offset.X + 0.5f * puzzle.ImageScale.X * realSize.Width);
                newY = (int)Math.Round(currPos.Y - puzzle.ImageScale.Y * offset.Y + 0.5f * puzzle.ImageScale.Y * realSize.Height);
            }
            else
            {
                // Unrotated, the rectangle is shifted by half its size change so it scales about
                // the piece's centre, e.g. width 228 at scale 0.5 gives 114 and a shift of 57.
                int diffX = (width - scaledWidth)/2;
                int diffY = (height - scaledHeight)/2;
                newX = (int)Math.Round(currPos.X - puzzle.ImageScale.X * offset.X) + diffX;
                newY = (int)Math.Round(currPos.Y - puzzle.ImageScale.Y * offset.Y) + diffY;
            }
            float angle = (orientation / 90) * MathHelper.PiOver2;
            Rectangle destinationRect = new Rectangle(newX, newY, scaledWidth, scaledHeight);
            if (orientation > 0)
            {
                spriteBatch.Draw(pieceImage, destinationRect,
                    null, mask, angle,
                    new Vector2((float)realSize.Width / 2.0f, (float)realSize.Height / 2.0f),
                    SpriteEffects.None, 0.0f);
            }
            else
            {
                spriteBatch.Draw(pieceImage, destinationRect, mask);
            }
        }

        /// <summary>
        /// Uses the same placement as the unscaled Render but draws shadowTexture, which already
        /// sits one pixel lower than the piece inside its texture.
        /// </summary>
        public void RenderShadow(SpriteBatch spriteBatch, Color mask)
        {
            int newX, newY;
            int width = (int)Math.Ceiling(puzzle.ImageScale.X * realSize.Width);
            int height = (int)Math.Ceiling(puzzle.ImageScale.Y * realSize.Height);

            if (orientation != 0)
            {
                newX = (int)Math.Round(currPos.X - puzzle.ImageScale.X * offset.X + 0.5f * puzzle.ImageScale.X * realSize.Width);
                newY = (int)Math.Round(currPos.Y - puzzle.ImageScale.Y * offset.Y + 0.5f * puzzle.ImageScale.Y * realSize.Height);
            }
            else
            {
                newX = (int)Math.Round(currPos.X - puzzle.ImageScale.X * offset.X);
                newY = (int)Math.Round(currPos.Y - puzzle.ImageScale.Y * offset.Y);
            }
            float angle = (orientation / 90) * MathHelper.PiOver2;
            Rectangle destinationRect = new Rectangle(newX, newY, width, height);
            if (orientation > 0)
            {
                spriteBatch.Draw(shadowTexture, destinationRect,
                    null, mask, angle,
                    new Vector2((float)realSize.Width / 2.0f, (float)realSize.Height / 2.0f),
                    SpriteEffects.None, 0.0f);
            }
            else
            {
                spriteBatch.Draw(shadowTexture, destinationRect, mask);
            }
        }

        public bool IsRightPlace(Point pt)
        {
            // A rotated piece never counts as placed.
            if (orientation != 0)
                return false;
            // Converts the point to puzzle-relative coordinates and compares it with the scaled
            // cut position, allowing a total x plus y distance of 2. E.g. ImageScale 0.5,
            // PuzzlePos (10,20) and imagePos at (200,100) expect (110,70), and (111,71) still
            // passes.
            Point transformedPt = new Point(pt.X - puzzle.PuzzlePos.X, pt.Y - puzzle.PuzzlePos.Y);

            float diff = Math.Abs(transformedPt.X - puzzle.ImageScale.X * imagePos.X);
            diff += Math.Abs(transformedPt.Y - puzzle.ImageScale.Y * imagePos.Y);

            return diff <= 2.0f;
        }

        public bool IsPosInPiece(Point pt, ref Point offsetPt)
        {
            // Fixed pieces can never be grabbed.
            if (isFixed)
                return false;

            // At 0 and 180 degrees the picture area covers the same box, edges included; offsetPt
            // is the point relative to currPos and stays unchanged on a miss.
            if (orientation == 0 || orientation == 180)
            {
                int pieceWidth = Width;
                int pieceHeight = Height;

                int offsetX = pt.X - currPos.X;
                int offsetY = pt.Y - currPos.Y;

                bool res = offsetX >= 0 && offsetY >= 0 &&
                       offsetX <= pieceWidth && offsetY <= pieceHeight;

                if (res)
                    offsetPt = new Point(offsetX, offsetY);

                return res;
            }
            else
            {
                // Any other orientation is tested around the centre of the unrotated picture area.
                // Half-height is compared along x and half-width along y, because a quarter turn
                // swaps the extents. E.g. a scaled 100x60 area hits when |dx| < 30 and |dy| < 50,
                // with edges excluded.
                int offsetX = (int)((float)pt.X - (float)currPos.X - 0.5f * puzzle.ImageScale.X * imagePos.Width);
                int offsetY = (int)((float)pt.Y - (float)currPos.Y - 0.5f * puzzle.ImageScale.Y * imagePos.Height);
                int pieceWidth = (int)(0.5f * puzzle.ImageScale.X * imagePos.Width);
                int pieceHeight = (int)(0.5f * puzzle.ImageScale.Y * imagePos.Height);

                bool res = Math.Abs(offsetX) < pieceHeight && Math.Abs(offsetY) < pieceWidth;

                // offsetPt is still measured from currPos, not from the centre.
                if (res)
                    offsetPt = new Point(pt.X - currPos.X, pt.Y - currPos.Y);

                return res;
            }
        }

        public void RotatePiece(int incAngle)
        {
            // Adds the step and wraps into 0..359 without rounding to 90, unlike the Orientation
            // setter; e.g. 270 plus 90 gives 0.
            orientation += incAngle;
            while (orientation < 0)
                orientation += 360;
            while (orientation >= 360)
                orientation -= 360;
        }

        protected void CreatePieceTexture(Color[] colorData,
            Rectangle rect, PuzzleAppendixConfig[] appendicesConfig)
        {
            // Margin in texture pixels, which are picture pixels: the unscaled offset, as realSize
            // and the fill use. Render scales the whole texture with ImageScale.
            int offX = offset.X;
            int offY = offset.Y;

            int width = rect.Width + 2 * offX;
            int height = rect.Height + 2 * offY;

            // Starts fully transparent, so the margin stays empty until an appendix fills part of
            // it.
            Color[] data = new Color[width * height];
            for (int i = 0; i < data.Length; i++)
                data[i] = new Color(0, 0, 0, 0);

            // colorData is read with the background image's width as row stride, so it must hold
            // the whole background image; srcDiff is the index of the rect's top-left pixel.
            int srcDiff = rect.Y * puzzle.BackgroundImage.Width + rect.X;

            for (int i = 0; i < rect.Height; i++)
            {
                for (int j = 0; j < rect.Width; j++)
                {
                    // Copies the cut rect row by row, shifted by the margin.
                    int dstIndex = (i + offY) * width + j + offX;
                    int srcIndex = srcDiff + i * puzzle.BackgroundImage.Width + j;

                    data[dstIndex] = colorData[srcIndex];
                }
            }

            // Generate blob
            foreach (PuzzleAppendixConfig appendixConfig in appendicesConfig)
            {
                GenerateAppendix(colorData,
                    puzzle.BackgroundImage.Width, puzzle.BackgroundImage.Height,
                    data, width, height, appendixConfig);
            }

            // Clears a 63x63 square in each texture corner; these squares lie inside the 64-pixel
            // margin, so no pixel of the copied rect is cleared, only what appendices put there.
            int border = 63;
            {
                // Clear corners
                for (int i = 0; i < border; i++)
                {
                    for (int j = 0; j < border; j++)
                    {
                        int topLeftIndex = i * width + j;
                        int topRightIndex = i * width + (width - j - 1);
                        int bottomLeftIndex = (height - i - 1) * width + j;
                        int bottomRightIndex = (height - i - 1) * width + (width - j - 1);

                        data[topLeftIndex] = new Color(0, 0, 0, 0);
                        data[topRightIndex] = new Color(0, 0, 0, 0);
                        data[bottomLeftIndex] = new Color(0, 0, 0, 0);
                        data[bottomRightIndex] = new Color(0, 0, 0, 0);
                    }
                }
            }

            {
                // Make a lighting effect
                for (int i = 1; i < height - 1; i++)
                {
                    // Skips the outer one-pixel frame so that all four neighbours exist.
                    for (int j = 1; j < width - 1; j++)
                    {
                        int index = i * width + j;

                        if (data[index].A == 0)
                            continue;

                        int leftIndex = i * width + j - 1;
                        int rightIndex = i * width + j + 1;
                        int topIndex = (i - 1) * width + j;
                        int bottomIndex = (i + 1) * width + j;

                        // A pixel with a transparent left or top neighbour is brightened by half,
                        // and one with a transparent right or bottom neighbour is halved; both can
                        // apply, brightening first. The new colour is built from RGB only and so
                        // is opaque. Because the tests only check whether alpha is zero, editing
                        // in place does not change the results for later pixels.
                        if (data[leftIndex].A == 0 || data[topIndex].A == 0)
                            data[index] = new Color(data[index].ToVector3() * 1.5f);

                        if (data[rightIndex].A == 0 || data[bottomIndex].A == 0)
                            data[index] = new Color(data[index].ToVector3() * 0.5f);
                    }
                }
            }

            {
                // Generate texture
                pieceImage = new Texture2D(puzzle.SetupInfo.Game.GraphicsDevice, width, height, 1,
                    TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
                pieceImage.SetData<Color>(data);
                // The shadow is taken from the finished buffer, so it follows the appendices, the
                // cleared corners and the shaded edges.
                GenerateShadowTexture(data, width, height, offX, offY);
            }
        }

        protected void GenerateAppendix(Color[] imageData, int imageWidth, int imageHeight,
            Color[] data, int width, int height, PuzzleAppendixConfig appendixConfig)
        {
            List<Vector2> controlPoints;
            // Control points are in pixels of this piece's buffer; with none, nothing is drawn or
            // filled.
            appendixConfig.GenerateControlPoints(this, out controlPoints);
            if (controlPoints.Count == 0)
                return;
            // The curve through the control points is sampled into a polyline, and each segment is
            // rasterized by DrawMarkLine. For an Outside appendix this paints an opaque outline
            // into the transparent margin; for an Inside one it cuts a transparent outline into
            // the picture.
            BSpline2D spline = new BSpline2D(controlPoints);
            List<Vector2> points;
            spline.GeneratePoints(5, out points);

            // Mark circumference of the appendix
            for (int i = 1; i < points.Count; i++)
                DrawMarkLine(data, width, height, points[i - 1], points[i],
                    appendixConfig.AppendixType == PuzzleAppendixType.Outside);

            // Fill the 'blob'            
            // Iterate over control points, searching for min and max x and y
            Vector2 minVec = controlPoints[0];
            // The fill is limited to the bounding box of the control points.
            Vector2 maxVec = controlPoints[0];
            foreach (Vector2 vec in controlPoints)
            {
                minVec.X = Math.Min(minVec.X, vec.X);
                minVec.Y = Math.Min(minVec.Y, vec.Y);
                maxVec.X = Math.Max(maxVec.X, vec.X);
                maxVec.Y = Math.Max(maxVec.Y, vec.Y);
            }

            Point minPt = new Point((int)Math.Round(minVec.X), (int)Math.Round(minVec.Y));
            Point maxPt = new Point((int)Math.Round(maxVec.X), (int)Math.Round(maxVec.Y));

            // Inside appendices are emptied and Outside ones are filled with picture pixels.
            FillAppendix(imageData, imageWidth, imageHeight, data, width, height,
                minPt, maxPt, appendixConfig.AppendixType == PuzzleAppendixType.Inside);
        }

        private void DrawMarkLine(Color[] data, int width, int height, Vector2 p0, Vector2 p1, bool outsidePart)
        {
            Color color = Color.Red;
            // minPt and maxPt are simply the rounded start and end points.
            Point minPt = new Point((int)Math.Round(p0.X), (int)Math.Round(p0.Y));
            Point maxPt = new Point((int)Math.Round(p1.X), (int)Math.Round(p1.Y));

            Vector2 diffVec = p1 - p0;
            // A segment shorter than 0.01 pixels marks only its end point.
            if (diffVec.LengthSquared() < 0.0001f)
            {
                MarkPoint(data, width, height, maxPt, outsidePart, Color.Yellow);
                return;
            }
            // Steps one pixel at a time along the axis the segment covers more of, computing the
            // other coordinate from the line equation. This leaves no gaps and never divides by a
            // small value. E.g. (0,0) to (2,5) steps y from 0 to 4 with x = 0.4y rounded to
            // 0,0,1,1,2, then marks (2,5).
            if (Math.Abs(diffVec.Y) > Math.Abs(diffVec.X))
            {
                // Iterate along Y axis
                float a = diffVec.X / diffVec.Y;
                float b = p0.X - diffVec.X / diffVec.Y * p0.Y;
                float x;

                // Rounding keeps order, so stepping by this sign from the rounded start always
                // reaches the rounded end.
                int sign = (diffVec.Y > 0) ? 1 : -1;

                for (int y = minPt.Y; y != maxPt.Y; y += sign)
                {
                    x = a * y + b;

                    MarkPoint(data, width, height,
                            new Point((int)Math.Round(x), y),
                            outsidePart, color);
                }
                x = a * maxPt.Y + b;
                MarkPoint(data, width, height,
                        new Point((int)Math.Round(x), maxPt.Y),
                        outsidePart, color);
            }
            else
            {
                // Iterate along X axis
                float a = diffVec.Y / diffVec.X;
                float b = p0.Y - diffVec.Y / diffVec.X * p0.X;
                float y;

                int sign = (diffVec.X > 0) ? 1 : -1;

                for (int x = minPt.X; x != maxPt.X; x += sign)
                {
                    y = a * x + b;

                    MarkPoint(data, width, height,
                            new Point(x, (int)Math.Round(y)),
                            outsidePart, color);
                }
                y = a * (float)maxPt.X + b;
                MarkPoint(data, width, height,
                        new Point(maxPt.X, (int)Math.Round(y)),
                        outsidePart, color);
            }
            // Yellow only lands where the red pass left the pixel unchanged; the fill reads only
            // alpha, so colour does not affect it.
            MarkPoint(data, width, height, maxPt, outsidePart, Color.Yellow);
        }

        private void MarkPoint(Color[] data, int width, int height, 
            Point pt, bool outsidePart, Color color)
        {
            // Points outside the buffer are ignored.
            if (pt.X < 0 || pt.X >= width || pt.Y < 0 || pt.Y >= height)
                return;
            int index = pt.X + pt.Y * width;
            if (index >= data.Length)
                return;
            // For Outside, only transparent pixels are painted, opaque in the given colour, so the
            // picture is never overwritten; for Inside, any non-transparent pixel is cleared and
            // the colour is ignored.
            if (outsidePart)
            {
                if (data[index].A == 0)
                    data[index] = new Color(color.R, color.G, color.B, 255);
            }
            else
            {
                if (data[index].A > 0)
                    data[index] = new Color(0, 0, 0, 0);
            }
        }

        private void FillAppendix(Color[] imageData, int imageWidth, int imageHeight, 
            Color[] data, int width, int height, 
            Point minPt, Point maxPt, bool empty)
        {
            // Scans rows when the box is at least as wide as it is tall, and columns otherwise.
            bool yDir;
            if (maxPt.Y - minPt.Y > maxPt.X - minPt.X)
                yDir = false;
            else
                yDir = true;

            int offsetX = offset.X;
            int offsetY = offset.Y;
            int imagePosX = imagePos.X;
            int imagePosY = imagePos.Y;

            if (yDir)
            {
                for (int y = minPt.Y; y <= maxPt.Y; y++)
                {
                    if (y < 0 || y >= height)
                        continue;
                    int segmentMinX = -1;
                    int segmentMaxX = -1;
                    bool segmentStarted = false;
                    for (int x = minPt.X; x <= maxPt.X; x++)
                    {
                        int index = y * width + x;
                        // A pixel counts as boundary when it is transparent for an Inside fill or
                        // fully opaque for an Outside fill.
                        bool pixelEmpty = (empty && data[index].A == 0) ||
                            (!empty && data[index].A == 255);
                        // The run starts at the first boundary pixel and ends at the last pixel
                        // before the final change from boundary to non-boundary, e.g. boundary
                        // pixels at x 12 and 17 give 12..17. If the only boundary run reaches the
                        // end of the line, the end stays -1 and nothing is filled.
                        if (!segmentStarted && pixelEmpty && segmentMinX == -1)
                            segmentMinX = x;
                        else if (!segmentStarted && pixelEmpty && segmentMaxX == -1)
                            segmentMaxX = x;
                        else if (segmentStarted && !pixelEmpty)
                            segmentMaxX = x - 1;
                        segmentStarted = pixelEmpty;
                    }
                    // If no run was found the bounds stay -1..-1, and the loop does not run.
                    for (int x = segmentMinX; x >= 0 && x <= segmentMaxX; x++)
                    {
                        int dstIndex = y * width + x;
                        if (empty)
                            data[dstIndex] = new Color(0, 0, 0, 0);
                        else
                        {
                            // Maps the buffer pixel back to the background image by removing the
                            // margin and adding the cut position, e.g. margin 64 and imagePos.X
                            // 200 turn x 10 into 146.
                            int imgSrcX = x - offsetX + imagePosX;
                            int imgSrcY = y - offsetY + imagePosY;

                            if (imgSrcX >= 0 && imgSrcX < imageWidth &&
                                imgSrcY >= 0 && imgSrcY < imageHeight)
                            {
                                int imgSrcIndex = imgSrcY * imageWidth + imgSrcX;
                                data[dstIndex] = imageData[imgSrcIndex];
                            }
                            else
                            {
                                // Pixels beyond the background image stay transparent.
                                data[dstIndex] = new Color(0, 0, 0, 0);
                            }
                        }
                    }
                }
            }
            else
            {
                for (int x = minPt.X; x <= maxPt.X; x++)
                {
                    int segmentMinY = -1;
                    int segmentMaxY = -1;
                    bool segmentStarted = false;
                    for (int y = minPt.Y; y <= maxPt.Y; y++)
                    {
                        int index = y * width + x;
                        bool pixelEmpty = (empty && data[index].A == 0) ||
                            (!empty && data[index].A == 255);
                        if (!segmentStarted && pixelEmpty && segmentMinY == -1)
                            segmentMinY = y;
                        else if (!segmentStarted && pixelEmpty && segmentMaxY == -1)
                            segmentMaxY = y;
                        else if (segmentStarted && !pixelEmpty)
                            segmentMaxY = y - 1;
                        segmentStarted = pixelEmpty;
                    }
                    // Uses the same run rule as the row scan, with each write checked against the
                    // buffer bounds.
                    for (int y = segmentMinY; y <= segmentMaxY; y++)
                    {
                        int dstIndex = y * width + x;
                        if (empty)
                        {
                            if (y >= 0 && y < height && x >= 0 && x < width)
                                data[dstIndex] = new Color(0, 0, 0, 0);
                        }
                        else
                        {
                            int imgSrcX = x - offsetX + imagePosX;
                            int imgSrcY = y - offsetY + imagePosY;

                            if (imgSrcX >= 0 && imgSrcX < imageWidth &&
                                imgSrcY >= 0 && imgSrcY < imageHeight)
                            {
                                int imgSrcIndex = imgSrcY * imageWidth + imgSrcX;
                                if (y >= 0 && y < height && x >= 0 && x < width)
                                    data[dstIndex] = imageData[imgSrcIndex];
                            }
                            else
                            {
                                if (y >= 0 && y < height && x >= 0 && x < width)
                                    data[dstIndex] = new Color(0, 0, 0, 0);
                            }
                        }
                    }
                }
            }
        }

        private void GenerateShadowTexture(Color[] pieceData, int width, int height, int offsetX, int offsetY)
        {
            int pieceDataLength = width * height;
            Color[] shadowData = new Color[pieceDataLength];

            // Three row buffers of alpha slide down the image, so each output row needs only one
            // new row read.
            byte[] topLine = new byte[width];
            byte[] middleLine = new byte[width];
            byte[] bottomLine = new byte[width];
            bool first = true;
            bool second = true;
            bool third = true;

            for (int j = 0; j < width; j++)
            {
                // Starts with rows 0 and 1. At step i the window holds rows i-2 to i and the
                // result goes to row i, so the shadow sits one row below the piece. Rows 0 and 1
                // and the first and last columns keep the default transparent black.
                middleLine[j] = pieceData[j].A;
                bottomLine[j] = pieceData[width + j].A;
            }
            for (int i = 2; i < height; i++)
            {
                int shadowBase = i * width;
                first = second;
                second = third;
                for (int j = 0; j < width; j++)
                {
                    topLine[j] = middleLine[j];
                    middleLine[j] = bottomLine[j];
                    bottomLine[j] = pieceData[shadowBase + j].A;
                    // third is never reset, so it stays true only while every row from 2 through i
                    // is fully transparent; first and second lag behind it, so the shortcut
                    // applies only to a leading transparent block.
                    third = third && (bottomLine[j] == 0);
                }
                if (first && second && third)
                {
                    for (int j = shadowBase; j < shadowBase + width; j++)
                    {
                        shadowData[j] = new Color(0, 0, 0, 0);
                    }
                    continue;
                }
                for (int j = 1; j < width - 1; j++)
                {
                    // Averages alpha over a 3x3 box: the sum is at most 9 * 255, so dividing by 9
                    // fits a byte, e.g. three opaque neighbours give 85.
                    int alpha = (
                              (int)topLine[j - 1] + (int)topLine[j] + (int)topLine[j + 1]
                            + (int)middleLine[j - 1] + (int)middleLine[j] + (int)middleLine[j + 1]
                            + (int)bottomLine[j - 1] + (int)bottomLine[j] + (int)bottomLine[j + 1]
                        );
                    alpha /= 9;
                    shadowData[shadowBase + j] = new Color(0, 0, 0, (byte)alpha);
                }
            }

            shadowTexture = new Texture2D(puzzle.SetupInfo.Game.GraphicsDevice, width, height, 1,
                    TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
            shadowTexture.SetData<Color>(shadowData);
        }
    }
}
