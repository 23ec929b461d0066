using System;

namespace GrapeCity.Viewer.Common
{
    /// <summary>
    /// Represents width and height in two-dimensional space (usually Double.NaN for automatic sizes)
    /// </summary>
    public struct Size
    {
        /// <summary>
        /// Create new size with given width and height
        /// </summary>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public Size(double width, double height) : this()
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Width
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// Height
        /// </summary>
        public double Height { get; private set; }

        /// <summary>
        /// Multiply size by a coefficient
        /// </summary>
        /// <param name="size">size to be multiplied</param>
        /// <param name="factor">Coefficient (scaling)</param>
        /// <returns>Size with multiplied width and height</returns>
        public static Size operator *(Size size, double factor)
        {
            // Uniform scaling; (2,3) * 1.5 gives (3,4.5).
            return size.Scale(factor, factor);
        }

        /// <summary>
        /// Scale (by multiply) the size by two factors
        /// </summary>
        /// <param name="factorX">Horizontal factor</param>
        /// <param name="factorY">Veritical factor</param>
        public Size Scale(double factorX, double factorY)
        {
            return new Size(this.Width * factorX, this.Height * factorY);
        }

        /// <summary>
        /// Translate size by offset
        /// </summary>
        /// <param name="size">size to be translated</param>
        /// <param name="offset">Size of offset</param>
        public static Size operator +(Size size, Size offset)
        {
            return new Size(size.Width + offset.Width, size.Height + offset.Height);
        }

        /// <summary>
        /// User-friendly string representation of size
        /// </summary>
        public override string ToString()
        {
            return string.Format("Width = {0}, Height = {1}", Width, Height);
        }

        /// <summary>
        /// Whether the size is equal to other size
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // An exact type check; a boxed Size is the only match, as structs cannot be derived
            // from.
            if (obj.GetType() != typeof(Size))
            {
                return false;
            }
            return Equals((Size)obj);
        }

        /// <summary>
        /// Whether two sizes are equal
        /// </summary>
        /// <param name="s1">First size</param>
        /// <param name="s2">Second size</param>
        /// <returns>Equality </returns>
        public static bool operator ==(Size s1, Size s2)
        {

            return s1.Equals(s2);
        }

        /// <summary>
        /// Whether two sizes are not equal
        /// </summary>
        /// <param name="s1">First size</param>
        /// <param name="s2">Second size</param>
        /// <returns>Inequality </returns>
        public static bool operator !=(Size s1, Size s2)
        {
            return !s1.Equals(s2);
        }

        /// <summary>
        /// Whether two sizes are equal
        /// </summary>
        /// <param name="other">Other size</param>
        /// <returns>Whether two sizes are equal</returns>
        public bool Equals(Size other)
        {
            // Exact comparison, so NaN sizes never equal, even against themselves.
            return other.Width == Width && other.Height == Height;
        }

        /// <summary>
        /// Hash code from width and height
        /// </summary>
        public override int GetHashCode()
        {
            // Multiplication binds tighter than xor: (hash(Width) * 397) ^ hash(Height).
            return Width.GetHashCode() * 397 ^ Height.GetHashCode();
        }

        /// <summary>
        /// Empty size
        /// </summary>
        public static Size Empty
        {
            get
            {
                return s_empty;
            }
        }

        private static readonly Size s_empty = new Size(0, 0);
    }
}
