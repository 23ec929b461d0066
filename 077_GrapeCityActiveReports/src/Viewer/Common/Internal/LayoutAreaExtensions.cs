/*
 * Extension helpers for layout areas: converting an area's bounds to rectangles, making a detached
 * copy, and flattening a page's area tree. GetAllAreas walks the header, body and footer children
 * in that order and yields only leaf areas, depth first. All of it is lazy, so the tree is read
 * during enumeration rather than at the call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Viewer.Common.Rendering;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Defines layout area extensions.
	/// </summary>
	public static class LayoutAreaExtensions
	{
		/// <summary>
		/// GetRectIn treats area coordinates as twips.
		/// </summary>
		public const double TwipsPerInch = 1440;

		/// <summary>
		/// Clones <see cref="ILayoutArea"/> as <see cref="LayoutArea"/>, without children and parent.
		/// </summary>
		/// <param name="area">The area</param>
		/// <returns>New layout area</returns>
		public static ILayoutArea Detach(this ILayoutArea area)
		{
			return new LayoutArea(area);
		}

		/// <summary>
		/// Converts area to <see cref="RectangleF"/>.
		/// </summary>
		/// <param name="area">The layout area</param>
		/// <returns>Rectangle</returns>
		public static RectangleF GetRectangleF(this ILayoutArea area)
		{
			return new RectangleF(area.Left, area.Top, area.Width, area.Height);
		}

		public static Rect GetRect(this ILayoutArea area)
		{
			return new Rect(area.Left, area.Top, area.Width, area.Height);
		}

		public static Rect GetRectIn(this ILayoutArea area)
		{
			// Divides each value by 1440, so an area 2880 twips wide becomes 2 inches wide.
			return GetRect(area).Scale(1.0 / TwipsPerInch);
		}

		/// <summary>
		/// Gets all areas including children.
		/// </summary>
		/// <param name="layoutPage">The layout page</param>
		/// <returns>List of areas</returns>
		public static IEnumerable<ILayoutArea> GetAllAreas(this ILayoutPage layoutPage)
		{
			var areas = Enumerable.Empty<ILayoutArea>();
			// A section that is null or has null children adds nothing to the sequence.
			if (layoutPage.Header != null && layoutPage.Header.Children != null)
			{
				var a = layoutPage.Header.Children;
				areas = areas.Concat(a);
			}

			if (layoutPage.BodyArea != null && layoutPage.BodyArea.Children != null)
			{
				var b = layoutPage.BodyArea.Children;
				areas = areas.Concat(b);
			}

			if (layoutPage.Footer != null && layoutPage.Footer.Children != null)
			{
				var c = layoutPage.Footer.Children;
				areas = areas.Concat(c);
			}

			return Recursive(areas);
		}


		/// <summary>
		/// Yields each area that has null or empty children; a parent's place is taken by its
		/// leaves. For example, a body child A with children B and C yields B then C, never A.
		/// </summary>
		private static IEnumerable<ILayoutArea> Recursive(IEnumerable<ILayoutArea> children)
		{
			foreach (var c in children)
			{
				if (c.Children != null && c.Children.Any())
				{
					foreach (var cc in Recursive(c.Children))
					{
						yield return cc;
					}
				}
				else
				{
					yield return c;
				}
			}
		}

		/// <summary>
		/// A copy holding only the bounds, content range and name. Parent, page and children are
		/// null, the edge flags are false, and ReportItem throws, pointing to
		/// ContentRange.ReportItem.
		/// </summary>
		private class LayoutArea : ILayoutArea
		{
			public LayoutArea(ILayoutArea area)
			{
				Left = area.Left;
				Top = area.Top;
				Width = area.Width;
				Height = area.Height;
				ContentRange = area.ContentRange;
				Name = area.Name;
			}

			public float Left { get; }
			public float Top { get; }
			public float Width { get; }
			public float Height { get; }
			public IContentRange ContentRange { get;  }
			public bool IsFirstHorizontally => false;
			public bool IsLastHorizontally => false;
			public bool IsFirstVertically => false;
			public bool IsLastVertically => false;
			public IReadOnlyList<ILayoutArea> Children => null;
			public ILayoutPage Page => null;
			public ILayoutArea Parent => null;
			public string Name { get; }

			public IReportItem ReportItem => throw new Exception("Use ContentRange.ReportItem");
			public IList<InteractiveArea> InteractivityAreas => null;
		}
	}
}
