/*
 * Holds a mutable chart rectangle as left, top, width and height, each checked by its setter.
 * Right, bottom, location, center and size are recomputed from those four on every read. Inflate
 * and offset change the rectangle in place through the same setters, and clone and equalsWith copy
 * and compare the four stored values exactly.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class Rect : IRectangle, ICloneable<IRectangle>, IEquatable<IRectangle>
    {
        /// <summary>
        /// Assigns through the property setters, so an argument rejected by their checks throws
        /// RuntimeError from the constructor.
        /// </summary>
        public Rect(double left, double top, double width, double height)
        {
            this.left = left;
            this.top = top;
            this.width = width;
            this.height = height;
        }

        private double _left;

        public double left
        {
            get { return this._left; }
            set
            {
                // Rejects values that fail _isNumber or Functions.isNaN with
                // LegalNumberValueRequired; negative values pass, so a negative width or height is
                // accepted.
                if (!_AnyTypeExtension._isNumber(value) || Functions.isNaN(value))
                {
                    throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
                }

                if (this._left == value)
                {
                    return;
                }

                this._left = value;
            }
        }

        private double _top;

        public double top
        {
            get { return this._top; }
            set
            {
                if (!_AnyTypeExtension._isNumber(value) || Functions.isNaN(value))
                {
                    throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
                }

                if (this._top == value)
                {
                    return;
                }

                this._top = value;
            }
        }

        private double _width;

        public double width
        {
            get { return this._width; }
            set
            {
                if (!_AnyTypeExtension._isNumber(value) || Functions.isNaN(value))
                {
                    throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
                }

                if (this._width == value)
                {
                    return;
                }

                this._width = value;
            }
        }

        private double _height;

        public double height
        {
            get { return this._height; }
            set
            {
                if (!_AnyTypeExtension._isNumber(value) || Functions.isNaN(value))
                {
                    throw new RuntimeError(ErrorCode.LegalNumberValueRequired, value);
                }

                if (this._height == value)
                {
                    return;
                }

                this._height = value;
            }
        }

        public double right
        {
            get { return this.left + this.width; }
        }

        public double bottom
        {
            get { return this.top + this.height; }
        }

        public IPoint location
        {
            get { return new Point(this.left, this.top); }
        }

        public IPoint center
        {
            // Midpoint of the rectangle: (0,0,10,4) gives (5,2).
            get { return new Point(this.left + this.width / 2, this.top + this.height / 2); }
        }

        public ISize size
        {
            get { return new Size(this.width, this.height); }
        }

        public bool contains(IPoint point)
        {
            // Left and top edges are inclusive, right and bottom exclusive: for (0,0,10,10), point
            // (0,5) is inside and (10,5) is not.
            return point.x >= this.left && point.x < this.right && point.y >= this.top && point.y < this.bottom;
        }

        public bool intersectsWith(IRectangle other)
        {
            // Strict comparisons mean rectangles that only share an edge do not intersect:
            // (0,0,10,10) and (10,0,5,5) fail because right 10 is not greater than left 10.
            return this.left < other.right && this.right > other.left && this.top < other.bottom && this.bottom > other.top;
        }

        /// <summary>
        /// Grows by dx on the left and right and by dy on the top and bottom, keeping the center
        /// fixed: (10,10,20,20) with (5,2) becomes (5,8,30,24); negative values shrink it.
        /// </summary>
        public void inflate(double dx, double dy)
        {
            this.left -= dx;
            this.top -= dy;
            this.width += 2 * dx;
            this.height += 2 * dy;
        }

        public void offset(double dx, double dy)
        {
            this.left += dx;
            this.top += dy;
        }

        public IRectangle clone()
        {
            // Builds a new Rect from the four current values, so later changes to either rectangle
            // leave the other unchanged.
            return new Rect(this.left, this.top, this.width, this.height);
        }

        public bool equalsWith(IRectangle other)
        {
            // Uses exact double equality; _RectanglePixelRoundEqualityComparer compares through
            // its pixel-round number comparer instead.
            return other != null && this.left == other.left && this.top == other.top && this.width == other.width && this.height == other.height;
        }

        public static readonly IRectangle ReadOnlyRect = new Rectangle2();
    }
}
