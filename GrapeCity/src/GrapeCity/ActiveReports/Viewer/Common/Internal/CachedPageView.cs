/*
 * Provides extension helpers over layout areas. They turn an area's bounds into a RectangleF or a
 * Rect, or into a Rect scaled by 1/1440 (twips to inches). They flatten a page's header, body and
 * footer into the leaf areas beneath them, and they copy an area into a standalone snapshot.
 * GetAllAreas builds one combined sequence and hands it to Recursive, which walks it depth-first.
 * The detached copy keeps geometry, content range and name but cuts every link to page, parent and
 * children.
 */
using System;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Implementation;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	public static class LayoutAreaExtensions
	{
		public const double TwipsPerInch = 1440f;

		/// <summary>
		/// Captures the area's values into a new object, so the result no longer depends on the
		/// page tree the original belongs to.
		/// </summary>
		public static Extensibility.Layout.ILayoutArea Detach(this Extensibility.Layout.ILayoutArea area) => new DetachedLayoutArea(area);

		public static System.Drawing.RectangleF GetRectangleF(this Extensibility.Layout.ILayoutArea area) => new System.Drawing.RectangleF(area.Left, area.Top, area.Width, area.Height);

		public static Rect GetRect(this Extensibility.Layout.ILayoutArea area) => new Rect(area.Left, area.Top, area.Width, area.Height);

		/// <summary>
		/// The factor is the twips-per-inch ratio, so an area whose bounds are given in twips comes
		/// back in inches.
		/// </summary>
		public static Rect GetRectIn(this Extensibility.Layout.ILayoutArea area) => area.GetRect().Scale(1d / 1440d);

		public static System.Collections.Generic.IEnumerable<Extensibility.Layout.ILayoutArea> GetAllAreas(this Extensibility.Layout.ILayoutPage layoutPage)
		{
			var children = System.Linq.Enumerable.Empty<Extensibility.Layout.ILayoutArea>();
			// A missing section, or one with null children, is skipped. Sections are always
			// visited in header, body, footer order, so results come back in that order.
			if (layoutPage.Header?.Children is { } headerChildren)
				children = System.Linq.Enumerable.Concat(children, headerChildren);
			if (layoutPage.BodyArea?.Children is { } bodyAreaChildren)
				children = System.Linq.Enumerable.Concat(children, bodyAreaChildren);
			if (layoutPage.Footer?.Children is { } footerChildren)
				children = System.Linq.Enumerable.Concat(children, footerChildren);
			// The sequence is lazy: nothing is walked until the caller enumerates it, and each
			// enumeration walks the page again.
			return Recursive(children);
		}

		private static System.Collections.Generic.IEnumerable<Extensibility.Layout.ILayoutArea> Recursive(System.Collections.Generic.IEnumerable<Extensibility.Layout.ILayoutArea> children)
		{
			foreach (var area in children)
			{
				// Only leaves are yielded, meaning areas whose Children is null or empty. A
				// container area itself never appears in the result, only the leaves below it.
				if (area.Children == null || !System.Linq.Enumerable.Any(area.Children))
					yield return area;
				else
					foreach (var descendant in Recursive(area.Children))
					{
						yield return descendant;
					}
			}
		}

		/// <summary>
		/// Snapshot returned by Detach. Position flags are always false and the tree links are
		/// null, so code that navigates from it finds no neighbours.
		/// </summary>
		private class DetachedLayoutArea : Extensibility.Layout.ILayoutArea
		{
			public DetachedLayoutArea(Extensibility.Layout.ILayoutArea area)
			{
				this.Left = area.Left;
				this.Top = area.Top;
				this.Width = area.Width;
				this.Height = area.Height;
				this.ContentRange = area.ContentRange;
				this.Name = area.Name;
			}
			public float Left { get; }

			public float Top { get; }

			public float Width { get; }

			public float Height { get; }

			public Extensibility.Layout.IContentRange ContentRange { get; }

			public bool IsFirstHorizontally => false;

			public bool IsLastHorizontally => false;

			public bool IsFirstVertically => false;

			public bool IsLastVertically => false;

			public System.Collections.Generic.IReadOnlyList<Extensibility.Layout.ILayoutArea> Children => null;

			public Extensibility.Layout.ILayoutPage Page => null;

			public Extensibility.Layout.ILayoutArea Parent => null;

			public string Name { get; }

			/// <summary>
			/// Throws on access; callers must reach the report item through ContentRange instead.
			/// </summary>
			public Extensibility.Rendering.Components.IReportItem ReportItem => throw new Exception("Use ContentRange.ReportItem");

			public System.Collections.Generic.IList<Rendering.Components.InteractiveArea> InteractivityAreas => null;
		}
	}
}
