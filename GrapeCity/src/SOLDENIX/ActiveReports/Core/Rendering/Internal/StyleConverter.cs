/*
 * Converts report style settings and enum values into the chart renderer's drawing types: backdrop
 * fills, border pens, tick styles, markers, title alignment and legend or position alignment. Some
 * enum conversions are switch statements; others look up one of three Hashtables that the static
 * constructor fills once, and each lookup returns a fixed default when the key is absent.
 * CreateBackdrop tries an image from the service provider first, then a gradient, then a solid
 * color. The pen helpers chain together: CreateGraphicsLine resolves the color, and
 * CreateGraphicsLineWithColorOverride adds the width and the dash style from GetBorderStyle.
 */
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using MarkerType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.MarkerType;
	using Position = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Position;
	using TitlePosition = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.TitlePosition;
	using LegendPosition = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.LegendPosition;
	internal static class StyleConverter
	{
		/// <summary>
		/// Keyed by Position and holding Alignment values; read only through MapPosition.
		/// </summary>
		private static readonly Hashtable _mapPosition = new Hashtable(10);

		private static readonly Hashtable _mapLineStyle = new Hashtable(6);

		/// <summary>
		/// Some legend positions share an alignment, e.g. LeftBottom and BottomLeft both give
		/// Alignment.BottomLeft, so this mapping cannot be reversed.
		/// </summary>
		private static readonly Hashtable _mapLegendPosition = new Hashtable(12);

		public static GradientType GetGradientType(IStyle style)
		{
			// An empty end color means no gradient, whatever the gradient type string says.
			if (style.BackgroundGradientEndColor.Length == 0)
			{
				return GradientType.None;
			}
			try
			{
				// A type string that is not a GradientType name makes Enum.Parse throw
				// ArgumentException, which is caught so the result is None.
				return (GradientType)Enum.Parse(typeof(GradientType), style.BackgroundGradientType, ignoreCase: true);
			}
			catch (ArgumentException)
			{
			}
			return GradientType.None;
		}

		public static BackdropFill CreateBackdrop(IServiceProvider serviceProvider, IStyle style, IDrawingCanvas canvas)
		{
			BackdropFill backdrop = null;
			// With no provider the image step is skipped and a color fill is built. With a
			// provider but no locator service or no canvas, the method returns null and builds no
			// fill.
			if (serviceProvider != null)
			{
				IImageLocatorService imageLocatorService = serviceProvider.GetService(typeof(IImageLocatorService)) as IImageLocatorService;
				if (imageLocatorService == null || canvas == null)
				{
					return null;
				}
				ImageInfo imageData = imageLocatorService.GetImageData(style, false);
				if (imageData != null && imageData.Stream != null)
				{
					backdrop = new BackdropFill(imageData, PicturePutStyle.Stretched);
				}
			}
			if (backdrop == null)
			{
				// A transparent background is swapped for the default color.
				Color color = ParseColor(style.BackgroundColor, RenderHelpers2.DefaultBackgroundColor);
				if (color == Color.Transparent)
				{
					color = RenderHelpers2.DefaultBackgroundColor;
				}
				GradientType gradientType = GetGradientType(style);
				// Compares with the enum's zero value. Any parsed gradient type other than that
				// value builds a two-color gradient.
				if (gradientType != 0)
				{
					Color color2 = ParseColor(style.BackgroundGradientEndColor, Color.Transparent);
					// If both ends are Transparent, no gradient is built and the method returns
					// null.
					if (!(color == Color.Transparent) || !(color2 == Color.Transparent))
					{
						backdrop = new BackdropFill(gradientType, color, color2);
					}
				}
				else
				{
					backdrop = new BackdropFill(color);
				}
			}
			return backdrop;
		}

		public static LineStyle GetBorderStyle(IStyle style)
		{
			// An empty string maps to BorderDrawingStyle.None and then to LineStyle.None. A
			// non-empty string that is not an enum name makes Enum.Parse throw, and nothing here
			// catches it.
			return MapBorderStyle((!style.DefaultBorderStyle.Equals(string.Empty)) ? ((BorderDrawingStyle)Enum.Parse(typeof(BorderDrawingStyle), style.DefaultBorderStyle, ignoreCase: true)) : BorderDrawingStyle.None);
		}

		public static Pen2 CreateGraphicsLineWithColorOverride(IStyle style, Color color)
		{
			// The border width is converted to twips, the unit Pen2 receives here.
			float width = style.DefaultBorderWidth.ToTwips();
			LineStyle lineStyle = GetBorderStyle(style);
			return new Pen2(color, width, lineStyle);
		}

		public static Pen2 CreateGraphicsLine(IStyle style)
		{
			Color color = style.DefaultBorderColor.ToColor();
			// An unset border color becomes Transparent, so the pen draws nothing visible instead
			// of carrying an empty color.
			if (color.IsEmpty)
			{
				color = Color.Transparent;
			}
			return CreateGraphicsLineWithColorOverride(style, color);
		}

		public static ShadowBorder CreateBorderItem(IStyle style)
		{
			return new ShadowBorder(CreateGraphicsLine(style), 0);
		}

		public static bool IsDefaultLineColor(Color color)
		{
			// Returns true for both an empty color and Transparent, the two values
			// CreateGraphicsLine treats as "no color".
			if (!color.IsEmpty)
			{
				return color == Color.Transparent;
			}
			return true;
		}

		public static TickStyle MapTickmark(TickMark tickMark)
		{
			switch (tickMark)
			{
			case TickMark.None:
				return TickStyle.None;
			case TickMark.Inside:
				return TickStyle.Inside;
			case TickMark.Outside:
				return TickStyle.Outside;
			case TickMark.Cross:
				return TickStyle.Cross;
			// Any TickMark value not listed falls back to no tick marks.
			default:
				return TickStyle.None;
			}
		}

		public static ChartMarker.MarkerType MapMarkerType(MarkerType markerType)
		{
			switch (markerType)
			{
			case MarkerType.Circle:
				return ChartMarker.MarkerType.Circle;
			case MarkerType.Cross:
				return ChartMarker.MarkerType.Cross;
			case MarkerType.Diamond:
				return ChartMarker.MarkerType.Diamond;
			case MarkerType.None:
				return ChartMarker.MarkerType.None;
			case MarkerType.Square:
			// Auto has no marker of its own and is drawn as a square.
			case MarkerType.Auto:
				return ChartMarker.MarkerType.Square;
			case MarkerType.Triangle:
				return ChartMarker.MarkerType.Triangle;
			default:
				return ChartMarker.MarkerType.None;
			}
		}

		public static Alignment MapPosition(Position position)
		{
			// A Position value missing from the table gives Alignment.Auto.
			if (!_mapPosition.ContainsKey(position))
			{
				return Alignment.Auto;
			}
			return (Alignment)_mapPosition[position];
		}

		public static LineStyle MapBorderStyle(BorderDrawingStyle borderStyle)
		{
			// A border style missing from the table gives a solid line.
			if (!_mapLineStyle.ContainsKey(borderStyle))
			{
				return LineStyle.Solid;
			}
			return (LineStyle)_mapLineStyle[borderStyle];
		}

		public static StringAlignmentEx MapTitlePosition(TitlePosition position)
		{
			switch (position)
			{
			case TitlePosition.Near:
				return StringAlignmentEx.Near;
			case TitlePosition.Center:
				return StringAlignmentEx.Center;
			case TitlePosition.Far:
				return StringAlignmentEx.Far;
			// Any other title position is centered.
			default:
				return StringAlignmentEx.Center;
			}
		}

		public static Alignment MapFloatingLegendPosition(LegendPosition position)
		{
			// A legend position missing from the table places the legend on the right.
			if (!_mapLegendPosition.ContainsKey(position))
			{
				return Alignment.Right;
			}
			return (Alignment)_mapLegendPosition[position];
		}

		/// <summary>
		/// Fills all three lookup tables before any static method runs.
		/// </summary>
		static StyleConverter()
		{
			_mapPosition[Position.Auto] = Alignment.Auto;
			_mapPosition[Position.Bottom] = Alignment.Bottom;
			_mapPosition[Position.BottomLeft] = Alignment.BottomLeft;
			_mapPosition[Position.BottomRight] = Alignment.BottomRight;
			_mapPosition[Position.Center] = Alignment.Center;
			_mapPosition[Position.Left] = Alignment.Left;
			_mapPosition[Position.Right] = Alignment.Right;
			_mapPosition[Position.Top] = Alignment.Top;
			_mapPosition[Position.TopLeft] = Alignment.TopLeft;
			_mapPosition[Position.TopRight] = Alignment.TopRight;
			_mapLineStyle[BorderDrawingStyle.None] = LineStyle.None;
			_mapLineStyle[BorderDrawingStyle.Solid] = LineStyle.Solid;
			_mapLineStyle[BorderDrawingStyle.Dashed] = LineStyle.Dash;
			_mapLineStyle[BorderDrawingStyle.Dotted] = LineStyle.Dot;
			_mapLineStyle[BorderDrawingStyle.DashDot] = LineStyle.DashDot;
			_mapLineStyle[BorderDrawingStyle.DashDotDot] = LineStyle.DashDotDot;
			_mapLegendPosition[LegendPosition.BottomCenter] = Alignment.Bottom;
			_mapLegendPosition[LegendPosition.BottomLeft] = Alignment.BottomLeft;
			_mapLegendPosition[LegendPosition.BottomRight] = Alignment.BottomRight;
			_mapLegendPosition[LegendPosition.LeftBottom] = Alignment.BottomLeft;
			_mapLegendPosition[LegendPosition.LeftCenter] = Alignment.Left;
			_mapLegendPosition[LegendPosition.LeftTop] = Alignment.TopLeft;
			_mapLegendPosition[LegendPosition.RightBottom] = Alignment.BottomRight;
			_mapLegendPosition[LegendPosition.RightCenter] = Alignment.Right;
			_mapLegendPosition[LegendPosition.RightTop] = Alignment.TopRight;
			_mapLegendPosition[LegendPosition.TopCenter] = Alignment.Top;
			_mapLegendPosition[LegendPosition.TopLeft] = Alignment.TopLeft;
			_mapLegendPosition[LegendPosition.TopRight] = Alignment.TopRight;
		}

		private static Color ParseColor(string color, Color defaultValue)
		{
			// ToColor may still return an empty color; in that case defaultValue is returned
			// instead. For example, with Color.Transparent as the default, an empty result becomes
			// Color.Transparent.
			Color color2 = color.ToColor(defaultValue);
			if (!color2.IsEmpty)
			{
				return color2;
			}
			return defaultValue;
		}
	}
}
