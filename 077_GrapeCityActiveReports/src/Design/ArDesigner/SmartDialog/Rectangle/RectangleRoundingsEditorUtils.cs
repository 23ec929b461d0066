/*
 * Holds shared helpers for the smart-panel editor that adjusts corner radii of Shape and
 * CrossSectionBox controls. These helpers map between a stored radius and pixels in the adorner
 * preview. GetCornerRadius scales a stored radius to preview pixels, and SetCornersRadius with
 * scaleToView does the reverse before writing it back. Shapes use a 200-unit reference side.
 * Cross-section boxes use a limit from GetCrossBoxMaxRadius instead. GetRadius resolves a corner's
 * value, falling back to Default and then to zero. Other helpers group corners of equal radius and
 * give handle positions and the diamond outline of a handle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq.Expressions;

using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
	internal sealed class RectangleRoundingsEditorUtils
	{
		public const int HandleSize = 8;

		public const int HandleOffset = 4;

		/// <summary>
		/// Takes the member name from a lambda like () =&gt; shape.RoundingRadius. Any body that is
		/// not a member access is rejected.
		/// </summary>
		private static string GetPropertyName<T>(Expression<Func<T>> expression)
		{
			MemberExpression memberExpression = expression.Body as MemberExpression;
			if (memberExpression == null)
			{
				throw new ArgumentException("Valid lambda-expression required (e.g. '() => object.Property')");
			}
			return memberExpression.Member.Name;
		}

		/// <summary>
		/// For a Shape with glyph bounds 100x80, minSide is 80 and scale is 0.4, so a radius of 50
		/// gives 20 pixels. For a CrossSectionBox the radius is capped at half the max radius, and
		/// scale becomes minSide divided by that max.
		/// </summary>
		public static int GetCornerRadius(IServiceProvider serviceProvider, SmartPanelBehaviorService behaviorService, ReportControlDesigner designer, CornerType corner)
		{
			System.Drawing.Rectangle bounds = GetRectangleGlyphBounds(behaviorService);
			float minSide = Math.Min(bounds.Width, bounds.Height);
			CornersRadius cornersRadius = GetCornersRadius(designer);
			float radius = cornersRadius.Default.GetValueOrDefault();
			if (corner != CornerType.All)
			{
				radius = GetRadius(cornersRadius, corner);
			}
			if (!(designer.Control is CrossSectionBox) && !(designer.Control is Shape))
			{
				throw new ArgumentException("designer");
			}
			float scale = minSide / 200f;
			if (designer.Control is CrossSectionBox)
			{
				float crossBoxMaxRadius = GetCrossBoxMaxRadius(serviceProvider, designer);
				radius = Math.Min(crossBoxMaxRadius / 2f, radius);
				scale = minSide / crossBoxMaxRadius;
			}
			return (int)(radius * scale);
		}

		/// <summary>
		/// Starts from 0.1 when there is no report designer. Otherwise it uses the smaller side of
		/// the control's item bounds in its section, scales that by DesignSettings.dpiX, and clamps
		/// the result to 0.1..1000.
		/// </summary>
		internal static float GetCrossBoxMaxRadius(IServiceProvider serviceProvider, ReportControlDesigner designer)
		{
			float num = 0.1f;
			IDesignerHost designerHost = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			ReportDesigner.ReportDesigner reportDesigner = designerHost.GetDesigner(designerHost.RootComponent) as ReportDesigner.ReportDesigner;
			if (reportDesigner != null)
			{
				RectangleF bounds = reportDesigner.DesignerSurfaceView.GetSectionSurface((Section)designer.Control.Parent).GetControlItem(designer.Control).Bounds;
				num = Math.Min(bounds.Width, bounds.Height);
			}
			return Math.Min(1000f, Math.Max(0.1f, num * DesignSettings.dpiX));
		}

		/// <summary>
		/// The 4 here matches HandleOffset. All and TopLeft share the top-left origin. Any other
		/// value gives Point.Empty.
		/// </summary>
		public static Point GetGrabHandleOrigin(SmartPanelBehaviorService behaviorService, CornerType corner)
		{
			System.Drawing.Rectangle bounds = GetRectangleGlyphBounds(behaviorService);
			if (corner == CornerType.All || corner == CornerType.TopLeft)
			{
				return new Point(4, 4);
			}
			if (corner == CornerType.BottomLeft)
			{
				return new Point(4, bounds.Y + bounds.Height + 4);
			}
			if (corner == CornerType.TopRight)
			{
				return new Point(bounds.X + bounds.Width - 4, 4);
			}
			if (corner == CornerType.BottomRight)
			{
				return new Point(bounds.X + bounds.Width - 4, bounds.Y + bounds.Height + 4);
			}
			return Point.Empty;
		}

		/// <summary>
		/// The adorner bounds lose one pixel of width and height, then shrink by 8 per side
		/// horizontally and 16 vertically. For example, 200x150 at (0,0) becomes 183x117 at (8,16).
		/// </summary>
		public static System.Drawing.Rectangle GetRectangleGlyphBounds(SmartPanelBehaviorService behaviorService)
		{
			if (behaviorService == null || behaviorService.AdornerWindowControl == null)
			{
				return System.Drawing.Rectangle.Empty;
			}
			System.Drawing.Rectangle bounds = behaviorService.AdornerWindowControl.Bounds;
			bounds.Width--;
			bounds.Height--;
			bounds.Inflate(-8, -16);
			return bounds;
		}

		public static int CompareCorners(ReportControlDesigner designer, CornerType first, CornerType second)
		{
			// Compares the corners' resolved radii, so an unset corner compares as its Default.
			return GetRadius(GetCornersRadius(designer), first).CompareTo(GetRadius(GetCornersRadius(designer), second));
		}

		/// <summary>
		/// A corner's own value wins, then Default, then 0. CornerType.All returns Default.
		/// </summary>
		public static float GetRadius(CornersRadius cornersRadius, CornerType corner)
		{
			float radius = cornersRadius.Default.GetValueOrDefault();
			if (corner == CornerType.TopLeft)
			{
				radius = cornersRadius.TopLeft.GetValueOrDefault(radius);
			}
			if (corner == CornerType.TopRight)
			{
				radius = cornersRadius.TopRight.GetValueOrDefault(radius);
			}
			if (corner == CornerType.BottomLeft)
			{
				radius = cornersRadius.BottomLeft.GetValueOrDefault(radius);
			}
			if (corner == CornerType.BottomRight)
			{
				radius = cornersRadius.BottomRight.GetValueOrDefault(radius);
			}
			return radius;
		}

		/// <summary>
		/// Sorts the caller's array in place by radius, then cuts it into runs of equal radius.
		/// With TopLeft=5, TopRight=5, BottomLeft=10 and BottomRight unset with Default unset, the
		/// result is [BottomRight], [TopLeft, TopRight], [BottomLeft].
		/// </summary>
		public static List<CornerType[]> GetEqualCorners(CornerType[] corners, ReportControlDesigner designer)
		{
			ReportControlDesigner sortDesigner = designer;
			List<CornerType[]> list = new List<CornerType[]>();
			Array.Sort(corners, (CornerType x, CornerType y) => CompareCorners(sortDesigner, x, y));
			int start = 0;
			int i = 0;
			do
			{
				i++;
				if (i == corners.Length || CompareCorners(sortDesigner, corners[start], corners[i]) != 0)
				{
					CornerType[] array = new CornerType[i - start];
					Array.Copy(corners, start, array, 0, i - start);
					list.Add(array);
					start = i;
				}
			}
			while (i < corners.Length);
			return list;
		}

		/// <summary>
		/// Draws a diamond through the midpoints of the four edges of bounds.
		/// </summary>
		public static GraphicsPath CreateHandleGlyphBorder(System.Drawing.Rectangle bounds)
		{
			GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.StartFigure();
			graphicsPath.AddLine(bounds.X + bounds.Width / 2, bounds.Y, bounds.X + bounds.Width, bounds.Y + bounds.Height / 2);
			graphicsPath.AddLine(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height);
			graphicsPath.AddLine(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height, bounds.X, bounds.Y + bounds.Height / 2);
			graphicsPath.AddLine(bounds.X, bounds.Y + bounds.Height / 2, bounds.X + bounds.Width / 2, bounds.Y);
			graphicsPath.CloseFigure();
			return graphicsPath;
		}

		/// <summary>
		/// Does nothing for controls that are neither Shape nor CrossSectionBox.
		/// </summary>
		internal static void SetCornersRadius(IServiceProvider serviceProvider, SmartPanelBehaviorService behaviorService, ReportControlDesigner designer, CornerType corner, float radius, bool scaleToView)
		{
			Shape shape = designer.Control as Shape;
			CrossSectionBox crossSectionBox = designer.Control as CrossSectionBox;
			if (shape == null && crossSectionBox == null)
			{
				return;
			}
			CornersRadius oldRadius = ((shape == null) ? crossSectionBox.Radius : shape.RoundingRadius);
			// This reverses GetCornerRadius. For a Shape with minSide 80, 20 pixels becomes
			// 20*200/80 = 50, capped at 100. A CrossSectionBox uses its max radius in place of 200
			// and is capped at 1000.
			if (scaleToView)
			{
				System.Drawing.Rectangle rectangleGlyphBounds = GetRectangleGlyphBounds(behaviorService);
				float minSide = Math.Min(rectangleGlyphBounds.Width, rectangleGlyphBounds.Height);
				if (crossSectionBox != null)
				{
					float crossBoxMaxRadius = GetCrossBoxMaxRadius(serviceProvider, designer);
					radius = Math.Min(1000f, radius * crossBoxMaxRadius / minSide);
				}
				else
				{
					radius = Math.Min(100f, radius * 200f / minSide);
				}
			}
			CornersRadius value;
			// Only the chosen corner changes, and Default and the other three corners are copied
			// as they are. CornerType.All is rejected, so a caller must set corners one at a time.
			switch (corner)
			{
				case CornerType.TopLeft:
					value = new CornersRadius(oldRadius.Default)
					{
						TopLeft = radius,
						TopRight = oldRadius.TopRight,
						BottomLeft = oldRadius.BottomLeft,
						BottomRight = oldRadius.BottomRight
					};
					break;
				case CornerType.TopRight:
					value = new CornersRadius(oldRadius.Default)
					{
						TopLeft = oldRadius.TopLeft,
						TopRight = radius,
						BottomLeft = oldRadius.BottomLeft,
						BottomRight = oldRadius.BottomRight
					};
					break;
				case CornerType.BottomLeft:
					value = new CornersRadius(oldRadius.Default)
					{
						TopLeft = oldRadius.TopLeft,
						TopRight = oldRadius.TopRight,
						BottomLeft = radius,
						BottomRight = oldRadius.BottomRight
					};
					break;
				case CornerType.BottomRight:
					value = new CornersRadius(oldRadius.Default)
					{
						TopLeft = oldRadius.TopLeft,
						TopRight = oldRadius.TopRight,
						BottomLeft = oldRadius.BottomLeft,
						BottomRight = radius
					};
					break;
				default:
					throw new ArgumentException("corner");
			}
			ComponentProperty componentProperty = null;
			string text = null;
			if (shape != null)
			{
				text = GetPropertyName<CornersRadius>(() => shape.RoundingRadius);
				componentProperty = ComponentProperty.Create(shape, text);
			}
			if (crossSectionBox != null)
			{
				text = GetPropertyName<CornersRadius>(() => crossSectionBox.Radius);
				componentProperty = ComponentProperty.Create(crossSectionBox, text);
			}
			// Writes through ComponentProperty, located by the name taken from the lambda, rather
			// than assigning the property directly.
			if (text != null)
			{
				componentProperty.SetValue(value);
				return;
			}
			throw new ArgumentException("Property hasn't been set. Please check that designer.Control is either Shape or CrossSectionBox.");
		}

		/// <summary>
		/// Neither a Shape nor a CrossSectionBox gives default(CornersRadius).
		/// </summary>
		internal static CornersRadius GetCornersRadius(ReportControlDesigner designer)
		{
			Shape shape = designer.Control as Shape;
			CrossSectionBox crossSectionBox = designer.Control as CrossSectionBox;
			if (shape != null)
			{
				return shape.RoundingRadius;
			}
			if (crossSectionBox != null)
			{
				return crossSectionBox.Radius;
			}
			return default(CornersRadius);
		}

		/// <summary>
		/// Returns the first corner that has a value, in the order TopLeft, TopRight, BottomLeft,
		/// BottomRight. If none is set, it uses Default, or 0 when that is unset too.
		/// </summary>
		public static float GetDefaultRadius(ReportControlDesigner designer)
		{
			CornersRadius cornersRadius = GetCornersRadius(designer);
			float? topLeft = cornersRadius.TopLeft;
			float? topRight = cornersRadius.TopRight;
			float? bottomLeft = cornersRadius.BottomLeft;
			float? bottomRight = cornersRadius.BottomRight;
			if (topLeft.HasValue)
			{
				return topLeft.Value;
			}
			if (topRight.HasValue)
			{
				return topRight.Value;
			}
			if (bottomLeft.HasValue)
			{
				return bottomLeft.Value;
			}
			if (bottomRight.HasValue)
			{
				return bottomRight.Value;
			}
			return cornersRadius.Default.GetValueOrDefault();
		}
	}
}
