/*
 * Draws the design-time grid behind a report section and caches what it can. SectionSurface builds
 * a GridView, which snapshots the section size and the GridSettings2 values, and reads Changed
 * before each paint to decide whether to replace it. Draw scales the Graphics down by the zoom and
 * paints either tiled dot images or minor lines. It then overlays major lines every Inches step
 * and restores the scale. In dot mode PrepareImage renders one major cell of GridCross marks into
 * a bitmap, which is reused until the zoom changes or the view is disposed.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

partial class SectionSurface
{
    #region Grid class

    /// <summary>
    /// Must be disposed when replaced, because the constructor subscribes to the view's
    /// OnZoomChanged event and only Dispose removes that handler and the cached bitmap.
    /// </summary>
    private sealed class GridView : IDisposable
    {
        private readonly SectionSurface _parent;
        /// <summary>
        /// _width through _units are a readonly snapshot taken here; a change in settings is
        /// handled by building a new GridView, not by updating these fields.
        /// </summary>
        private readonly int _width;
        private readonly int _height;
        private readonly Color _regularLineColor;
        private readonly Color _majorLineColor;
        private readonly SizeF _size;
        private readonly Size _gridSize;
        private readonly MeasurementUnits _units;
        private Image _image;

        #region Constructor

        public GridView(SectionSurface parent)
        {
            _parent = parent;
            _width = _parent.Bounds.Width;
            _height = _parent.Bounds.Height;
            _regularLineColor = GridSettings2.RegularGridLineColor;
            _majorLineColor = GridSettings2.MajorGridLineColor;
            _size = new SizeF(GridSettings2.dpiX, GridSettings2.dpiY);
            _gridSize = new Size(GridSettings2.GridX, GridSettings2.GridY);
            _units = GridSettings2.DesignUnits;

            // The cached dot bitmap depends on the zoom for its cell size and cross weight, so a
            // zoom change must clear it.
            _parent.DesignSurfaceView.OnZoomChanged += OnZoomChanged;
        }

        #endregion Constructor

        #region Public Methods

        public bool Changed
        {
            get
            {
                // True as soon as any snapshot field differs from the surface or from
                // GridSettings2; SectionSurface.Grid then discards this instance and builds a
                // fresh one.
                return _width != _parent.Width || _height != _parent.Bounds.Height
                       || _regularLineColor != GridSettings2.RegularGridLineColor || _majorLineColor != GridSettings2.MajorGridLineColor
                       || _size.Width != GridSettings2.dpiX || _size.Height != GridSettings2.dpiY
                       || _gridSize.Width != GridSettings2.GridX || _gridSize.Height != GridSettings2.GridY
                       || _units != GridSettings2.DesignUnits;
            }
        }

        public void Draw(Graphics graphics, GridMode mode)
        {
            if (_width == 0 || _height == 0)
                return;

            //Draw grid from zero
            var p = _parent.DesignSurfaceView.LocalToScreen(_parent, new Point(0, 0));
            var p2 = _parent.DesignSurfaceView.LocalToScreen(_parent, new Point(_parent.Bounds.Right, _parent.Bounds.Bottom));
            var r = new Rectangle(p.X, p.Y, p2.X - p.X, p2.Y - p.Y);
            // The section's far corner is mapped to screen and back, then passed through
            // DeviceToInches, to give p3, whose Right and Bottom bound the major-cell loops.
            var p3 = GridSettings2.DeviceToInches(_parent.DesignSurfaceView.ScreenToLocal(r, _parent));

            var zoom = _parent.DesignSurfaceView.Zoom;
            // Rounds the extent up to the next whole major cell: with Inches = 1, p3.Right = 6.5
            // and zoom 1, Truncate gives 6, plus 1 is 7, so x = 7 and columns start at 0 through
            // 6.
            var x = (float)((Math.Truncate(p3.Right / Inches) + 1) * Inches) * zoom;
            var y = (float)((Math.Truncate(p3.Bottom / Inches) + 1) * Inches) * zoom;

            // Drawing below works in zoomed pixels, so the zoom is divided out here and multiplied
            // back at the end.
            graphics.ScaleTransform(1 / zoom, 1 / zoom);

            if (mode == GridMode.Dots)
            {
                var img = PrepareImage(zoom);
                // Tiles the one-cell bitmap at each major cell origin, i * dpiX by j * dpiY.
                for (float i = 0; i < x; i += Inches)
                    for (float j = 0; j < y; j += Inches)
                        graphics.DrawImage(img, i * GridSettings2.dpiX, j * GridSettings2.dpiY);
            }
            else
            {
                // Minor step in pixels: with Inches = 1, GridX = 4 and a dpi of 96, elX = 0.25 and
                // w = 24.
                var elX = Inches / _gridSize.Width;
                var elY = Inches / _gridSize.Height;
                var w = elX * _size.Width;
                var h = elY * _size.Width;
                // Each minor cell draws its own top and left edges, covering the section width and
                // height times zoom.
                for (float i = 0; i <= _width * zoom; i += w)
                {
                    for (float j = 0; j <= _height * zoom; j += h)
                    {
                        using (var pen = new Pen(_regularLineColor))
                        {
	                        // using 0.5 shift to get crisp line instead of blured one
                            graphics.DrawLine(pen, i + 0.5f, j + 0.5f, i + w + 0.5f, j + 0.5f);
                            graphics.DrawLine(pen, i + 0.5f, j + 0.5f, i + 0.5f, j + h + 0.5f);
                        }
                    }
                }
            }

			// Major lines are drawn in both modes, over the dots or minor lines, one segment per
			// major cell along its top and left edges.
			for (float i = 0; i < x; i += Inches)
                for (float j = 0; j < y; j += Inches)
                {
                    var xi = i * GridSettings2.dpiX;
                    var yi = j * GridSettings2.dpiY;
                    using (var pen = new Pen(_majorLineColor))
                    {
                        // Cells in the first row and column skip the edge that would lie on the
                        // section's own top or left border.
                        if (yi != 0) // do not draw unnecessary line near top of the surface
						    graphics.DrawLine(pen, xi + 0.5f, yi + 0.5f, xi + 0.5f + Inches * GridSettings2.dpiX, yi + 0.5f);
                        if (xi != 0) // same with left
						    graphics.DrawLine(pen, xi + 0.5f, yi + 0.5f, xi + 0.5f, yi + 0.5f + Inches * GridSettings2.dpiY);
                    }
                }

            // Reverses the earlier ScaleTransform so anything painted after the grid keeps the
            // caller's scale.
            graphics.ScaleTransform(zoom, zoom);
        }

        #endregion Public Methods

        /// <summary>
        /// Returns the cached bitmap if present; otherwise builds one major cell, rounded to whole
        /// pixels, with a cross at every minor step from w up to and including the cell edge.
        /// </summary>
        private Image PrepareImage(float currentZoom)
        {
            if (_image != null)
                return _image;

            float inches = Inches;
            float elX = (inches / _gridSize.Width);
            float elY = (inches / _gridSize.Height);
            float w = elX * _size.Width;
            float h = elY * _size.Width;
            _image = new Bitmap((int)(inches * GridSettings2.dpiX + .5), (int)(inches * GridSettings2.dpiY + .5));
            using (var graphics = Graphics.FromImage(_image))
            {
                using (var regPen = new Pen(_regularLineColor))
                {
                    regPen.Alignment = PenAlignment.Inset;
                    using (var cross = new GridCross(currentZoom, GridSettings2.DotColor))
                    {
                        // CompareFloats treats values within 0.001 as equal, so a cross at the
                        // cell edge is kept even when repeated float additions overshoot slightly;
                        // with w = 24 and width 96, crosses fall at 24, 48, 72 and 96.
                        for (float x = w; CompareFloats(x, _image.Width) <= 0; x += w)
                        {
                            for (float y = h; CompareFloats(y, _image.Height) <= 0; y += h)
                            {
                                cross.Draw(graphics, (int)(x + .5), (int)(y + .5));
                            }
                        }
                    }
                }

                return _image;
            }
        }

        /// <summary>
        /// One major grid cell in zoomed units: 1 inch, or 1 / CmToInch for metric units, times the
        /// current zoom.
        /// </summary>
        private float Inches
        {
            get
            {
                float result = 1F;
                if (_units == MeasurementUnits.Metric)
                    result /= GridSettings2.CmToInch;
                return result * _parent.DesignSurfaceView.Zoom;
            }
        }

        #region IDisposable

        public void Dispose()
        {
            ClearImage();
            _parent.DesignSurfaceView.OnZoomChanged -= OnZoomChanged;
        }

        #endregion IDisposable

        #region Private methods

        private void OnZoomChanged(object sender, EventArgs e)
        {
            ClearImage();
        }

        private void ClearImage()
        {
            if (_image != null)
            {
                _image.Dispose();
                _image = null;
            }
        }

        /// <summary>
        /// Returns 0 when the difference is under 0.001, otherwise -1 or 1 by its sign.
        /// </summary>
        private static int CompareFloats(float x, float y)
        {
            return Math.Abs(x - y) < 0.001f ? 0 : Math.Sign(x - y);
        }

        #endregion Private methods
    }

    #endregion Grid class

    #region Grid cross

    /// <summary>
    /// One grid dot as a small square bitmap: a single pixel at low zoom, or a plus sign whose arms
    /// grow with the zoom.
    /// </summary>
    private sealed class GridCross : IDisposable
    {
        private readonly Color _color;

        private readonly int _weight;
        private readonly Image _image;

        public GridCross(float currentZoom, Color crossColor)
        {
            _color = crossColor;
            _weight = 1;

            // Zoom from 2 up to 4 gives weight 3, from 4 up to 8 gives 5, and 8 or more gives 7;
            // anything below 2 keeps 1.
            if (currentZoom >= 8) _weight = 7;
            else if (currentZoom >= 4) _weight = 5;
            else if (currentZoom >= 2) _weight = 3;

            _image = new Bitmap(Size.Width, Size.Height);
            using (Graphics g = Graphics.FromImage(_image))
            {
                CreateImage(g);
            }
        }

        private Size Size
        {
            get { return new Size(_weight, _weight); }
        }

        private void CreateImage(Graphics g)
        {
            if (Size.Width == 1 || Size.Height == 1)
            {
                g.Clear(_color);
                return;
            }

            // For weight 5 both lines pass through pixel 2 and span pixels 0 to 4.
            using (Pen cp = new Pen(_color))
            {
                // horiz
                g.DrawLine(cp, _weight / 2, 0, _weight / 2, _weight - 1);
                // vert
                g.DrawLine(cp, 0, _weight / 2, _weight - 1, _weight / 2);
            }
        }

        public void Draw(Graphics g, float x, float y)
        {
            // Subtracts half the size with integer division so the mark is centred: weight 5 draws
            // from x - 2.
            if (_image != null)
                g.DrawImage(_image, x - Size.Width / 2, y - Size.Height / 2);
        }

        #region IDisposable

        public void Dispose()
        {
            if (_image != null)
                _image.Dispose();
        }

        #endregion IDisposable
    }

    #endregion Grid cross
}
}
