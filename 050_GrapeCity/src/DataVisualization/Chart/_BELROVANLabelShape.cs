/*
 * Draws a text label that can sit on a scaled image and be rotated by an angle. The setters only
 * store values. _refresh rebuilds the rotation matrix and then recomputes the text offset and the
 * bounds, so it must run before _box, _contain or _draw, which read them. _draw passes the matrix
 * and drawContent to render.drawGroup, and drawContent paints the image, the background and the
 * wrapped text in the label's unrotated frame.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BELROVANLabelShape : _LabelShape, IGCESLabelShapePrototype
    {
        double angle = 0;
        IMatrix matrix;
        IImageInfo image;
        IRectangle bounds;
        /// <summary>
        /// These are fractions of the scaled image size at which the text center is placed, so the
        /// default of 0.5, 0.5 centers the text on the image.
        /// </summary>
        List<double> shapeLocation;
        List<double> shapeScale;
        /// <summary>
        /// This is the top-left of the text box in the unrotated frame; the list itself is fixed
        /// and its two items are overwritten on each layout.
        /// </summary>
        readonly List<double> textOffset;
        BELROVANPosition position;

        public _BELROVANLabelShape(string text) : base(text)
        {
            this.shapeLocation = new List<double> { 0.5, 0.5 };
            this.shapeScale = new List<double> { 1, 1 };
            this.textOffset = new List<double> { 0, 0 };
            this.position = BELROVANPosition.Outside;
        }

        public void _setImageShape(IImageInfo image)
        {
            this.image = image;
        }

        public void _setShapeLocation(double x, double y)
        {
            this.shapeLocation = new List<double> { x, y };
        }

        public void _setShapeScale(double sx, double sy)
        {
            this.shapeScale = new List<double> { sx, sy };
        }

        public BELROVANPosition _position(BELROVANPosition? value = null)
        {
            if (value == null)
            {
                return this.position;
            }
            this.position = value.Value;
            return this.position;
        }

        public void _setAngle(double value)
        {
            this.angle = value;
        }

        public void _setJunctionLayouter(IJunctionLayouter layouter)
        {
            // A null layouter is ignored, so the one set earlier stays in use.
            if (layouter == null)
            {
                return;
            }
            this.junctionLayouter = layouter;
        }

        public override void _refresh(IRender render)
        {
            base._refresh(render);
            // Resetting the existing matrix keeps rotations from earlier refreshes from piling up.
            if (this.matrix != null)
            {
                this.matrix.reset();
            }
            else
            {
                this.matrix = new Matrix();
            }
            this.matrix.rotate(this.angle);
            this.updateLayout();
        }

        public override IRectangle _box()
        {
            return this.bounds.clone();
        }

        public override void _draw(IRender render)
        {
            if (this._text == "")
            {
                return;
            }

            render.drawGroup(null, null, this.matrix, this.drawContent);
        }

        public override bool _contain(IPoint pt)
        {
            // The inverse rotation turns the test into an axis-aligned check against the text box.
            // The box is half-open, so a point on the right or bottom edge does not count.
            var p = _MatrixUtility._transformPoint(this.matrix.invert(), pt);
            var size = this._size;
            if (!(p.x >= this.textOffset[0]) || !(p.x < this.textOffset[0] + size.width))
            {
                return false;
            }
            if (!(p.y >= this.textOffset[1]))
            {
                return false;
            }
            return p.y < this.textOffset[1] + size.height;
        }

        void updateLayout()
        {
            var width = this._size.width;
            var height = this._size.height;
            double left = 0, top = 0;
            this.textOffset[0] = 0;
            this.textOffset[1] = 0;
            double w = width, h = height, offsetx=0, offsety=0;

            // With an image, the text is centered on the shapeLocation point of the scaled image.
            // For example, a 100x40 image at scale 1 and location 0.5, 0.5 with a 60x20 text gives
            // an offset of 50-30 and 20-10, which is 20, 10. Without an image the offset stays 0,
            // 0 and w, h are the text size.
            if (this.image != null)
            {
                w = _NativeExtension._toNonNullNumber(this.image.width, 0) * this.shapeScale[0];
                h = _NativeExtension._toNonNullNumber(this.image.height, 0) * this.shapeScale[1];

                this.textOffset[0] = this.textOffset[0] + (w * this.shapeLocation[0]) - this._size.width / 2;
                this.textOffset[1] = this.textOffset[1] + (h * this.shapeLocation[1]) - this._size.height / 2;
            }

            // The four corners of 0, 0 to w, h are rotated and their min and max taken, so bounds
            // is the axis-aligned box around the whole rotated image or text.
            var points = _MatrixUtility._transformCurve(this.matrix, new List<double> { 0, w, 0, w }, new List<double> { 0, 0, h, h });
            left = Math.min(points._xs.toArray()); top = Math.min(points._ys.toArray());
            offsetx = Math.max(points._xs.toArray()) - left; offsety = Math.max(points._ys.toArray()) - top;
            
            this.bounds = new Rect(left, top, offsetx, offsety );
        }

        void drawContent(IRender render)
        {
            render.beginTransform();
            var x = this.textOffset[0];
            var y = this.textOffset[1];

            if (this.image != null)
            {
                var _imageWidth = _NativeExtension._toNonNullNumber(this.image.width, 0) * this.shapeScale[0];
                var _imageHeight = _NativeExtension._toNonNullNumber(this.image.height, 0) * this.shapeScale[1];
                render.drawImage(this.image, 0, 0, _imageWidth, _imageHeight);
            }
            _StyleUtility._applyAllStyle(render, this._backgroundStyle());
            var strokeWidth = _NativeExtension._toNonNullNumber(render.strokeWidth, 0);
            // Insetting by half the stroke width keeps the border inside the label size; with a
            // stroke of 2 and a 60x20 size the rectangle starts 1 in and is 58x18.
            var backgroundRect = new Rect(x + strokeWidth / 2, y + strokeWidth / 2, this._size.width - strokeWidth, this._size.height - strokeWidth);
            render.drawRect(backgroundRect.left, backgroundRect.top, backgroundRect.width, backgroundRect.height);
            render.restoreTransform();

            // The text sits a full stroke width in from the offset and uses the text size rather
            // than the label size.
            var rect = new Rect(x + strokeWidth, y + strokeWidth, this._textSize.width, this._textSize.height);
            
            render.beginTransform();
            _StyleUtility._applyAllStyle(render, this._textStyle());
            render.drawMultiLineString(this._text, rect, TextOverflow.Wrap, HAlign.Center);
            render.restoreTransform();
        }
    }
}
