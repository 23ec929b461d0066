/*
 * Adapts a chart library's drawing and formatting callbacks onto a report drawing canvas and its
 * text services. ChartRenderEngine takes chart-space coordinates, multiplies them by 15 and
 * offsets them by the chart's bounds, then draws with pens and brushes built from whatever style
 * properties are set at the time of the call. Canvas state is saved and restored in
 * beginRender/endRender and startGroup/endGroup pairs, and the group calls share a region stack
 * that tracks the active clip. StringFormatPlugin hands out StringFormatting objects, which route
 * each value to the report formatting services according to its runtime type.
 */
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Drawing;
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Rendering.Text;
using System.Linq;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using _Point = GrapeCity.DataVisualization.Chart.Point;
using _Size = GrapeCity.DataVisualization.Chart.Size;
using _Date = GrapeCity.DataVisualization.TypeScript.Date;
using StyleInterface = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using LineCap = GrapeCity.DataVisualization.Options.LineCap;
	using LineJoin = GrapeCity.DataVisualization.Options.LineJoin;
	sealed class ChartRenderEngine : IRenderEngine, GrapeCity.DataVisualization.Chart.IStyle
	{
		/// <summary>
		/// Target for all drawing; every primitive below writes straight to this canvas.
		/// </summary>
		readonly IDrawingCanvas _canvas;
		readonly ITextMetricsProvider _textMetrics;
		/// <summary>
		/// Placement of the chart on the canvas: after scaling by ScaleUnit, every coordinate is
		/// shifted by this rectangle's top-left corner.
		/// </summary>
		readonly RectangleF _bounds;
		/// <summary>
		/// Clip regions of the open groups; the top entry is the region applied by the innermost
		/// group, and endGroup pops it.
		/// </summary>
		Stack<IRegion> _regions = new Stack<IRegion>();

		/// <summary>
		/// Style state read by createStroke, createFill, createBrush and fonts whenever a primitive
		/// is drawn, so a change affects only later calls.
		/// </summary>
		public bool? textLineThrough { get; set; }
		public bool? textOverline { get; set; }
		public bool? textUnderline { get; set; }
		/// <summary>
		/// Parsed by Weight with int.Parse, so it must hold a plain integer string; anything else
		/// throws FormatException when text is measured or drawn.
		/// </summary>
		public string fontWeight { get; set; } = "400";
		public GrapeCity.DataVisualization.Chart.FontStyle? fontStyle { get; set; }
		public string fontFamily { get; set; }
		public string fontSize { get; set; }
		public string textFill { get; set; }
		public string strokeDasharray { get; set; }
		public double? strokeWidth { get; set; }
		public IColor stroke { get; set; }
		public IColor fill { get; set; }
		public bool? scalingStroke { get; set; }
		public double? textOpacity { get; set; }
		public double? strokeOpacity { get; set; }
		public double? fillOpacity { get; set; }
		public TextWritingMode? textWritingMode { get; set; }


		public ChartRenderEngine(IDrawingCanvas canvas, ITextMetricsProvider textMetrics, RectangleF bounds)
		{
			_canvas = canvas;
			_textMetrics = textMetrics;
			_bounds = bounds;
		}

		/// <summary>
		/// Must be paired with endRender: the pushed state carries the clip to the chart bounds,
		/// and PopState removes it.
		/// </summary>
		public void beginRender()
		{
			_canvas.PushState();
			_canvas.IntersectClip(_bounds);
		}

		public void endRender()
		{
			_canvas.PopState();
		}

		public void setViewportSize(double width, double height)
		{
			return;
		}

		/// <summary>
		/// Must be paired with endGroup, which pops the canvas state pushed here and the region
		/// stack entry, if any.
		/// </summary>
		public void startGroup(string name = null, IRegion clip = null, IMatrix transform = null)
		{
			_canvas.PushState();
			// Each group can override the clipping regions
			if (clip != null)
			{
				_regions.Push(clip);
			}
			else if (_regions.Count > 0)
			{
				if (clip == null)
				{
					// With no clip of its own, the group repeats its parent's region so endGroup's
					// pop leaves the parent's entry on top.
					_regions.Push(_regions.Peek());
				}
			}

			IRegion currentRegion = _regions.Count > 0 ? _regions.Peek() : null;
            if (currentRegion != null && (currentRegion.type == RegionType.RectangleRegion))
            {
                // Region coordinates are in chart units, so they are scaled and offset exactly
                // like drawn shapes before narrowing the clip.
                var rect = (_RectangleRegion)currentRegion;
                var clipRect = new RectangleF(ScaleUnit(rect.left) + _bounds.Left, ScaleUnit(rect.top) + _bounds.Top,
                    ScaleUnit(rect.width), ScaleUnit(rect.height));
                _canvas.IntersectClip(clipRect);
            }
            if (currentRegion != null && currentRegion.type == RegionType.PathRegion)
            {
                // The path text is in chart units; the scale(15,15) transform matches ScaleUnit,
                // and the translation adds the bounds offset.
                var path = SvgPathParser.FromString(((_Path)((_PathRegion)currentRegion).path).expression, "scale(15,15)");
                path.Translate(_bounds.X, _bounds.Y);
                _canvas.IntersectClip(path);
            }

			if (transform != null)
			{
				var mtx = _canvas.Transform;
				var mtxGroup = new System.Numerics.Matrix3x2(
					(float)transform.values[0], (float)transform.values[1], 
					(float)transform.values[2], (float)transform.values[3], 
					ScaleUnit(transform.values[4]), ScaleUnit(transform.values[5]));

				// Wraps the group matrix between a shift by minus the bounds origin and a shift
				// back, so its linear part acts about the chart's top-left corner rather than the
				// canvas origin; only the translation terms need scaling by 15.
				var a = MatrixEx.Translate(mtx, _bounds.Left, _bounds.Top, MatrixOrderEx.Prepend);
				a = mtxGroup * a;
				a = MatrixEx.Translate(a, -_bounds.Left, -_bounds.Top, MatrixOrderEx.Prepend);

				_canvas.Transform = a;
			}
		}

		public void endGroup()
		{
			if (_regions.Count > 0)
			{
				_regions.Pop();
			}
			_canvas.PopState();
		}

		/// <summary>
		/// Uses its own Push/PopState so the transform applies to this ellipse only.
		/// </summary>
		public void drawEllipse(double cx, double cy, double rx, double ry, IRegion clip = null, IMatrix transform = null)
		{
			_canvas.PushState();

			if (transform != null)
			{
				var mtx = _canvas.Transform;
				var mtxInternal = new System.Numerics.Matrix3x2(
					(float)transform.values[0], (float)transform.values[1],
					(float)transform.values[2], (float)transform.values[3],
					ScaleUnit(transform.values[4]), ScaleUnit(transform.values[5]));

				var a = MatrixEx.Translate(mtx, _bounds.Left, _bounds.Top, MatrixOrderEx.Prepend);
				a = mtxInternal * a;
				a = MatrixEx.Translate(a, -_bounds.Left, -_bounds.Top, MatrixOrderEx.Prepend);

				_canvas.Transform = a;
			}

			// Converts centre and radii to a bounding box: cx=10, cy=5, rx=2, ry=1 with bounds at
			// (100,50) gives left 150-30+100=220, top 75-15+50=110, size 60 by 30.
			var rect = new RectangleF(ScaleUnit(cx) - ScaleUnit(rx) + _bounds.Left, ScaleUnit(cy) - ScaleUnit(ry) + _bounds.Top, 
				2 * ScaleUnit(rx), 2 * ScaleUnit(ry));
			using (var fill = createFill())
			{
				_canvas.FillEllipse(fill, rect);
			}

			// createStroke returns null for thin widths, so the outline is optional while the fill
			// is always painted.
			var stroke = createStroke();
			if (stroke != null)
			{
				using (stroke)
				{
					_canvas.DrawEllipse(stroke, rect);
				}
			}

			_canvas.PopState();
		}

		public void drawRect(double x, double y, double width, double height, IRegion clip = null, IMatrix transform = null)
		{
			// Example: x=1, y=2, width=3, height=4 with bounds at (0,0) maps to (15,30) with size
			// 45 by 60.
			var rect = new RectangleF(ScaleUnit(x) + _bounds.Left, ScaleUnit(y) + _bounds.Top,
				ScaleUnit(width), ScaleUnit(height));

			using(var fill = createFill())
			{
				_canvas.FillRectangle(fill, rect);
			}
			
			var stroke = createStroke();
			if (stroke != null)
			{
				using(stroke)
				{
					_canvas.DrawRectangle(stroke, rect);
				}
			}
		}

		public void drawLine(double x1, double y1, double x2, double y2, IRegion clip = null, IMatrix transform = null)
		{
			var stroke = createStroke();
			if (stroke != null)
			{
				using(stroke)
				{
					_canvas.DrawLine(stroke, 
						new PointF(ScaleUnit(x1) + _bounds.Left, ScaleUnit(y1) + _bounds.Top), 
						new PointF(ScaleUnit(x2) + _bounds.Left, ScaleUnit(y2) + _bounds.Top)
					);
				}
			}
		}

		public void drawLines(List<double> x, List<double> y, IRegion clip = null, IMatrix transform = null)
		{
			// Point count follows x; y must have at least as many entries or indexing throws.
			var points = new _Point[x.Count];
			for (int i = 0; i < x.Count; i++)
			{
				points[i] = new _Point(x[i], y[i]);
			}

			var stroke = createStroke();
			if (stroke != null)
			{
				using(stroke)
				{
					_canvas.DrawLines(stroke, points.Select(LineSegmentMapping).ToArray());
				}
			}
		}

		public void drawPath(IPath path, PathFillType fillType, LineCap lineCap, LineJoin lineJoin, IRegion clip = null, IMatrix transform = null)
		{
			// Same scaling and offset as path clip regions in startGroup, so path shapes line up
			// with other primitives.
			var pathGraph = SvgPathParser.FromString(((_Path)path).expression, "scale(15,15)");
			pathGraph.Translate(_bounds.X, _bounds.Y);
			var fill = createFill();
			var stroke = createStroke();
			// The path is always filled; its outline is drawn only when a stroke exists.
			using (stroke)
			{
				_canvas.DrawAndFillPath(stroke, fill, pathGraph);
			}
		}

		public void drawPolygon(List<double> x, List<double> y, IRegion clip = null, IMatrix transform = null)
		{
			var points = new _Point[x.Count];
			for (int i = 0; i < x.Count; i++)
			{
				points[i] = new _Point(x[i], y[i]);
			}


			// The fill is painted before the outline so the stroke stays visible on top.
			var pointsF = points.Select(PointMapping).ToArray();
			using (var fill = createFill())
			{
				_canvas.FillPolygon(fill, pointsF);
			}

			var stroke = createStroke();
			if (stroke != null)
			{
				using (stroke)
				{
					// Two points have no area, so a plain line is drawn; with fewer than two, no
					// outline is drawn.
					if (pointsF.Length > 2)
						_canvas.DrawPolygon(stroke, pointsF);
					else if (pointsF.Length == 2)
						_canvas.DrawLine(stroke, pointsF[0], pointsF[1]);
				}
			}
		}
		
		/// <summary>
		/// t1 is the start angle and t2 the sweep, both in radians and converted to degrees for
		/// AddArc; for example t1=0, t2=π/2 draws a 90° arc from 0° and then a line back to the
		/// centre.
		/// </summary>
		public void drawPieSegment(double cx, double cy, double r, double t1, double t2)
		{
			using (var stroke = createStroke())
			{
				var path = new GrapeCity.ActiveReports.Drawing.PathEx();
				path.AddArc((float)ScaleUnit(cx) - ScaleUnit(r) + _bounds.Left, ScaleUnit(cy) - ScaleUnit(r) + _bounds.Top,
                    2 * ScaleUnit(r), 2 * ScaleUnit(r), (float)(t1 * 180 / Math.PI), (float)(t2 * 180 / Math.PI));
				// A sweep of a full circle needs no spoke to the centre, so the line is added only
				// for a partial sweep.
				if (t2 < 2 * Math.PI)
					path.AddLineTo(new System.Numerics.Vector2(ScaleUnit(cx) + _bounds.Left, ScaleUnit(cy) + _bounds.Top));
				path.CloseFigure();
				using (var fill = createFill())
				{
					_canvas.DrawAndFillPath(stroke, fill, path);
				}
			}
		}

		public void drawDonutSegment(double cx, double cy, double r, double R, double t1, double t2)
		{
			// Below one unit the second radius is dropped and a plain wedge of radius r is drawn.
			if (R < 1)
			{
				drawPieSegment(cx, cy, r, t1, t2);
				return;
			}
			using (var stroke = createStroke())
			{
				var path = new GrapeCity.ActiveReports.Drawing.PathEx();
				path.AddArc((float)ScaleUnit(cx) - ScaleUnit(r) + _bounds.Left, ScaleUnit(cy) - ScaleUnit(r) + _bounds.Top,
                   2 * ScaleUnit(r), 2 * ScaleUnit(r), (float)(t1 * 180 / Math.PI), (float)(t2 * 180 / Math.PI));
                // The second arc starts where the first ends (t1+t2) and sweeps back by -t2, so
                // the two arcs and CloseFigure form one ring segment.
                path.AddArc((float)ScaleUnit(cx) - ScaleUnit(R) + _bounds.Left, ScaleUnit(cy) - ScaleUnit(R) + _bounds.Top,
                    2 * ScaleUnit(R), 2 * ScaleUnit(R), (float)((t1 + t2) * 180 / Math.PI), (float)(-t2 * 180 / Math.PI));
				path.CloseFigure();
				using (var fill = createFill())
				{
					_canvas.DrawAndFillPath(stroke, fill, path);
				}
			}
		}

		public void drawString(string text, double x, double y, IRegion clip = null, IMatrix transform = null)
		{
			// measureString returns chart units, which are scaled back here; the round trip keeps
			// size consistent with the box.
			var size = measureString(text);
            // y is taken as the bottom of the text box, so the box starts one text height above
            // it.
            var rect = new RectangleF(ScaleUnit(x) + _bounds.Left, ScaleUnit(y) - ScaleUnit(size.height) + _bounds.Top, 
				ScaleUnit(size.width), ScaleUnit(size.height));
			var format = StringFormatEx.GetGenericTypographic;
			if (textWritingMode == TextWritingMode.Vertical)
			{
				format.IsVertical = true;
				format.IsRightToLeft = textWritingMode == TextWritingMode.Vertical;

                // In vertical mode y becomes the top of the box instead of its bottom.
                rect = new RectangleF(ScaleUnit(x) + _bounds.Left, ScaleUnit(y) + _bounds.Top,
                   ScaleUnit(size.width), ScaleUnit(size.height));
            }
			using (var brush = createBrush())
			{
				_canvas.DrawString(text, fonts, brush, rect, format);
			}
		}

		public void drawImage(IImageInfo data, double x, double y, double width, double height, IRegion clip = null, IMatrix transform = null)
		{
			return;
		}

		/// <summary>
		/// Measures in an unbounded area with the current font and writing mode, then divides by 15
		/// so callers get chart units; null text measures as 0 by 0.
		/// </summary>
		public ISize measureString(string text)
		{
			if (text == null)
			{
				return new _Size(0, 0);
			}
			var format = StringFormatEx.GetGenericTypographic;
			format.IsVertical = textWritingMode == TextWritingMode.Vertical;
			format.IsRightToLeft = textWritingMode == TextWritingMode.Vertical;
			TextMetrics metrics = _textMetrics.MeasureString(fonts, text, format, float.MaxValue, float.MaxValue);
			return new _Size(UnscaleUnit(metrics.Width), UnscaleUnit(metrics.Height));
		}

	
        /// <summary>
        /// Single scale factor between chart and canvas units; UnscaleUnit is its inverse, and the
        /// scale(15,15) path transforms must stay equal to it.
        /// </summary>
        float ScaleUnit(double unit)
		{
			return (float)unit * 15;
		}

		float UnscaleUnit(float unit)
		{
			return unit / 15;
		}

		#region Style helpers

		/// <summary>
		/// Combines the three optional flags; a flag that is null or false adds nothing.
		/// </summary>
		private FontDecoration decoration
		{
			get
			{
				var decoration = FontDecoration.None;
				var defaultDecoration = true;
				if (textLineThrough == true)
				{
					decoration |= FontDecoration.Linethrough;
					defaultDecoration = false;
				}
				if (textOverline == true)
				{
					decoration |= FontDecoration.Overline;
					defaultDecoration = false;
				}
				if (textUnderline == true)
				{
					decoration |= FontDecoration.Underline;
					defaultDecoration = false;
				}
				if (!defaultDecoration)
				{
					decoration &= (FontDecoration)0x00ff;
				}
				return decoration;
			}
		}

		private GrapeCity.ActiveReports.Drawing.FontWeight Weight
		{
			get
			{
				// Rounds the weight down to a multiple of 100: "450" gives 400, "750" gives 700.
				return (GrapeCity.ActiveReports.Drawing.FontWeight)((short)(((int.Parse(fontWeight)) / 100) * 100));
			}
		}

		FontInfo fonts
		{
			get
			{
				var family = fontFamily;
				// fontSize is converted through the report Length type into points, so it must be
				// a length string that type accepts.
				var size = ((GrapeCity.ActiveReports.PageReportModel.Length)fontSize).ToPoints();
				GrapeCity.ActiveReports.Drawing.FontStyle style;
				// Every style other than Normal, oblique included, is mapped to Italic.
				if ((fontStyle.HasValue && fontStyle != GrapeCity.DataVisualization.Chart.FontStyle.Normal))
				{
					style = GrapeCity.ActiveReports.Drawing.FontStyle.Italic;
				}
				else
				{
					style = GrapeCity.ActiveReports.Drawing.FontStyle.Normal;
				}

				return new GrapeCity.ActiveReports.Drawing.FontInfo(family, size, style, Weight, decoration);
			}
		}

		/// <summary>
		/// A width of 2 or less after scaling yields no pen, e.g. strokeWidth 0.1 scales to 1.5 and
		/// draws no outline; callers must handle null.
		/// </summary>
		PenEx createStroke()
		{
            var color = getColor(this.stroke, Color.Transparent, strokeOpacity);
            var width = ScaleUnit(strokeWidth.GetValueOrDefault());
            if (width <= 2) 
            {
                return null;
            }
			var stroke = _canvas.CreatePen(color, width);
			// A dash array of more than one character is split on commas and each part parsed as a
			// float dash length.
			if(strokeDasharray?.ToString().Length>1)
            {
				stroke.DashStyle = PenStyleEx.Custom;
				stroke.DashPattern = strokeDasharray.Split(',').Select(s => float.Parse(s)).ToArray();
            }
			return stroke;
		}

		BrushEx createBrush()
		{
			var color = getColor(textFill, Color.Black);
			return _canvas.CreateSolidBrush(color);
		}

		/// <summary>
		/// With no fill colour the brush is transparent, so filled primitives paint nothing
		/// visible.
		/// </summary>
		BrushEx createFill()
		{
			var color = getColor(fill, Color.Transparent, fillOpacity);
			return _canvas.CreateSolidBrush(color);
		}

		
        /// <summary>
        /// Accepts a CSS colour object or a string; any other type, or the value "none", yields
        /// defaultColor.
        /// </summary>
        Color getColor(object color, Color defaultColor, double? opacity = null)
        {
            var retColor = defaultColor;
            var opacityD = opacity.GetValueOrDefault(1);
            if (color is _CssColor)
            {
                var cssColor = (_CssColor)color;
                if (cssColor.color.ToString().IndexOf("rgba", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Strips brackets and the rgba prefix, leaving four comma-separated values:
                    // red, green, blue and alpha.
                    var colorValues = cssColor.color.ToString().Replace("(", "").Replace(")", "").Replace("rgba", "").Split(',');
                    // Alpha at most 1 is read as a fraction: rgba(255,0,0,0.5) gives alpha
                    // (int)(255*0.5)=127.
                    if(double.Parse(colorValues[3], CultureInfo.InvariantCulture) <= 1)                    {
						retColor = Color.FromArgb((int)(255 * double.Parse(colorValues[3], CultureInfo.InvariantCulture)), int.Parse(colorValues[0]), int.Parse(colorValues[1]), int.Parse(colorValues[2]));
                    }
                    else
                    {
                        // Alpha above 1 is read as an integer 0-255 and multiplied by the opacity.
                        retColor = Color.FromArgb((int)(int.Parse(colorValues[3]) * opacityD), int.Parse(colorValues[0]), int.Parse(colorValues[1]), int.Parse(colorValues[2]));
					}
                }
                else
                {
					retColor = cssColor.color.ToString() != "none" ? HtmlColorConverter.FromHtml(cssColor.color.ToString()) : retColor;
                    if (opacity != null)
                    {
                        // Opacity scales the existing alpha: an opaque colour with opacity 0.5
                        // gets alpha 127.
                        retColor = Color.FromArgb((int)(retColor.A * opacityD), (int)retColor.R, (int)retColor.G, (int)retColor.B);
                    }
				}
            }
            if (color is string)
            {
                var strColor = color as string;
                retColor = strColor != null && strColor != "none" ? HtmlColorConverter.FromHtml(strColor) : retColor;
				if (opacity != null)
                {
                    retColor = Color.FromArgb((int)(retColor.A * opacityD), (int)retColor.R, (int)retColor.G, (int)retColor.B);
                }
			}
            return retColor;
        }

		#endregion

		#region Mappings

		/// <summary>
		/// Same mapping as PointMapping: scale by 15, then offset by the bounds corner.
		/// </summary>
		PointF LineSegmentMapping(_Point point)
		{
			var x = ScaleUnit(point.x) + _bounds.Left;
			var y = ScaleUnit(point.y) + _bounds.Top;
			return new PointF(x, y);
		}

		PointF PointMapping(_Point point)
		{
			var x = ScaleUnit(point.x) + _bounds.Left;
			var y = ScaleUnit(point.y) + _bounds.Top;
			return new PointF(x, y);
		}


		#endregion
	}

	class StringFormatPlugin : IStringFormatBuilder, IPlugin
	{
		public string PluginName { get { return "StringFormatting"; } }
		public string PluginType { get { return "StringFormat"; } }
		public double priority { get { return 1; } }

		readonly ITextLayoutService _textService;
		readonly StyleInterface _style;

		public StringFormatPlugin(ITextLayoutService textService, StyleInterface style)
		{
			this._textService = textService;
			this._style = style;
		}

		/// <summary>
		/// Each call returns a fresh formatter sharing the same text service and style.
		/// </summary>
		public IStringFormatting build()
		{
			return new StringFormatting(_textService, _style);
		}

		public IQueryInterface queryInterface(string name)
		{
			return null;
		}

		class StringFormatting : IStringFormatting
		{
			readonly ITextLayoutService _textService;
			readonly StyleInterface _style;

			public StringFormatting(ITextLayoutService textService, StyleInterface style)
			{
				this._textService = textService;
				this._style = style;
			}

			public string format(string format, DataValueType value, string displayCalendar = null)
			{
				// The numeric fallback only reaches the double and float cases; the other cases
				// receive the caller's format unchanged, null included.
				var fmt = String.IsNullOrEmpty(format) ? defaultFormat(DataType.Number, false) : format;

                string retStr;
				// Cases are tested top to bottom on the runtime type of value.Value, so the first
				// matching type decides the formatter overload.
				switch(true)
				{
                    case bool _ when value?.Value is double:
					    var d = (double)value.Value;
					    // A null service or a null result falls back to the value's own ToString.
					    retStr = ((IFormattingService)_textService)?.Format(d, fmt) ?? value?.ToString();
					    break;
                    case bool _ when value?.Value is float:
					    var f = (float)value.Value;
					    retStr = ((IFormattingService)_textService)?.Format(f, fmt) ?? value?.ToString();
					    break;
					case bool _ when value?.Value is DateTime:
						var dt = (DateTime)value.Value;
						retStr = ((IFormattingService)_textService)?.Format(dt, format) ?? value?.ToString();
						break;
					case bool _ when value?.Value is _Date:
						var dd = value.Value as _Date;
						retStr = FormatDate(format, dd, value);
						break;
					case bool _ when value?.Value is bool:
						var b = (bool)value.Value;
						retStr = ((IFormattingService)_textService)?.Format(b, format) ?? value?.ToString();
						break;
					default:
						var str = value?.ToString();
						// Unlike the other cases, a null result here becomes an empty string
						// rather than value.ToString().
						retStr = ((IFormattingService)_textService)?.Format(str, format) ?? string.Empty;
						break;
				}
                return retStr;
            }

            private string FormatDate(string format, _Date dd, DataValueType value)
			{
				// A service implementing IValueFormatter is preferred because it also takes the
				// report style; otherwise the plain date overload is used on localDateTime.
				if (_textService is IValueFormatter)
				{
					var formattingService = _textService as IValueFormatter;
					return formattingService.Format(dd.localDateTime, _style, format) ?? value?.ToString();
				}
				return ((IFormattingService)_textService)?.Format(dd.localDateTime, format) ?? value?.ToString();
			}

            /// <summary>
            /// Numbers get "0.##", so 3.14159 shows as 3.14 and 2 as 2; every other type gets "g".
            /// </summary>
            public string defaultFormat(DataType type, bool? ordered) 
			{
				return type == DataType.Number ? "0.##" : "g";
			}
		}
	}

}
