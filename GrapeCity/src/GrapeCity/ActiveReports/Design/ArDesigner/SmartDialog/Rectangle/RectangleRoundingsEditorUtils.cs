/*
 * Converts between the corner radii stored on a Shape or CrossSectionBox and the pixel positions
 * of grab handles drawn inside a smart-panel adorner window. GetRectangleGlyphBounds defines the
 * drawing area. GetCornerRadius maps a stored radius to a pixel offset, and SetCornersRadius maps
 * a dragged offset back and writes it through a ComponentProperty. GetRadius resolves a corner's
 * override against Default, and GetEqualCorners groups corners that share a radius. Shapes use a
 * scale where the glyph's shorter side equals 200 units, while cross-section boxes scale by a
 * maximum derived from the control's size on the design surface.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Linq.Expressions;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Controls;
	using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.SectionReportModel;
	using System.ComponentModel.Design;

	internal sealed class RectangleRoundingsEditorUtils
	{
		public const int HandleSize = 8;
		/// <summary>
		/// With HandleSize 8 this is 4, the distance from a handle's origin to its centre.
		/// </summary>
		public const int HandleOffset = HandleSize / 2;

		/// <summary>
		/// Returns the member name from a lambda such as () =&gt; shape.RoundingRadius and throws
		/// for any other expression body.
		/// </summary>
		private static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
		{
			if ((!(propertyExpression.Body is MemberExpression expression)))
			{
				throw new ArgumentException("Valid lambda-expression required (e.g. '() => object.Property')");
			}
			return expression.Member.Name;
		}

		/// <summary>
		/// For CornerType.All the stored Default radius is used (0 when null); any other corner
		/// resolves through GetRadius. For a Shape the scale is glyphBase/200, so a radius of 50 in
		/// a 100-pixel glyph becomes 25 pixels. For a CrossSectionBox the radius is first capped at
		/// half the maximum, then scaled by glyphBase/max. For example, with max 96, radius 60 and
		/// glyphBase 100, the result is 48*100/96 = 50. Any other control type throws.
		/// </summary>
		public static int GetCornerRadius(IServiceProvider serviceProvider, SmartPanelBehaviorService sps, ReportControlDesigner designer, CornerType corner)
		{
			var grabHandleParent = GetRectangleGlyphBounds(sps);
			var glyphBase = Math.Min(grabHandleParent.Width, grabHandleParent.Height);
			var cornersRadius = GetCornersRadius(designer);
			float radiusInAR = cornersRadius.Default.GetValueOrDefault();
			if (corner != CornerType.All)
				radiusInAR = GetRadius(cornersRadius, corner);
			if (!(designer.Control is CrossSectionBox) && !(designer.Control is Shape))
				throw new ArgumentException("designer");
			var proportion = glyphBase / 200f;
			if ((designer.Control is CrossSectionBox))
			{
				var corsssectionboxmaxradius = GetCrossBoxMaxRadius(serviceProvider, designer);
				radiusInAR = Math.Min(corsssectionboxmaxradius / 2, radiusInAR);
				proportion = (glyphBase) / corsssectionboxmaxradius;
			}
			return (int)(radiusInAR * proportion);
		}

		/// <summary>
		/// Starts from 0.1 and, when the root designer is a ReportDesigner, uses the shorter side
		/// of the control's bounds on its section surface. The control's parent must be a Section
		/// for that cast. The result is multiplied by GridSettings2.dpiX and clamped to the range
		/// 0.1 to 1000.
		/// </summary>
		internal static float GetCrossBoxMaxRadius(IServiceProvider serviceProvider, ReportControlDesigner designer)
		{
			var relativeUnit = 0.1f;
			var iDesignerHost = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (iDesignerHost.GetDesigner(iDesignerHost.RootComponent) is GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner reportDesigner)
			{
				var rectF = reportDesigner.DesignerSurfaceView.GetSectionSurface((Section)designer.Control.Parent).GetControlItem(designer.Control).Bounds;
				relativeUnit = Math.Min(rectF.Width, rectF.Height);
			}
			return Math.Min(1000, Math.Max(0.1f, relativeUnit * GridSettings2.dpiX));
		}

		/// <summary>
		/// All and TopLeft share the fixed origin (4, 4). The right-hand handles sit at X+Width-4
		/// and the bottom ones at Y+Height+4 of the glyph bounds. For example, bounds (8, 16, 104,
		/// 68) give a bottom-right origin of (108, 88). Any other corner value returns Point.Empty.
		/// </summary>
		public static Point GetGrabHandleOrigin(SmartPanelBehaviorService sps, CornerType corner)
		{
			var glyphBounds = GetRectangleGlyphBounds(sps);
			if (corner == CornerType.All || corner == CornerType.TopLeft)
				return new Point(HandleOffset, HandleOffset);
			if (corner == CornerType.BottomLeft)
				return new Point(HandleOffset, glyphBounds.Y + glyphBounds.Height + HandleOffset);
			if (corner == CornerType.TopRight)
				return new Point(glyphBounds.X + glyphBounds.Width - HandleOffset, HandleOffset);
			if (corner == CornerType.BottomRight)
				return new Point(glyphBounds.X + glyphBounds.Width - HandleOffset, glyphBounds.Y + glyphBounds.Height + HandleOffset);
			else
				return Point.Empty;
		}

		/// <summary>
		/// Takes the adorner bounds, trims one pixel from each size, then shrinks by 8 on each side
		/// horizontally and 16 vertically. For example, a 121x101 adorner at the origin gives (8,
		/// 16, 104, 68). Without a service or adorner control it returns Rectangle.Empty, which
		/// makes glyphBase 0 in callers.
		/// </summary>
		public static Rectangle GetRectangleGlyphBounds(SmartPanelBehaviorService sps)
		{
			if (sps == null || sps.AdornerWindowControl == null)
				return Rectangle.Empty;
			var bounds = sps.AdornerWindowControl.Bounds;
			bounds.Width--;
			bounds.Height--;

			bounds.Inflate(-HandleSize, -HandleSize * 2);
			return bounds;
		}

		/// <summary>
		/// Re-reads the radii for each call and compares the resolved values for the two corners.
		/// </summary>
		public static int CompareCorners(ReportControlDesigner designer, CornerType cornerType1, CornerType cornerType2)
		{
			var radius1 = GetRadius(GetCornersRadius(designer), cornerType1);
			var radius2 = GetRadius(GetCornersRadius(designer), cornerType2);
			return radius1.CompareTo(radius2);
		}

		/// <summary>
		/// Each specific corner uses its own value when set and otherwise falls back to Default, or
		/// 0 when Default is null. CornerType.All and any unmatched value always get that fallback.
		/// </summary>
		public static float GetRadius(CornersRadius cornersRadius, CornerType corner)
		{
			float value = cornersRadius.Default.GetValueOrDefault();
			if (corner == CornerType.TopLeft)
				value = (cornersRadius.TopLeft != null) ? (float)cornersRadius.TopLeft : value;
			if (corner == CornerType.TopRight)
				value = (cornersRadius.TopRight != null) ? (float)cornersRadius.TopRight : value;
			if (corner == CornerType.BottomLeft)
				value = (cornersRadius.BottomLeft != null) ? (float)cornersRadius.BottomLeft : value;
			if (corner == CornerType.BottomRight)
				value = (cornersRadius.BottomRight != null) ? (float)cornersRadius.BottomRight : value;
			return value;
		}

		/// <summary>
		/// Sorts the caller's array in place by resolved radius, then walks it. A group is closed
		/// when the end is reached or a corner's radius differs from the group's first. For
		/// example, TL=5, TR=10, BL=5, BR=10 yields one group holding TL and BL and another holding
		/// TR and BR; order inside a group is not fixed because Array.Sort is unstable.
		/// </summary>
		public static List<CornerType[]> GetEqualCorners(CornerType[] corners, ReportControlDesigner designer)
		{
			var groupList = new List<CornerType[]>();

			// Sorting the corners using the appropriately curried corner comparator
			Array.Sort(corners, (x, y) => { return CompareCorners(designer, x, y); });

			// Iterate through each corner
			int groupBegin = 0, groupEnd = 0;

			do
			{
				// Terminate the group when the corners' radii no longer match or the end of the corner list is reached
				groupEnd++;

				if (groupEnd == corners.Length || CompareCorners(designer, corners[groupBegin], corners[groupEnd]) != 0)
				{
					var group = new CornerType[groupEnd - groupBegin];
					Array.Copy(corners, groupBegin, group, 0, groupEnd - groupBegin);
					groupList.Add(group);
					groupBegin = groupEnd;
				}
			} while (groupEnd < corners.Length);

			// Return the list of corner groups
			return groupList;
		}

		/// <summary>
		/// Traces a closed diamond through the midpoints of the four edges of bounds. The caller
		/// owns the returned GraphicsPath, which is disposable.
		/// </summary>
		public static GraphicsPath CreateHandleGlyphBorder(Rectangle bounds)
		{
			// create the diamond shape around the origin
			GraphicsPath p = new GraphicsPath();
			p.StartFigure();
			p.AddLine(bounds.X + bounds.Width / 2, bounds.Y, bounds.X + bounds.Width, bounds.Y + bounds.Height / 2);
			p.AddLine(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height);
			p.AddLine(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height, bounds.X, bounds.Y + bounds.Height / 2);
			p.AddLine(bounds.X, bounds.Y + bounds.Height / 2, bounds.X + bounds.Width / 2, bounds.Y);
			p.CloseFigure();
			return p;
		}

		/// <summary>
		/// When isPointX is true, positionX is a pixel offset and is converted to stored units, the
		/// inverse of GetCornerRadius. For a Shape it becomes positionX*200/glyphBase capped at
		/// 100, so 25 pixels in a 100-pixel glyph gives 50. For a CrossSectionBox it becomes
		/// positionX*max/glyphBase capped at 1000. Otherwise the value is stored as given. Controls
		/// of any other type are ignored.
		/// </summary>
		internal static void SetCornersRadius(IServiceProvider serviceProvider, SmartPanelBehaviorService sps, ReportControlDesigner designer, CornerType corner, float positionX, bool isPointX)
		{
			var shape = designer.Control as Shape;
			var cb = designer.Control as CrossSectionBox;
			if (shape == null && cb == null)
				return;
			CornersRadius cornersRadius = (shape != null) ? shape.RoundingRadius : cb.Radius;
			if (isPointX)
			{
				var grabHandleParent = GetRectangleGlyphBounds(sps);
				var glyphBase = Math.Min(grabHandleParent.Width, grabHandleParent.Height);

				if (cb != null)
				{
					var corsssectionboxmaxradius = GetCrossBoxMaxRadius(serviceProvider, designer);
					positionX = Math.Min(1000, positionX * corsssectionboxmaxradius / glyphBase);
				}
				else
					positionX = Math.Min(100, positionX * 200 / glyphBase);
			}
			// A new CornersRadius copies Default and the three untouched corners and replaces only
			// the chosen one. CornerType.All is rejected here even though GetCornerRadius accepts
			// it.
			CornersRadius radius;
			switch (corner)
			{
				case CornerType.TopLeft:
					radius = new CornersRadius(cornersRadius.Default) { TopLeft = positionX, TopRight = cornersRadius.TopRight, BottomLeft = cornersRadius.BottomLeft, BottomRight = cornersRadius.BottomRight };
					break;
				case CornerType.TopRight:
					radius = new CornersRadius(cornersRadius.Default) { TopLeft = cornersRadius.TopLeft, TopRight = positionX, BottomLeft = cornersRadius.BottomLeft, BottomRight = cornersRadius.BottomRight };
					break;
				case CornerType.BottomLeft:
					radius = new CornersRadius(cornersRadius.Default) { TopLeft = cornersRadius.TopLeft, TopRight = cornersRadius.TopRight, BottomLeft = positionX, BottomRight = cornersRadius.BottomRight };
					break;
				case CornerType.BottomRight:
					radius = new CornersRadius(cornersRadius.Default) { TopLeft = cornersRadius.TopLeft, TopRight = cornersRadius.TopRight, BottomLeft = cornersRadius.BottomLeft, BottomRight = positionX };
					break;
				default:
					throw new ArgumentException("corner");
			}
			// The whole new CornersRadius is written through a ComponentProperty built from the
			// control and its property name, not assigned to the control directly.
			ComponentProperty componentProperty = null;
			string propName = null;

			if (shape != null)
			{
				propName = GetPropertyName(() => shape.RoundingRadius);
				componentProperty = ComponentProperty.Create(shape, propName);
			}
			if (cb != null)
			{
				propName = GetPropertyName(() => cb.Radius);
				componentProperty = ComponentProperty.Create(cb, propName);
			}
			if (propName != null)
				componentProperty.SetValue(radius);
			else
				throw new ArgumentException("Property hasn't been set. Please check that designer.Control is either Shape or CrossSectionBox.");
		}

		/// <summary>
		/// Returns the live radius object from a Shape or CrossSectionBox, or a new empty
		/// CornersRadius for any other control.
		/// </summary>
		internal static CornersRadius GetCornersRadius(ReportControlDesigner designer)
		{
			Shape shape = designer.Control as Shape;
			CrossSectionBox cb = designer.Control as CrossSectionBox;
			if (shape == null)
			{
				if (cb == null)
					return new CornersRadius();
				return cb.Radius;
			}
			return shape.RoundingRadius;
		}

		/// <summary>
		/// Returns the first corner override set, checked in the order top-left, top-right,
		/// bottom-left, bottom-right, and otherwise Default or 0. For example, if TopLeft is null
		/// and TopRight is 12, the result is 12.
		/// </summary>
		public static float GetDefaultRadius(ReportControlDesigner designer)
		{
			var cornersRadius = GetCornersRadius(designer);
			var topLeft = cornersRadius.TopLeft;
			var topRight = cornersRadius.TopRight;
			var bottomLeft = cornersRadius.BottomLeft;
			var bottomRight = cornersRadius.BottomRight;
			if (topLeft != null)
				return (float)topLeft;
			if (topRight != null)
				return (float)topRight;
			if (bottomLeft != null)
				return (float)bottomLeft;
			if (bottomRight != null)
				return (float)bottomRight;
			return cornersRadius.Default.GetValueOrDefault();
		}
	}
}
