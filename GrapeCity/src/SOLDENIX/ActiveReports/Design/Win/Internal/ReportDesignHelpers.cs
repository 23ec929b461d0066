using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// This Class contains some specific static and extensions methods operating with components and GDI.
	/// </summary>
	internal static partial class ReportDesignHelpers
	{
		#region consts and private fields

		private const string DisplayName = "DisplayName";
		private const string CalendarPrefix = "calendar:";

		private const int XBorderWidth = 1;

		private const float Epsilon = 0.00001f;

		private const float threshold = 0.999f;

		internal const string DefaultFontFamily = "Arial";

		internal const float DefaultFontHeight = 10f;

		private const string _fieldsCollectionName = "Fields";

		private const string _globalsCollectionName = "Globals";

		private const string _parametersCollectionName = "Parameters";

		private const string _userCollectionName = "User";

		private const string _globalsPrefix = "&";

		private const string _parametersPrefix = "@";

		private const char EscapeSymbol = '\\';

		private const string FieldsAndParametersRegularExpressionStr = "(?<Expression>((?<ExpressionType>(Fields|Parameters))[\\W]+(?:Item[^\"]+[\"])" + "?(?<Field>(?(?<=!)([^(\\.|\\() ]+)|(?<=\")([^\"](\"\")?)+))((([\\W]+Properties)?[(\" ]" + "+Value[)\" ]+)|([\\W]+Value))))+";

		private static System.Collections.Generic.List<System.Text.RegularExpressions.Regex> _regularExpressions;

		#endregion

		#region method Clone

		/// <summary>
		/// Returns clone of the current component or <see langword="null"/> if it cannot be copied.
		/// </summary>
		public static object Clone(object original)
		{
			if (original == null)
			{
				throw new System.ArgumentNullException("original");
			}

			// ICloneable types use their own Clone. Every other type goes through the serializing
			// copier, which skips ISite references so the copy is detached from the design
			// surface.
			if (original is System.ICloneable cloneable)
			{
				return cloneable.Clone();
			}

			var result = default(object);

			try
			{
				result = ObjectCopier.Copy(original, obj => obj is System.ComponentModel.ISite);
			}
			catch (System.Exception)
			{
				// A failed copy returns null instead of propagating the exception. The collection
				// written to here is discarded, so nothing about the failure is kept.
				new System.Collections.Specialized.NameValueCollection().Add("Utils.Clone",
																	"Object deserialization failed");
				return result;
			}

			return result;
		}

		#endregion

		#region method ReadGuidFromStream

        /// <summary>
        /// Reads guid from stream. Reads 16 bytes from stream and uses them to compose new Guid.
        /// </summary>
        /// <param name="stream">Stream to read guid value from</param>
        public static System.Guid ReadGuidFromStream(System.IO.Stream stream)
        {
			if (stream == null)
			{
				throw new System.ArgumentNullException("stream");
			}

			var buffer = new byte[16];

			// A single Read may return fewer bytes than requested even on a longer stream. Any
			// short read is treated as invalid content rather than retried.
			if (stream.Read(buffer, 0, 16) != 16)
			{
				throw new System.InvalidOperationException(
					"Invalid stream content: expecting 16 bytes");
			}

			return new System.Guid(buffer);
		}

		#endregion

		#region GDI

		#region method GetSnapToLines

		public static bool GetSnapToLines(System.ComponentModel.IComponent component)
		{
			if (component == null || component.Site == null)
			{
				return false;
			}

			// Each missing link in the chain — site, designer host, page report root, or report
			// designer — makes the method return false rather than throw.
			if (!(component.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost designerHost))
			{
				return false;
			}

			if (!(designerHost.RootComponent is GrapeCity.ActiveReports.PageReport pageReport))
			{
				return false;
			}

			if (!(designerHost.GetDesigner(pageReport.Report) is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner reportDesigner))
			{
				return false;
			}

			return reportDesigner.SnapToLines;
		}

		#endregion

		#region method GetSnapToGrid
		public static bool GetSnapToGrid(System.ComponentModel.IComponent component)
		{
			if (component == null || component.Site == null)
			{
				return false;
			}

			if (!(component.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost designerHost))
			{
				return false;
			}

			if (!(designerHost.RootComponent is GrapeCity.ActiveReports.PageReport pageReport))
			{
				return false;
			}

			if (!(designerHost.GetDesigner(pageReport.Report) is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner reportDesigner))
			{
				return false;
			}

			return reportDesigner.SnapToGrid;
		}

		#endregion

		#region method GetReportDefinition

		public static GrapeCity.ActiveReports.PageReport GetReportDefinition(System.ComponentModel.IComponent component)
		{
			if (component == null || component.Site == null)
			{
				return null;
			}

			if (!(component.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost designerHost))
			{
				return null;
			}

			if (!(designerHost.RootComponent is GrapeCity.ActiveReports.PageReport report1Component))
			{
				return null;
			}

			return report1Component;
		}

		#endregion

		#region method GetReportDefinitionDesigner

		public static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner GetReportDefinitionDesigner(System.ComponentModel.IComponent component)
		{
			if (component == null || component.Site == null)
			{
				return null;
			}

			if (!(component.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) is System.ComponentModel.Design.IDesignerHost designerHost))
			{
				return null;
			}

			if (!(designerHost.RootComponent is GrapeCity.ActiveReports.PageReport report1Component))
			{
				return null;
			}

			return designerHost.GetDesigner(report1Component) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDefinitionDesigner;
		}

		#endregion

		#region method MakeStreamOfFloats

		internal static System.Collections.Generic.IEnumerable<float> MakeStreamOfFloats(float first, float step, float limit)
		{
			// A step of zero or less never reaches the limit, so enumeration never ends. Callers
			// must pass a positive spacing.
			for (var coordinate = first; coordinate < limit; coordinate += step)
			{
				yield return coordinate;
			}
		}

		#endregion

		#region method DrawGrid

		private static void DrawGrid(float ruleTwips, System.Drawing.Size areaInPx, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService converter, System.Drawing.Pen pen, System.Drawing.Graphics g)
		{
			var limitHorizontal = converter.XToDesignTwips(areaInPx.Width);
			var limitVertical = converter.YToDesignTwips(areaInPx.Height);

			// Lines start one spacing in from the origin, so no line is drawn on the left or top
			// edge. For a spacing of 1440 twips, lines sit at 1440, 2880 and so on, up to the area
			// limit.
			var horizontalCoordinatesInTwips = MakeStreamOfFloats(ruleTwips, ruleTwips, limitHorizontal);
			var verticalCoordinatesInTwips = MakeStreamOfFloats(ruleTwips, ruleTwips, limitVertical);

			var horizontals = horizontalCoordinatesInTwips.Select(value => converter.HorizontalTwipsToDisplayUnits(value));
			var verticals = verticalCoordinatesInTwips.Select(value => converter.VerticalTwipsToDisplayUnits(value));

			// Lines stop 2 px short of the far edge, leaving the area's last pixels unpainted.
			horizontals.ForEach(coord => g.DrawLine(pen, coord, 0, coord, areaInPx.Height - 2));
			verticals.ForEach(coord => g.DrawLine(pen, 0, coord, areaInPx.Width - 2, coord));
		}

		#endregion

		#region method DrawDots
		/// <summary>
		/// Draws regular square dots.
		/// </summary>
		/// <param name="g">Graphics instance where to draw</param>
		/// <param name="gridSpacingTwips">Distance between two adjacent dots in twips.</param>
		/// <param name="areaInPx">Size of the area for making the dots in pixels (px)</param>
		/// <param name="converter">conversion service. Used to convert pixels into twips.</param>
		/// <param name="dotColor">Color of the dots.</param>
		private static void DrawDots(System.Drawing.Graphics g, float gridSpacingTwips, System.Drawing.Size areaInPx,
			GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService converter, System.Drawing.Color dotColor)
		{
			var horizontalLimitThwips = converter.XToDesignTwips(areaInPx.Width);
			var verticalLimitInTwips = converter.YToDesignTwips(areaInPx.Height);

			// Unlike lines, dots start at 0, so a dot sits on the top-left corner. TakeWhile drops
			// any coordinate that converts past the pixel area because of rounding.
			var horizontals = MakeStreamOfFloats(0f, gridSpacingTwips,
													horizontalLimitThwips).Select(twips =>
												converter.HorizontalTwipsToDisplayUnits(twips)).TakeWhile(x => x < areaInPx.Width);

			var verticals = MakeStreamOfFloats(0f, gridSpacingTwips,
													verticalLimitInTwips).Select(twips =>
											converter.VerticalTwipsToDisplayUnits(twips)).TakeWhile(y => y < areaInPx.Height).ToArray();

			using (var pen = new System.Drawing.Pen(dotColor))
			{
				foreach (var x in horizontals)
				{
					foreach (var y in verticals)
					{
						// A 0.5-size rectangle with a 1 px pen renders as a single small square
						// dot.
						g.DrawRectangle(pen, x, y, 0.5f, 0.5f);
					}
				}
			}
		}

		#endregion

		#region method DrawGrid
		/// <summary>
		/// Draws grid figure within specified area.
		/// </summary>
		/// <param name="g">GDI Graphics instance.</param>
		/// <param name="area">Area to show grid at.</param>
		/// <param name="report">Current report definition</param>
		/// <param name="color">Grid color. Using by the ReportDesigner.GridColor property</param>
		/// <param name="converter">The converter for calculations.</param>
		/// <param name="isReportDesigner">true if reportDesigner; otherwise, false.</param>
		public static void DrawGrid(System.Drawing.Graphics g, System.Drawing.Rectangle area, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner report, System.Drawing.Color color, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService converter, bool isReportDesigner)
		{
			var distance = report.GridSpacing; // report grid spacing length.
			var mode = report.GridMode; // current report grid mode.

			var gridSpacingTwips = distance.ToTwips(); // Grid spacing Length value in a twips.

			var isDarkColor = color.GetBrightness() < 0.5;

			switch (mode)
			{
				case GrapeCity.ActiveReports.Design.GridMode.Dots:
					DrawDots(g, gridSpacingTwips, area.Size, converter, isDarkColor ? System.Drawing.Color.White : GridSettings2.DotColor);
					break;
				case GrapeCity.ActiveReports.Design.GridMode.Lines:
					using (var regularPen = new System.Drawing.Pen(isDarkColor ? System.Drawing.Color.White : GridSettings2.RegularGridLineColor))
					{
						DrawGrid(gridSpacingTwips, area.Size, converter, regularPen, g);
					}
					break;
				default:
					// Any grid mode other than dots or lines throws before the major lines are
					// drawn.
					throw new System.ArgumentException("Unknown gridMode: " + mode);
			}

			/// Redraws grid major lines.
			/// Hightlights each report.RulerUnits.
			if (isReportDesigner)
			{
				var unit = report.RulerUnits == GrapeCity.ActiveReports.Design.MeasurementUnits.Imperial ?
				GrapeCity.ActiveReports.PageReportModel.Length.Unit.Inches :
				report.RulerUnits == GrapeCity.ActiveReports.Design.MeasurementUnits.Metric ?
				GrapeCity.ActiveReports.PageReportModel.Length.Unit.Centimeters :
				(GrapeCity.ActiveReports.PageReportModel.Length.Unit)converter.DefaultLengthUnit;

				var majorsGridSpacingTwips = GetOriginalUnitSizeInTwips(unit);

				using (var wideRulerPen = new System.Drawing.Pen(isDarkColor ? System.Drawing.Color.White : GridSettings2.MajorGridLineColor))
				{
					DrawGrid(majorsGridSpacingTwips, area.Size, converter, wideRulerPen, g);
				}
			}
		}

		#endregion

		#region method NeedsMajorLines

		public static bool NeedsMajorLines(System.ComponentModel.IComponent c)
		{
			return c is GrapeCity.ActiveReports.PageReportModel.FixedPage || c is GrapeCity.ActiveReports.PageReportModel.Body ||
				   c is GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter;
		}

		#endregion

		#region method GetOriginalUnitSizeInTwips

		private static float GetOriginalUnitSizeInTwips(GrapeCity.ActiveReports.PageReportModel.Length.Unit unit)
		{
			switch (unit)
			{
				case GrapeCity.ActiveReports.PageReportModel.Length.Unit.Inches:
					return TwipsInInch;
				case GrapeCity.ActiveReports.PageReportModel.Length.Unit.Centimeters:
					return TwipsInCentimeter;
				default:
					return TwipsInInch;
			}
		}
		#endregion

		#region method GetOriginalUnitSizeInDecimal

		internal static decimal GetOriginalUnitSizeInDecimal(GrapeCity.ActiveReports.PageReportModel.Length length)
		{
			var unit = length.OriginalUnit;

			switch (unit)
			{
				case GrapeCity.ActiveReports.PageReportModel.Length.Unit.Inches:
					return (decimal)length.ToInches();
				case GrapeCity.ActiveReports.PageReportModel.Length.Unit.Centimeters:
					return (decimal)length.ToCentimeters();
				default:
					// Only inches and centimeters are converted; any other original unit yields 0
					// rather than a converted value.
					return decimal.Zero;
			}
		}

		#endregion
		#region method ApproxLess
		/// <summary>
		/// Checks if a is less than (b+-threshold)
		/// </summary>
		/// <param name="a">The first value of bounds type.</param>
		/// <param name="b">The second value of bounds type.</param>
		/// <returns><see langword="true"/> if a less than b; otherwise, <see langword="false"/>.</returns>
		internal static bool ApproxLess(GrapeCity.ActiveReports.PageReportModel.Length a, GrapeCity.ActiveReports.PageReportModel.Length b) => ApproxLess(a.ToTwips(), b.ToTwips());

		/// <summary>
		/// Checks if a is less than (b+-threshold)
		/// </summary>
		/// <param name="a">The first float value.</param>
		/// <param name="b">The second float value.</param>
		/// <returns><see langword="true"/> if a less than b; otherwise, <see langword="false"/>.</returns>
		internal static bool ApproxLess(float a, float b) => b - a > threshold;
		#endregion
		#region method ApproxLessOrEquals

		/// <summary>
		/// Checks if a is less or equals b (+- threshold)
		/// </summary>
		/// <param name="a">The first value of bounds type.</param>
		/// <param name="b">The second value of bounds type.</param>
		/// <returns><see langword="true"/> if a less or equlas than b; otherwise, <see langword="false"/>.</returns>
		internal static bool ApproxLessOrEquals(GrapeCity.ActiveReports.PageReportModel.Length a, GrapeCity.ActiveReports.PageReportModel.Length b) => ApproxLessOrEquals(a.ToTwips(), b.ToTwips());

		/// <summary>
		/// Checks if a is less or equals b (+- threshold)
		/// </summary>
		/// <param name="a">The first float value.</param>
		/// <param name="b">The second float value.</param>
		/// <returns><see langword="true"/> if a less or equlas than b; otherwise, <see langword="false"/>.</returns>
		internal static bool ApproxLessOrEquals(float a, float b) => b - a >= -threshold;
		#endregion
		#region method ApproxEquals
		/// <summary>
		/// Checks if a equals to b (+- threshold)
		/// </summary>
		/// <param name="a">The first value of bounds type.</param>
		/// <param name="b">The second value of bounds type.</param>
		/// <returns><see langword="true"/> if a equals b; otherwise, <see langword="false"/>.</returns>
		internal static bool ApproxEquals(GrapeCity.ActiveReports.PageReportModel.Length a, GrapeCity.ActiveReports.PageReportModel.Length b) => ApproxEquals(a.ToTwips(), b.ToTwips());

		/// <summary>
		/// Checks if a equals to b (+- threshold)
		/// </summary>
		/// <param name="a">The first float value.</param>
		/// <param name="b">The second float value.</param>
		/// <returns><see langword="true"/> if a equals b; otherwise, <see langword="false"/>.</returns>
		internal static bool ApproxEquals(float a, float b) => System.Math.Abs(b - a) <= threshold;
		#endregion
		#region method ApproxGreater
		/// <summary>
		/// Checks if a is greater than (b+- threshold)
		/// </summary>
		/// <param name="a">The first value of bounds type.</param>
		/// <param name="b">The second value of bounds type.</param>
		/// <returns><see langword="true"/> if a greater than b; otherwise, <see langword="false"/>.</returns>
		internal static bool ApproxGreater(GrapeCity.ActiveReports.PageReportModel.Length a, GrapeCity.ActiveReports.PageReportModel.Length b) => ApproxGreater(a.ToTwips(), b.ToTwips());

		/// <summary>
		/// Checks if a is greater than (b+- threshold)
		/// </summary>
		/// <param name="a">The first float value.</param>
		/// <param name="b">The second float value.</param>
		/// <returns><see langword="true"/> if a greater than b; otherwise, <see langword="false"/>.</returns>
		internal static bool ApproxGreater(float a, float b) => a - b > threshold;
		#endregion
		#region method ApproxGreaterOrEquals
		/// <summary>
		/// Checks if a is greater than or equals b
		/// </summary>
		/// <param name="a">The first value of bounds type.</param>
		/// <param name="b">The second value of bounds type.</param>
		/// <returns><see langword="true"/> if a greater or equals b; otherwise, <see langword="false"/>.</returns>
		internal static bool ApproxGreaterOrEquals(GrapeCity.ActiveReports.PageReportModel.Length a, GrapeCity.ActiveReports.PageReportModel.Length b) => ApproxGreaterOrEquals(a.ToTwips(), b.ToTwips());

		/// <summary>
		/// Checks if a is greater than or equals b
		/// </summary>
		/// <param name="a">The first float value.</param>
		/// <param name="b">The second float value.</param>
		/// <returns><see langword="true"/> if a greater or equals b; otherwise, <see langword="false"/>.</returns>
		internal static bool ApproxGreaterOrEquals(float a, float b) => a - b >= -threshold;
		#endregion
		#endregion

		#region method GetDisplayNameForType

		public static string GetDisplayNameForType(System.Type type)
		{
			if (type == null)
			{
				throw new System.ArgumentException("the type can't be null", "type");
			}

			// A DisplayNameAttribute declared directly on the type wins; inherited attributes are
			// not consulted.
			if (type.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), false) is System.ComponentModel.DisplayNameAttribute[] displayName && displayName.Length > 0)
			{
				return displayName[0].DisplayName;
			}

			var str = type.ToString();

			var lastIndex = str.LastIndexOf(".");

			// The name is cut after the last dot, so a nested type keeps its '+' form. A name
			// whose only dot is at index 0 is returned unchanged.
			if (lastIndex > 0)
			{
				str = str.Substring(lastIndex + 1);
			}

			return str;
		}

		public static string GetDisplayNameForType(string plgTypeStr)
		{
			// Split always returns at least one element, so the empty check never fires. An
			// assembly-qualified name keeps only the type part before the first comma.
			var ar = plgTypeStr.Split(',');

			if (ar.Length == 0)
			{
				return string.Empty;
			}

			var str = ar[0];

			var lastIndex = str.LastIndexOf(".");

			if (lastIndex > 0)
			{
				str = str.Substring(lastIndex + 1);
			}

			return str;
		}
		#endregion

		#region method IsValidCLRIdentifier
		/// <summary>
		/// Indicates whether identifier is valid CLR identifier.
		/// </summary>
		public static bool IsValidCLRIdentifier(string expressionName)
		{
			if (string.IsNullOrEmpty(expressionName))
			{
				return false;
			}

			// A leading underscore is rejected even though later underscores are allowed. Letters
			// from any script pass.
			if (System.Char.IsDigit(expressionName, 0) || expressionName[0] == '_')
			{
				return false;
			}

			for (var i = 0; i < expressionName.Length; i++)
			{
				if (!System.Char.IsLetterOrDigit(expressionName, i) && expressionName[i] != '_')
				{
					return false;
				}
			}

			return true;
		}
		#endregion

		#region border-related methods

		#region method MakeClientRect

		/// <summary>
		/// Returns clientRectangle calculated with padding from each border
		/// based on border's width
		/// </summary>
		internal static System.Drawing.Rectangle MakeClientRect(System.Drawing.Rectangle rect, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.ComponentBorders borders)
		{
			var clientRectangle = rect;
			var leftWidth = borders.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left) / 2;
			var topWidth = borders.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Top) / 2;
			var rightWidth = borders.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Right) / 2;
			var bottomWidth = borders.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Bottom) / 2;

			// Integer halving drops odd pixels, e.g. a border width of 3 grows the rectangle by 1
			// on that side.
			clientRectangle.X -= leftWidth;
			clientRectangle.Width += leftWidth + rightWidth;
			clientRectangle.Y -= topWidth;
			clientRectangle.Height += topWidth + bottomWidth;

			return clientRectangle;
		}

		#endregion

		#region methodOverload RenderBorder

		public static void RenderBorders(System.Drawing.Graphics g, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer)
		{
			RenderBorders(g, designer, 1);
		}

		public static void RenderBorders(System.Drawing.Graphics g, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer, float opacity)
		{
			// Glyphs with empty bounds or unsited components draw nothing.
			if ((designer == null) || (designer.ControlGlyph == null) || designer.ControlGlyph.ControlBounds.IsEmpty)
			{
				return;
			}
			if (designer.Component == null || designer.Component.Site == null)
			{
				return;
			}

			var outerRect = GetOuterClientRectangle(designer);
			var clientRect = GetClientRectangle(designer);

			var hasRoundingRadius = HasRoundingRadius(designer);
			var isEllipse = IsEllipse(designer);
			var isRectangle = IsRectangle(designer);

			// opacity is the maximum allowed alpha value
			var maxAlpha =(int)System.Math.Round(255 * opacity);
			// Opacity outside 0..1 is clamped here, so an opacity of 1.5 still caps alpha at 255
			// and a negative opacity yields fully transparent borders.
			maxAlpha = System.Math.Min(255, System.Math.Max(0, maxAlpha));

			// Brush style for current component's border.
			var topStyle = designer.BorderStyles.GetStyle(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Top);
			var leftStyle = designer.BorderStyles.GetStyle(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left);

			// The single-rectangle fast path applies only to plain rectangular items. Shapes
			// flagged as ellipse or rectangle, and anything with rounded corners, always fall
			// through to per-side or ellipse rendering.
			if (!hasRoundingRadius && !isEllipse && !isRectangle)
			{
				// render the whole 'steady border' at once
				if (topStyle == GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle.Solid || topStyle == GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle.Dashed || topStyle == GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle.DashDot || topStyle == GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle.DashDotDot || topStyle == GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle.Dotted || topStyle == GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle.Double)
				{
					// top, left, bottom and right borders must be the same
					if (topStyle == leftStyle)
					{
						if (topStyle == designer.BorderStyles.GetStyle(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Bottom))
						{
							if (leftStyle == designer.BorderStyles.GetStyle(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Right))
							{
								// top, left, bottom and right widths must be the same
								var topWidth = designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Top);
								var leftWidth = designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left);
								if (topWidth == leftWidth)
								{
									if (topWidth == designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Bottom))
									{
										if (leftWidth == designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Right))
										{
											// top, left, bottom and right colors must be the same
											var topColor = designer.BorderStyles.GetColor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Top);
											var leftColor = designer.BorderStyles.GetColor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left);
											if (topColor == leftColor)
											{
												if (topColor == designer.BorderStyles.GetColor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Bottom))
												{
													if (leftColor == designer.BorderStyles.GetColor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Right))
													{
														// Render the 'steady-border'
														topColor = System.Drawing.Color.FromArgb(System.Math.Min(maxAlpha, topColor.A), topColor);
														RenderBorder(g, designer, topStyle, topWidth, topColor);
														return;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// if either borders are rounded or borders are not all the same then
			// iterate through the borders
			if (isEllipse)
			{
				RenderEllipseBorder(g, designer, maxAlpha);
				return;
			}
			RenderBorder(g, designer, outerRect, clientRect, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Top, maxAlpha);
			RenderBorder(g, designer, outerRect, clientRect, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left, maxAlpha);
			RenderBorder(g, designer, outerRect, clientRect, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Bottom, maxAlpha);
			RenderBorder(g, designer, outerRect, clientRect, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Right, maxAlpha);

		}

		#endregion

		#region method RenderEllipseBorder
		private static void RenderEllipseBorder(System.Drawing.Graphics g, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer, int maxAlpha)
		{
			var width = designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left);
			// A zero-width left border hides the whole ellipse border.
			if (width == 0)
			{
				return;
			}

			var borderPenStyle = designer.BorderStyles.GetStyle(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left);
			var borderColor = designer.BorderStyles.GetColor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left);

			using (var pen = CreateBorderPen(borderPenStyle, borderColor, width))
			{
				System.Drawing.Color dark; // color for drawing the dark lines of the border
				System.Drawing.Color grey; // color for drawing the grey lines of the border
				CalculatePenColors(borderPenStyle, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left, borderColor, out dark, out grey);

				var oldClip = default(System.Drawing.Region);

				// Artifact is not visible when line width is equal to or less than 2 
				if (width > 2)
				{
					var bounds = designer.ControlGlyph.ControlBounds;
					var inflateSize = (int)System.Math.Round(width / 2.0f);
					bounds.Inflate(inflateSize, inflateSize);
					var path = new System.Drawing.Drawing2D.GraphicsPath();
					path.AddEllipse(bounds);

					// The previous clip is saved so the temporary intersection does not leak into
					// later drawing on the same Graphics.
					oldClip = g.Clip;
					g.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
				}
				pen.Color = System.Drawing.Color.FromArgb(System.Math.Min(maxAlpha, dark.A), dark);
				g.DrawEllipse(pen, designer.ControlGlyph.ControlBounds);
				if (oldClip != null)
				{
					g.Clip = oldClip;
				}
			}
		}
		#endregion
		#region method IsEllipse
		private static bool IsEllipse(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer)
		{
			if (designer is not GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ShapeDesigner shapeDesigner)
			{
				return false;
			}

			return shapeDesigner.IsEllipse;
		}
		#endregion
		#region method IsRectangle
		private static bool IsRectangle(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer)
		{
			if (designer is not GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ShapeDesigner shapeDesigner)
			{
				return false;
			}

			return shapeDesigner.IsRectangle;
		}
		#endregion
		#region method GetOuterClientRectangle
		/// <summary>
		/// calculates the rectangle that is the same size as the control glyph's boundaries but clipped by
		/// half the width of the border on each side.
		/// </summary>
		/// <param name="designer">associated designer</param>
		/// <returns>new rectangle for the area of the control glyph shrunk by the border widths</returns>
		public static System.Drawing.Rectangle GetOuterClientRectangle(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer)
		{
			var bounds = designer.ControlGlyph.ControlBounds;
			var leftOffset = designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left) / 2;
			var topOffset = designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Top) / 2;
			var rightOffset = designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Right) / 2;
			var bottomOffset = designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Bottom) / 2;

			bounds.X -= leftOffset;
			// The extra pixel accounts for DrawRectangle drawing one pixel past Width and Height,
			// so the outer rectangle encloses the outline drawn on the bounds.
			bounds.Width += leftOffset + rightOffset + 1;
			bounds.Y -= topOffset;
			bounds.Height += topOffset + bottomOffset + 1;
			return bounds;
		}
		#endregion

		#region method GetClipPathForDesigner
		/// <summary>
		/// creates a GraphicsPath object that represents the clip path of the component
		/// </summary>
		/// <param name="baseDesigner">designer of each report component</param>
		/// <param name="graphics">the graphics being used</param>
		/// <param name="bounds">the bounds of the component</param>
		public static System.Drawing.Drawing2D.GraphicsPath GetClipPathForDesigner(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportItemDesigner baseDesigner, System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds)
		{
			// Only designers implementing IRoundingRadiusHolder can produce a clip path; every
			// other designer gets null.
			if (baseDesigner is not IRoundingRadiusHolder)
			{
				return null;
			}

			// get the roundings for the outside border - left, top, right and bottom
			var topRoundings = GetRoundingsFromDesigner(baseDesigner, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Top);
			var bottomRoundings = GetRoundingsFromDesigner(baseDesigner, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Bottom);

			// if there is no rouding, return null to avoid the overhead of clipping
			if ((topRoundings.Width == 0) && (topRoundings.Height == 0) && (bottomRoundings.Width == 0) && (bottomRoundings.Height == 0))
			{
				return null;
			}

			var path = new System.Drawing.Drawing2D.GraphicsPath();
			float dia;

			// create the path from top/left, going clock wise
			dia = topRoundings.Width;
			if (dia > 0)
			{
				// The arcs are added in clockwise order starting at the top-left, each sweeping 90
				// degrees, so consecutive segments join into one outline. The straight lines run
				// corner to corner, and GraphicsPath connects them to the arcs.
				path.AddArc(bounds.Left, bounds.Top, dia, dia, 180F, 90F);
			}
			path.AddLine(new System.Drawing.Point(bounds.Left, bounds.Top), new System.Drawing.Point(bounds.Right, bounds.Top));

			dia = topRoundings.Height;
			if (dia > 0)
			{
				path.AddArc(bounds.Right - dia, bounds.Top, dia, dia, 270F, 90F);
			}
			path.AddLine(new System.Drawing.Point(bounds.Right, bounds.Top), new System.Drawing.Point(bounds.Right, bounds.Bottom));

			dia = bottomRoundings.Width;
			if (dia > 0)
			{
				path.AddArc(bounds.Right - dia, bounds.Bottom - dia, dia, dia, 0, 90F);
			}
			path.AddLine(new System.Drawing.Point(bounds.Right, bounds.Bottom), new System.Drawing.Point(bounds.Left, bounds.Bottom));

			dia = bottomRoundings.Height;
			if (dia > 0)
			{
				path.AddArc(bounds.Left, bounds.Bottom - dia, dia, dia, 90F, 90F);
			}
			path.AddLine(new System.Drawing.Point(bounds.Left, bounds.Bottom), new System.Drawing.Point(bounds.Left, bounds.Top));
			return path;
		}
		#endregion
		#region method GetClientRectangle
		/// <summary>
		/// gets the client rectangle for designers
		/// </summary>
		/// <param name="designer">designer of each report component</param>
		/// <returns>the client rectangle for designers</returns>
		public static System.Drawing.Rectangle GetClientRectangle(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer)
		{
			// A null designer or glyph yields an empty rectangle rather than throwing, so callers
			// may pass designers that have no glyph yet.
			if (designer == null || designer.ControlGlyph == null)
			{
				return default(System.Drawing.Rectangle);
			}

			var clipBounds = designer.ControlGlyph.ClipBounds;
			// At least 1 px is always inset, even with zero-width borders, so content never paints
			// over the glyph edge.
			var clipHeight = System.Math.Max(1, designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Left) / 2);
			var clipWidth = System.Math.Max(1, designer.BorderStyles.GetWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Top) / 2);
			var adjHeight = GetAdjustedWidth(designer, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Right);
			var adjWidth = GetAdjustedWidth(designer, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Bottom);
			clipBounds.X += clipHeight;
			clipBounds.Width -= clipHeight + adjHeight;
			clipBounds.Y += clipWidth;
			clipBounds.Height -= clipWidth + adjWidth;
			return clipBounds;
		}
		#endregion

		#region private method GetAdjustedWidth
		/// <summary>
		/// gets the adjusted width value based on the width of the border on the opposite side
		/// </summary>
		/// <param name="designer">designer of the report components</param>
		/// <param name="border">border identifier</param>
		/// <returns>the adjusted width based on the width of the border on the opposite side</returns>
		private static int GetAdjustedWidth(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border border)
		{
			var width = designer.BorderStyles.GetWidth(border);
			// Odd widths round up on the right and bottom, e.g. width 3 insets 1 on the left or
			// top and 2 on the right or bottom, so both halves together cover the full width.
			return width / 2 + (width % 2);
		}
		#endregion
		#region methodOverload RenderBorder
		/// <overloadsToDescribe>Renders a border of the component.</overloadsToDescribe>
		/// <summary>
		/// Renders the borderof the component.
		/// </summary>
		/// <param name="g">a graphics context for drawing the border</param>
		/// <param name="bounds">bounds of the border</param>
		/// <param name="borderStyle">the border style</param>
		/// <param name="width">width of the border</param>
		/// <param name="color">color of the border</param>
		internal static void RenderBorder(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle borderStyle, int width, System.Drawing.Color color)
		{
			if (width == 0)
			{
				return;
			}
			using (var pen = CreateBorderPen(borderStyle, color, width))
			{
				g.DrawRectangle(pen, bounds);
			}
		}

		private static void RenderBorder(System.Drawing.Graphics g, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle borderStyle, int width, System.Drawing.Color color)
		{
			if (width == 0)
			{
				return;
			}
			using (var pen = CreateBorderPen(borderStyle, color, width))
			{
				g.DrawRectangle(pen, designer.ControlGlyph.ControlBounds);
			}
		}
		#endregion

		#region method HasRoundingRadius
		/// <summary>
		/// indicates whether the item has a rounding radius or not
		/// </summary>
		/// <param name="designer">designer of each report component</param>
		private static bool HasRoundingRadius(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer)
		{
			var size = GetRoundingsFromDesigner(designer, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Top);
			// Only the top and bottom rounding pairs are checked; they cover all four corners.
			if (size.Width != 0 || size.Height != 0)
			{
				return true;
			}
			size = GetRoundingsFromDesigner(designer, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border.Bottom);
			if (size.Width != 0 || size.Height != 0)
			{
				return true;
			}
			// if all are zero, return false
			return false;
		}
		#endregion
		#region method GetRoundingsFromDesigner
		/// <summary>
		/// gets the roundings from the designer
		/// </summary>
		/// <param name="designer">Designer of the component, such as ShapeDesigner.</param>
		/// <param name="borderIndex">border identifier</param>
		/// <returns>a size based on the radius on each corner</returns>
		private static System.Drawing.Size GetRoundingsFromDesigner(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner designer, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner.Border borderIndex)
		{
			// if this is a rectangle (no rounding), avoid the overhead of reflection
			if (IsRectangle(designer))
			{
				return System.Drawing.Size.Empty;
			}
			return GetRadiusesForBorder(borderIndex, designer);
		}
		#endregion
		#endregion
	}
}
