/*
 * Immutable double width and height pair with component scaling, addition and exact value
 * equality; the setters are private, so values only come from the constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Viewer.Common
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public struct Size
    {
        /// <summary>
        /// Cached zero size, returned by Empty.
        /// </summary>
        private static readonly Size __empty = new Size(0, 0);

        public static Size Empty => __empty;

        /// <summary>
        /// Chaining to this() assigns the struct's auto-property backing fields before the setters
        /// run, as struct rules for auto-properties require.
        /// </summary>
        public Size(double width, double height) : this()
        {
            Width = width;
            Height = height;
        }

        public double Width { get; private set; }

        public double Height { get; private set; }
        
        /// <summary>
        /// Uniform scaling: (3,4) * 2 gives (6,8).
        /// </summary>
        public static Size operator *(Size size, double factor)
        {
            return size.Scale(factor, factor);
        }

        public Size Scale(double factorX, double factorY)
        {
            return new Size(Width * factorX, Height * factorY);
        }

        public static Size operator +(Size size, Size offset)
        {
            return new Size(size.Width + offset.Width, size.Height + offset.Height);
        }

        public override string ToString()
        {
            return string.Format("Width = {0}, Height = {1}", Width, Height);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // Exact type check: only a boxed Size can be equal; any other type, including a
            // derived one, is unequal.
            if (obj.GetType() != typeof(Size))
                return false;
            return Equals((Size)obj);
        }

        public static bool operator ==(Size s1, Size s2)
        {
            return s1.Equals(s2);
        }

        public static bool operator !=(Size s1, Size s2)
        {
            return !s1.Equals(s2);
        }

        public bool Equals(Size other)
        {
            // Exact double comparison with no tolerance.
            return other.Width == Width && other.Height == Height;
        }

        public override int GetHashCode()
        {
            // Multiplies Width's hash by 397 before the XOR, so (1,2) and (2,1) usually hash
            // apart.
            return (Width.GetHashCode() * 397) ^ Height.GetHashCode();
        }
    }
}
