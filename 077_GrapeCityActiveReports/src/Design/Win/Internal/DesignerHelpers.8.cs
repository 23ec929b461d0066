/*
 * Helpers for the page report designer that find the fixed-page designer and its margins, compute
 * and paint the enlarged fixed-size frame of items that can overflow, clamp sizes and locations,
 * read and write overflow names across several item kinds, and walk the component tree to find
 * items, sections and section indexes. Item kinds are told apart by type tests in a fixed order.
 * Banded lists are wrapped in a BandedListComponent, and calendars are read through custom
 * properties whose names start with "calendar:". A report counts as having a fixed page only when
 * GetFixedPageDefinition finds exactly one section whose body holds exactly one FixedPage item.
 * The section and page lookups walk Parent links upward until they reach a ReportSection or a
 * FixedPage container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using System.Globalization;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static partial class DesignerHelpers
	{
		/// <summary>
		/// True for placeholders, for data regions as judged by IsDataRegionEx, and for tables of
		/// contents and subreports; GetTopLevelOverflowItems stops descending at these items.
		/// </summary>
		public static bool IsOverflowItem(ReportItem a)
		{
			return a is OverflowPlaceHolder || IsDataRegionEx(a) || a is TableOfContents || a is Subreport;
		}

		public static FixedPageDesigner GetFplDesigner(Control a)
		{
			if (a == null)
			{
				return null;
			}
			Control control = a;
			// The search starts with the control itself and climbs Parent links, so a
			// FixedPageDesigner passed in is returned as is; null when no ancestor is one.
			do
			{
				if (control is FixedPageDesigner)
				{
					return (FixedPageDesigner)control;
				}
				control = control.Parent;
			}
			while (control != null);
			return null;
		}

		public static FixedPageDesigner GetFplDesigner(Report a, IDesignerHost b)
		{
			if (b == null)
			{
				return null;
			}
			FixedPage fixedPageDefinition = GetFixedPageDefinition(a);
			if (fixedPageDefinition == null)
			{
				return null;
			}
			return b.GetDesigner(fixedPageDefinition) as FixedPageDesigner;
		}

		public static FixedPage GetFixedPageDefinition(Report a)
		{
			ReportItemCollection reportItemCollection = null;
			// With a null report the null-conditional comparison is null == 1, which is false, so
			// the result is null.
			if (a?.ReportSections.Count == 1)
			{
				reportItemCollection = a?.ReportSections[0].Body?.ReportItems;
			}
			// A null body also yields a null count here, so the method returns null unless there
			// is exactly one section holding exactly one item, and that item must be a FixedPage.
			if (reportItemCollection?.Count != 1)
			{
				return null;
			}
			return reportItemCollection[0] as FixedPage;
		}

		public static Rectangle? GetMargins(ReportDefinitionDesigner a)
		{
			// Null when there is no fixed-page designer or it has no active page glyph; otherwise
			// the glyph's bounds.
			return DesignerHelpers.GetFplDesigner(a.PageReport.Report, a.DesignerHost)?.ActivePageGlyph?.Bounds;
		}

		public static IMarginsDesigner GetMarginsProvider(ReportDefinitionDesigner a)
		{
			IDesignerHost designerHost = a.DesignerHost;
			if (designerHost == null)
			{
				return null;
			}
			PageReport pageReport = a.PageReport;
			if (pageReport == null)
			{
				return null;
			}
			Report report = pageReport.Report;
			if (report == null)
			{
				return null;
			}
			// In a fixed-page report the margins come from the active page descriptor of the
			// fixed-page designer; otherwise from the report's own designer, if it implements
			// IMarginsDesigner.
			if (IsFplReport(report))
			{
				return DesignerHelpers.GetFplDesigner(report, designerHost).ActivePageDescriptor;
			}
			return designerHost.GetDesigner(report) as IMarginsDesigner;
		}

		public static void RenderFixedSizeFrame(Graphics a, Rectangle b, Rectangle c, Color d)
		{
			// A Bitmap cannot be created with a zero width or height, so an empty frame is
			// skipped.
			if (c.Width == 0 || c.Height == 0)
			{
				return;
			}
			// The state is saved so that Restore at the end undoes the clip change made below.
			System.Drawing.Drawing2D.GraphicsState gState = a.Save();
			Region clipRegion = a.Clip;
			// Rectangle is a struct, so this inflation changes only the local copy. The item's
			// bounds, grown by one pixel on each side, are cut out of the clip so only the area
			// outside the item gets hatched.
			b.Inflate(1, 1);
			clipRegion.Exclude(b);
			a.Clip = clipRegion;
			// The hatch is drawn into an offscreen bitmap the size of c and then placed at c, so
			// the pattern starts at the frame's own corner rather than at the surface origin.
			using (Bitmap bitmap = new Bitmap(c.Width, c.Height))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					using (HatchBrush brush = new HatchBrush(HatchStyle.WideUpwardDiagonal, d, Color.Transparent))
					{
						graphics.FillRectangle(brush, new Rectangle(0, 0, c.Width, c.Height));
						a.DrawImage(bitmap, c);
					}
				}
			}
			using (Pen pen = new Pen(d))
			{
				a.DrawRectangle(pen, c);
			}
			a.Restore(gState);
		}

		/// <summary>
		/// Checks the kinds in this order: table of contents, data region, banded list, calendar.
		/// Any other component gets Rectangle.Empty.
		/// </summary>
		public static Rectangle GetFixedSizeBounds(IComponent a, Rectangle b, ConversionService c)
		{
			TableOfContents tableOfContents = a as TableOfContents;
			if (tableOfContents != null)
			{
				return DesignerHelpers.GetFixedSizeBounds(tableOfContents, b, c);
			}
			DataRegion dataRegion = a as DataRegion;
			if (dataRegion != null)
			{
				return DesignerHelpers.GetFixedSizeBounds(dataRegion, b, c);
			}
			CustomReportItem customReportItem = a as CustomReportItem;
			if (IsBandedList(customReportItem))
			{
				return DesignerHelpers.GetFixedSizeBounds(new BandedListComponent(customReportItem), b, c);
			}
			if (IsCalendar(customReportItem))
			{
				return DesignerHelpers.GetFixedSizeBounds(customReportItem, b, c);
			}
			return Rectangle.Empty;
		}

		private static Rectangle GetFixedSizeBounds(TableOfContents a, Rectangle b, ConversionService c)
		{
			Rectangle result = b;
			// Only the height can grow; the width stays that of b. For example, a height of 50
			// with a fixed height that converts to 200 gives 200, while one that converts to 30
			// leaves 50.
			result.Height = Math.Max(result.Height, c.ToDisplayHeight(a.FixedHeight));
			return result;
		}

		private static Rectangle GetFixedSizeBounds(DataRegion a, Rectangle b, ConversionService c)
		{
			return DesignerHelpers.GetFixedSizeBounds(new DesignSize(a.FixedWidth, a.FixedHeight), b, c);
		}

		private static Rectangle GetFixedSizeBounds(BandedListComponent a, Rectangle b, ConversionService c)
		{
			return DesignerHelpers.GetFixedSizeBounds(new DesignSize(a.FixedWidth, a.FixedHeight), b, c);
		}

		private static Rectangle GetFixedSizeBounds(CustomReportItem a, Rectangle b, ConversionService c)
		{
			if (!IsCalendar(a))
			{
				// Only calendars store their fixed size as custom properties; any other custom
				// item reaching this overload throws.
				throw new ArgumentException("Not supported custom report item type: " + a.Type);
			}
			// A missing property falls back to "=0", which turns into a zero Length below.
			ExpressionInfo customProperty = DesignerHelpers.GetCustomProperty(a, "calendar:FixedWidth", (ExpressionInfo)"=0");
			ExpressionInfo customProperty2 = DesignerHelpers.GetCustomProperty(a, "calendar:FixedHeight", (ExpressionInfo)"=0");
			return DesignerHelpers.GetFixedSizeBounds(new DesignSize(new Length(customProperty.ToString()), new Length(customProperty2.ToString())), b, c);
		}

		public static Rectangle GetFixedSizeBounds(DesignSize a, Rectangle b, ConversionService c)
		{
			// Each dimension takes the larger of the item bounds and the fixed size in display
			// units, so the result never shrinks below b and keeps b's location. For example, b of
			// 100x40 and a fixed size converting to 80x120 give 100x120.
			Rectangle result = b;
			result.Width = Math.Max(result.Width, c.ToDisplayWidth(a.Width));
			result.Height = Math.Max(result.Height, c.ToDisplayHeight(a.Height));
			return result;
		}

		public static void InvalidateOldFixedSizeBounds(ReportItem a, DesignSize b, Glyph c, BehaviorService d, ConversionService e)
		{
			if (a == null)
			{
				return;
			}
			// The frame is rebuilt from the old fixed size b, so the area painted before the
			// change gets repainted.
			Rectangle fixedSizeBounds = DesignerHelpers.GetFixedSizeBounds(b, c.ControlBounds, e);
			fixedSizeBounds.Inflate(2, 2);
			// Adding to Size extends only the right and bottom edges, making room for the
			// fixed-size frame and the selection frame drawn past the bounds.
			fixedSizeBounds.Size += FixedSizeGlyph.FixedSizeFrameSize;
			fixedSizeBounds.Size += ControlBodyGlyph.SelectionFrameSize;
			d.Invalidate(fixedSizeBounds);
		}

		internal static Rectangle GetDragBounds(ReportComponentDesigner a)
		{
			FixedPageDesigner fixedPageDesigner = a as FixedPageDesigner;
			if (fixedPageDesigner != null)
			{
				// A fixed page confines dragging to its margin bounds; every other designer gets a
				// rectangle from the origin that is effectively unbounded.
				return fixedPageDesigner.GetMarginBounds(fixedPageDesigner.Bounds);
			}
			return new Rectangle(0, 0, int.MaxValue, int.MaxValue);
		}

		internal static bool ShouldAccommodateChildren(ReportComponentDesigner a)
		{
			return !(a is FixedPageDesigner);
		}

		internal static DesignSize RestrictAtMaxSize(ReportComponentDesigner a, DesignSize b, DesignSize c)
		{
			// The size is clamped first, and the parents are then grown to fit it. This is skipped
			// while an undo is in progress or when the parent is a grid.
			b = DesignerHelpers.RestrictAtMaxSize(b, c);
			if (!a.UndoService.UndoInProgress && !a.IsParentGrid)
			{
				a.ResizeParents(b);
			}
			return b;
		}

		internal static DesignSize RestrictAtMaxSize(DesignSize a, DesignSize b)
		{
			// An empty limit means no maximum. Only dimensions that are approximately larger than
			// a non-negative limit are replaced. For example, a = 5in x 2in with b = 4in x -1in
			// gives 4in x 2in, because the negative height limit is ignored.
			if (b != DesignSize.Empty && (ApproxGreater(a.Width, b.Width) || ApproxGreater(a.Height, b.Height)))
			{
				a = new DesignSize(ApproxGreater(a.Width, b.Width) && b.Width >= Length.Zero ? b.Width : a.Width, ApproxGreater(a.Height, b.Height) && b.Height >= Length.Zero ? b.Height : a.Height);
			}
			return a;
		}

		internal static DesignSize RestrictAtMinSize(DesignSize a, DesignSize b)
		{
			// Unlike the maximum check, there is no test for an empty minimum here; each dimension
			// approximately below b is raised to b.
			if (ApproxLess(a.Width, b.Width) || ApproxLess(a.Height, b.Height))
			{
				a = new DesignSize(ApproxLess(a.Width, b.Width) ? b.Width : a.Width, ApproxLess(a.Height, b.Height) ? b.Height : a.Height);
			}
			return a;
		}

		internal static DesignPoint RestrictAtMaxLocation(DesignPoint a, DesignPoint b)
		{
			// The clamped left and top are both converted to the unit read from a.Left.
			Length.Unit originalUnit = a.Left.OriginalUnit;
			Length.Unit originalUnit2 = a.Left.OriginalUnit;
			// An empty limit leaves the point unchanged; a negative limit on an axis leaves that
			// axis unchanged.
			if (b != DesignPoint.Empty && (a.Left > b.Left || a.Top > b.Top))
			{
				Length left;
				if (a.Left > b.Left && b.Left.ToTwips() >= 0f)
				{
					left = UnitConverter.ConvertToUnit(b.Left, originalUnit);
				}
				else
				{
					left = a.Left;
				}
				Length top;
				if (a.Top > b.Top && b.Top.ToTwips() >= 0f)
				{
					top = UnitConverter.ConvertToUnit(b.Top, originalUnit2);
				}
				else
				{
					top = a.Top;
				}
				a = new DesignPoint(left, top);
			}
			return a;
		}

		internal static DesignPoint RestrictAtMinLocation(DesignPoint a)
		{
			Length.Unit originalUnit = a.Left.OriginalUnit;
			Length.Unit originalUnit2 = a.Top.OriginalUnit;
			// Zero lengths are built in each axis's own unit, so a negative coordinate is raised
			// to zero without changing its unit. For example, (-0.5in, 1cm) becomes (0in, 1cm).
			Length right = new Length(0.0, a.Left.OriginalUnit);
			Length bottom = new Length(0.0, a.Top.OriginalUnit);
			if (a.Left < right || a.Top < bottom)
			{
				a = new DesignPoint((a.Left < right && right.ToTwips() >= 0f) ? UnitConverter.ConvertToUnit(right, originalUnit) : a.Left, (a.Top < bottom && bottom.ToTwips() >= 0f) ? UnitConverter.ConvertToUnit(bottom, originalUnit2) : a.Top);
			}
			return a;
		}

		public static DesignSize GetFixedSize(IComponent a, DesignSize b)
		{
			ReportItem reportItem = a as ReportItem;
			if (reportItem == null)
			{
				return b;
			}
			// Undefined stays in place when the item has no fixed size, and the proposed size b is
			// then returned unchanged.
			Length width = Length.Empty;
			Length height = Length.Empty;
			DataRegion dataRegion = reportItem as DataRegion;
			if (dataRegion != null)
			{
				width = dataRegion.FixedWidth;
				height = dataRegion.FixedHeight;
			}
			TableOfContents tableOfContents = reportItem as TableOfContents;
			if (tableOfContents != null)
			{
				width = b.Width;
				height = tableOfContents.FixedHeight;
			}
			CustomReportItem customReportItem = reportItem as CustomReportItem;
			// The type checks run in sequence, and each one that matches overwrites the width and
			// height set by an earlier one.
			if (IsBandedList(customReportItem))
			{
				BandedListComponent bandedListComponent = new BandedListComponent(customReportItem);
				width = bandedListComponent.FixedWidth;
				height = bandedListComponent.FixedHeight;
			}
			if (IsCalendar(customReportItem))
			{
				width = new Length((string)DesignerHelpers.GetCustomProperty(customReportItem, "calendar:FixedWidth", (ExpressionInfo)"=0"));
				height = new Length((string)DesignerHelpers.GetCustomProperty(customReportItem, "calendar:FixedHeight", (ExpressionInfo)"=0"));
			}
			// A dimension with a fixed size becomes b plus the fixed size minus the item's current
			// size. For example, an item 2in wide, resized to 3in, with a fixed width of 5in gives
			// 3 + 5 - 2 = 6in. An undefined or approximately zero fixed size keeps b.
			return new DesignSize(width.IsUndefined || ApproxEquals(width, Length.Zero) ? b.Width : (b.Width + width - reportItem.Width), height.IsUndefined || ApproxEquals(height, Length.Zero) ? b.Height : (b.Height + height - reportItem.Height));
		}

		public static string GetOverflowName(ReportItem a)
		{
			if (a == null)
			{
				// A null item and any unhandled kind both give an empty string rather than null.
				return string.Empty;
			}
			DataRegion dataRegion = a as DataRegion;
			if (dataRegion != null)
			{
				return dataRegion.OverflowName;
			}
			Subreport subreport = a as Subreport;
			if (subreport != null)
			{
				return subreport.OverflowName;
			}
			TableOfContents tableOfContents = a as TableOfContents;
			if (tableOfContents != null)
			{
				return tableOfContents.OverflowName;
			}
			CustomReportItem customReportItem = a as CustomReportItem;
			if (IsBandedList(customReportItem))
			{
				BandedListComponent bandedListComponent = new BandedListComponent(customReportItem);
				return bandedListComponent.OverflowName;
			}
			if (IsCalendar(customReportItem))
			{
				// Passes null as the default, so a calendar without the property returns null
				// rather than an empty string.
				return (string)DesignerHelpers.GetCustomProperty(customReportItem, "calendar:OverflowName", null);
			}
			OverflowPlaceHolder overflowPlaceHolder = a as OverflowPlaceHolder;
			if (overflowPlaceHolder == null)
			{
				return string.Empty;
			}
			return overflowPlaceHolder.OverflowName;
		}

		public static void SetOverflowName(ReportItem a, string b)
		{
			if (a == null)
			{
				return;
			}
			DataRegion dataRegion = a as DataRegion;
			if (dataRegion != null)
			{
				dataRegion.OverflowName = b;
				return;
			}
			TableOfContents tableOfContents = a as TableOfContents;
			if (tableOfContents != null)
			{
				tableOfContents.OverflowName = b;
				return;
			}
			CustomReportItem customReportItem = a as CustomReportItem;
			if (IsBandedList(customReportItem))
			{
				BandedListComponent bandedListComponent = new BandedListComponent(customReportItem);
				bandedListComponent.OverflowName = b;
				// The wrapper is written back to the custom report item through
				// UpdateCustomReportItemAndNotify; otherwise the new name would exist only on the
				// temporary wrapper.
				bandedListComponent.UpdateCustomReportItemAndNotify(true);
				return;
			}
			if (IsCalendar(customReportItem))
			{
				// With null as the default, setting a null name removes the property, as
				// SetCustomProperty shows.
				DesignerHelpers.SetCustomProperty(customReportItem, "calendar:OverflowName", (ExpressionInfo)b, null);
				return;
			}
			OverflowPlaceHolder overflowPlaceHolder = a as OverflowPlaceHolder;
			if (overflowPlaceHolder != null)
			{
				overflowPlaceHolder.OverflowName = b;
			}
		}

		/// <summary>
		/// Returns the stored expression, or c when no property of that name exists.
		/// </summary>
		private static ExpressionInfo GetCustomProperty(CustomReportItem a, string b, ExpressionInfo c)
		{
			CustomPropertyDefinition customPropertyDefinition = a.CustomProperties[b];
			if (customPropertyDefinition != null)
			{
				return customPropertyDefinition.Value;
			}
			return c;
		}

		private static void SetCustomProperty(CustomReportItem a, string b, ExpressionInfo c, ExpressionInfo d)
		{
			CustomPropertyDefinitionCollection customProperties = a.CustomProperties;
			CustomPropertyDefinition customPropertyDefinition = customProperties[b];
			// A value equal to the default d is never stored: an existing entry is removed, and
			// nothing is added. Any other value updates the existing entry or adds a new one.
			if (d == c)
			{
				if (customPropertyDefinition != null)
				{
					customProperties.Remove(customPropertyDefinition);
					return;
				}
			}
			else
			{
				if (customPropertyDefinition == null)
				{
					customProperties.Add(new CustomPropertyDefinition(b, c));
					return;
				}
				customPropertyDefinition.Value = c;
			}
		}

		/// <summary>
		/// Depth-first walk. Overflow items are collected, but their contents are not searched;
		/// other items are searched only when they are IRdlContainer. Returns null only for a null
		/// container, and an empty list when nothing matches.
		/// </summary>
		public static ICollection<ReportItem> GetTopLevelOverflowItems(IRdlContainer a)
		{
			if (a == null)
			{
				return null;
			}
			List<ReportItem> list = new List<ReportItem>();
			foreach (ReportItem reportItem in a.ReportItems)
			{
				if (IsOverflowItem(reportItem))
				{
					list.Add(reportItem);
				}
				else
				{
					ICollection<ReportItem> topLevelOverflowItems = DesignerHelpers.GetTopLevelOverflowItems(reportItem as IRdlContainer);
					if (topLevelOverflowItems != null)
					{
						list.AddRange(topLevelOverflowItems);
					}
				}
			}
			return list;
		}

		public static ReportItem FindReportItemRecursively(IEnumerable a, string b)
		{
			// A null or empty name matches nothing.
			if (string.IsNullOrEmpty(b))
			{
				return null;
			}
			// Pre-order, depth-first search: each element is compared by name before its children,
			// and the first match wins. Names are compared case-insensitively with the invariant
			// culture.
			foreach (IReportComponent reportComponent in a)
			{
				ReportItem reportItem = reportComponent as ReportItem;
				if (reportItem != null && string.Compare(reportItem.Name, b, true, CultureInfo.InvariantCulture) == 0)
				{
					return reportItem;
				}
				if (reportComponent is IReportComponentContainer)
				{
					reportItem = DesignerHelpers.FindReportItemRecursively(((IReportComponentContainer)reportComponent).Components, b);
					if (reportItem != null)
					{
						return reportItem;
					}
				}
			}
			return null;
		}

		public static ReportItem FindReportItemInFixedPage(FixedPage a, string b)
		{
			if (a == null)
			{
				return null;
			}
			// Pages are searched in collection order, and the first page holding a match decides
			// the result.
			foreach (Page page in a.Pages)
			{
				ReportItem reportItem = DesignerHelpers.FindReportItemRecursively(page.ReportItems, b);
				if (reportItem != null)
				{
					return reportItem;
				}
			}
			return null;
		}

		internal static ReportComponent GetSection(IComponent a)
		{
			ReportComponent reportComponent = a as ReportComponent;
			if (reportComponent == null)
			{
				return null;
			}
			// Returns the ancestor directly below the ReportSection, such as a body or page
			// header. If the component's parent is already the section, the component itself is
			// returned.
			IReportComponentContainer reportComponentContainer = reportComponent.Parent;
			ReportComponent reportComponent2 = reportComponent;
			while (reportComponentContainer != null && !(reportComponentContainer is ReportSection))
			{
				reportComponent2 = (reportComponentContainer as ReportComponent);
				reportComponentContainer = reportComponentContainer.Parent;
			}
			return reportComponent2;
		}

		internal static ReportComponent GetPage(IComponent a)
		{
			ReportComponent reportComponent = a as ReportComponent;
			if (reportComponent == null)
			{
				return null;
			}
			IReportComponentContainer reportComponentContainer = reportComponent.Parent;
			ReportComponent reportComponent2 = reportComponent;
			// Same climb as GetSection, but it stops below a FixedPage, giving the item that sits
			// directly on a page.
			while (reportComponentContainer != null && !(reportComponentContainer is FixedPage))
			{
				reportComponent2 = (reportComponentContainer as ReportComponent);
				reportComponentContainer = reportComponentContainer.Parent;
			}
			return reportComponent2;
		}

		internal static string GetSectionName(ReportComponent a)
		{
			// For a section named S, the result is S followed by "Body", "Header" or "Footer",
			// depending on which part a is; anything else gives an empty string.
			ReportSection reportSection = DesignerHelpers.GetReportSection((IReportComponent)a);
			if (reportSection != null)
			{
				if ((object)reportSection.Body == a)
				{
					return reportSection.Name + "Body";
				}
				if ((object)reportSection.Page.PageHeader == a)
				{
					return reportSection.Name + "Header";
				}
				if ((object)reportSection.Page.PageFooter == a)
				{
					return reportSection.Name + "Footer";
				}
			}
			return string.Empty;
		}

		internal static ReportSection GetReportSection(IComponent a)
		{
			ReportSection reportSection = a as ReportSection;
			if (reportSection != null)
			{
				return reportSection;
			}
			IReportComponent reportComponent = a as IReportComponent;
			if (reportComponent != null)
			{
				return DesignerHelpers.GetReportSection(reportComponent);
			}
			IReportItemChild reportItemChild = a as IReportItemChild;
			if (reportItemChild != null)
			{
				// A child of a report item takes the section of its parent item.
				return DesignerHelpers.GetReportSection((IReportComponent)reportItemChild.Parent);
			}
			return null;
		}

		private static ReportSection GetReportSection(IReportComponent a)
		{
			if (a == null)
			{
				return null;
			}
			ReportSection result = null;
			// The search starts at the parent, so a ReportSection passed here is not returned
			// itself; the public overload checks for that case first.
			IReportComponentContainer reportComponentContainer = a.Parent;
			while (reportComponentContainer != null)
			{
				ReportSection reportSection = reportComponentContainer as ReportSection;
				if (reportSection != null)
				{
					result = reportSection;
					break;
				}
				reportComponentContainer = reportComponentContainer.Parent;
			}
			return result;
		}

		internal static int GetSectionIndex(IComponent a)
		{
			ReportComponent reportComponent = a as ReportComponent;
			if (reportComponent == null)
			{
				return 0;
			}
			IReportComponentContainer reportComponentContainer = reportComponent.Parent;
			ReportComponent parentSection = reportComponent;
			while (reportComponentContainer != null && !(reportComponentContainer is ReportSection))
			{
				parentSection = (reportComponentContainer as ReportComponent);
				reportComponentContainer = reportComponentContainer.Parent;
			}
			// Only a body or page header/footer has a section index; every other case returns 0,
			// the same value as the first section.
			if (!(parentSection is Body) && !(parentSection is PageHeaderFooter))
			{
				return 0;
			}
			ReportDefinitionDesigner reportDefinitionDesigner = GetReportDefinitionDesigner(a);
			if (reportDefinitionDesigner == null)
			{
				return 0;
			}
			// The index is the number of SectionDesigner controls that come before the one showing
			// this part, in the panel's control order. If no designer matches, the count covers
			// all of them.
			return reportDefinitionDesigner.SectionsPanel.Controls.OfType<SectionDesigner>().TakeWhile(b => (object)b.Component != parentSection).Count();
		}

		internal static bool IsMultiSectionReport(IComponent a)
		{
			ReportDefinitionDesigner reportDefinitionDesigner = GetReportDefinitionDesigner(a);
			// When no designer is found, the comparison is null > 1, which is false.
			return reportDefinitionDesigner?.SectionsPanel.Controls.OfType<SectionDesigner>().Count<SectionDesigner>() > 1;
		}
	}
}
