/*
 * Integer width and height value type with no range checks, so negative sides are allowed.
 * Equality, addition and subtraction work field by field. Ceiling, Round and Truncate build a size
 * from a Vector2, each rounding differently. Conversions to Point and Vector2 are explicit and
 * keep width as X and height as Y.
 */
using System;
using Microsoft.Xna.Framework;

namespace GUI2D
{
    /// <summary>
    /// Integer width and height pair with arithmetic, comparison and conversions to XNA Point and
    /// Vector2.
    /// </summary>
    public struct Size 
    {

        /// <summary>
        /// Empty is 0 by 0, but IsEmpty also holds for sizes such as 5 by 0, so comparing with
        /// Empty is a stricter test than IsEmpty.
        /// </summary>
        public static readonly Size Empty = new Size(0, 0);

        private int height;

        private int width;

        /// <summary>
        /// The point's X becomes the width and its Y the height.
        /// </summary>
        public Size(Point pt)
        {
            this.width = pt.X;
            this.height = pt.Y;
        }


        public Size(int width, int height)
        {
            this.width = width;
            this.height = height;
        }


        /// <summary>
        /// Each field is subtracted separately, so 3 by 4 minus 5 by 1 gives -2 by 3.
        /// </summary>
        public static Size operator -(Size sz1, Size sz2)
        {
            return new Size(sz1.width - sz2.width, sz1.height - sz2.height);
        }

        public static bool operator !=(Size sz1, Size sz2)
        {
            return (sz1.width != sz2.width) || (sz1.height != sz2.height);
        }

        public static Size operator +(Size sz1, Size sz2)
        {
            return new Size(sz1.width + sz2.width, sz1.height + sz2.height);
        }

        /// <summary>
        /// Gives the same result as Equals: both fields must match.
        /// </summary>
        public static bool operator ==(Size sz1, Size sz2)
        {
            return (sz1.width == sz2.width) && (sz1.height == sz2.height);
        }

        /// <summary>
        /// The cast has to be written out; a Size never converts to a Point implicitly.
        /// </summary>
        public static explicit operator Point(Size size)
        {
            return new Point(size.width, size.height);
        }

        public static explicit operator Vector2(Size size)
        {
            return new Vector2(size.width, size.height);
        }


        public int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
            }
        }

        public bool IsEmpty
        {
            get
            {
                // A size counts as empty when either side is zero, not only when both are.
                return ((this.width == 0) || (this.height == 0));
            }
        }

        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }


        /// <summary>
        /// Gives the same result as the + operator.
        /// </summary>
        public static Size Add(Size sz1, Size sz2)
        {
            return new Size(sz1.width + sz2.width, sz1.height + sz2.height);
        }

        public static Size Ceiling(Vector2 value)
        {
            // Ceiling rounds each side up, so 2.1 by 3.0 becomes 3 by 3.
            int x = (int)Math.Ceiling(value.X);
            int y = (int)Math.Ceiling(value.Y);
            return new Size(x, y);
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a boxed Size, including null, returns false.
            if (!(obj is Size))
            {
                return false;
            }
            Size size = (Size)obj;
            return ((size.width == this.width) && (size.height == this.height));
        }

        public static Size Round(Vector2 value)
        {
            int x = (int)Math.Round(value.X);
            // Math.Round uses banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
            int y = (int)Math.Round(value.Y);
            return new Size(x, y);
        }

        public static Size Subtract(Size sz1, Size sz2)
        {
            return new Size(sz1.width - sz2.width, sz1.height - sz2.height);
        }

        public override string ToString()
        {
            // A size of 3 by 4 prints as "(3, 4)".
            return "(" + this.width + ", " + this.height + ")";
        }

        public static Size Truncate(Vector2 value)
        {
            // Drops the fraction toward zero: -1.5 becomes -1.
            int x = (int)Math.Truncate(value.X);
            int y = (int)Math.Truncate(value.Y);
            return new Size(x, y);
        }

        public override int GetHashCode()
        {
            // Equal sizes always hash the same; swapped sizes such as 2 by 3 and 3 by 2 also
            // collide.
            return (this.width * this.height) + this.width + this.height;
        }

    }
}
