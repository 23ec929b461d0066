/*
 * Designs the banded list report item. Initialize wraps the CustomReportItem in a
 * BandedListComponent. One BandGlyph is created per band in a fixed order: header, group headers,
 * detail, group footers reversed, footer. A parallel BandInfo array pairs each band with a hosted
 * BandDescriptor component, its length height and its pixel offset; the array index equals the
 * band's position in GetBands, which GetBandIndex relies on. Size changes arrive through the
 * ComponentSize setter and OnSizeChanged and pass to three synchronization methods, guarded
 * against re-entrance by _ignoreSizeChanged. These either redistribute heights among bands or grow
 * the list to fit them, then write to descriptors and repaint. Selection changes decide the active
 * band and which adorners show.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Rectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	using ReportServerHelper = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
	using ContainerGlyph = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.ContainerGlyph;
	/// <summary>
	/// Designer of the band list.
	/// </summary>
	[Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA")]
	[ToolboxItem(false)]
	[ControlName("BandedList")]
	[ToolboxBitmap(typeof(ToolboxResources), "bandedList.bmp")]
	public sealed partial class BandedListDesigner : CompositeReportItemDesignerBase, IValidateable, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
	{
		#region Private fields

		/// <summary>
		/// Wrapper over the designed CustomReportItem, created in Initialize; nearly every member
		/// assumes it is set.
		/// </summary>
		BandedListComponent _bandedListComponent;
		/// <summary>
		/// Cache with one entry per band in GetBands order, so an index from GetBandIndex selects
		/// the matching entry. Null until CreateBands runs and again after DestroyBands.
		/// </summary>
		BandInfo[] _bands;
		/// <summary>
		/// The band that receives input; null while the list itself, or nothing inside it, is
		/// selected.
		/// </summary>
		BandGlyph _activeBandGlyph;
		BandedListGlyph _defaultControlGlyph;
		/// <summary>
		/// Re-entrancy guard. The three synchronization methods return at once while it is set,
		/// because each of them changes sizes that raise further change events.
		/// </summary>
		bool _ignoreSizeChanged;
		/// <summary>
		/// Holds the SelectionGlyph, shown only while the active band's descriptor itself is
		/// selected.
		/// </summary>
		Adorner _bandedListAdorner;

		/// <summary>
		/// Index 0 holds the BandSelectedTitleGlyph; later entries are BandTitleGlyphs for the
		/// bands that are not active.
		/// </summary>
		Adorner _bandAdorners;
		FixedSizeGlyph _fixedSizeGlyph;
		/// <summary>
		/// Makes a second Dispose call a no-op.
		/// </summary>
		bool isDisposed;
		#endregion

		#region Ctor

		/// <summary>
		/// 
		/// </summary>
		public BandedListDesigner()
		{
		}
		#endregion

		#region Properties
		/// <summary>
		/// BandedListBehavior reads these explicit members to move the fixed-size frame along with
		/// the list.
		/// </summary>
		FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph
		{
			get
			{
				return _fixedSizeGlyph;
			}
		}

		DesignPoint IFixedSizeDesigner.CurrentLocation
		{
			get
			{
				return CurrentLocation;
			}
		}
		#endregion

		#region Public properties

		internal BandedListComponent BandedListComponent
		{
			get
			{
				return _bandedListComponent;
			}
		}

		/// <summary>
		/// Set by the resize behaviours just before a size is committed. The ComponentSize setter
		/// reads it to skip band redistribution, then clears it.
		/// </summary>
		private bool GlyphChanged { get; set; }

		/// <summary>
		/// BandedList component.
		/// </summary>
		public CustomReportItem Component
		{
			get
			{
				return base.Component as CustomReportItem;
			}
		}

		/// <summary>
		/// Gets or sets the size of the report item.
		/// </summary>
		/// <value>The size of the report item.</value>
		[Category("Layout")]
		[ShadowProperty("PropertySize", "PropertySizeDescription", true)]
		[RefreshProperties(RefreshProperties.All)]
		protected override DesignSize ComponentSize
		{
			get
			{
				return new DesignSize(ComponentWidth, ComponentHeight);
			}

			// Size pipeline: clamp to min/max, keep bands above their minimums when shrinking,
			// snap to the grid, update the fixed size, write to the report item, then
			// resynchronize. Example: shrinking to 2in width when a band needs 3in gives 3in.
			set
			{
				value = RestrictToMinMaxSize(value);
				// Shrinking either dimension runs both minimum checks.
				if (value.Height < ReportItem.Height || value.Width < ReportItem.Width)
				{
					value = new DesignSize(EnsureNewWidth(value.Width), EnsureNewHeight(value.Height));
				}

				if (ReportDesigner.SnapToGrid)
				{
					Size grid = new Size(ConversionService.ToDisplayWidth(value.Width), ConversionService.ToDisplayHeight(value.Height));
					value = ConversionService.ToGridSize(grid, value.Width.OriginalUnit);
				}

				var newFixedSize = UpdateFixedSize(new DesignSize(BandedListComponent.FixedWidth, BandedListComponent.FixedHeight), value);

				// During undo, the fixed size is written straight to the property instead of
				// through SetShadowProperty.
				if (!UndoService.UndoInProgress)
				{
					SetShadowProperty("FixedSize", newFixedSize);
				}
				else
				{
					FixedSize = newFixedSize;
				}

				ReportItem.Width = value.Width;
				ReportItem.Height = value.Height;
				// During undo, the parent designer is asked to reposition the item after its size
				// changes.
				if (UndoService != null && UndoService.UndoInProgress)
				{
					IReportItemCompositeDesigner id = Parent as IReportItemCompositeDesigner;
					if (id != null)
					{
						id.RePositionInContainer(ReportItem, true, true);
					}
				}

				SynchronizeWithComponent();
				// Skipped after a glyph resize, where the behaviours have already set the band
				// heights.
				if (!GlyphChanged)
				{
					SynchronizeBandsWithBandedListDesigner(true);
				}

				BandedListComponent.UpdateCustomReportItemAndNotify();
				GlyphChanged = false;

				// if size increase has happened for container, child controls may have to be also increased
				EnsureChildrenSynchronized(ReportItem);
			}
		}
		#endregion

		#region ReportComponentDesigner overrides

		/// <summary>
		/// Band offsets are in pixels, so child positions are recomputed whenever the zoom changes.
		/// </summary>
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			base.OnScaleChanged(sender, e);
			UpdateChildDesignerLocations();

		}

		/// <summary>
		/// Pixel version. Each band's height from GetProportionalBandHeights for newHeight is
		/// compared with that band's minimal height. If any band would get less than its items
		/// need, the current pixel height is returned instead. Example: a band needing 1.2in whose
		/// share at the new height is only 1in makes the resize keep the old height.
		/// </summary>
		private int EnsureNewHeight(int newHeight)
		{
			Length[] bandHeights = GetProportionalBandHeights(newHeight, true);
			bool wasSmaller = false;

			foreach (BandGlyph glyph in ContainerGlyphs)
			{
				if (glyph.MinimalSize.Height > bandHeights[GetBandIndex(glyph.Band)])
				{
					wasSmaller = true;
					break;
				}
			}

			if (!wasSmaller)
			{
				return newHeight;
			}

			return Bounds.Height;
		}

		/// <summary>
		/// Length version of the same check; the fallback is the current pixel height converted to
		/// twips in the caller's unit.
		/// </summary>
		private Length EnsureNewHeight(Length newHeight)
		{
			Length[] bandHeights = GetProportionalBandHeights(ConversionService.ToDisplayHeight(newHeight), true);
			bool wasSmaller = false;

			foreach (BandGlyph glyph in ContainerGlyphs)
			{
				if (glyph.MinimalSize.Height > bandHeights[GetBandIndex(glyph.Band)])
				{
					wasSmaller = true;
					break;
				}
			}

			if (!wasSmaller)
			{
				return newHeight;
			}

			return Length.FromTwips(ConversionService.VerticalPixelToTwips(Bounds.Height), newHeight.OriginalUnit);
		}

		/// <summary>
		/// The widest band minimum wins. Example: minimum widths 2in and 3in with a request of
		/// 2.5in give 3in.
		/// </summary>
		private Length EnsureNewWidth(Length newWidth)
		{
			float minWidth = 0;
			foreach (BandGlyph glyph in ContainerGlyphs)
			{
				minWidth = Math.Max(minWidth, glyph.MinimalSize.Width.ToTwips());
			}

			return Length.FromTwips(Math.Max(minWidth, newWidth.ToTwips()), newWidth.OriginalUnit);
		}

		/// <summary>
		/// Gets the ControlGlyph object that represents the boundaries of the object being designed.
		/// </summary>
		public override Glyph ControlGlyph
		{
			get
			{
				// Created lazily; creating it also builds the band glyphs and descriptors.
				if (_defaultControlGlyph == null)
				{
					EnsureGlyphsInitialized();
				}

				return _defaultControlGlyph;
			}
		}

		internal override int DefaultGlyphIndex
		{
			// The active band's position in GetBands order, or the base index when no band is
			// active. The setter picks the band at that position; an index with no band leaves no
			// band active.
			get
			{
				if (_activeBandGlyph == null)
				{
					return base.DefaultGlyphIndex;
				}

				return GetBandIndex(_activeBandGlyph.Band);
			}
			set
			{
				var band = GetBand(value);
				_activeBandGlyph = ContainerGlyphs.Cast<BandGlyph>().FirstOrDefault(a => a.Band == band);
			}
		}

		public override ReportItem Add(Type reportItemType, DesignPoint location, DesignSize size)
		{
			//Pass ComponentUpdate context to each translated update event to inform designers that
			//update is in progress so they should not invoke
			//CustomReportItem.UpdateCustomReportItemAndNotify separately

			using (new ComponentUpdate(Component))
			{
				return base.Add(reportItemType, location, size);
			}
		}

		/// <summary>
		/// Returns information about the ability to accept the object.
		/// </summary>
		/// <param name="point">A point that hints where the data would be dropped.</param>
		/// <param name="data">The <see cref="DataObjectNavigator"/> to be examined.</param>
		/// <returns>The <see cref="CompositionCapabilities"/> object.</returns>
		public override CompositionCapabilities CanAccept(Point point, object data)
		{
			// Only data navigators can be dropped at a point, and never when they carry a content
			// placeholder. Report data, non-glyph navigator content and multi-glyph drags are
			// accepted. A single dragged item is accepted only when its designer's size fits
			// within MaximalSize; a single glyph whose item has no designer is refused.
			if (data is DataObjectNavigator navigator)
			{
				if (!ReportDesignHelpers.DataContainsContentPlaceHolder(GetDesignerHost(), data))
				{
					if (navigator.ObjectCategory == DataObjectNavigator.
						Category.ReportData)
					{
						return new CompositionCapabilities(true);
					}

					if (navigator.GetObject() is not GlyphCollection glyphs)
					{
						return new CompositionCapabilities(true);
					}

					if (glyphs.Count > 1 || glyphs[0] == null ||
						glyphs[0].Component == null)
					{
						return new CompositionCapabilities(true);
					}

					ReportItem repItem = glyphs[0].Component as ReportItem;
					if (GetDesignerHost().GetDesigner(repItem) is ReportItemDesigner designer)
					{
						return new CompositionCapabilities(
							designer.ComponentWidth <= MaximalSize.Width &&
							designer.ComponentHeight <= MaximalSize.Height);
					}
				}
			}

			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Only the table of contents type is refused.
		/// </summary>
		private bool CanAccept(Type type)
		{
			return type != typeof(TableOfContents);
		}

		/// <summary>
		/// For report-library entries: refused without a PageReport service, refused when a local
		/// entry is dropped into a server report, and refused for table of contents entries,
		/// compared by type name.
		/// </summary>
		private bool CanAccept(ReportItemEntry lri)
		{
			if (!(GetService(typeof(PageReport)) is PageReport pr))
			{
				return false;
			}

			if (lri.IsRemote == false)
			{
				if (ReportServerHelper.IsServerReport(pr.Report))
				{
					return false;
				}
			}

			return lri.Type != typeof(TableOfContents).Name;
		}

		public bool CanAccept(ReportItem reportItem)
		{
			// Precondition: the component is sited. An item without a designer is refused, as the
			// size check below needs the designer.
			IDesignerHost host = _bandedListComponent.Site.GetService(typeof (IDesignerHost)) as IDesignerHost;

			ReportItemDesigner designer = host.GetDesigner(reportItem) as ReportItemDesigner;

			// Refused when either the item's type or its designer's type fails the check, so a
			// table of contents item is refused whatever its designer.
			if (reportItem == null || designer == null || !CanAccept(reportItem.GetType()) || !CanAccept(designer.GetType()))
			{
				return false;
			}

			//iterate the container
			if (reportItem is IRdlContainer container)
			{
				// Any refused child refuses the whole container; the check recurses to every
				// depth.
				foreach (ReportItem item in container.ReportItems)
				{
					if (!CanAccept(item))
					{
						return false;
					}
				}
			}

			// The item's size is passed through the list's maximal-size restriction. If either
			// dimension comes back smaller, the item does not fit and is refused.
			var newBounds = new DesignSize(designer.ComponentWidth, designer.ComponentHeight);

			if (host.GetDesigner(Component) is BandedListDesigner bld)
			{
				var max = bld.MaximalSize;
				var newMax = new DesignSize(max.Width, max.Height);
				newBounds = ReportDesignHelpers.RestrictAtMaxSize(newBounds, newMax);
			}

			if (newBounds.Width < designer.ComponentWidth || newBounds.Height < designer.ComponentHeight)
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Returns information about the ability to accept the object.
		/// </summary>
		/// <param name="data">The object to test.</param>
		/// <returns></returns>
		public override CompositionCapabilities CanAccept(object data)
		{
			// Dispatches on the kind of data: types, library entries, report items and navigators
			// each get their own check. A navigator carrying glyphs is refused if any glyph's
			// component is refused, each checked again through this method. Anything else falls
			// through to the base.
			if (data != null)
			{
				if (ReportDesignHelpers.DataContainsContentPlaceHolder(GetDesignerHost(), data))
				{
					return new CompositionCapabilities(false);
				}

				if (data is Type)
				{
					return new CompositionCapabilities(CanAccept(data as Type));
				}

				if (data is ReportItemEntry)
				{
					return new CompositionCapabilities(CanAccept(data as ReportItemEntry));
				}

				if (data is ReportItem)
				{
					return new CompositionCapabilities(CanAccept(data as ReportItem));
				}

				DataObjectNavigator dataObjectNavigator = data as DataObjectNavigator;
				if (dataObjectNavigator != null)
				{
					if (dataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
					{
						ReportItemEntry lri = (ReportItemEntry)dataObjectNavigator.SerializedData;
						return new CompositionCapabilities(CanAccept(lri));
					}

					if (dataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					{
						return new CompositionCapabilities(true);
					}

					if (dataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportItem && !CanAccept(dataObjectNavigator.ObjectType))
					{
						return new CompositionCapabilities(false);
					}

					//check for TOC nested inside element
					GlyphCollection glyphs = dataObjectNavigator.GetObject() as GlyphCollection;
					if (glyphs != null && glyphs.Count > 0)
					{
						if (Enumerable.Any(Enumerable.OfType<Glyph>(glyphs), 
							a => a.Component != null && !(bool)CanAccept((object)a.Component)))
						{
							return new CompositionCapabilities(false);
						}
					}
				}
			}

			return base.CanAccept(data);
		}

		public override bool Delete(ReportItem item)
		{
			// The previous index is restored after the delete, so the active band is the same as
			// before the call.
			var index = DefaultGlyphIndex;
			// select needed band glyph before deleting to ensure when changing report item's ID
			// report items which reference old ID by binding will be updated too
			foreach (BandGlyph glyph in ContainerGlyphs.Cast<BandGlyph>())
			{
				if (glyph.Container.Contains(item))
				{
					DefaultGlyphIndex = GetBandIndex(glyph.Band);
					break;
				}
			}
			
			var retValue = base.Delete(item);

			DefaultGlyphIndex = index;

			return retValue;
		
		}

		public override bool Contains(ReportItemDesigner itemDesigner)
		{
			// With an active band, only that band's items count as contained.
			if (_activeBandGlyph != null)
			{
				return _activeBandGlyph.Band.ReportItems.Contains(itemDesigner.ReportItem);
			}

			return base.Contains(itemDesigner);
		}
		
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			// The source's custom properties are appended to the existing ones rather than
			// replacing them; the other values are overwritten.
			CustomReportItem fromReportItem = fromItem as CustomReportItem;
			if (Component == null || fromReportItem == null)
			{
				return;
			}

			Component.Type = fromReportItem.Type;
			Component.AltReportItem = fromReportItem.AltReportItem;
			Component.Custom = fromReportItem.Custom;
			Component.CustomData = fromReportItem.CustomData;
			Component.CustomProperties.AddRange(fromReportItem.CustomProperties);
			Component.InnerXml = fromReportItem.InnerXml;
		}

		internal override bool IsTransparent
		{
			get { return IsTransparentItem(); }
		}

		internal override bool IsTransparentParent
		{
			get { return IsParentsTransparent(); }
		}

		/// <summary>
		/// Checks whether argument reportItem overlaps any of band glyph's children.
		/// </summary>
		/// <param name="reportItem">The report item.</param>
		/// <returns>True if argument overlaps children, false otherwise.</returns>
		protected internal override bool IsItemOverlapped(ReportItem reportItem)
		{
			// Compares the item with the children of every band in one frame. displacement starts
			// at minus the heights of all bands above the item's own band and grows by each band's
			// height as the loop passes it. Example: bands A of 1440 twips and B of 720 twips,
			// item in B: A's children are offset by -1440 and B's by 0.
			if (reportItem == null)
			{
				return false;
			}

			float displacement = 0.0f;

			foreach (BandInfo info in _bands)
			{
				Band band = info.BandDescriptor.Band;
				if (band.ReportItems.Contains(reportItem))
				{
					break;
				}

				displacement -= band.Height.ToTwips();
			}

			foreach (BandInfo info in _bands)
			{
				Band band = info.BandDescriptor.Band;
				foreach (object child in band.ReportItems)
				{
					if (AreItemsOverlapped((ReportItem) child, reportItem, new PointF(0, displacement)))
					{
						return true;
					}
				}

				displacement += band.Height.ToTwips();
			}

			return false;
		}

		/// <summary>
		/// The width is the widest band minimum; the height is the sum of the band minimums.
		/// Example: band minimums (3in, 1in) and (2in, 0.5in) give (3in, 1.5in).
		/// </summary>
		protected internal override DesignSize MinimalSize
		{
			get
			{
				Length zero = DesignerCultureService.ZeroLength;
				return Enumerable.Aggregate(Enumerable.Cast<BandGlyph>(ContainerGlyphs), new DesignSize(zero, zero), 
					(a, b) =>
					{
						var width = a.Width;
						var height = a.Height;

						var minSize = b.MinimalSize;
						if (width < minSize.Width)
						{
							width = minSize.Width;
						}

						height += minSize.Height;
						return new DesignSize(width, height);
					});
			}
		}

		/// <summary>
		/// Fixes location and size of report item.
		/// </summary>
		/// <param name="newItem">The report item to check.</param>
		protected override void FixLocationAndSize(ReportItem newItem)
		{
			// Same clamping as BandedListContainerAdapter.FixLocationAndSize, applied to the
			// item's own Left and Top; negative results become the culture's zero length.
			DesignSize maximalSize = MaximalSize;
			if (ActiveBand != null)
			{
				maximalSize = new DesignSize(maximalSize.Width, maximalSize.Height - ComponentHeight + ActiveBand.Band.Height);
			}

			if (newItem.Left + newItem.Width > maximalSize.Width)
			{
				Length left = maximalSize.Width - newItem.Width;
				newItem.Left = left < Length.Zero ? DesignerCultureService.ZeroLength : left;
			}

			if (newItem.Top + newItem.Height > maximalSize.Height)
			{
				Length top = maximalSize.Height - newItem.Height;
				newItem.Top = top < Length.Zero ? DesignerCultureService.ZeroLength : top;
			}
		}

		SizeF GetReportOffsetForBand(Band band)
		{
			// The list's own offset plus the heights of all bands listed before the given one.
			// Example: with a 0.5in header, asking for the detail adds 720 twips.
			SizeF size = GetReportOffsetForChild(null);

			size.Height += Enumerable.Aggregate(Enumerable.TakeWhile(
				Enumerable.Select<BandInfo, Band>(_bands, 
					info => info.BandDescriptor.Band), 
				bnd => bnd != band), 0.0f, (sum, b) => sum + b.Height.ToTwips());
			return size;
		}

		/// <summary>
		/// Gets location related parent container
		/// </summary>
		/// <param name="child">One of the report items contained in this container.</param>
		/// <returns>The location relative to the parent container. BandedList report item is transparent.</returns>
		internal override SizeF GetReportOffsetForChild(ReportComponent child)
		{
			// For a child report item, adds the heights of the bands above the one holding it,
			// skipping null descriptor entries. Non-item children keep the base offset.
			SizeF size = base.GetReportOffsetForChild(child);

			var reportItem = child as ReportItem;
			if (reportItem == null)
			{
				return size;
			}

			Band band = null;
			float sum = 0;
			foreach (var desc in Enumerable.Where(Enumerable.Select<BandInfo, BandDescriptor>(_bands, info => info.BandDescriptor), b => b != null))
			{
				band = desc.Band;
				if (band.ReportItems.Contains(reportItem))
				{
					break;
				}

				sum += band.Height.ToTwips();
			}

			if (band != null)
			{
				size.Height += sum;
			}

			return size;
		}
		#endregion

		#region Public methods

		#region Internal methods

		#region Band methods

		private void SetActiveBand(BandGlyph activeBand, bool invalidate)
		{
			// On a change, the selected title moves to the new band, the other titles are rebuilt
			// and the view repaints. invalidate forces a repaint even when the band is unchanged.
			if (_activeBandGlyph != activeBand)
			{
				_activeBandGlyph = activeBand;
				if (_bandAdorners != null)
				{
					if (_bandAdorners.Glyphs.Count >= 1)
					{
						((BandSelectedTitleGlyph)_bandAdorners.Glyphs[0]).SetSelectedBandGlyph(activeBand);
						CreateNonSelectedBandTitles();
					}
				}

				invalidate = true;
			}

			if (invalidate)
			{
				BehaviorService.Invalidate();
			}
		}

		/// <summary>
		/// Keeps the selected title at index 0 and replaces all other entries with fresh titles for
		/// the bands that are not active.
		/// </summary>
		private void CreateNonSelectedBandTitles()
		{
			if (_bandAdorners == null)
			{
				return;
			}
			while (_bandAdorners.Glyphs.Count > 1)
			{
				_bandAdorners.Glyphs.RemoveAt(1);
			}

			foreach (var containerGlyph in ContainerGlyphs)
			{
				var cont = containerGlyph as BandGlyph;
				if (cont != null && !IsActiveBand(cont))
				{
					var glyph = new BandTitleGlyph(this, cont);
					_bandAdorners.Glyphs.Add(glyph);
				}
			}
		}
		private void StartDragOver()
		{
			AddBandAdorners();
		}

		private void EndDragOver()
		{
			RemoveBandAdorners(true);
		}

		BandGlyph ActiveBand
		{
			get
			{
				return _activeBandGlyph;
			}
		}

		/// <summary>
		/// The first band whose vertical span holds the child's whole span; null when the child
		/// crosses a band boundary or lies outside the list.
		/// </summary>
		internal Glyph GetParentBandGlyph(Glyph childGlyph)
		{
			int bottom = childGlyph.Bounds.Location.Y + childGlyph.Bounds.Height;
			foreach (Glyph bandGlyph in ContainerGlyphs)
			{
				if (bandGlyph.Bounds.Location.Y <= childGlyph.Bounds.Location.Y)
				{
					if (bandGlyph.Bounds.Location.Y + bandGlyph.Bounds.Height >= bottom)
					{
						return bandGlyph;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Checks the active band glyph that it contains <code>DetailBand</code> or not.
		/// </summary>
		internal bool IsDetailBandActive()
		{
			// Requires an active band.
			return ActiveBand.Band is DetailBand;
		}

		private bool IsActiveBand(BandGlyph glyph)
		{
			return glyph == _activeBandGlyph;
		}

		private bool IsGroupBand(BandGlyph glyph)
		{
			return FindGroup(glyph) != null;
		}

		/// <summary>
		/// A band belongs to a group only as that group's header or footer; the list header, detail
		/// and list footer yield null.
		/// </summary>
		private Group FindGroup(BandGlyph glyph)
		{
			if (glyph != null)
			{
				foreach (Group group in _bandedListComponent.Groups)
				{
					if (group.Header == glyph.Band || group.Footer == glyph.Band)
					{
						return group;
					}
				}
			}

			return null;
		}

		private void DestroyBands()
		{
			// The descriptors were created through the host, so they are destroyed through it. The
			// cache is cleared even without a host.
			if (_bands != null)
			{
				IDesignerHost host = GetDesignerHost();
				if (host != null)
				{
					foreach (BandInfo bandInfo in _bands)
					{
						host.DestroyComponent(bandInfo.BandDescriptor);
					}
				}

				_bands = null;
			}
		}

		private void RebuildDesigner()
		{
			// The old descriptors go first so the rebuild creates fresh ones; nested items are
			// resynced last.
			DestroyBands();
			SynchronizeBandedListWithBands(false, false);
			EnsureChildrenSynchronized(ReportItem); // check nested items for size changes
		}

		private int GetNumberOfBands()
		{
			return Enumerable.Count(GetBands());
		}

		private void CreateBands()
		{
			// Glyphs are recreated first. Descriptors are then created in the same fixed order as
			// GetBands, so offsetCounter matches GetBandIndex. Heights, offsets and child
			// positions are filled afterwards.
			if (_bands != null)
			{
				DestroyBands();
			}

			CreateContainerGlyphs();

			_bands = new BandInfo[GetNumberOfBands()];
			int offsetCounter = 0;
			IDesignerHost host = GetDesignerHost();

			AddShadowProxies(Component);

			if (_bandedListComponent.Header != null)
			{
				CreateBandDescriptor(host, _bandedListComponent.Header.Name, offsetCounter, _bandedListComponent.Header);
				offsetCounter += 1;
			}

			if (_bandedListComponent.Groups != null)
			{
				foreach (Group group in _bandedListComponent.Groups)
				{
					if (group.Header != null)
					{
						CreateBandDescriptor(host, group.Header.Name, offsetCounter, group.Header);
						offsetCounter += 1;
					}
				}
			}

			if (_bandedListComponent.Detail != null)
			{
				CreateBandDescriptor(host, _bandedListComponent.Detail.Name, offsetCounter, _bandedListComponent.Detail);
				offsetCounter += 1;
			}

			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group group = _bandedListComponent.Groups[i];
					if (group.Footer != null)
					{
						CreateBandDescriptor(host, group.Footer.Name, offsetCounter, group.Footer);
						offsetCounter += 1;
					}
				}
			}

			if (_bandedListComponent.Footer != null)
			{
				CreateBandDescriptor(host, _bandedListComponent.Footer.Name, offsetCounter, _bandedListComponent.Footer);
			}

			CalculateBandHeights();
			CalculateVerticalOffsets();
			UpdateChildDesignerLocations();
		}

		private void CreateBandDescriptor(IDesignerHost host, string name, int offsetCounter, Band band)
		{
			// Each descriptor is a hosted component named after its band.
			var descriptor = (BandDescriptor)host.CreateComponent(typeof(BandDescriptor), name);
			descriptor.Initialize(this, band);

			// Page-break properties are hidden for reports matching IsFplReport or
			// IsDashboardReport; BreakLocation and NewPage are hidden only for IsFplReport.
			bool useBasicProperties = ReportDesignHelpers.IsFplReport(Component) || ReportDesignHelpers.IsDashboardReport(Component);
			if (useBasicProperties)
			{
				descriptor.ShadowProperties.Remove("PageBreakAtStart");
				descriptor.ShadowProperties.Remove("PageBreakAtEnd");

				if (ReportDesignHelpers.IsFplReport(Component))
				{
					descriptor.ShadowProperties.Remove("BreakLocation");
					descriptor.ShadowProperties.Remove("NewPage");
				}
			}

			_bands[offsetCounter].BandDescriptor = descriptor;
		}

		internal BandDescriptor GetBandDescriptor(Band band)
		{
			// Null before the bands are built and for a band not in the list.
			if (_bands == null)
			{
				return null;
			}

			var index = GetBandIndex(band);
			if (index < 0 || index >= _bands.Length)
			{
				return null;
			}
			return _bands[index].BandDescriptor;
		}

		public override void InitializeComponentDefaults()
		{
			// Creates the header, detail and footer. With a nonzero width they split the current
			// height 25/50/25, e.g. 2in gives 0.5in, 1in and 0.5in; otherwise the component's own
			// defaults apply. The guard stops size synchronization while the bands are created,
			// and CreateBands runs after it is released.
			try
			{
				_ignoreSizeChanged = true;

				if (ComponentWidth != DesignerCultureService.ZeroLength)
				{
					_bandedListComponent.CreateHeader(
						Length.FromTwips(ComponentHeight.ToTwips() * 0.25f, ComponentHeight.OriginalUnit));
					_bandedListComponent.CreateDetail(
						Length.FromTwips(ComponentHeight.ToTwips() * 0.5f, ComponentHeight.OriginalUnit));
					_bandedListComponent.CreateFooter(
						Length.FromTwips(ComponentHeight.ToTwips() * 0.25f, ComponentHeight.OriginalUnit));
				}
				else
				{
					_bandedListComponent.CreateHeader();
					_bandedListComponent.CreateDetail();
					_bandedListComponent.CreateFooter();
				}

				_bandedListComponent.UpdateCustomReportItemAndNotify();
			}
			finally
			{
				_ignoreSizeChanged = false;
			}

			CreateBands();
		}

		/// <summary>
		/// Returns a <see cref="Band"/> object which located at the position given
		/// </summary>
		/// <param name="index">Position of the band object</param>
		/// <returns>Band object</returns>
		private Band GetBand(int index)
		{
			// Null when index is outside the band list.
			return GetBands().ElementAtOrDefault(index);
		}

		/// <summary>
		/// Gets enumerator which enumerates report item's bands.
		/// </summary>
		internal IEnumerable<Band> GetBands()
		{
			// Every parallel loop in this class repeats this order: list header, group headers in
			// group order, detail, group footers in reverse group order, list footer. Example:
			// groups G1 and G2 with both bands give Header, G1 header, G2 header, Detail, G2
			// footer, G1 footer, Footer. Missing bands are skipped.
			if (_bandedListComponent.Header != null)
			{
				yield return _bandedListComponent.Header;
			}

			if (_bandedListComponent.Groups != null)
			{
				foreach (Group group in _bandedListComponent.Groups)
				{
					if (group.Header != null)
					{
						yield return group.Header;
					}
				}
			}

			if (_bandedListComponent.Detail != null)
			{
				yield return _bandedListComponent.Detail;
			}

			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group group = _bandedListComponent.Groups[i];
					if (group.Footer != null)
					{
						yield return group.Footer;
					}
				}
			}

			if (_bandedListComponent.Footer != null)
			{
				yield return _bandedListComponent.Footer;
			}
		}

		/// <summary>
		/// Gets index of band report component is contained in.
		/// </summary>
		/// <param name="band">Band object which index is needed.</param>
		/// <returns>Index of band component is contained in, <code>-1</code> if item is not found.</returns>
		private int GetBandIndex(Band band)
		{
			// Position in GetBands order, -1 when absent.
			return EnumerableExtensions3.IndexOf(GetBands(), band);
		}

		/// <summary>
		/// Gets band vertical offset by the band object.
		/// </summary>
		/// <param name="band">The band object.</param>
		/// <returns>The band's vertical offset.</returns>
		internal int GetBandVerticalOffset(Band band)
		{
			// Pixels from the list top; 0 when the bands are not built or the band is unknown.
			if (_bands != null)
			{
				int bandIndex = GetBandIndex(band);
				if (bandIndex >= 0)
				{
					if (bandIndex < _bands.Length)
					{
						return _bands[bandIndex].VerticalOffset;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Gets band height in pixels by the band object.
		/// </summary>
		/// <param name="band">The band object.</param>
		/// <returns>The band's height.</returns>
		private int GetBandHeight(Band band)
		{
			// Cached height in pixels at the current zoom; 0 when unknown.
			if (_bands != null)
			{
				int bandIndex = GetBandIndex(band);
				if (bandIndex >= 0)
				{
					if (bandIndex < _bands.Length)
					{
						return ConversionService.ToDisplayHeight(_bands[bandIndex].Height);
					}
				}
			}

			return 0;
		}

		private void UpdateBandedList(bool updateBands)
		{
			// Skipped while another synchronization runs. Rebuilds the cache when the band count
			// changed. Heights are redistributed when the reference total (descriptors at design
			// time, else the report item) differs from the pixel height. They are written to the
			// descriptors when updateBands is false or the list glyph cannot currently move.
			if (_ignoreSizeChanged)
			{
				return;
			}

			_ignoreSizeChanged = true;
			try
			{
				if (_bands == null || _bands.Length != GetNumberOfBands())
				{
					CreateBands();
				}

				Length zero = DesignerCultureService.ZeroLength;
				Length totalBandsHeight = zero;

				if (updateBands)
				{
					//reference design-time
					totalBandsHeight = GetTotalBandDescriptorHeight();
				}

				if (totalBandsHeight == zero)
				{
					//reference runtime
					totalBandsHeight = ReportItem.Height;
				}

				if (ConversionService.ToDisplayHeight(totalBandsHeight) != Height)
				{
					Length[] bandHeights = GetProportionalBandHeights(Height, updateBands);

					for (int i = 0; i < bandHeights.Length; i++)
					{
						_bands[i].Height = bandHeights[i];
					}

					CalculateVerticalOffsets();
				}

				if (!updateBands || ControlGlyph != null && ControlGlyph.Behavior != null &&
					!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
				{
					// resizing, band already has info on pixel estimation of band height used to calculate height.
					ApplyBandHeights();
					CalculateVerticalOffsets();
				}
			}
			finally
			{
				_ignoreSizeChanged = false;
			}
		}

		/// <summary>
		/// Gets length array of bands heights. If <code>updatingBands</code> is true then points to designer bands;
		/// points to component bands otherwise.
		/// </summary>
		/// <param name="height">New height of parent container</param>
		/// <param name="updatingBands">Type of update flag</param>
		/// <returns>Array of bands heights.</returns>
		private Length[] GetProportionalBandHeights(int height, bool updatingBands)
		{
			// Entry order matches GetBands. ConversionService.CalculateHeight produces each
			// height, using the report item's height as the reference total and the given target
			// pixel height.
			var bandHeights = new Length[GetNumberOfBands()];

			int i = 0;
			// recalculate band heights since full report item height is available
			if (_bandedListComponent.Header != null)
			{
				bandHeights[i++] = ConversionService.CalculateHeight(
					ReportItem.Height, height,
					_bandedListComponent.Header.Height, updatingBands);
			}

			if (_bandedListComponent.Groups != null)
			{
				foreach (Band band in
					Enumerable.Where(
						Enumerable.Select(_bandedListComponent.Groups.Cast<Group>(), group => group.Header),
						header => header != null))
				{
					bandHeights[i++] = ConversionService.CalculateHeight(ReportItem.Height, height,
						band.Height, updatingBands);
				}
			}

			if (_bandedListComponent.Detail != null)
			{
				bandHeights[i++] = ConversionService.CalculateHeight(ReportItem.Height, height,
					_bandedListComponent.Detail.Height, updatingBands);
			}

			if (_bandedListComponent.Groups != null)
			{
				for (int j = _bandedListComponent.Groups.Count - 1; j >= 0; j--)
				{
					Group group = _bandedListComponent.Groups[j];
					if (group.Footer != null)
					{
						bandHeights[i++] = ConversionService.CalculateHeight(ReportItem.Height, height,
							group.Footer.Height, updatingBands);
					}
				}
			}

			if (_bandedListComponent.Footer != null)
			{
				bandHeights[i] = ConversionService.CalculateHeight(ReportItem.Height, height,
					_bandedListComponent.Footer.Height, updatingBands);
			}

			return bandHeights;
		}

		/// <summary>
		/// Updates band descriptors.
		/// </summary>
		/// <param name="refreshSmartPanel">Flag used to refresh smart panel.</param>
		private void SynchronizeBandsWithBandedListDesigner(bool refreshSmartPanel)
		{
			// Designer-to-bands direction, active only with refreshSmartPanel. When the pixel
			// height equals the report item height, bands scale from the descriptor total to the
			// report item height. Otherwise, if the descriptor total differs from the pixel
			// height, they scale to the pixel height. Offsets and descriptor heights are then
			// written; repainting happens after the guard is released.
			if (_ignoreSizeChanged)
			{
				return;
			}

			_ignoreSizeChanged = true;
			try
			{
				if (_bands == null || _bands.Length != GetNumberOfBands())
				{
					CreateBands();
				}
				
				Length totalBandsHeight = GetTotalBandDescriptorHeight();

				if (ConversionService.ToDisplayHeight(ReportItem.Height) == Height &&
					refreshSmartPanel)
				{
					//designer has been resized from smart panel - make bands heights follow designer height
					for (int i = 0; i < _bands.Length; i++)
					{
						_bands[i].Height = ConversionService.CalculateHeight(totalBandsHeight, ReportItem.Height,
							_bands[i].BandDescriptor.Band.Height, true);
					}
				}
				else if (ConversionService.ToDisplayHeight(totalBandsHeight) != Height && refreshSmartPanel)
				{
					//band heights have been changed from smart panel - grow or shrink to fit them
					for (int i = 0; i < _bands.Length; i++)
					{
						_bands[i].Height = ConversionService.CalculateHeight(totalBandsHeight, Height,
							_bands[i].BandDescriptor.Band.Height, true);
					}
				}

				CalculateVerticalOffsets();
				ApplyBandHeights();
			}
			finally
			{
				_ignoreSizeChanged = false;
			}

			Refresh();
			BehaviorService.Invalidate();
		}

		private Length GetTotalBandDescriptorHeight()
		{
			// Sum of the descriptor heights; needs the cache built.
			Length totalBandDescriptorHeight = DesignerCultureService.ZeroLength;

			foreach (BandInfo band in _bands)
			{
				totalBandDescriptorHeight += band.BandDescriptor.Height;
			}

			return totalBandDescriptorHeight;
		}

		/// <summary>
		/// Synchronizes the BandedList with bands.
		/// </summary>
		/// <param name="updateComponent">if set to <c>true</c> the custom report item is updated and notified.</param>
		/// <param name="updateBounds">if set to <c>true</c> the bounds are set when the height changes.</param>
		internal void SynchronizeBandedListWithBands(bool updateComponent, bool updateBounds)
		{
			// Bands-to-designer direction. Any band shorter in pixels than its items' minimal
			// height is raised first. Heights are then read back from the component, and the
			// list's pixel height becomes the total of the descriptor heights. Example: bands of
			// 0.5in, 1in and 0.5in give a 2in list; with updateBounds the grown size is also set
			// through SetBounds.
			if (_ignoreSizeChanged)
			{
				return;
			}

			_ignoreSizeChanged = true;
			Length oldHeight = ComponentHeight;
			int height = Height;

			foreach (BandGlyph glyph in ContainerGlyphs)
			{
				if (ConversionService.ToDisplayHeight(glyph.Band.Height) < ConversionService.ToDisplayHeight(glyph.MinimalSize.Height))
				{
					glyph.Band.SetHeight(glyph.MinimalSize.Height);
				}
			}

			try
			{
				if (_bands == null || _bands.Length != GetNumberOfBands())
				{
					CreateBands();
				}

				CalculateBandHeights();
				CalculateVerticalOffsets();

				Length newHeight = GetTotalBandDescriptorHeight();
				int newDisplayHeight = ConversionService.ToDisplayHeight(newHeight);
				if (newDisplayHeight != Height)
				{
					Height = newDisplayHeight;
					if (updateBounds)
					{
						SetBounds(ComponentLocation, new DesignSize(ComponentWidth, newHeight));
					}
				}

				if (updateComponent)
				{
					BandedListComponent.UpdateCustomReportItemAndNotify();
				}
			}
			finally
			{
				_ignoreSizeChanged = false;
			}

			// While the list glyph cannot move, the pixel height and report item height captured
			// at the start are put back; the band heights keep their new values.
			if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
			{
				// resizing event...
				Height = height;
				ReportItem.Height = oldHeight;
			}

			Refresh();
			BehaviorService.Invalidate();
		}

		#endregion

		#endregion
        /// <summary>
		/// Initialize the BandedList report item designer.
		/// </summary>
		/// <param name="component">Component to initialize</param>
		public override void Initialize(IComponent component)
		{
			// The component wrapper and dataset properties come before the action list, and the
			// glyphs and bands before the adorners that read them; events are attached last.
			base.Initialize(component);

			AccessibleName = component.Site.Name;
			_bandedListComponent = new BandedListComponent(component as CustomReportItem);
			var propertiesDesigner = new BandedListDatasetParametersDesigner(_bandedListComponent);
			GrabProperties(propertiesDesigner);

			ActionLists.Add(new BandedListActionList(this));

			EnsureGlyphsInitialized();

			_bandedListAdorner = new Adorner(BehaviorService);
			_bandedListAdorner.Glyphs.Add(new SelectionGlyph(this));

			_bandAdorners = new Adorner(BehaviorService);
			_bandAdorners.Glyphs.Add(new BandSelectedTitleGlyph(this));
			CreateNonSelectedBandTitles();

			_fixedSizeGlyph = new FixedSizeGlyph(BehaviorService,
				this,
				FixedSizeGlyphBehavior.AdjustWidthAndHeight);

			AttachEvents();
		}

		private void AddBandedListAdorner()
		{
			// Inserted at the front of the adorner list, then the band area is repainted; no
			// effect when already shown.
			if (BehaviorService.Adorners.Contains(_bandedListAdorner) == false)
			{
				BehaviorService.Adorners.Insert(0, _bandedListAdorner);
				InvalidateBands();
			}
		}

		private void RemoveBandedListAdorner(bool invalidateBands)
		{
			// With invalidateBands false the repaint is skipped, as Dispose does.
			if (BehaviorService.Adorners.Contains(_bandedListAdorner))
			{
				BehaviorService.Adorners.Remove(_bandedListAdorner);
				if (invalidateBands)
				{
					InvalidateBands();
				}
			}
		}

		private void AddBandAdorners()
		{
			if (BehaviorService.Adorners.Contains(_bandAdorners) == false)
			{
				BehaviorService.Adorners.Insert(0, _bandAdorners);
				InvalidateBands();
			}
		}

		private void RemoveBandAdorners(bool invalidateBands)
		{
			if (BehaviorService.Adorners.Contains(_bandAdorners))
			{
				BehaviorService.Adorners.Remove(_bandAdorners);
				if (invalidateBands)
				{
					InvalidateBands();
				}
			}
		}

		/// <summary>
		/// Invalidates band area to repaint it.
		/// </summary>
		private void InvalidateBands()
		{
			// Skipped during undo. The region reaches up over the selected title bar and out by
			// the selection frame thickness, and Update paints it at once.
			if (UndoService.UndoInProgress)
			{
				return;
			}

			Rectangle invalidateRegion = ControlGlyph.Bounds;
			int titleHeight = ConversionService.ToDisplayHeight(BandSelectedTitleGlyph.TitleHeightLength);
			invalidateRegion.Y -= titleHeight;
			invalidateRegion.Height += titleHeight;
			invalidateRegion.Inflate(ControlBodyGlyph.ThinSelectionFrameSize);

			BehaviorService.Invalidate(invalidateRegion);
			BehaviorService.Update();
		}

		/// <summary>
		/// Check boundaries of the designer.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			// Inside a grid cell, the report item takes the cell's size before the bands are
			// resynced.
			if (IsParentGrid)
			{
				Length newWidth;
				Length newHeight;
				GetParentCellSize(out newWidth, out newHeight);

				ReportItem.Width = newWidth;
				ReportItem.Height = newHeight;

				SynchronizeWithComponent();
			}

			SynchronizeBandsWithBandedListDesigner(true);
		}

		/// <summary>
		/// Static constructor for <code>BandedListDesigner</code> class.
		/// </summary>
		static BandedListDesigner()
		{
			// Registers the default width and height for new lists when the culture service is
			// available.
			DesignerCultureService designerCultureService =
				GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (designerCultureService != null)
			{
				designerCultureService.AddPreferableComponentSize(typeof(BandedListDesigner),
					new DesignSize(
						designerCultureService.BandedListDefaultWidth, designerCultureService.BandedListDefaultHeight));
			}
		}

		/// <summary>
		/// Makes sure that all ReportItems within BandDescriptor do not go beyond BandDescriptor bounds.
		/// </summary>
		public override void ValidateBounds()
		{
			// For each band whose items reach below it, the descriptor is raised to the items'
			// bottom and the list resynchronized. The union of all bands' item bounds, moved by
			// each glyph's offset, then goes to SetBounds, which can only grow the list.
			Point glyphOffset;
			Length left = new Length(), top = new Length(), right = new Length(), bottom = new Length();
			DesignPoint location;
			DesignSize size;

			foreach (ContainerGlyph glyph in ContainerGlyphs)
			{
				glyph.Container.GetMinimalBounds(out location, out size);

				if (glyph is BandGlyph && ((BandGlyph) glyph).Band.Height < location.Top + size.Height)
				{
					BandDescriptor descriptor = GetBandDescriptor(((BandGlyph) glyph).Band);
					if (descriptor != null)
					{
						descriptor.SetHeight(location.Top + size.Height);
					}

					SynchronizeBandedListWithBands(true, true);
				}

				glyphOffset = GetGlyphOffset(glyph);
				location = new DesignPoint(location.Left + ConversionService.XToRoundedDesignLength(glyphOffset.X, location.Left.OriginalUnit),
					location.Top + ConversionService.YToRoundedDesignLength(glyphOffset.Y, location.Top.OriginalUnit));
				if (left.IsUndefined || left > location.Left)
				{
					left = location.Left;
				}

				if (top.IsUndefined || top > location.Top)
				{
					top = location.Top;
				}

				if (right.IsUndefined || location.Left + size.Width > right)
				{
					right = location.Left + size.Width;
				}

				if (bottom.IsUndefined || location.Top + size.Height > bottom)
				{
					bottom = location.Top + size.Height;
				}
			}

			DesignPoint locationResult = new DesignPoint(left, top);
			DesignSize sizeResult = new DesignSize(Length.FromTwips((right - left).ToTwips(), left.OriginalUnit),
				Length.FromTwips((bottom - top).ToTwips(), top.OriginalUnit));

			SetBounds(locationResult, sizeResult);
		}

		/// <summary>
		/// Sets the bounds of the report item designer.
		/// </summary>
		/// <param name="location">The location of the control.</param>
		/// <param name="size">The size of the control.</param>
		public override void SetBounds(DesignPoint location, DesignSize size)
		{
			// Never shrinks: each dimension becomes the larger of current and requested, and the
			// component size changes only if one of them grows. The parent composite designer is
			// found from the item's parent or, failing that, from this designer's parent control.
			// It is then given the item's current location and that size.
			Length newHeight = ComponentHeight < size.Height ? size.Height : ComponentHeight;
			Length newWidth = ComponentWidth < size.Width ? size.Width : ComponentWidth;

			var compSize = new DesignSize(newWidth, newHeight);

			if (ComponentHeight < size.Height ||
				ComponentWidth < size.Width)
			{
				SetShadowProperty("ComponentSize", compSize);
			}

			if (ReportItem.Parent != null)
			{
				var parentDesigner = GetDesignerHost().GetDesigner(ReportItem.Parent) as IReportItemCompositeDesigner;
				if (parentDesigner == null)
				{
					var designer = GetDesignerHost().GetDesigner(ReportItem) as ReportComponentDesigner;
					if (designer != null)
					{
						parentDesigner = designer.Parent as IReportItemCompositeDesigner;
					}
				}

				if (parentDesigner != null)
				{
					parentDesigner.SetBounds(new DesignPoint(ReportItem.Left, ReportItem.Top), compSize);
				}
			}
		}

		/// <summary>
		/// Notifies that the bounds of the child item have been updated.
		/// </summary>
		/// <param name="childItem">The child item that the bounds of which have been updated.</param>
		/// <param name="location">The new location of the child item.</param>
		/// <param name="size">The new size of the child item.</param>
		public override void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location,
			DesignSize size)
		{
			// Only the first band holding the child is processed. The child's location is made
			// band-relative by subtracting the glyph's offset. Its right and bottom edges are
			// grid-rounded, with negative sizes taken as zero, and the list widens or the band
			// grows to reach them. Example: a child at band-relative top 0.8in, 0.5in tall, raises
			// a 1in band to 1.3in.
			foreach (ContainerGlyph glyph in ContainerGlyphs)
			{
				BandGlyph bandGlyph = glyph as BandGlyph;
				if (bandGlyph == null || !bandGlyph.Band.ReportItems.Contains(childItem))
				{
					continue;
				}

				Point offset = GetGlyphOffset(glyph);

				location = new DesignPoint(location.Left - ConversionService.XToRoundedDesignLength(offset.
					X, location.Left.OriginalUnit), location.Top -
						ConversionService.YToRoundedDesignLength(offset.Y, location.Top.OriginalUnit));

				var host = Component.Site.GetService(typeof (IDesignerHost)) as IDesignerHost;
				var parentDesigner = host.GetDesigner(Component.Parent) as IReportItemCompositeDesigner;

				//get minimal height and width
				Length height = location.Top + Length.FromTwips(Math.Max(0, size.Height.ToTwips()), size.Height.OriginalUnit);
				Length width = location.Left + Length.FromTwips(Math.Max(0, size.Width.ToTwips()), size.Width.OriginalUnit);
				height = ConversionService.ToGridSize(new DesignSize(new Length(), height)).Height;
				width = ConversionService.ToGridSize(new DesignSize(width, new Length())).Width;

				bool isChanged = false;
				if (ComponentWidth < width)
				{
					ComponentSize = new DesignSize(width, ComponentHeight);
					isChanged = true;
				}

				if (bandGlyph.Band.Height < height)
				{
					GetBandDescriptor(bandGlyph.Band).SetHeight(height);
					bandGlyph.Band.SetHeight(height);
					SynchronizeBandedListWithBands(false, true);
					isChanged = true;
				}

				// notify parent about width change if needed
				// parent will adjust itself if needed
				if (isChanged && parentDesigner != null)
				{
					parentDesigner.NotifyChildBoundsUpdate(ReportItem, 
						ConversionService.DisplayPointToDesignPointWithGridSpacing(Bounds.Location, location.Left.OriginalUnit), 
						ConversionService.DisplaySizeToDesignSizeWithGridSpacing(Bounds.Size, size.Width.OriginalUnit));
				}

				return;
			}
		}
		#endregion

		#region Event handlers

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Changes to the wrapper only repaint. Changes to the list or its style rename the
			// bands and rebuild descriptors on a name change. Band style changes re-serialize. A
			// child's size, location or end point change runs ValidateBounds, and a child rename
			// re-serializes.
			base.OnComponentChanged(sender, e);

			if (e.Component == _bandedListComponent && _ignoreSizeChanged == false)
			{
				Refresh();
				BehaviorService.Invalidate();
			}
			else if (e.Component == Component || IsComponentStyleDesigner(e.Component))
			{
				if (e.Member != null && e.Member.Name == "ComponentName")
				{
					// Bands take their names from the list, so a rename renames them and recreates
					// the descriptors, whose names come from the bands.
					_bandedListComponent.RenameBands();
					if (ReportDesignHelpers.GetSynchSize(e.Member) || ReportDesignHelpers.GetSynchLocation(e.Member))
					{
						SynchronizeBandsWithBandedListDesigner(false);
					}
					else if (_bands != null)
					{
						CreateBands();
					}
				}
				
				Refresh();
				BehaviorService.Invalidate();
			}
			else if (IsBandStyleDesigner(e.Component))
			{
				BandedListComponent.UpdateCustomReportItemAndNotify();
			}
			else if (ReportDesignHelpers.GetSynchSize(e.Member) || ReportDesignHelpers.GetSynchLocation(e.Member) ||
			         (e.Member != null && e.Member.Name == "EndPoint"))
			{
				// to update connections
				IDesignerHost host = Component.Site.GetService(
					typeof (IDesignerHost)) as IDesignerHost;
				if (host != null)
				{
					ReportItemDesigner did = host.GetDesigner(e.Component as IComponent) as ReportItemDesigner;
					// ValidateBounds grows any band the moved or resized child now overruns.
					if (did != null && Contains(did))
					{
						ValidateBounds();
					}
				}
			}
			else if (e.Member != null && e.Member.Name == "ComponentName")
			{
				// renaming child
				IDesignerHost host = Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host != null)
				{
					ReportItemDesigner rid = host.GetDesigner(e.Component as IComponent) as ReportItemDesigner;
					if (rid != null && Contains(rid) && _bandedListComponent != null)
					{
						_bandedListComponent.UpdateCustomReportItemAndNotify();
					}
				}
			}

			InvalidateFixedSizeArea(e, null);
		}

		private bool IsBandStyleDesigner(object obj)
		{
			var styleDesigner = obj as StyleDesigner;

			// True when the changed object is the style designer of one of this list's band
			// descriptors. Such changes must re-serialize the list. Before the bands are built,
			// nothing matches.
			return styleDesigner != null && _bands != null && Enumerable.Any(_bands, by => ReferenceEquals(by.BandDescriptor.StyleDesigner, styleDesigner));
		}

		#endregion

		#region Shadow properties

		/// <summary>
		/// This property displays the component's name in PropertyGrid.
		/// Every component should have this property, as this one is used to identify
		/// its type in PropertyGrid.
		/// </summary>
		[Category("Data")]
		[ShadowProperty("PropertyBandedListDataSetName", "PropertyBandedListDataSetNameDescription")]
		[TypeConverter(typeof (DataSetNameConverter))]
		private string DataSetName
		{
			get
			{
				// Like the other shadow properties below, this forwards to BandedListComponent and
				// falls back to a default while the component is not yet created.
				if (BandedListComponent == null)
				{
					return String.Empty;
				}

				return BandedListComponent.DataSetName;
			}
			set
			{
				if (BandedListComponent != null)
				{
					BandedListComponent.DataSetName = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates whether the entire Header, Detail, and Footer are kept together on one page if possible. 
		/// </summary>
		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyBandedListKeepTogether", "PropertyBandedListKeepTogetherDescription")]
		private bool KeepTogether
		{
			get
			{
				return (BandedListComponent != null && BandedListComponent.KeepTogether);
			}
			set
			{
				if (BandedListComponent != null)
				{
					BandedListComponent.KeepTogether = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates whether a Header should prevent orphans with the first detail row if possible. 
		/// </summary>
		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyBandedListPreventOrphanedHeader", "PropertyBandedListPreventOrphanedHeaderDescription")]
		private bool PreventOrphanedHeader
		{
			get
			{
				return (BandedListComponent != null && BandedListComponent.PreventOrphanedHeader);
			}
			set
			{
				if (BandedListComponent != null)
				{
					BandedListComponent.PreventOrphanedHeader = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the value that indicates whether a Footer should prevent orphans with the last detail row if possible.
		/// </summary>
		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyBandedListPreventOrphanedFooter", "PropertyBandedListPreventOrphanedFooterDescription")]
		private bool PreventOrphanedFooter
		{
			get
			{
				return (BandedListComponent != null && BandedListComponent.PreventOrphanedFooter);
			}
			set
			{
				if (BandedListComponent != null)
				{
					BandedListComponent.PreventOrphanedFooter = value;
				}
			}
		}

		/// <summary>
		/// This property defines whether page break should be started at first BandedList report item row.
		/// </summary>
		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyBandedListPageBreakAtStart", "PropertyBandedListPageBreakAtStartDescription")]
		private bool PageBreakAtStart
		{
			get
			{
				return (BandedListComponent != null && BandedListComponent.PageBreakAtStart);
			}
			set
			{
				if (BandedListComponent != null)
				{
					BandedListComponent.PageBreakAtStart = value;
				}
			}
		}

		/// <summary>
		/// This property defines whether page break should be started at last BandedList report item row.
		/// </summary>
		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyBandedListPageBreakAtEnd", "PropertyBandedListPageBreakAtEndDescription")]
		private bool PageBreakAtEnd
		{
			get
			{
				return (BandedListComponent != null && BandedListComponent.PageBreakAtEnd);
			}
			set
			{
				if (BandedListComponent != null)
				{
					BandedListComponent.PageBreakAtEnd = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets indicating whether next report item will be started at new page.
		/// </summary>
		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyNewPage", "PropertyNewPageDescription")]
		private StartNewPage NewPage
		{
			get
			{
				// StartNewPage.Next while the component is not created.
				return (BandedListComponent == null) ? StartNewPage.Next : BandedListComponent.NewPage;
			}
			set
			{
				if (BandedListComponent != null)
				{
					BandedListComponent.NewPage = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets indicating whether next report item will be started at new section.
		/// </summary>
		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyNewSection", "PropertyNewSectionDescription")]
		internal bool NewSection
		{
			get
			{
				return (BandedListComponent != null && BandedListComponent.NewSection);
			}
			set
			{
				if (BandedListComponent != null)
				{
					BandedListComponent.NewSection = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets indicating whether to consume trailing white space.
		/// </summary>
		[Category("Appearance")]
		[ShadowProperty("PropertyConsumeWhiteSpace", "PropertyConsumeWhiteSpaceDescription")]
		[CplOnly]
		internal bool ConsumeWhiteSpace
		{
			get
			{
				return (BandedListComponent != null && BandedListComponent.ConsumeWhiteSpace);
			}
			set
			{
				if (BandedListComponent != null)
				{
					BandedListComponent.ConsumeWhiteSpace = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the fixed size for report item.
		/// </summary>
		/// <value>The fixed size for report item.</value>
		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyFixedSize", "PropertyFixedSizeDescription")]
		[FplOnly]
		internal DesignSize FixedSize
		{
			get
			{
				if (BandedListComponent == null)
				{
					return DesignSize.Empty;
				}

				return GetComponentFixedSize(BandedListComponent.FixedWidth, BandedListComponent.FixedHeight);
			}
			set
			{
				if (BandedListComponent == null)
				{
					return;
				}

				// The value is restricted before being stored as the component's fixed width and
				// height.
				value = RestrictFixedSize(value);

				BandedListComponent.FixedWidth = value.Width;
				BandedListComponent.FixedHeight = value.Height;
			}
		}

		/// <summary>
		/// Gets or sets a string which identifies overflow text box.
		/// </summary>
		[Category("Data")]
		[ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
		[FplOnly]
		private string OverflowName
		{
			get
			{
				if (BandedListComponent == null)
				{
					return null;
				}

				return BandedListComponent.OverflowName;
			}
			set
			{
				if (BandedListComponent == null)
				{
					return;
				}

				BandedListComponent.OverflowName = value;
			}
		}

		/// <summary>
		/// Adding OuterXml shadow properties, as they are empty for the CustomReportItem, until these are initialized.
		/// </summary>
		private void AddShadowProxies(IComponent component)
		{
			// RepeatWith is removed, and header, footer, detail and groups are registered as
			// hidden shadow properties; dashboard reports also lose the page-break properties.
			// Runs on every CreateBands.
			ShadowProperties.Remove("RepeatWith");
			ShadowProperties["Header"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(BandedListComponent),
				"Header", typeof(HeaderFooterBand),
				Categories.Layout, new DescriptionAttribute(CommonResources.PropertyBandedListHeaderDescription),
				new BrowsableAttribute(false)), CommonResources.PropertyBandedListHeader, false);
			ShadowProperties["Footer"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(BandedListComponent),
				"Footer", typeof(HeaderFooterBand),
				Categories.Layout, new DescriptionAttribute(CommonResources.PropertyBandedListFooterDescription),
				new BrowsableAttribute(false)), CommonResources.PropertyBandedListFooter, false);
			ShadowProperties["Detail"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(BandedListComponent),
				"Detail", typeof(DetailBand),
				Categories.Layout, new DescriptionAttribute(CommonResources.PropertyBandedListDetailDescription),
				new BrowsableAttribute(false)), CommonResources.PropertyBandedListDetail, false);
			ShadowProperties["Groups"] = new ShadowProperty(TypeDescriptor.CreateProperty(typeof(BandedListComponent),
				"Groups", typeof(GroupCollection),
				Categories.Layout, new BrowsableAttribute(false), new DescriptionAttribute(CommonResources.PropertyBandedListGroupsDescription),
				new BrowsableAttribute(false)), CommonResources.PropertyBandedListGroups, false);

			if (component != null && ReportDesignHelpers.IsDashboardReport(component))
			{
				ShadowProperties.Remove("PageBreakAtEnd");
				ShadowProperties.Remove("PageBreakAtStart");
			}
		}

		#endregion

		#region IDisposable members

		/// <summary>
		/// See <see cref="IDisposable.Dispose()"/>.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the first call does work. Descriptors are destroyed only while the report item
			// is still sited. The selection image is freed, both adorners are removed without
			// repainting and the fixed-size glyph is taken out; base disposal runs in finally.
			if (isDisposed)
			{
				return;
			}

			try
			{
				if (disposing)
				{
					DetachEvents();

					if (ReportItem.Site != null) // if removed from designer...
					{
						DestroyBands();
					}

					if (_bandedListAdorner != null && _bandedListAdorner.Glyphs.Count >= 1)
					{
						((SelectionGlyph)_bandedListAdorner.Glyphs[0]).Dispose();
					}

					RemoveBandAdorners(false);
					RemoveBandedListAdorner(false);

					if (_fixedSizeGlyph != null)
					{
						BehaviorService.RemoveGlyph(_fixedSizeGlyph);
					}
				}

				isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Event handlers

		private void AttachEvents()
		{
			// These handlers are removed in DetachEvents, called from Dispose.
			if (NotificationService != null)
			{
				NotificationService.SelectionChanged += SelectionChangedHandler;
				NotificationService.ComponentAdded += ComponentAdded;
			}
		}

		private void ComponentAdded(object sender, ComponentEventArgs e)
		{
			// Reacts only to items added to this list while a band is active. An item reaching
			// below the band raises the descriptor to the item's bottom and resyncs, in one update
			// scope. Example: an item with top 0.8in and height 0.5in in a 1in band gives 1.3in.
			if (e.Component == null || sender != Component)
			{
				return;
			}

			ReportItem item = e.Component as ReportItem;
			if (item == null || _activeBandGlyph == null)
			{
				return;
			}

			BandDescriptor descriptor = GetBandDescriptor(_activeBandGlyph.Band);
			if (item.Top + item.Height > descriptor.Height)
			{
				// adjust (increase) height of designers when added report items are outside current designers' bounds.
				// this is necessary to correctly position templates and moreover persist design.
				using (new ComponentUpdate(Component))
				{
					descriptor.SetHeight(item.Top + item.Height);
					SynchronizeBandedListWithBands(true, false);
				}
			}
		}

		private void DetachEvents()
		{
			if (NotificationService != null)
			{
				NotificationService.ComponentAdded -= ComponentAdded;
				NotificationService.SelectionChanged -= SelectionChangedHandler;
			}
		}

		private void UpdateAdorners()
		{
			// For IsFplReport reports, the fixed-size glyph shows only while this list is the
			// single selection. Band titles show while the selection lies inside the list. The
			// list selection image shows only while the active band's descriptor itself is
			// selected.
			if (ReportDesignHelpers.IsFplReport(Component))
			{
				if (IsComponentSelected && SelectionService.SelectionCount == 1)
				{
					BehaviorService.AddToDefaultAdorner(_fixedSizeGlyph);
				}
				else
				{
					BehaviorService.RemoveGlyph(_fixedSizeGlyph);
				}

				BehaviorService.Invalidate();
			}

			if (ContainsSelection())
			{
				AddBandAdorners();

				if (_activeBandGlyph != null)
				{
					BandDescriptor descriptor = GetBandDescriptor(_activeBandGlyph.Band);
					if (descriptor != null && SelectionService.GetComponentSelected(descriptor))
					{
						AddBandedListAdorner();
						return;
					}
				}
				
				RemoveBandedListAdorner(true);
			}
			else
			{
				RemoveBandAdorners(true);
				RemoveBandedListAdorner(true);
			}
		}

		private void SelectionChangedHandler(object sender, EventArgs e)
		{
			// Adorners are left untouched during undo.
			if (!UndoService.UndoInProgress)
			{
				UpdateAdorners();
			}
		}

		private bool ContainsSelection()
		{
			// Also sets the active band as a side effect. No band is active when the list itself
			// is selected or nothing inside it is; otherwise the first band whose descriptor or
			// content is selected becomes active.
			if (SelectionService.GetComponentSelected(Component))
			{
				SetActiveBand(null, true);
				return false;
			}

			foreach (BandGlyph bandGlyph in ContainerGlyphs)
			{
				BandDescriptor descriptor = GetBandDescriptor(bandGlyph.Band);
				if (descriptor != null && SelectionService.GetComponentSelected(descriptor))
				{
					SetActiveBand(bandGlyph, true);
					return true;
				}

				if (bandGlyph.ContainsSelection())
				{
					SetActiveBand(bandGlyph, true);
					return true;
				}
			}

			SetActiveBand(null, true);
			return false;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Creates any glyphs necessary to compose the report item that have not yet
		/// been instantiated.
		/// </summary>
		private void EnsureGlyphsInitialized()
		{
			// Builds the body glyph and bands only once.
			if (_defaultControlGlyph == null)
			{
				_defaultControlGlyph = new BandedListGlyph(this);

				CreateBands();
			}
		}

		/// <summary>
		/// Creates the <see cref="ContainerGlyph"/>s for the report item.
		/// </summary>
		private void CreateContainerGlyphs()
		{
			// The old band glyphs are disposed, so the active band is cleared. The glyphs, child
			// controls and adorner entry are rebuilt in GetBands order.
			_activeBandGlyph = null;
			GlyphCollection glyphCollection = new GlyphCollection();

			foreach (BandGlyph glyph in ContainerGlyphs)
			{
				glyph.Dispose();
			}

			BehaviorService.RemoveFromDefaultAdorner(this);
			ContainerGlyphs.Clear();
			Controls.Clear();
			CalculateVerticalOffsets();

			if (_bandedListComponent.Header != null)
			{
				glyphCollection.Add(new BandGlyph(this, _bandedListComponent.Header));
			}

			if (_bandedListComponent.Groups != null)
			{
				foreach (Group group in _bandedListComponent.Groups)
				{
					if (group.Header != null)
					{
						glyphCollection.Add(new BandGlyph(this, group.Header));
					}
				}
			}

			if (_bandedListComponent.Detail != null)
			{
				glyphCollection.Add(new BandGlyph(this, _bandedListComponent.Detail));
			}

			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group group = _bandedListComponent.Groups[i];
					if (group.Footer != null)
					{
						glyphCollection.Add(new BandGlyph(this, group.Footer));
					}
				}
			}

			if (_bandedListComponent.Footer != null)
			{
				glyphCollection.Add(new BandGlyph(this, _bandedListComponent.Footer));
			}

			ContainerGlyphs.AddRange(glyphCollection);


			BehaviorService.AddToDefaultAdorner(this);
		}

		private void ApplyBandHeights()
		{
			// Pushes the cached heights into the descriptors.
			foreach (BandInfo info in _bands)
			{
				info.BandDescriptor.SetHeight(info.Height);
			}
		}

		/// <summary>
		/// Ensures that all nested items are updated after changes.
		/// These controls are unable to update width itself, since event sequence is unpredicted.
		/// </summary>
		private static void EnsureChildrenSynchronized(ReportItem report)
		{
			// Depth-first over the designer's child controls: each report item designer copies its
			// component values, then its own children are visited. Stops at unsited items or when
			// no designer is found.
			if (report == null || report.Site == null)
			{
				return;
			}

			var host = report.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return;
			}

			var parentDesigner =host.GetDesigner(report) as Control;
			if(parentDesigner == null)
			{
				return;
			}

			foreach (Control ctl in parentDesigner.Controls)
			{
				var ctlDesigner = ctl as ReportItemDesigner;
				if (ctlDesigner == null || ctlDesigner.ReportItem == null)
					continue;

				ctlDesigner.SynchronizeWithComponent();

				// Continue checking
				EnsureChildrenSynchronized(ctlDesigner.ReportItem);
			}
		}

		private void CalculateBandHeights()
		{
			// Copies each band's component height into the cache in GetBands order; assumes the
			// cache already has one entry per band.
			int offsetCounter = 0;

			if (_bandedListComponent.Header != null)
			{
				_bands[offsetCounter++].Height = _bandedListComponent.Header.Height;
			}

			if (_bandedListComponent.Groups != null)
			{
				foreach (Group group in _bandedListComponent.Groups)
				{
					if (group.Header != null)
					{
						_bands[offsetCounter++].Height = group.Header.Height;
					}
				}
			}

			if (_bandedListComponent.Detail != null)
			{
				_bands[offsetCounter++].Height = _bandedListComponent.Detail.Height;
			}

			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group group = _bandedListComponent.Groups[i];
					if (group.Footer != null)
					{
						_bands[offsetCounter++].Height = group.Footer.Height;
					}
				}
			}

			if (_bandedListComponent.Footer != null)
			{
				_bands[offsetCounter].Height = _bandedListComponent.Footer.Height;
			}
		}

		private void CalculateVerticalOffsets()
		{
			// Running sum of pixel heights. Example: if 1in is 96 pixels, bands of 0.5in and 1in
			// get offsets 0 and 48. An undefined first height makes the heights reload from the
			// component first.
			if (_bands == null || GetNumberOfBands() == 0)
			// when cloning just right clone report item has no bands...
				return;

			if (_bands.Length != 0)
				if (_bands[0].Height.IsUndefined) // height can be unavailable when parent's style is being cloned and serialized
					CalculateBandHeights();

			int counter = 0;
			for (int i = 0; i < GetNumberOfBands(); i++)
			{
				_bands[i].VerticalOffset = counter;
				counter += ConversionService.ToDisplayHeight(_bands[i].Height);
			}
		}

		#endregion

		#region Internal methods

		internal IEnumerable<BandDescriptor> GetBandDescriptors()
		{
			// Needs the bands built; the sequence is lazy and reads the cache when enumerated.
			return Enumerable.Select(_bands, a => a.BandDescriptor);
		}

		internal Band GetActiveBand()
		{
			// Requires an active band.
			return ActiveBand.Band;
		}

		internal Band GetSelectedBand()
		{
			// The first band whose descriptor is selected; null when none is, or when the bands
			// are not built.
			if (_bands == null)
			{
				return null;
			}

			foreach (BandInfo info in _bands)
			{
				if (SelectionService.GetComponentSelected(info.BandDescriptor))
				{
					return info.BandDescriptor.Band;
				}
			}

			return null;
		}
		#endregion

		#region Wizard

		/// <summary>
		/// CreateWizard reads the target page. Commands set it before showing the panel and reset
		/// it to HomePage afterwards.
		/// </summary>
		enum SmartPanelPage
		{
			HomePage,
			Groups,
			Filters,
			ActionPage
		}

		private SmartPanelPage SmartPanelTarget
		{
			get { return _smartPanelTarget; }
			set { _smartPanelTarget = value; }
		}

		private SmartPanelPage _smartPanelTarget;

		/// <summary>
		/// Group shown by the Groups page; DeleteGroups keeps it within range.
		/// </summary>
		internal int SelectedGroupIndex { get; set; }

		public IWizardNavigator CreateWizard()
		{
			// The default case covers HomePage.
			switch (SmartPanelTarget)
			{
				case SmartPanelPage.ActionPage:
					return Designers.BandedList.SmartPanel.BandedListSmartPanelBuilder.
						BuildBandActionSmartPanel(this);
				case SmartPanelPage.Groups:
					return Designers.BandedList.SmartPanel.BandedListSmartPanelBuilder.
						BuildBandedListGroupsSmartPanel(this, SelectedGroupIndex);
				case SmartPanelPage.Filters:
					return Designers.BandedList.SmartPanel.BandedListSmartPanelBuilder.
						BuildBandedListFiltersSmartPanel(this);
				default:
					return Designers.BandedList.SmartPanel.BandedListSmartPanelBuilder.
						BuildMainSmartPanel(this);
			}
		}
		#endregion

		#region Groups

		internal void DeleteGroups(IEnumerable<int> selectedGroups)
		{
			// Indexes outside the collection are skipped; deleting the shown group moves
			// SelectedGroupIndex to 0.
			List<Group> groups = new List<Group>();
			foreach (int i in selectedGroups)
			{
				if (i >= 0 && i < BandedListComponent.Groups.Count)
				{
					if (i == this.SelectedGroupIndex)
					{
						this.SelectedGroupIndex = 0;
					}

					groups.Add(BandedListComponent.Groups[i]);
				}
			}

			DeleteGroups(groups);
		}

		internal void DeleteGroups(IEnumerable<Group> selectedGroups)
		{
			// After deletion the bands are resynced and SelectedGroupIndex is clamped to the last
			// group, becoming -1 when no group remains.
			foreach (Group group in selectedGroups)
			{
				_bandedListComponent.DestroyGroup(group);
			}

			this.SynchronizeBandedListWithBands(true, false);

			if (SelectedGroupIndex >= _bandedListComponent.Groups.Count)
			{
				SelectedGroupIndex = _bandedListComponent.Groups.Count - 1;
			}
		}

		#endregion

		#region IValidateable implementation
		public ValidationEntry[] Validate(ValidationContext context)
		{
			// A missing data set is an error. When the context supplies data set names, a name not
			// among them is also an error. Page breaks raise a notice for IsFplReport and
			// dashboard reports. The header and footer are always checked; when any groups exist,
			// they are checked instead of the detail band.
			var entries = new List<ValidationEntry>();

			if (string.IsNullOrEmpty(this.DataSetName))
			{
				string msg = string.Format(CommonResources.DataRegionMustSpecifyDataSet, this.Component.Name);
				entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
			}
			else if (context.ContextualInformation.Contains("DataSetNames"))
			{
				StringCollection dataSet = context.ContextualInformation["DataSetNames"] as StringCollection;
				if (dataSet != null && !dataSet.Contains(this.DataSetName))
				{
					string msg = string.Format(CommonResources.InvalidDataSetName, this.DataSetName);
					entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
				}
			}

			if (ReportDesignHelpers.IsFplReport(Component) || ReportDesignHelpers.IsDashboardReport(Component))
			{
				if (PageBreakAtEnd || PageBreakAtStart)
				{
					string msg = string.Format(CommonResources.PageBreaksIgnored, this.Component.Type, this.Component.Name);
					entries.Add(new ValidationEntry(Severity.Information, msg, null, this));
				}
			}

			ValidateBandExpressions(this.BandedListComponent.Header, entries);
			ValidateBandExpressions(this.BandedListComponent.Footer, entries);

			if (this.BandedListComponent.Groups != null && this.BandedListComponent.Groups.Count > 0)
			{
				ValidateGroups(this.BandedListComponent.Groups, entries);
			}
			else if (this.BandedListComponent.Detail != null)
			{
				ValidateBandExpressions(this.BandedListComponent.Detail, entries);
			}

			return entries.ToArray();
		}

		private void ValidateGroups(GroupCollection groups, List<ValidationEntry> entries)
		{
			// Checks each group's bands, and its Parent, Label and Hidden expressions for
			// page-number references.
			if (groups == null || groups.Count == 0)
			{
				return;
			}

			foreach (Group group in groups)
			{
				ValidateBandExpressions(group.Header, entries);
				ValidateBandExpressions(group.Footer, entries);

				CheckIfExpressionIsBad(group.Parent, entries, group.Name + ".Parent", this.ReportItem);
				CheckIfExpressionIsBad(group.Label, entries, group.Name + ".Label", this.ReportItem);
				CheckIfExpressionIsBad(group.Visibility.Hidden, entries, group.Name + ".Hidden", this.ReportItem);
			}
		}

		private static void CheckIfExpressionIsBad(ExpressionInfo exp, List<ValidationEntry> entries, string expressionName, IReportComponent host)
		{
			// Expressions using the page number or total pages globals are errors unless the item
			// sits inside a page header or footer. A null host or expression adds nothing.
			if (host == null)
			{
				return;
			}

			if (exp == null)
			{
				return;
			}

			if (IsHostInType(host, typeof(PageHeaderFooter)))
			{
				return;
			}

			if (exp.Expression.Contains("Globals!PageNumber") || exp.Expression.Contains("Globals!TotalPages"))
			{
				ReportItem reportItem = host as ReportItem;
				if (reportItem == null)
				{
					return;
				}

				string msg = string.Format(CommonResources.InvalidUsingPageNumberReference, expressionName, reportItem.GetType().Name, reportItem.Name);
				entries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), host));
			}
		}

		private static bool IsHostInType(IReportComponent host, Type type)
		{
			// Walks up the parents comparing exact types; subclasses do not match.
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}

			if (host == null)
			{
				return false;
			}

			if (host.GetType() == type)
			{
				return true;
			}

			IReportComponent parent = host.Parent;
			if (parent != null)
			{
				return IsHostInType(parent, type);
			}

			return false;
		}

		private void ValidateBandExpressions(Band band, ICollection<ValidationEntry> entries)
		{
			// For IsFplReport reports, a band with CanGrow or CanShrink set adds an information
			// entry.
			if (band == null)
			{
				return;
			}

			if (ReportDesignHelpers.IsFplReport(Component))
			{
				if (band.CanGrow)
				{
					string msg = string.Format(CommonResources.FplTextBoxHasCanGrowSet, band.Name);
					entries.Add(new ValidationEntry(Severity.Information, msg, null, this));
				}

				if (band.CanShrink)
				{
					string msg = string.Format(CommonResources.FplTextBoxHasCanGrowSet, band.Name);
					entries.Add(new ValidationEntry(Severity.Information, msg, null, this));
				}
			}
		}

		#endregion

		ComponentUpdate IComponentUpdateProvider.ComponentUpdate
		{
			get
			{
				// The scope opened by StartComponentUpdate, or null outside it.
				return _componentUpdate;
			}
		}

		ComponentUpdate _componentUpdate;

		private void StartComponentUpdate()
		{
			// Paired with EndComponentUpdate, which disposes the scope and clears it;
			// OnInsertGroup calls the pair around its work.
			_componentUpdate = new ComponentUpdate(Component);
		}

		private void EndComponentUpdate()
		{
			_componentUpdate.Dispose();
			_componentUpdate = null;
		}
	}
}
