/*
 * Draws a rotatable label, optionally over a scaled image, and reports its bounds and hit-tests.
 * Callers set the angle, image, image scale and anchor location, then call _refresh. _refresh
 * rebuilds the rotation matrix from the angle and recomputes the label offset and bounding box.
 * Draw and _contain both use that matrix, so _refresh must run before Box, Draw or _contain. Until
 * then _transform and _box are null.
 */
#nullable disable

using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a shape for labels.
    /// </summary>
    public class _BELROVANLabelShape : _LabelShape, IGCESLabelShapePrototype, IRotatableLabelShapePrototype, ILabelShapePrototype, IShapePrototype
    {
        #region Members

        private double _angle;
        private IMatrix _transform;
        private IImageInfo _image;
        private IRectangle _box;
        /// <summary>
        /// Fractional anchor inside the image, defaulting to 0.5, 0.5, its centre; _computeBox uses
        /// it only when an image is set.
        /// </summary>
        private List<double> _location;
        private List<double> _scale;
        /// <summary>
        /// Top-left of the label rectangle in unrotated coordinates; _computeBox recomputes it on
        /// every refresh.
        /// </summary>
        private readonly List<double> _offset;
        private BELROVANPosition _labelPosition;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of BELROVANLabelShape type
        /// </summary>
        public _BELROVANLabelShape(string text) : base(text)
        {
            _angle = 0;
            this._location = new List<double> { 0.5, 0.5 };
            this._scale = new List<double> { 1, 1 };
            this._offset = new List<double> { 0, 0 };
            this._labelPosition = BELROVANPosition.Outside;
        }

        #endregion

        #region Methods

        /// <summary>
        /// set the image shape
        /// </summary>
        /// <param name="image"></param>

        public void _setImageShape(IImageInfo image)
        {
            this._image = image;
        }

        /// <summary>
        /// set the location of shape
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void _setShapeLocation(double x, double y)
        {
            this._location = new List<double> { x, y };
        }

        /// <summary>
        /// set the scale of shape
        /// </summary>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        public void _setShapeScale(double sx, double sy)
        {
            this._scale = new List<double> { sx, sy };
        }

        /// <summary>
        /// Gets or sets the position of the data label on the attached data point.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public BELROVANPosition _position(BELROVANPosition? value = null)
        {
            // With no argument this acts as a getter; the junction layouter reads it that way to
            // tell Inside from Outside.
            if (value.HasValue)
            {
                this._labelPosition = value.Value;
            }
            return this._labelPosition;
        }

        /// <summary>
        /// sets the angle of the shape from north, clockwise
        /// </summary>
        /// <param name="value"></param>
        public void _setAngle(double value)
        {
            this._angle = value;
        }

        /// <summary>
        /// set the junctionLayouter
        /// </summary>
        /// <param name="layouter"></param>
        public void _setJunctionLayouter(IJunctionLayouter layouter)
        {
            // A null layouter is ignored, so the previously assigned one stays in place.
            if (layouter != null)
            {
                base.junctionLayouter = layouter;
            }
        }

        /// <summary>
        /// refreshes the shape for rendering
        /// </summary>
        /// <param name="render"></param>
        public override void _refresh(IRender render)
        {
            base._refresh(render);
            // The existing matrix is reset and reused, so repeated refreshes apply one rotation
            // rather than stacking them.
            if (this._transform != null)
            {
                this._transform.reset();
            }
            else
            {
                this._transform = new Matrix(null);
            }

            this._transform.rotate(this._angle);
            this._computeBox();
        }

        /// <summary>
        /// draws shape with the render
        /// </summary>
        /// <param name="render"></param>
        public override void Draw(IRender render)
        {
            // Empty text draws nothing at all, not even the image or background.
            if (_text != "")
            {
                // drawGroup applies _transform around the callback, so the private renderer draws
                // in unrotated label coordinates.
                render.drawGroup(null, null, this._transform, this._renderBELROVANLabelShape);
            }
        }

        /// <summary>
        /// for gettin the boundaries of the shape
        /// </summary>
        /// <returns></returns>
        public override IRectangle Box()
        {
            return this._box.clone();
        }

        /// <summary>
        /// tell if a point is if the shape
        /// </summary>
        /// <param name="pt"></param>
        public override bool _contain(IPoint pt)
        {
            // Maps the point back into unrotated label space so the test below can use a plain
            // axis-aligned rectangle.
            var p = _MatrixUtility._transformPoint(this._transform.invert(), pt);
            var size = this._size;
            // Together these tests accept the half-open range [offset, offset + size): a point on
            // the right or bottom edge counts as outside.
            if (!(p.x >= this._offset.@get(0)))
            {
                return false;
            }
            if (!(p.x < this._offset.@get(0) + size.width))
            {
                return false;
            }
            if (!(p.y >= this._offset.@get(1)))
            {
                return false;
            }
            return p.y < this._offset.@get(1) + size.height;
        }
        #endregion

        #region Privates

        private void _computeBox()
        {
            var width = this._size.width;
            var height = this._size.height;
            // Offset is zeroed first because the lines below add to its current value; without
            // this each refresh would accumulate.
            this._offset.@set(0, 0);
            this._offset.@set(1, 0);
            if (this._image != null)
            {
                width = _NativeExtension._toNonNullNumber(this._image.width) * this._scale.@get(0);
                height = _NativeExtension._toNonNullNumber(this._image.height) * this._scale.@get(1);
                // Centres the label on the anchor point. Example: image width 40, scale 1,
                // location 0.5, label width 20 gives offset x = 40 * 0.5 - 20 / 2 = 10.
                this._offset.@set(0, this._offset.@get(0) + width * this._location.@get(0) - this._size.width / 2);
                this._offset.@set(1, this._offset.@get(1) + height * this._location.@get(1) - this._size.height / 2);
            }

            // Rotates the four corners of a width by height rectangle at the origin; the box is
            // their axis-aligned extent. A quarter-turn of 20 by 10 yields a 10 by 20 box.
            var poly = _MatrixUtility._transformCurve(this._transform, new List<double> { 0, width, 0, width }, new List<double> { 0, 0, height, height });
            var min_x = Math.min(poly.InterpolatedXs.toArray());
            var min_y = Math.min(poly.InterpolatedYs.toArray());
            var width_x = Math.max(poly.InterpolatedXs.toArray()) - min_x;
            var height_y = Math.max(poly.InterpolatedYs.toArray()) - min_y;
            this._box = new Rect(min_x, min_y, width_x, height_y);
        }

        private void _renderBELROVANLabelShape(IRender a)
        {
            a.beginTransform();
            var x = this._offset.@get(0);
            var y = this._offset.@get(1);

            if (this._image != null)
            {
                var width = _NativeExtension._toNonNullNumber(this._image.width) * this._scale.@get(0);
                var height = _NativeExtension._toNonNullNumber(this._image.height) * this._scale.@get(1);

                // The image is drawn at the origin, not at the offset, so the label sits over it
                // at the anchor.
                a.drawImage(this._image, 0, 0, width, height);
            }
            _StyleUtility._applyAllStyle(a, this._backgroundStyle());
            var size = _NativeExtension._toNonNullNumber(a.strokeWidth);
            // The border is inset by half the stroke width so the stroke stays inside _size.
            // Example: size 100 by 30, stroke 2 gives a 98 by 28 rectangle at offset + 1.
            var rect = new Rect(x + size / 2, y + size / 2, this._size.width - size, this._size.height - size);
            a.drawRect(rect.left, rect.top, rect.width, rect.height);
            a.restoreTransform();
            // Text starts a full stroke width in, clear of the border, and is wrapped and centred
            // within _textSize.
            rect = new Rect(x + size, y + size, this._textSize.width, this._textSize.height);
            a.beginTransform();
            _StyleUtility._applyAllStyle(a, this._textStyle());

            a.drawMultiLineString(this._text, rect, TextOverflow.Wrap, HAlign.Center, null, null, null);
            a.restoreTransform();
        }
        #endregion
    }
}
