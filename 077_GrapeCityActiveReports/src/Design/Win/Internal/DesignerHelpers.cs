/*
 * Static helpers for the report designer surface: looking up designer services for a sited
 * component, drawing the background grid, comparing lengths with a twip tolerance, naming types
 * and checking identifiers, and computing border rectangles, rounded-corner clip paths and border
 * strokes for report item designers. Painting code gets its rectangles from
 * GetOuterClientRectangle and GetClientRectangle. It then calls RenderBorders, which decides
 * between one rectangle stroke, an ellipse stroke, or four separate sides. Corner radii flow from
 * GetCornerRounding through GetRoundingsFromDesigner into HasRoundingRadius and
 * GetClipPathForDesigner. The only shared mutable state is the static regex list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using DrawingSize = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;
using BorderStyle = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.BorderStyle;


namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Common static utility functions.
	/// </summary>
	internal static partial class DesignerHelpers
	{
		#region Private fields
		
		/// <summary>
		/// The attribute name for getting the DisplayName of a given type.
		/// </summary>
		private const string DisplayName = "DisplayName";

		/// <summary>
		/// Prefix that will be added to the name of a calendar.
		/// </summary>
		private const string CalendarPrefix = "calendar:";

		/// <summary>
		/// Border width of the X axis.
		/// </summary>
		private const int XBorderWidth = 1;
		/// <summary>
		/// An epsilon to compare floating-point numbers
		/// </summary>
		const float Epsilon = 0.00001f;
		/// <summary>
		/// Tolerance in twips used by all Approx* comparisons, so differences under about one twip
		/// count as equal.
		/// </summary>
		const float threshold = 0.999f;

		internal const string DefaultFontFamily = "Arial";
		internal const float DefaultFontHeight = 10.0f;
		#endregion Private fields

		private const string _fieldsCollectionName = "Fields";
		private const string _globalsCollectionName = "Globals";
		private const string _parametersCollectionName = "Parameters";
		private const string _userCollectionName = "User";
		private const string _globalsPrefix = "&";
		private const string _parametersPrefix = "@";

		private const char EscapeSymbol = (char)92; // "\"

		/// <summary>
		/// Named groups: ExpressionType captures "Fields" or "Parameters", and Field captures the
		/// name, followed by a Value suffix. The conditional on Field reads a bare name when it
		/// follows "!", stopping at a dot, parenthesis, pipe or space. Otherwise it reads a quoted
		/// name in which doubled quotes are allowed. Example: Fields!Amount.Value gives
		/// ExpressionType "Fields", Field "Amount", and ".Value" matches the [\W]+Value branch.
		/// </summary>
		private const string FieldsAndParametersRegularExpressionStr =
		@"(?<Expression>" +
			@"(" +
			@"(?<ExpressionType>(Fields|Parameters))" + //scope part " Fields!" or "Parameters!"
			@"[\W]+" + //here can be some string, which will be written back, used mostly for save text formatting
			@"(?:Item[^""]+[""])?" + //for Item["string"] collection indexer
			@"(?<Field>" +
				@"(?(?<=!)" + //dispatcher by use of double-quotation for escaping
					@"([^(\.|\() ]+)|" + //if field without double-quotaion
					@"(?<="")([^""]("""")?)+" + //if field with double-quotation escaping
			")" +
			")" +
			"((([\\W]+Properties)?[(\" ]+Value[)\" ]+)|([\\W]+Value))" +
		"))+"; // Any number of pairs (Fields/Parameters) + (Item["Name"].Value/!Name.Value)
		#region Static fields

		private static List<Regex> _regularExpressions = new List<Regex>();
		#endregion Static fields

		///<summary>
		/// Makes a copy of any given object.  
		/// If the type is ICloneable then it will simply call ICloneable.Clone,
		/// otherwise the object is copied.
		/// Calling clone on a null object will throw a ArgumentNullException;
		/// if the copy fails, null is returned.
		/// </summary>
		public static object Clone(object original)
		{
			object clone;

			// Preserve the nice exception when null is past
			if (original == null) throw new ArgumentNullException("original");

			// Try ICloneable first
			ICloneable cloner = original as ICloneable;
			// An ICloneable object is cloned through its own Clone, and the copier is never tried.
			if (cloner != null) return cloner.Clone();

			// Attempt to copy the object
			clone = null;
			try
			{
				// The copier gets a predicate that matches ISite instances. Any exception from the
				// copy is swallowed, so clone stays null.
				clone = ObjectCopier.Copy(original, o => o is ISite);
			}
			catch (Exception)
			{
				NameValueCollection ctx = new NameValueCollection();
				ctx.Add("Utils.Clone", "Object deserialization failed");
			}
            // Null here means the copy threw; a null argument throws earlier instead.
            return clone;
        }


		/// <summary>
		/// Reads a 16-byte guid from the stream
		/// </summary>
		public static Guid ReadGuidFromStream(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			// 16 byte guid
			byte[] rgb = new byte[16];
			// A single Read call must deliver exactly 16 bytes; any other count throws rather than
			// building a Guid from a partly filled buffer.
			if (stream.Read(rgb, 0, 16) != 16)
			{
				throw new InvalidOperationException("Invalid stream content: expecting 16 bytes");
			}

			return new Guid(rgb);
		}

		/// <summary>
		/// Gets whether snapping to lines is on for the report that holds the item
		/// </summary>
		public static bool GetSnapToLines(IComponent item)
		{
			// Each link in the chain (site, designer host, PageReport root, ReportDesigner) can be
			// missing, and any missing link yields false.
			if (item == null || item.Site == null)
			{
				return false;
			}

			IDesignerHost idh = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (idh == null)
			{
				return false;
			}

			PageReport pageDefinition = idh.RootComponent as PageReport;
			if (pageDefinition == null)
			{
				return false;
			}

			// The designer is looked up for the Report inside the PageReport, not for the
			// PageReport itself as GetReportDefinitionDesigner does.
			ReportDesigner rd = idh.GetDesigner(pageDefinition.Report) as ReportDesigner;
			if (rd == null)
			{
				return false;
			}
			return rd.SnapToLines;
		}

		/// <summary>
		/// Gets whether snapping to the grid is on for the report that holds the item
		/// </summary>
		public static bool GetSnapToGrid(IComponent item)
		{
			if (item == null || item.Site == null)
			{
				return false;
			}

			IDesignerHost idh = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (idh == null)
			{
				return false;
			}

			PageReport pageDefinition = idh.RootComponent as PageReport;
			if (pageDefinition == null)
			{
				return false;
			}

			ReportDesigner rd = idh.GetDesigner(pageDefinition.Report) as ReportDesigner;
			if (rd == null)
			{
				return false;
			}
			return rd.SnapToGrid;
		}



		/// <summary>
		/// Returns the root PageReport of the item's designer host, or null when the item is
		/// unsited, there is no host, or the root is another type.
		/// </summary>
		public static PageReport GetReportDefinition(IComponent item)
		{
			if (item == null || item.Site == null)
			{
				return null;
			}

			IDesignerHost idh = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (idh == null)
			{
				return null;
			}

			return idh.RootComponent as PageReport;
		}

		public static ReportDefinitionDesigner GetReportDefinitionDesigner(IComponent item)
		{
			if (item?.Site == null)
			{
				return null;
			}

			IDesignerHost idh = item.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (idh == null)
			{
				return null;
			}

			PageReport pageDefinition = idh.RootComponent as PageReport;
			if (pageDefinition == null)
			{
				return null;
			}

			// Here the designer of the PageReport root itself is requested, and it is returned
			// only if it is a ReportDefinitionDesigner.
			return idh.GetDesigner(pageDefinition) as ReportDefinitionDesigner;
		}

		/// <summary>
		/// Lazily yields start, then start+step, start+2·step, and so on while the value stays
		/// below length. start itself is yielded even if it already reaches length. Example: (360,
		/// 360, 1000) yields 360 and 720. The step must be positive, or the loop never reaches
		/// length.
		/// </summary>
		internal static IEnumerable<float> MakeStreamOfFloats(float start, float step, float length)
		{
			yield return start;
			var offset = start + step;
			while (offset < length)
			{
				yield return offset;
				offset += step;
			}
		}

		private static void DrawGrid(float step, DrawingSize areaInPx, ConversionService converter, Pen pen, Graphics g)
		{
			// Starting at step rather than 0 skips a line on the left and top edges. Positions are
			// generated in twips and converted back to display units for drawing.
			var xPoints = MakeStreamOfFloats(step, step, converter.XToDesignTwips(areaInPx.Width))
				.Select(x => converter.HorizontalTwipsToDisplayUnits(x));

			var yPoints = MakeStreamOfFloats(step, step, converter.YToDesignTwips(areaInPx.Height))
				.Select(y => converter.VerticalTwipsToDisplayUnits(y));

			// Lines stop two pixels short of the area's right and bottom edges.
			xPoints.ForEach(xP => g.DrawLine(pen, xP, 0, xP, areaInPx.Height - 2));
			yPoints.ForEach(yP => g.DrawLine(pen, 0, yP, areaInPx.Width - 2, yP));
		}

		private static void DrawDots(Graphics g, float step, DrawingSize areaInPx, ConversionService converter, Color dotColor)
		{
			// Dots start at 0, and TakeWhile cuts off positions that land outside the pixel area
			// after conversion.
			var xPoints = MakeStreamOfFloats(0, step, converter.XToDesignTwips(areaInPx.Width))
				.Select(x => converter.HorizontalTwipsToDisplayUnits(x))
				.TakeWhile(q => q < areaInPx.Width);

			var yPoints = MakeStreamOfFloats(0, step, converter.YToDesignTwips(areaInPx.Height))
				.Select(y => converter.VerticalTwipsToDisplayUnits(y))
				.TakeWhile(q => q < areaInPx.Height)
				.ToArray();

			using (var p = new Pen(dotColor))
			{
				foreach (var xP in xPoints)
					foreach (var yP in yPoints)
					{
						// A half-pixel rectangle drawn with the pen renders as a single dot.
						g.DrawRectangle(p, xP, yP, 0.5f, 0.5f);
					}
			}
		}

		public static void DrawGrid(Graphics g, Rectangle clipRect, ReportDesigner reportDesigner, Color backgroundColor, ConversionService converter, bool drawMajorLines)
		{
			var gridSpacing = reportDesigner.GridSpacing;
			var gridMode = reportDesigner.GridMode;
			var spacing = gridSpacing.ToTwips();
			// On a dark background (brightness under 0.5) all grid colors switch to white so the
			// grid stays visible.
			var windowColorIsDark = backgroundColor.GetBrightness() < 0.5;

			switch (gridMode)
			{
				case GridMode.Lines:
					using (var pen = new Pen(windowColorIsDark ? Color.White : DesignSettings.RegularGridLineColor))
						DrawGrid(spacing, clipRect.Size, converter, pen, g);
					break;
				case GridMode.Dots:
					var dotColor = windowColorIsDark ? Color.White : DesignSettings.DotColor;
					DrawDots(g, spacing, clipRect.Size, converter, dotColor);
					break;
				default:
					// Only Lines and Dots are drawn; any other mode throws.
					throw new ArgumentException("Unknown gridMode: " + gridMode);
			}
			if (drawMajorLines)
			{
				//major grid lines
				var majorStep = GetOriginalUnitSizeInTwips(reportDesigner.RulerUnits == MeasurementUnits.Imperial
					? Length.Unit.Inches
					: reportDesigner.RulerUnits == MeasurementUnits.Metric
						? Length.Unit.Centimeters
						: converter.DefaultLengthUnit);
				using (var pen = new Pen(windowColorIsDark ? Color.White : DesignSettings.MajorGridLineColor))
					DrawGrid(majorStep, clipRect.Size, converter, pen, g);
			}
		}

		/// <summary>
		/// Returns true for fixed page and body components, false otherwise
		/// </summary>
		public static bool NeedsMajorLines(IComponent o)
		{
			return o is FixedPage || o is Body || o is PageHeaderFooter;
		}


		private static float GetOriginalUnitSizeInTwips(Length.Unit unit)
		{
			// Any unit other than centimeters, including the converter default, is treated as
			// inches.
			return unit == Length.Unit.Centimeters ? TwipsInCentimeter : TwipsInInch;
		}

		internal static decimal GetOriginalUnitSizeInDecimal(Length length)
		{
			// Returns the length expressed in its own original unit, for example 2.54 for a length
			// entered in centimeters. Units other than inches and centimeters give zero.
			var unit = length.OriginalUnit;
			if (unit == Length.Unit.Inches)
			{
				return (decimal)length.ToInches();
			}
			return unit == Length.Unit.Centimeters ? (decimal)length.ToCentimeters() : decimal.Zero;
		}

		internal static bool ApproxLess(Length a, Length b)
		{
			return ApproxLess(a.ToTwips(), b.ToTwips());
		}

		internal static bool ApproxLess(float a, float b)
		{
			// Strictly less only by more than the tolerance: ApproxLess(100, 100.5) is false,
			// ApproxLess(100, 101.5) is true.
			return b - a > threshold;
		}

		internal static bool ApproxLessOrEquals(Length a, Length b)
		{
			return ApproxLessOrEquals(a.ToTwips(), b.ToTwips());
		}

		internal static bool ApproxLessOrEquals(float a, float b)
		{
			// True when a is below b or within the tolerance above it: (101.5, 101) is true, (102,
			// 101) is false.
			return b - a >= -threshold;
		}

		internal static bool ApproxEquals(Length a, Length b)
		{
			return ApproxEquals(a.ToTwips(), b.ToTwips());
		}

		internal static bool ApproxEquals(float a, float b)
		{
			// Inclusive band: values up to 0.999 twips apart are equal, so ApproxEquals(100,
			// 100.5) is true.
			return Math.Abs(b - a) <= threshold;
		}

		internal static bool ApproxGreater(Length a, Length b)
		{
			return ApproxGreater(a.ToTwips(), b.ToTwips());
		}

		internal static bool ApproxGreater(float a, float b)
		{
			return a - b > threshold;
		}

		internal static bool ApproxGreaterOrEquals(Length a, Length b)
		{
			return ApproxGreaterOrEquals(a.ToTwips(), b.ToTwips());
		}

		internal static bool ApproxGreaterOrEquals(float a, float b)
		{
			// Mirror of ApproxLessOrEquals with the operands reversed.
			return a - b >= -threshold;
		}

		/// <summary>
		/// Gets the DisplayName from the DisplayName attribute for the given type.
		/// </summary>
		public static string GetDisplayNameForType(Type type)
		{
			if (type == null)
			{
				throw new ArgumentException("the type can't be null", "type");
			}
			// Only attributes declared on the type itself are considered (inherit is false). The
			// first one wins.
			DisplayNameAttribute[] arr = type.GetCustomAttributes(typeof(DisplayNameAttribute), false) as DisplayNameAttribute[];
			if (arr != null && arr.Length > 0)
			{
				return arr[0].DisplayName;
			}
			// Falls back to the text after the last dot of the full name, for example
			// "System.String" gives "String". A dot at index 0 is kept.
			string friendlyName = type.ToString();
			int indexOfDot = friendlyName.LastIndexOf(".");
			if (indexOfDot > 0)
			{
				friendlyName = friendlyName.Substring(indexOfDot + 1);
			}
			return friendlyName;
		}

		/// <summary>
		/// Gets the DisplayName from the DisplayName attribute for the given type.
		/// </summary>
		public static string GetDisplayNameForType(string type)
		{
			//Don't want to use Type.GetType(), since this name is
			//Used in many cases when there is no external Type.
			string[] tokens = type.Split(new Char[] { ',' });
			if (tokens.Length == 0)
			{
				return string.Empty;
			}

			string friendlyName = tokens[0];
			int indexOfDot = friendlyName.LastIndexOf(".");
			if (indexOfDot > 0)
			{
				friendlyName = friendlyName.Substring(indexOfDot + 1);
			}
			return friendlyName;
		}

		/// <summary>
		/// Checks if the given value is valid for a CLR identifier.
		/// </summary>
		public static bool IsValidCLRIdentifier(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return false;
			}

			// Can't start with a digit or an '_'
			if (Char.IsDigit(value, 0) || value[0] == '_')
			{
				return false;
			}

			for (int i = 0; i < value.Length; i++)
			{
				// Any character other than a letter, digit or underscore fails, for example the
				// hyphen in "a-b".
				if (!Char.IsLetterOrDigit(value, i) && value[i] != '_')
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Grows the rectangle outward by half of each border width using integer division.
		/// Example: borders of 3 on every side move X and Y back by 1 and add 2 to Width and
		/// Height.
		/// </summary>
		internal static Rectangle MakeClientRect(Rectangle outer, ReportComponentDesigner.ComponentBorders borders)
		{
			Rectangle result = outer;

			int xLeft = borders.GetWidth(ReportComponentDesigner.Border.Left) / 2;
			int yTop = borders.GetWidth(ReportComponentDesigner.Border.Top) / 2;
			int xRight = borders.GetWidth(ReportComponentDesigner.Border.Right) / 2;
			int yBottom = borders.GetWidth(ReportComponentDesigner.Border.Bottom) / 2;

			result.X -= xLeft;
			result.Width += xLeft + xRight;

			result.Y -= yTop;
			result.Height += yTop + yBottom;
			return result;
		}

		public static void RenderBorders(Graphics graphics, ReportComponentDesigner designer)
		{
			RenderBorders(graphics, designer, 1F);
		}

		public static void RenderBorders(Graphics graphics, ReportComponentDesigner designer, float opacity)
		{
			if (designer == null || designer.ControlGlyph == null || designer.ControlGlyph.ControlBounds.IsEmpty)
			{
				return;
			}

			if (designer.Component == null || designer.Component.Site == null)
			{
				return;
			}

			Rectangle outer = GetOuterClientRectangle(designer);
			Rectangle client = GetClientRectangle(designer);

			bool hasRoundings = HasRoundingRadius(designer);
			bool isEllipse = IsEllipse(designer);
			bool isRectangle = IsRectangle(designer);
			// Opacity is scaled to 0–255 and clamped. Border colors then take the smaller of this
			// alpha and their own, so opacity can only make a border more transparent.
			int alpha = (int) Math.Round(255 * opacity);
			alpha = Math.Min(255, Math.Max(0, alpha));
			BorderStyle topBorderStyle = designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Top);

			// Fast path: when no rounding or shape applies and all four sides share the same
			// style, width and color, with a style from the listed set, one rectangle stroke
			// replaces four sides.
			if (!hasRoundings && !isEllipse && !isRectangle && (
				topBorderStyle == BorderStyle.Solid ||
				topBorderStyle == BorderStyle.Dashed ||
				topBorderStyle == BorderStyle.DashDot ||
				topBorderStyle == BorderStyle.DashDotDot ||
				topBorderStyle == BorderStyle.Dotted ||
				topBorderStyle == BorderStyle.Double
				) && 
				topBorderStyle == designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Left) &&
				topBorderStyle == designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Bottom) &&
				designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Left) == designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Right) &&
				designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top) == designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left) &&
				designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left) == designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Bottom) &&
				designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Bottom) == designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Right) &&
				designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Top) == designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Left) &&
				designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Left) == designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Bottom) &&
				designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Bottom) == designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Right))
			{
				Color color = designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Top);
				color = Color.FromArgb(Math.Min(alpha, color.A), color);

				RenderBorder(graphics, designer, topBorderStyle, designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top), color);
				return;
			}

			if (isEllipse)
			{
				RenderEllipseBorder(graphics, designer, alpha);
				return;
			}

			// Every other case draws the sides one by one in the order top, left, bottom, right.
			RenderBorder(graphics, designer, outer, client, ReportComponentDesigner.Border.Top, alpha);
			RenderBorder(graphics, designer, outer, client, ReportComponentDesigner.Border.Left, alpha);
			RenderBorder(graphics, designer, outer, client, ReportComponentDesigner.Border.Bottom, alpha);
			RenderBorder(graphics, designer, outer, client, ReportComponentDesigner.Border.Right, alpha);
		}

		private static void RenderEllipseBorder(Graphics graphics, ReportComponentDesigner designer, int alpha)
		{
			// Ellipses take style, color and width from the left border only, and a zero width
			// draws nothing.
			int width = designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left);
			if (width == 0)
			{
				return;
			}

			BorderStyle style = designer.BorderStyles.GetStyle(ReportComponentDesigner.Border.Left);
			Color color = designer.BorderStyles.GetColor(ReportComponentDesigner.Border.Left);
			using (Pen p = CreateBorderPen(style, color, width))
			{
				Color order0, order1;
				CalculatePenColors(style, ReportComponentDesigner.Border.Left, color, out order0, out order1);

				Region prevClipRegion = null;

				// For strokes wider than 2 px, drawing is clipped to the bounds inflated by half
				// the width. Example: width 5 gives Math.Round(2.5) = 2 px. This trims the part of
				// the centered stroke that would spill outside that ellipse.
				if (width > 2)
				{
					Rectangle rect = designer.ControlGlyph.ControlBounds;
					int widthCorrection = (int) Math.Round(width / 2F);
					rect.Inflate(widthCorrection, widthCorrection);

					GraphicsPath path = new GraphicsPath();
					path.AddEllipse(rect);

					prevClipRegion = graphics.Clip;
					graphics.SetClip(path, CombineMode.Intersect);
				}

				// The pen color comes from the first color computed by CalculatePenColors, with
				// its alpha capped by the requested opacity.
				p.Color = Color.FromArgb(Math.Min(alpha, order0.A), order0);
				graphics.DrawEllipse(p, designer.ControlGlyph.ControlBounds);

				// Restores the clip saved before the intersection so later painting is not limited
				// to the ellipse.
				if (prevClipRegion != null)
				{
					graphics.Clip = prevClipRegion;
				}
			}
		}

		private static bool IsEllipse(ReportComponentDesigner rd)
		{
			ShapeDesigner shape = rd as ShapeDesigner;
			if (shape == null)
			{
				return false;
			}

			return shape.IsEllipse;
		}

		private static bool IsRectangle(ReportComponentDesigner rd)
		{
			ShapeDesigner shape = rd as ShapeDesigner;
			if (shape == null)
			{
				return false;
			}

			return shape.IsRectangle;
		}

		public static Rectangle GetOuterClientRectangle(ReportComponentDesigner designer)
		{
			// Expands ControlBounds by half of each border width plus one pixel on width and
			// height. Example: bounds (10,10,100,50) with width 4 on every side give (8,8,105,55).
			Rectangle result = designer.ControlGlyph.ControlBounds;

			int widthLeft = designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left) / 2;
			int widthTop = designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top) / 2;
			int widthRight = designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Right) / 2;
			int widthBottom = designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Bottom) / 2;

			result.X -= widthLeft;
			result.Width += widthLeft + widthRight + 1;

			result.Y -= widthTop;
			result.Height += widthTop + widthBottom + 1;

			return result;
		}

		public static GraphicsPath GetClipPathForDesigner(ReportItemDesigner designer, Graphics graphics, Rectangle rect)
		{
			// Returns null for designers without rounding radii, or when all four corner sizes are
			// zero, so callers can skip clipping.
			if (!(designer is IRoundingRadiusHolder))
			{
				return null;
			}
			var topSize = GetRoundingsFromDesigner(designer, ReportComponentDesigner.Border.Top);
			var bottomSize = GetRoundingsFromDesigner(designer, ReportComponentDesigner.Border.Bottom);
			if (topSize.Width == 0 && topSize.Height == 0 && bottomSize.Width == 0 && bottomSize.Height == 0)
			{
				return null;
			}

			var path = new GraphicsPath();

			// Each arc uses one size for both dimensions, so the values act as diameters. Corners
			// are added clockwise: top-left from topSize.Width, top-right from topSize.Height,
			// bottom-right from bottomSize.Width, bottom-left from bottomSize.Height.
			var xRight = topSize.Width;
			if (xRight > 0)
			{
				path.AddArc(rect.Left, rect.Top, xRight, xRight, 180, 90);
			}
			path.AddLine(new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top));

			xRight = topSize.Height;
			if (xRight > 0)
			{
				path.AddArc(rect.Right - xRight, rect.Top, xRight, xRight, 270, 90);
			}
			path.AddLine(new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom));

			xRight = bottomSize.Width;
			if (xRight > 0)
			{
				path.AddArc(rect.Right - xRight, rect.Bottom - xRight, xRight, xRight, 0, 90);
			}
			path.AddLine(new Point(rect.Right, rect.Bottom), new Point(rect.Left, rect.Bottom));

			xRight = bottomSize.Height;
			if (xRight > 0)
			{
				path.AddArc(rect.Left, rect.Bottom - xRight, xRight, xRight, 90, 90);
			}
			path.AddLine(new Point(rect.Left, rect.Bottom), new Point(rect.Left, rect.Top));
			return path;
		}

		public static Rectangle GetClientRectangle(ReportComponentDesigner designer)
		{
			if (designer == null || designer.ControlGlyph == null)
			{
				return default(Rectangle);
			}

			// Shrinks ClipBounds by half of each border width. Left and top always move in by at
			// least 1 px, and right and bottom take the extra pixel of an odd width. Example:
			// widths of 3 give X+1 and Width−3; widths of 0 give X+1 and Width−1.
			Rectangle result = designer.ControlGlyph.ClipBounds;

			int widthLeft = Math.Max(1, designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left) / 2);
			int widthTop = Math.Max(1, designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top) / 2);
			int widthRight = GetAdjustedWidth(designer, ReportComponentDesigner.Border.Right);
			int widthBottom = GetAdjustedWidth(designer, ReportComponentDesigner.Border.Bottom);

			result.X += widthLeft;
			result.Width -= widthLeft + widthRight;

			result.Y += widthTop;
			result.Height -= widthTop + widthBottom;

			return result;
		}

		// Like GetClientRectangle, but the extra pixel from an odd line
		// with is on the right/bottom side
		private static int GetAdjustedWidth(ReportComponentDesigner designer, ReportComponentDesigner.Border border)
		{
			int width = designer.BorderStyles.GetWidth(border);
			int halfWidth = width / 2;
			// Example: width 5 gives 2 + 1 = 3; width 4 gives 2.
			return halfWidth + width % 2;
		}

		internal static void RenderBorder(Graphics graphics, Rectangle rect, BorderStyle style, int width, Color color)
		{
			// A zero width draws nothing, so no pen is created.
			if (width == 0)
			{
				return;
			}

			using (Pen p = CreateBorderPen(style, color, width))
			{
				graphics.DrawRectangle(p, rect);
			}
		}

		private static void RenderBorder(Graphics graphics, ReportComponentDesigner designer, BorderStyle style, int width, Color color)
		{
			if (width == 0)
			{
				return;
			}

			using (Pen p = CreateBorderPen(style, color, width))
			{
				graphics.DrawRectangle(p, designer.ControlGlyph.ControlBounds);
			}
		}

		private static bool HasRoundingRadius(ReportComponentDesigner rd)
		{
			DrawingSize size = GetRoundingsFromDesigner(rd, ReportComponentDesigner.Border.Top);
			if (size.Width != 0 || size.Height != 0)
			{
				return true;
			}

			size = GetRoundingsFromDesigner(rd, ReportComponentDesigner.Border.Bottom);
			if (size.Width != 0 || size.Height != 0)
			{
				return true;
			}
			return false;
		}
	
		private static DrawingSize GetRoundingsFromDesigner(ReportComponentDesigner rd, ReportComponentDesigner.Border border)
		{
			// Rectangle shapes always report no rounding, whatever radii the designer holds.
			return IsRectangle(rd) ? DrawingSize.Empty : GetRadiusesForBorder(border, rd);
		}

		private static Length GetCornerRounding(Corner corner, float maxRadius, ReportComponentDesigner designer)
		{
			// The designer must implement IRoundingRadiusHolder, otherwise this cast throws.
			var shape = (IRoundingRadiusHolder)designer;

			ExpressionInfo ei;
			switch (corner)
			{
				case Corner.TopLeft:
					ei = shape.RoundingRadius.TopLeft;
					break;
				case Corner.TopRight:
					ei = shape.RoundingRadius.TopRight;
					break;
				case Corner.BottomRight:
					ei = shape.RoundingRadius.BottomRight;
					break;
				case Corner.BottomLeft:
					ei = shape.RoundingRadius.BottomLeft;
					break;
				default: return Length.Empty;
			}

			// A corner with an empty expression falls back to the shared default radius.
			if (IsEmptyExpression(ei))
			{
				ei = shape.RoundingRadius.Default;
			}

			var cornerRounding = designer.Evaluator.EvaluateAsLength(ei);

			// An undefined result uses maxRadius. The radius is doubled into a diameter and
			// negatives become 0. Example: 300 twips becomes 600; then a control 500 twips wide
			// and 2000 high caps it at 500.
			var twipsValue = (cornerRounding.IsUndefined ? maxRadius : cornerRounding.ToTwips()) * 2;
			twipsValue = Math.Max(0, twipsValue);

			var twipsConstrain = designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(
					designer.ControlGlyph.Bounds.Size, cornerRounding.OriginalUnit);
			var width = twipsConstrain.Width.ToTwips();
			// A non-positive width or height is not used as a cap.
			if (width > 0)
			{
				twipsValue = Math.Min(width, twipsValue);
			}

			var height = twipsConstrain.Height.ToTwips();
			if (height > 0)
			{
				twipsValue = Math.Min(height, twipsValue);
			}

			// The result keeps the unit the radius was written in.
			return Length.FromTwips(twipsValue, cornerRounding.OriginalUnit);
		}
	}
}
