using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.General;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.Drag;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal.DragDrop;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Win.Internal.Adapters;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
using Rectangle = System.Drawing.Rectangle;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	/// <summary>
	/// Designer for one banded list item. It accepts dropped items and data into its bands,
	/// validates the list's dataset and expressions, supplies a ComponentUpdate scope to callers,
	/// shows a fixed-size frame in FPL reports, builds smart-panel wizards and hosts dataset drops
	/// that open the data region wizard.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never), System.Runtime.InteropServices.Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA"), ToolboxItem(false)]
	[GrapeCity.ActiveReports.Design.Win.Internal.DesignerCategory("BandedList"), ToolboxBitmap(typeof(ToolboxResources), "bandedList.bmp")]
	sealed class BandedListDesigner : CompositeReportItemDesignerBase, IValidateable, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, IDataSetItemDropHost, ILocalizationResources
	{
		/// <summary>
		/// Wrapper around the designed CustomReportItem, created in Initialize. Every band and
		/// group lookup in this designer reads through it, so most members expect Initialize to
		/// have run.
		/// </summary>
		BandedListComponent _bandedListComponent;
		/// <summary>
		/// One slot per band, in GetBands order, so a band's index from GetBandIndex is also its
		/// slot here. It is null until CreateBands runs and again after DestroyBands, which is why
		/// readers test for null or rebuild when the length no longer matches the band count.
		/// </summary>
		BandInfo[] _bands;
		/// <summary>
		/// Band that currently receives adds, pastes, drops, key input and z-order commands. It is
		/// null when the list itself or nothing inside it is selected, and CreateContainerGlyphs
		/// resets it because the old glyphs are disposed there.
		/// </summary>
		BandGlyph _activeBandGlyph;
		/// <summary>
		/// Body glyph of the whole list. ControlGlyph creates it on first use.
		/// </summary>
		BandedListGlyph _defaultControlGlyph;
		/// <summary>
		/// Re-entrancy guard shared by the size synchronization methods and OnComponentChanged.
		/// While it is set, nested size notifications return at once instead of recomputing band
		/// heights in the middle of an update.
		/// </summary>
		bool _ignoreSizeChanged;
		/// <summary>
		/// _bandedListAdorner holds only the SelectionGlyph. _bandAdorners keeps the selected-band
		/// title at index 0 and a faded title for every other band after it;
		/// CreateNonSelectedBandTitles relies on that index 0 slot.
		/// </summary>
		Adorner _bandedListAdorner, _bandAdorners;
		/// <summary>
		/// Frame glyph for the fixed-size area of FPL reports. It is created in Initialize and
		/// shown only while this list alone is selected.
		/// </summary>
		FixedSizeGlyph _fixedSizeGlyph;
		bool isDisposed = false;
		/// <summary>
		/// Smart-panel page that CreateWizard builds next. Commands set it just before showing the
		/// panel and reset it to HomePage afterward.
		/// </summary>
		SmartPanelPage _smartPanelTarget;
		/// <summary>
		/// Update scope opened by StartComponentUpdate and closed by EndComponentUpdate.
		/// OnInsertGroup uses the pair when it owns the update.
		/// </summary>
		private ComponentUpdate _componentUpdate;

		public BandedListDesigner()
		{

		}

		FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph
		{
			get { return _fixedSizeGlyph; }
		}

		DesignPoint IFixedSizeDesigner.CurrentLocation
		{
			get { return CurrentLocation; }
		}

		internal BandedListComponent BandedListComponent
		{
			get { return _bandedListComponent; }
		}

		/// <summary>
		/// Set by the resize behaviors before they resize through a glyph, so the ComponentSize
		/// setter skips re-spreading band heights that the drag already set. The setter clears it
		/// again.
		/// </summary>
		private bool GlyphChanged { get; set; }

		/// <summary>
		/// Gets the custom report item component that this designer is working on.
		/// </summary>
		public new CustomReportItem Component
		{
			get { return base.Component as CustomReportItem; }
		}

		/// <summary>
		/// Gets or sets the component size.
		/// </summary>
		[ShadowProperty("PropertySize", "PropertySizeDescription", true)]
		[Category("Layout"), RefreshProperties(RefreshProperties.All)]
		protected override DesignSize ComponentSize
		{
			// Composed from the separately stored width and height each time it is read.
			get { return new DesignSize(ComponentWidth, ComponentHeight); }

			set
			{
				// The value is first held within the designer's minimum and maximum sizes.
				value = RestrictToMinMaxSize(value);
				// When either dimension shrinks below the item's current size, both are run
				// through EnsureNewWidth and EnsureNewHeight, which refuse sizes that would cut
				// into band content.
				if (value.Height < ReportItem.Height ||
				    value.Width < ReportItem.Width)
				    value = new DesignSize(EnsureNewWidth(value.Width), EnsureNewHeight(value.Height));

				// The FPL fixed size is recomputed from the previous fixed width and height and
				// the new size before the item itself is resized.
				var newFixedSize = UpdateFixedSize(new DesignSize(
					this.BandedListComponent.FixedWidth,
					this.BandedListComponent.FixedHeight
				), value);
				// Outside undo the fixed size goes through the shadow-property path. While undo
				// replays, it is assigned directly.
				if (!UndoService.UndoInProgress)
					SetShadowProperty(nameof(FixedSize), newFixedSize);
				else
					FixedSize = newFixedSize;

				ReportItem.Width = value.Width;
				ReportItem.Height = value.Height;

				// During undo the parent container is asked to reposition this item, since the
				// restored size may no longer fit where it sits.
				if (UndoService != null && UndoService.UndoInProgress)
				{
					var parentDesigner = Parent as IReportItemCompositeDesigner;
					parentDesigner?.RePositionInContainer(ReportItem, true, true);
				}
				// Order matters here: the designer is synced from the component, then the band
				// heights are re-spread unless a glyph drag already set them, then listeners are
				// notified, and finally nested child designers are re-synced.
				SynchronizeWithComponent();
				if (!GlyphChanged)
					SynchronizeBandsWithBandedListDesigner(true);
				BandedListComponent.UpdateCustomReportItemAndNotify();
				GlyphChanged = false;
				EnsureChildrenSynchronized(ReportItem);
			}
		}

		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			base.OnScaleChanged(sender, e);
			// Band offsets are display pixels, so child designer positions must be recomputed
			// whenever the zoom scale changes.
			UpdateChildDesignerLocations();
		}

		/// <summary>
		/// Takes the proposed display height and gets per-band heights for it from
		/// GetProportionalBandHeights. If any band's content needs more height than its share, the
		/// current display height is returned instead, so the list cannot be shrunk below what any
		/// band holds.
		/// </summary>
		int EnsureNewHeight(int value)
		{
			var proportionalHeights = GetProportionalBandHeights(value, true);
			bool hasGlyphBiggerThanBand = false;
			foreach (BandGlyph glyph in ContainerGlyphs)
			{
				if (glyph.MinimalSize.Height > proportionalHeights[GetBandIndex(glyph.Band)])
				{
					hasGlyphBiggerThanBand = true;
					break;
				}
			}
			return hasGlyphBiggerThanBand ? Bounds.Height : value;
		}

		/// <summary>
		/// Same test as the integer overload, but for a design length. The length is converted to
		/// display height for the check, and when shrinking is refused the current display height
		/// is converted back to twips in the caller's original unit.
		/// </summary>
		Length EnsureNewHeight(Length value)
		{
			var proportionalHeights = GetProportionalBandHeights(ConversionService.ToDisplayHeight(value), true);
			bool hasGlyphBiggerThanBand = false;
			foreach (BandGlyph glyph in ContainerGlyphs)
			{
				if (glyph.MinimalSize.Height > proportionalHeights[GetBandIndex(glyph.Band)])
				{
					hasGlyphBiggerThanBand = true;
					break;
				}
			}
			return hasGlyphBiggerThanBand ? Length.FromTwips(ConversionService.VerticalPixelToTwips(Bounds.Height), value.OriginalUnit) : value;
		}

		/// <summary>
		/// Returns the larger of the requested width and the widest band content, where each band's
		/// minimal width is its content's right edge. Example: bands need 2in and 3in; a request of
		/// 2.5in yields 3in, and a request of 4in stays 4in.
		/// </summary>
		Length EnsureNewWidth(Length value)
		{
			float width = 0;
			foreach (BandGlyph glyph in ContainerGlyphs)
				width = Math.Max(width, glyph.MinimalSize.Width.ToTwips());
			return Length.FromTwips(Math.Max(width, value.ToTwips()), value.OriginalUnit);
		}

		/// <summary>
		/// Created on first read through EnsureGlyphsInitialized, which also builds the band glyphs
		/// and descriptors.
		/// </summary>
		public override Glyph ControlGlyph
		{
			get
			{
				if (_defaultControlGlyph == null)
					EnsureGlyphsInitialized();
				return _defaultControlGlyph;
			}
		}

		/// <summary>
		/// Maps the active band to its index in GetBands order, falling back to the base index when
		/// no band is active. The setter picks the glyph whose band sits at that index; an index
		/// out of range gives no band, so the active glyph becomes null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal override int DefaultGlyphIndex
		{
			get
			{
				if (_activeBandGlyph == null)
					return base.DefaultGlyphIndex;
				return GetBandIndex(_activeBandGlyph.Band);
			}
			set
			{
				Band band = GetBand(value);
				_activeBandGlyph = ContainerGlyphs.Cast<BandGlyph>().FirstOrDefault(a => a.Band == band);
			}
		}

		/// <summary>
		/// Wraps the base add in a ComponentUpdate on this item; the scope is disposed as soon as
		/// the base call returns.
		/// </summary>
		public override ReportItem Add(Type type, DesignPoint location, DesignSize size)
		{
			using (new ComponentUpdate(Component))
				return base.Add(type, location, size);
		}

		/// <summary>
		/// Point-based check for dragged data objects. Data containing a content placeholder is
		/// refused. Report data and payloads that are not one glyph are accepted. A single dragged
		/// report item is accepted only if its designer's width and height fit within this list's
		/// maximal size.
		/// </summary>
		public override CompositionCapabilities CanAccept(Point point, object data)
		{
			if (data is DataObjectNavigator)
			{
				var navigator = (DataObjectNavigator)data;
				if (!DesignerHelpers.DataContainsContentPlaceHolder(GetDesignerHost(), data))
				{
					if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					{
						return new CompositionCapabilities(true);
					}
					var glyphs = navigator.GetObject() as GlyphCollection;
					if (glyphs == null)
					{
						return new CompositionCapabilities(true);
					}
					if (glyphs.Count > 1 || glyphs[0] == null ||
						glyphs[0].Component == null)
					{
						return new CompositionCapabilities(true);
					}
					var item = glyphs[0].Component as ReportItem;
					var designer = GetDesignerHost().GetDesigner(item) as ReportItemDesigner;
					if (designer != null)
						return new CompositionCapabilities(designer.ComponentWidth <= MaximalSize.Width &&
						                                   designer.ComponentHeight <= MaximalSize.Height);
				}
			}
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Refuses only table-of-contents types. It is also called with designer types, which pass
		/// this test.
		/// </summary>
		private bool CanAccept(Type type)
		{
			return type != typeof(TableOfContents);
		}
		/// <summary>
		/// Library entries are refused when no page report service is available, and local
		/// (non-remote) entries are refused inside a server report. Otherwise the entry is refused
		/// only when its type name is the table-of-contents type name.
		/// </summary>
		private bool CanAccept(LibraryItemInfo entry)
		{
			PageReport pr = GetService(typeof(PageReport)) as PageReport;
			if (pr == null)
				return (bool)new CompositionCapabilities(false);
			if (!entry.IsRemote)
			{
				if (ServerReportChecker.IsServerReport(pr.Report))
					return (bool)new CompositionCapabilities(false);
			}
			return (bool)new CompositionCapabilities(entry.Type != typeof(TableOfContents).Name);
		}
		/// <summary>
		/// Refuses a null item, a table of contents, or an item without a ReportItemDesigner, and
		/// checks every child of a container item the same way. Finally the item's size is clamped
		/// to this list's maximal size; if clamping shrinks either dimension, the item does not
		/// fit. Example: maximal width 5in and item width 6in gives 5in &lt; 6in, so the item is
		/// refused.
		/// </summary>
		public bool CanAccept(ReportItem item)
		{
			var host = _bandedListComponent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			var itemDesigner = host.GetDesigner(item) as ReportItemDesigner;
			if ((item == null ||
				 (!CanAccept((item.GetType()))) || (itemDesigner == null || !CanAccept(itemDesigner.GetType()))))
				return false;
			var container = item as IRdlContainer;
			if (container != null)
			{
				foreach (ReportItem o in container.ReportItems)
				{
					if (!CanAccept(o))
						return false;
				}
			}
			// An item without a designer was refused above, so itemDesigner is set here.
			var itemSize = new DesignSize(itemDesigner.ComponentWidth, itemDesigner.ComponentHeight);
			// Looks up the designer registered for this list's own component, so the size limit
			// used below is this list's maximal size.
			var parentBandedList = host.GetDesigner(this.Component) as BandedListDesigner;
			if (parentBandedList != null)
			{
				var maximalSize = parentBandedList.MaximalSize;
				var parentDesignSize = new DesignSize(maximalSize.Width, maximalSize.Height);
				itemSize = DesignerHelpers.RestrictAtMaxSize(itemSize, parentDesignSize);
			}
			if ((itemSize.Width < itemDesigner.ComponentWidth) || (itemSize.Height < itemDesigner.ComponentHeight))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// General acceptance check, dispatched by payload kind: placeholder data is refused,
		/// types, library entries and report items use the overloads above, and navigator payloads
		/// are checked by category.
		/// </summary>
		public override CompositionCapabilities CanAccept(object data)
		{
			if (data != null)
			{
				if (DesignerHelpers.DataContainsContentPlaceHolder(GetDesignerHost(), data))
					return new CompositionCapabilities(false);
				if (data is Type)
				{
					return new CompositionCapabilities(CanAccept(data as Type));
				}
				if (data is LibraryItemInfo)
				{
					return new CompositionCapabilities(CanAccept(data as LibraryItemInfo));
				}
				if (data is ReportItem)
				{
					return new CompositionCapabilities(CanAccept(data as ReportItem));
				}
				var navigator = data as DataObjectNavigator;
				if (navigator != null)
				{
					if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
					{
						var entry = (LibraryItemInfo)navigator.SerializedData;
						return new CompositionCapabilities(CanAccept(entry));
					}
					if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
					{
						return new CompositionCapabilities(true);
					}
					// A dragged report-item category whose object type is a table of contents is
					// refused before its glyphs are examined.
					if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem && !CanAccept(navigator.ObjectType))
					{
						return new CompositionCapabilities(false);
					}
					var glyphs = navigator.GetObject() as GlyphCollection;
					if (glyphs != null && glyphs.Count > 0)
					{
						// One refused component among several dragged glyphs refuses the whole
						// drop.
						if (glyphs.OfType<Glyph>().Any(a => a.Component != null && !(bool)CanAccept((object)a.Component)))
						{
							return new CompositionCapabilities(false);
						}
					}
				}
			}
			// All other payloads, including null, are left to the base designer.
			return base.CanAccept(data);
		}

		/// <summary>
		/// The base delete works on the band named by DefaultGlyphIndex. So the index is pointed at
		/// the band that holds the item, the delete runs, and the caller's previous index is
		/// restored afterward.
		/// </summary>
		public override bool Delete(ReportItem item)
		{
			int defaultIndex = DefaultGlyphIndex;
			foreach (BandGlyph bandGlyph in ContainerGlyphs.Cast<BandGlyph>())
			{
				if (bandGlyph.Container.Contains(item))
				{
					DefaultGlyphIndex = GetBandIndex(bandGlyph.Band);
					break;
				}
			}
			bool result = base.Delete(item);
			DefaultGlyphIndex = defaultIndex;
			return result;
		}

		/// <summary>
		/// While a band is active, only items of that band count as contained. Otherwise the base
		/// check applies.
		/// </summary>
		public override bool Contains(ReportItemDesigner designer)
		{
			if (_activeBandGlyph != null)
			{
				return _activeBandGlyph.Band.ReportItems.Contains(designer.ReportItem);
			}
			return base.Contains(designer);
		}

		/// <summary>
		/// Copies the custom item fields from another custom report item. CustomProperties are
		/// appended to the existing ones, not replaced, and nothing happens unless both items are
		/// custom report items.
		/// </summary>
		public override void CopyReportItemProperties(ReportItem item)
		{
			var customItem = item as CustomReportItem;
			if (Component != null && customItem != null)
			{
				Component.Type = customItem.Type;
				Component.AltReportItem = customItem.AltReportItem;
				Component.Custom = customItem.Custom;
				Component.CustomData = customItem.CustomData;
				Component.CustomProperties.AddRange(customItem.CustomProperties);
				Component.InnerXml = customItem.InnerXml;
			}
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
		/// Checks overlap in the coordinates of the item's own band. The first loop makes shift the
		/// negative sum of the heights of the bands above it. The second loop tests every band's
		/// items with that shift, growing it by each band's height. Example: header 1440 twips and
		/// item in detail gives a header shift of -1440 and a detail shift of 0.
		/// </summary>
		protected internal override bool IsItemOverlapped(ReportItem item)
		{
			if (item == null)
				return false;
			float shift = 0;
			foreach (var bi in _bands)
			{
				var band = bi.BandDescriptor.Band;
				if (band.ReportItems.Contains(item))
					break;
				shift -= band.Height.ToTwips();
			}
			foreach (var bi in _bands)
			{
				foreach (ReportItem children in bi.BandDescriptor.Band.ReportItems)
					if (AreItemsOverlapped(children, item, new PointF(0, shift)))
						return true;
				shift += bi.BandDescriptor.Band.Height.ToTwips();
			}
			return false;
		}

		/// <summary>
		/// Width is the widest band content and height is the sum of each band's content height.
		/// Example: bands needing 2in by 1in and 3in by 0.5in give 3in by 1.5in.
		/// </summary>
		protected internal override DesignSize MinimalSize
		{
			get
			{
				return (ContainerGlyphs.Cast<BandGlyph>().Aggregate(new DesignSize(DesignerCultureService.ZeroLength, DesignerCultureService.ZeroLength), (size, band) =>
				{
					var width = size.Width;
					var height = size.Height;
					var minSize = band.MinimalSize;
					if (width < minSize.Width)
						width = minSize.Width;
					height += minSize.Height;
					return new DesignSize(width, height);
				}));
			}
		}

		/// <summary>
		/// The active band may only grow into the list's spare room, so the usable height is the
		/// maximal height minus the list's height plus that band's height. Example: maximal 10in,
		/// list 4in, band 1in gives 7in. Items past the right or bottom edge are pulled back, but
		/// never to a negative position.
		/// </summary>
		protected override void FixLocationAndSize(ReportItem item)
		{
			DesignSize parentSize = MaximalSize;

			if (ActiveBand != null)
				parentSize = new DesignSize(parentSize.Width, parentSize.Height - ComponentHeight + ActiveBand.Band.Height);

			if (item.Left + item.Width > parentSize.Width)
			{
				Length correction = parentSize.Width - item.Width;
				item.Left = correction < Length.Zero ? DesignerCultureService.ZeroLength : correction;
			}

			if (item.Top + item.Height > parentSize.Height)
			{
				Length correction = parentSize.Height - item.Height;
				item.Top = correction < Length.Zero ? DesignerCultureService.ZeroLength : correction;
			}
		}

		/// <summary>
		/// Offset of a band inside the report: the list's own offset plus the heights, in twips, of
		/// every band before it in GetBands order. A band that is not found gets the sum of all
		/// band heights.
		/// </summary>
		SizeF GetReportOffsetForBand(Band currentBand)
		{
			Band parent = currentBand;
			SizeF offset = base.GetReportOffsetForChild(null);
			offset.Height += _bands.Select(d => d.BandDescriptor.Band)
				.TakeWhile(e => e != parent)
				.Aggregate(0.0f, (f, b) => f + b.Height.ToTwips());
			return offset;
		}
		/// <summary>
		/// Report items are offset by the heights of the bands above the band that holds them. An
		/// item found in no band gets the sum of all band heights, because the loop runs to the
		/// end. Other components keep the base offset.
		/// </summary>
		internal override SizeF GetReportOffsetForChild(ReportComponent component)
		{
			SizeF offset = base.GetReportOffsetForChild(component);

			ReportItem reportItem = component as ReportItem;
			if (reportItem == null)
				return offset;

			Band parentBand = null;
			float bandOffset = 0f;
			foreach (var bandDescriptor in _bands.Select(h => h.BandDescriptor).Where(i => i != null))
			{
				parentBand = bandDescriptor.Band;

				if (parentBand.ReportItems.Contains(reportItem))
					break;

				bandOffset += parentBand.Height.ToTwips();
			}

			if (parentBand != null)
				offset.Height += bandOffset;

			return offset;
		}

		/// <summary>
		/// When the active band changes, the selected title is moved to the new band and the faded
		/// titles are rebuilt for the rest. A change always forces a repaint; otherwise forceUpdate
		/// decides.
		/// </summary>
		void SetActiveBand(BandGlyph glyph, bool forceUpdate)
		{
			if (_activeBandGlyph != glyph)
			{
				_activeBandGlyph = glyph;

				if (_bandAdorners != null)
				{
					if (_bandAdorners.Glyphs.Count >= 1)
					{
						((BandSelectedTitleGlyph)_bandAdorners.Glyphs[0]).SetSelectedBandGlyph(glyph);
						CreateNonSelectedBandTitles();
					}
				}

				forceUpdate = true;
			}

			if (forceUpdate)
				BehaviorService.Invalidate();
		}

		/// <summary>
		/// Keeps the selected title at index 0, drops every other glyph, then adds one faded title
		/// for each band that is not active.
		/// </summary>
		void CreateNonSelectedBandTitles()
		{
			if (_bandAdorners == null)
				return;
			while (_bandAdorners.Glyphs.Count > 1)
				_bandAdorners.Glyphs.RemoveAt(1);

			foreach (ReportItemContainerGlyph glyph in ContainerGlyphs)
			{
				var bandGlyph = glyph as BandGlyph;
				if (bandGlyph != null && !IsActiveBand(bandGlyph))
				{
					var bandTitleGlyph = new BandTitleGlyph(this, bandGlyph);
					_bandAdorners.Glyphs.Add(bandTitleGlyph);
				}
			}
		}

		/// <summary>
		/// While something is dragged over a band, the band title adorners are shown.
		/// </summary>
		void StartDragOver()
		{
			AddBandAdorners();
		}

		/// <summary>
		/// Removing the title adorners at the end of a drag also invalidates the band area.
		/// </summary>
		void EndDragOver()
		{
			RemoveBandAdorners(true);
		}

		BandGlyph ActiveBand
		{
			get { return _activeBandGlyph; }
		}

		/// <summary>
		/// Returns the first band glyph whose vertical span fully contains the given glyph's top
		/// and bottom. Horizontal position is not checked, and null means no band encloses it.
		/// </summary>
		internal Glyph GetParentBandGlyph(Glyph glyph)
		{
			int glyphBottom = glyph.Bounds.Location.Y + glyph.Bounds.Height;
			foreach (Glyph parentGlyph in ContainerGlyphs)
			{
				if (parentGlyph.Bounds.Location.Y <= glyph.Bounds.Location.Y)
				{
					if (parentGlyph.Bounds.Location.Y + parentGlyph.Bounds.Height >= glyphBottom)
						return parentGlyph;
				}
			}
			return null;
		}

		/// <summary>
		/// Dereferences ActiveBand directly, so callers must only use it while a band is active.
		/// </summary>
		internal bool IsDetailBandActive()
		{
			return ActiveBand.Band is DetailBand;
		}

		bool IsActiveBand(BandGlyph glyph)
		{
			return glyph == _activeBandGlyph;
		}

		bool IsGroupBand(BandGlyph glyph)
		{
			return FindGroup(glyph) != null;
		}

		/// <summary>
		/// A band belongs to a group when it is that group's header or footer. The result is null
		/// for a null glyph or a non-group band.
		/// </summary>
		Group FindGroup(BandGlyph glyph)
		{
			if (glyph != null)
				foreach (Group group in _bandedListComponent.Groups)
					if (group.Header == glyph.Band || group.Footer == glyph.Band)
						return group;
			return null;
		}

		/// <summary>
		/// Destroys each band descriptor component through the designer host, then drops the array;
		/// the array is dropped even when no host is available.
		/// </summary>
		private void DestroyBands()
		{
			if (_bands != null)
			{
				var host = GetDesignerHost();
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

		/// <summary>
		/// Throws away the descriptors. With _bands null, the following sync recreates them from
		/// the current model, and then nested child designers are re-synced.
		/// </summary>
		private void RebuildDesigner()
		{
			DestroyBands();
			SynchronizeBandedListWithBands(false, false);
			EnsureChildrenSynchronized(ReportItem);
		}

		/// <summary>
		/// Enumerates GetBands on every call, so the count always reflects the current header,
		/// footer, detail and group bands.
		/// </summary>
		int GetNumberOfBands()
		{
			return GetBands().Count();
		}

		/// <summary>
		/// Rebuilds everything derived from the band list. The glyphs come first, then the shadow
		/// proxies, then one descriptor per band in GetBands order, and finally the cached heights,
		/// the display offsets and the child designer positions.
		/// </summary>
		void CreateBands()
		{
			if (_bands != null)
				DestroyBands();

			CreateContainerGlyphs();
			_bands = new BandInfo[GetNumberOfBands()];
			int bandCount = 0;

			IDesignerHost host = GetDesignerHost();
			// Shadow proxies are re-registered on every rebuild.
			AddShadowProxies(Component);

			if (_bandedListComponent.Header != null)
			{
				CreateBandDescriptor(host, _bandedListComponent.Header.Name, bandCount, _bandedListComponent.Header);
				bandCount++;
			}

			if (_bandedListComponent.Groups != null)
			{
				foreach (Group bandGroup in _bandedListComponent.Groups)
				{
					if (bandGroup.Header != null)
					{
						CreateBandDescriptor(host, bandGroup.Header.Name, bandCount, bandGroup.Header);
						bandCount++;
					}
				}
			}

			if (_bandedListComponent.Detail != null)
			{
				CreateBandDescriptor(host, _bandedListComponent.Detail.Name, bandCount, _bandedListComponent.Detail);
				bandCount++;
			}

			// Group footers are added in reverse so that groups nest. Example: with groups G0 and
			// G1 the order is header, G0 header, G1 header, detail, G1 footer, G0 footer, footer.
			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group bandGroup = _bandedListComponent.Groups[i];
					if (bandGroup.Footer != null)
					{
						CreateBandDescriptor(host, bandGroup.Footer.Name, bandCount, bandGroup.Footer);
						bandCount++;
					}
				}
			}

			if (_bandedListComponent.Footer != null)
			{
				// The footer is always the last slot, so the counter is not advanced.
				CreateBandDescriptor(host, _bandedListComponent.Footer.Name, bandCount, _bandedListComponent.Footer);
			}

			CalculateBandHeights();
			CalculateVerticalOffsets();
			UpdateChildDesignerLocations();
		}

		/// <summary>
		/// The host creates a descriptor component named after the band and binds it to the band,
		/// and it is stored in the slot for that band's position. FPL and dashboard reports lose
		/// the page-break properties; FPL reports also lose BreakLocation and NewPage.
		/// </summary>
		void CreateBandDescriptor(IDesignerHost host, string bandName, int index, Band band)
		{
			BandDescriptor bandDescriptor = host.CreateComponent(typeof(BandDescriptor), bandName) as BandDescriptor;
			bandDescriptor.Initialize(this, band);

			var isFplReport = DesignerHelpers.IsFplReport(Component);
			if (isFplReport || DesignerHelpers.IsDashboardReport(Component))
			{
				bandDescriptor.ShadowProperties.Remove("PageBreakAtStart");
				bandDescriptor.ShadowProperties.Remove("PageBreakAtEnd");
				if (isFplReport)
				{
					bandDescriptor.ShadowProperties.Remove("BreakLocation");
					bandDescriptor.ShadowProperties.Remove("NewPage");
				}
			}
			_bands[index].BandDescriptor = bandDescriptor;
		}

		/// <summary>
		/// Returns null when the bands are not built or the band is not one of this list's bands.
		/// </summary>
		internal BandDescriptor GetBandDescriptor(Band band)
		{
			if (_bands == null)
				return null;
			int index = GetBandIndex(band);
			if (index < 0 || index >= _bands.Length)
				return null;
			return _bands[index].BandDescriptor;
		}

		/// <summary>
		/// Creates default header, detail and footer bands. When the width is already set, the
		/// current height is split 25/50/25; for example, a 2in height gives 0.5in, 1in and 0.5in.
		/// The guard flag blocks size handlers while the bands appear, is cleared in finally, and
		/// then the descriptors are built.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			try
			{
				_ignoreSizeChanged = true;
				if (ComponentWidth != DesignerCultureService.ZeroLength)
				{
					_bandedListComponent.CreateHeader(Length.FromTwips(ComponentHeight.ToTwips() * 0.25f,
						ComponentHeight.OriginalUnit));
					_bandedListComponent.CreateDetail(Length.FromTwips(ComponentHeight.ToTwips() * 0.5f,
						ComponentHeight.OriginalUnit));
					_bandedListComponent.CreateFooter(Length.FromTwips(ComponentHeight.ToTwips() * 0.25f,
						ComponentHeight.OriginalUnit));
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
		/// Returns null when the index is past the last band.
		/// </summary>
		Band GetBand(int index)
		{
			return GetBands().ElementAtOrDefault(index);
		}

		/// <summary>
		/// The canonical band order, produced lazily, so each enumeration reflects the component's
		/// current bands. Every per-band array in this designer is filled in this same order.
		/// </summary>
		internal IEnumerable<Band> GetBands()
		{
			if (_bandedListComponent.Header != null)
			{
				yield return _bandedListComponent.Header;
			}
			if (_bandedListComponent.Groups != null)
			{
				foreach (Group bandGroup in _bandedListComponent.Groups)
				{
					if (bandGroup.Header != null)
					{
						yield return bandGroup.Header;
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
					var bandGroup = _bandedListComponent.Groups[i];
					if (bandGroup.Footer != null)
					{
						yield return bandGroup.Footer;
					}
				}
			}
			if (_bandedListComponent.Footer != null)
			{
				yield return _bandedListComponent.Footer;
			}
		}

		/// <summary>
		/// Position of the band in GetBands order; callers treat a negative result as not found.
		/// </summary>
		int GetBandIndex(Band band)
		{
			return CollectionHelper.IndexOf(GetBands(), band);
		}

		/// <summary>
		/// Display-pixel distance from the list's top to the band. It returns 0 when bands are not
		/// built or the band is unknown.
		/// </summary>
		internal int GetBandVerticalOffset(Band band)
		{
			if (_bands != null)
			{
				int index = GetBandIndex(band);
				if (index >= 0 && index < _bands.Length)
					return _bands[index].VerticalOffset;
			}
			return 0;
		}

		/// <summary>
		/// Cached band height converted to display pixels, or 0 when unknown.
		/// </summary>
		int GetBandHeight(Band band)
		{
			if (_bands != null)
			{
				int index = GetBandIndex(band);
				if (index >= 0 && index < _bands.Length)
					return ConversionService.ToDisplayHeight(_bands[index].Height);
			}
			return 0;
		}

		/// <summary>
		/// Re-spreads band heights to the current display height. The total comes from the
		/// descriptors when useBands is set, otherwise from the item, and a zero total falls back
		/// to the item height. New per-band heights are computed only when that total differs from
		/// the display Height. They are written to the descriptors when bands were not the source
		/// or the body glyph reports it cannot be moved.
		/// </summary>
		void UpdateBandedList(bool useBands)
		{
			if (_ignoreSizeChanged)
				return;

			_ignoreSizeChanged = true;
			try
			{
				if (_bands == null || _bands.Length != GetNumberOfBands())
					CreateBands();

				Length width = DesignerCultureService.ZeroLength;
				Length height = width;

				if (useBands)
					height = GetTotalBandDescriptorHeight();

				if (height == width)
					height = ReportItem.Height;

				if (ConversionService.ToDisplayHeight(height) != Height)
				{
					Length[] bandHeights = GetProportionalBandHeights(Height, useBands);

					for (int i = 0; i < bandHeights.Length; i++)
					{
						_bands[i].Height = bandHeights[i];
					}
					CalculateVerticalOffsets();
				}

				if (!useBands || ControlGlyph != null && ControlGlyph.Behavior != null && !ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
				{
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
		/// One height per band in GetBands order, each computed by the conversion service from the
		/// item height, the target display height and that band's own height.
		/// </summary>
		Length[] GetProportionalBandHeights(int displayHeight, bool convert)
		{
			Length[] bandHeights = new Length[GetNumberOfBands()];
			int index = 0;

			if (_bandedListComponent.Header != null)
			{
				bandHeights[index++] = ConversionService.CalculateHeight(ReportItem.Height, displayHeight, _bandedListComponent.Header.Height, convert);
			}

			if (_bandedListComponent.Groups != null)
			{
				foreach (Group bandGroup in _bandedListComponent.Groups)
				{
					if (bandGroup.Header != null)
					{
						bandHeights[index++] = ConversionService.CalculateHeight(ReportItem.Height, displayHeight, bandGroup.Header.Height, convert);
					}
				}
			}

			if (_bandedListComponent.Detail != null)
			{
				bandHeights[index++] = ConversionService.CalculateHeight(ReportItem.Height, displayHeight, _bandedListComponent.Detail.Height, convert);
			}

			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group bandGroup = _bandedListComponent.Groups[i];
					if (bandGroup.Footer != null)
					{
						bandHeights[index++] = ConversionService.CalculateHeight(ReportItem.Height, displayHeight, bandGroup.Footer.Height, convert);
					}
				}
			}
			if (_bandedListComponent.Footer != null)
			{
				// The footer fills the last slot, so the index is not advanced.
				bandHeights[index] = ConversionService.CalculateHeight(ReportItem.Height, displayHeight, _bandedListComponent.Footer.Height, convert);
			}

			return bandHeights;
		}

		/// <summary>
		/// Pushes the list's size down to the bands. When the item height already matches the
		/// display Height, band heights are recomputed against the item height; otherwise, if the
		/// descriptor total differs from Height, they are recomputed against Height. With
		/// fireEvents false nothing is recomputed, and only offsets and cached heights are applied.
		/// Repainting happens after the guard is released.
		/// </summary>
		void SynchronizeBandsWithBandedListDesigner(bool fireEvents)
		{
			if (_ignoreSizeChanged)
				return;

			_ignoreSizeChanged = true;
			try
			{
				if (_bands == null || _bands.Length != GetNumberOfBands())
					CreateBands();

				Length height = GetTotalBandDescriptorHeight();

				if (ConversionService.ToDisplayHeight(ReportItem.Height) == Height && fireEvents)
				{
					for (int i = 0; i < _bands.Length; i++)
					{
						_bands[i].Height = ConversionService.CalculateHeight(height, ReportItem.Height, _bands[i].BandDescriptor.Band.Height, true);
					}
				}
				else
				{
					if (ConversionService.ToDisplayHeight(height) != Height && fireEvents)
					{
						for (int i = 0; i < _bands.Length; i++)
						{
							_bands[i].Height = ConversionService.CalculateHeight(height, Height, _bands[i].BandDescriptor.Band.Height, true);
						}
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

		/// <summary>
		/// Sum of all descriptor heights. It requires _bands to be built.
		/// </summary>
		Length GetTotalBandDescriptorHeight()
		{
			Length height = DesignerCultureService.ZeroLength;
			foreach (BandInfo bandInfo in _bands)
				height += bandInfo.BandDescriptor.Height;
			return height;
		}

		/// <summary>
		/// Pulls the list's height up from the bands. First every band is grown to fit its content;
		/// then slots are rebuilt if the count changed, heights and offsets are refreshed, and
		/// Height becomes the band total. Example: bands of 1in and 1.5in make a 2.5in list.
		/// updateComponent also writes that size through SetBounds, and rebuildBands notifies
		/// listeners.
		/// </summary>
		internal void SynchronizeBandedListWithBands(bool rebuildBands, bool updateComponent)
		{
			if (_ignoreSizeChanged)
				return;

			_ignoreSizeChanged = true;

			// Previous heights are kept so they can be restored below when the body glyph reports
			// it cannot be moved.
			Length oldComponentSize = ComponentHeight;
			int oldReportItemSize = Height;

			foreach (BandGlyph bandGlyph in ContainerGlyphs)
				if (ConversionService.ToDisplayHeight(bandGlyph.Band.Height) < ConversionService.ToDisplayHeight(bandGlyph.MinimalSize.Height))
					bandGlyph.Band.SetHeight(bandGlyph.MinimalSize.Height);

			try
			{
				if (_bands == null || _bands.Length != GetNumberOfBands())
					CreateBands();

				CalculateBandHeights();
				CalculateVerticalOffsets();

				Length totalBandedListHeight = GetTotalBandDescriptorHeight();
				int displayTotalBandedListHeight = ConversionService.ToDisplayHeight(totalBandedListHeight);

				if (displayTotalBandedListHeight != Height)
				{
					Height = displayTotalBandedListHeight;
					if (updateComponent)
						SetBounds(ComponentLocation, new DesignSize(ComponentWidth, totalBandedListHeight));
				}

				if (rebuildBands)
					BandedListComponent.UpdateCustomReportItemAndNotify();
			}
			finally
			{
				_ignoreSizeChanged = false;
			}

			if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
			{
				Height = oldReportItemSize;
				ReportItem.Height = oldComponentSize;
			}

			Refresh();
			BehaviorService.Invalidate();
		}

		/// <summary>
		///		Initializes a newly created component. Call this after the component is created.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;
			_bandedListComponent = new BandedListComponent(component as CustomReportItem);

			var bandedListDatasetParametersDesigner = new BandedListDatasetParametersDesigner(_bandedListComponent);
			// Properties of the dataset parameters designer are merged into this designer's
			// properties.
			GrabProperties(bandedListDatasetParametersDesigner);
			ActionLists.Add(new BandedListActionList(this));
			EnsureGlyphsInitialized();

			_bandedListAdorner = new Adorner(BehaviorService);

			_bandedListAdorner.Glyphs.Add(new SelectionGlyph(this));

			_bandAdorners = new Adorner(BehaviorService);
			_bandAdorners.Glyphs.Add(new BandSelectedTitleGlyph(this));
			CreateNonSelectedBandTitles();

			_fixedSizeGlyph = new FixedSizeGlyph(BehaviorService, this,
				FixedSizeGlyphBehavior.AdjustWidthAndHeight);

			AttachEvents();
		}

		/// <summary>
		/// Inserted at index 0 so it is painted with priority over the other adorners. It is added
		/// only once.
		/// </summary>
		void AddBandedListAdorner()
		{
			if (!BehaviorService.Adorners.Contains(_bandedListAdorner))
			{
				BehaviorService.Adorners.Insert(0, _bandedListAdorner);
				InvalidateBands();
			}
		}

		void RemoveBandedListAdorner(bool invalidateBands)
		{
			if (BehaviorService.Adorners.Contains(_bandedListAdorner))
			{
				BehaviorService.Adorners.Remove(_bandedListAdorner);
				if (invalidateBands)
					InvalidateBands();
			}
		}

		/// <summary>
		/// Same single insertion at index 0 as for the list adorner, here for the band titles.
		/// </summary>
		void AddBandAdorners()
		{
			if (!BehaviorService.Adorners.Contains(_bandAdorners))
			{
				BehaviorService.Adorners.Insert(0, _bandAdorners);
				InvalidateBands();
			}
		}

		void RemoveBandAdorners(bool invalidateBands)
		{
			if (BehaviorService.Adorners.Contains(_bandAdorners))
			{
				BehaviorService.Adorners.Remove(_bandAdorners);
				if (invalidateBands)
					InvalidateBands();
			}
		}

		/// <summary>
		/// Invalidates the list's body bounds extended upward by the selected-title height, because
		/// that title is drawn above the first band, and inflated by the selection frame size. It
		/// is skipped while undo replays.
		/// </summary>
		private void InvalidateBands()
		{
			if (UndoService.UndoInProgress)
				return;

			var adornerWindowLocation = ControlGlyph.Bounds;
			int bandSelectedTitleHeight = ConversionService.ToDisplayHeight(BandSelectedTitleGlyph.TitleHeightLength);

			adornerWindowLocation.Y -= bandSelectedTitleHeight;
			adornerWindowLocation.Height += bandSelectedTitleHeight;

			adornerWindowLocation.Inflate(ControlBodyGlyph.ThinSelectionFrameSize);
			BehaviorService.Invalidate(adornerWindowLocation);
			BehaviorService.Update();
		}

		///	<summary>
		///	Raises the SizeChanged event to all registered recipients.
		///	</summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (IsParentGrid)
			{
				Length correctedWidth, correctedHeight;
				GetParentCellSize(out correctedWidth, out correctedHeight);
				ReportItem.Width = correctedWidth;
				ReportItem.Height = correctedHeight;
				SynchronizeWithComponent();
			}

			SynchronizeBandsWithBandedListDesigner(true);
		}

		/// <summary>
		/// Registers the default width and height that a newly created banded list takes, when the
		/// culture service is available.
		/// </summary>
		static BandedListDesigner()
		{
			var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			cultureService?.AddPreferableComponentSize(typeof(BandedListDesigner),
				new DesignSize(cultureService.BandedListDefaultWidth,
					cultureService.BandedListDefaultHeight));
		}
		/// <summary>
		/// Grows any band whose content bottom exceeds its height, then takes the union of all
		/// bands' content bounds, shifted by each band glyph's position, and passes it to
		/// SetBounds. SetBounds only grows, so this never shrinks the list.
		/// </summary>
		public override void ValidateBounds()
		{
			Point glyphOffset;
			Length minLeft = new Length();
			Length minTop = new Length();
			Length maxRight = new Length();
			Length maxBottom = new Length();

			DesignPoint containerMinimalLocation;
			DesignSize containerMinimalSize;

			DesignPoint containerLocation;
			DesignSize containerSize;

			foreach (ReportItemContainerGlyph area in ContainerGlyphs)
			{
				area.Container.GetMinimalBounds(out containerMinimalLocation, out containerMinimalSize);
				if (area is BandGlyph && ((BandGlyph)area).Band.Height < containerMinimalLocation.Top + containerMinimalSize.Height)
				{
					var bandDescriptor = GetBandDescriptor(((BandGlyph)area).Band);
					bandDescriptor?.SetHeight(containerMinimalLocation.Top + containerMinimalSize.Height);

					SynchronizeBandedListWithBands(true, true);
				}

				glyphOffset = GetGlyphOffset(area);
				containerMinimalLocation = new DesignPoint(
					containerMinimalLocation.Left + ConversionService.XToRoundedDesignLength(glyphOffset.X, containerMinimalLocation.Left.OriginalUnit),
					containerMinimalLocation.Top + ConversionService.YToRoundedDesignLength(glyphOffset.Y, containerMinimalLocation.Top.OriginalUnit));

				// An undefined length marks a bound not yet set, so the first band always
				// initializes all four bounds.
				if (minLeft.IsUndefined || minLeft > containerMinimalLocation.Left)
					minLeft = containerMinimalLocation.Left;

				if (minTop.IsUndefined || minTop > containerMinimalLocation.Top)
					minTop = containerMinimalLocation.Top;

				if (maxRight.IsUndefined || containerMinimalLocation.Left + containerMinimalSize.Width > maxRight)
					maxRight = containerMinimalLocation.Left + containerMinimalSize.Width;

				if (maxBottom.IsUndefined || containerMinimalLocation.Top + containerMinimalSize.Height > maxBottom)
					maxBottom = containerMinimalLocation.Top + containerMinimalSize.Height;
			}

			containerLocation = new DesignPoint(minLeft, minTop);
			containerSize = new DesignSize(
				Length.FromTwips((maxRight - minLeft).ToTwips(), minLeft.OriginalUnit),
				Length.FromTwips((maxBottom - minTop).ToTwips(), minTop.OriginalUnit));

			SetBounds(containerLocation, containerSize);
		}

		/// <summary>
		/// Grows only: each dimension becomes the larger of the current and requested value.
		/// Example: current 4in by 2in and requested 3in by 5in gives 4in by 5in. The location
		/// argument is ignored. The parent, found through the item's parent or this designer's
		/// parent, is told the new size at the item's current position.
		/// </summary>
		public override void SetBounds(DesignPoint location, DesignSize size)
		{
			var newHeight = ComponentHeight < size.Height ? size.Height : ComponentHeight;
			var newWidth = ComponentWidth < size.Width ? size.Width : ComponentWidth;
			DesignSize newSize = new DesignSize(newWidth, newHeight);

			if (ComponentHeight < size.Height
				|| ComponentWidth < size.Width)
				SetShadowProperty(nameof(ComponentSize), newSize);

			if (ReportItem.Parent != null)
			{
				var parentDesigner = GetDesignerHost().GetDesigner(ReportItem.Parent) as IReportItemCompositeDesigner;
				if (parentDesigner == null)
				{
					var designer = GetDesignerHost().GetDesigner(ReportItem) as ReportComponentDesigner;
					if (designer != null)
						parentDesigner = designer.Parent as IReportItemCompositeDesigner;
				}
				parentDesigner?.SetBounds(new DesignPoint(ReportItem.Left, ReportItem.Top), newSize);
			}
		}

		/// <summary>
		/// Handles only the first band containing the child. The child's location is made
		/// band-relative, and its right and bottom edges are computed with negative sizes treated
		/// as zero and snapped to the grid. The list widens, or the band and its descriptor grow,
		/// to fit. If anything grew, the parent is notified once.
		/// </summary>
		public override void NotifyChildBoundsUpdate(ReportItem child, DesignPoint newChildLocation, DesignSize newChildSize)
		{
			foreach (ReportItemContainerGlyph areaGlyph in ContainerGlyphs)
			{
				var bandGlyph = areaGlyph as BandGlyph;
				if (bandGlyph == null || !bandGlyph.Band.ReportItems.Contains(child))
					continue;

				Point glyphOffset = GetGlyphOffset(areaGlyph);
				newChildLocation = new DesignPoint(
					newChildLocation.Left - ConversionService.XToRoundedDesignLength(glyphOffset.X, newChildLocation.Left.OriginalUnit),
					newChildLocation.Top - ConversionService.YToRoundedDesignLength(glyphOffset.Y, newChildLocation.Top.OriginalUnit));

				var host = Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				var parentDesigner = host.GetDesigner(Component.Parent) as IReportItemCompositeDesigner;
				var needToProcceedParent = false;

				var newTopAreaSize =
					(newChildLocation.Top +
					 Length.FromTwips(Math.Max(0, newChildSize.Height.ToTwips()),
						 newChildSize.Height.OriginalUnit));
				var newLeftAreaSize =
					(newChildLocation.Left +
					 Length.FromTwips(Math.Max(0, newChildSize.Width.ToTwips()),
						 newChildSize.Width.OriginalUnit));
				var display = ConversionService.ToGridSize(new DesignSize(default(Length), newTopAreaSize)).Height;
				var display1 = ConversionService.ToGridSize(new DesignSize(newLeftAreaSize, default(Length))).Width;

				if (ComponentWidth < display1)
				{
					ComponentSize = new DesignSize(display1, ComponentHeight);
					needToProcceedParent = true;
				}
				if (bandGlyph.Band.Height < display)
				{
					var bandDescriptor = GetBandDescriptor(bandGlyph.Band);
					bandDescriptor.SetHeight(display);
					bandGlyph.Band.SetHeight(display);
					SynchronizeBandedListWithBands(false, true);
					needToProcceedParent = true;
				}
				if (needToProcceedParent && (parentDesigner != null))
					parentDesigner.NotifyChildBoundsUpdate(ReportItem, ConversionService.DisplayPointToDesignPointWithGridSpacing(this.Bounds.Location, newChildLocation.Left.OriginalUnit), ConversionService.DisplaySizeToDesignSizeWithGridSpacing(this.Bounds.Size, newChildSize.Width.OriginalUnit));
				return;
			}
		}

		/// <summary>
		/// Routes change notifications. A change on the wrapper repaints. A change on the item or
		/// its style repaints and, on rename, renames bands. A change on a band style notifies
		/// listeners. A child's size or location change revalidates bounds. A child rename notifies
		/// listeners. Every change also refreshes the fixed-size area.
		/// </summary>
		protected override void OnComponentChanged(Object sender, ComponentChangedEventArgs e)
		{
			base.OnComponentChanged(sender, e);
			if (e.Component == (object)_bandedListComponent && !_ignoreSizeChanged)
			{
				Refresh();
				BehaviorService.Invalidate();
			}
			else if (e.Component == (object)Component || IsComponentStyleDesigner(e.Component))
			{
				if (e.Member != null && e.Member.Name == "ComponentName")
				{
					// Band names follow the list's name, so after a rename the descriptors are
					// re-synced or recreated.
					_bandedListComponent.RenameBands();
					if (DesignerHelpers.GetSynchSize(e.Member) || DesignerHelpers.GetSynchLocation(e.Member))
						SynchronizeBandsWithBandedListDesigner(false);
					else if (_bands != null)
						CreateBands();
				}
				Refresh();
				BehaviorService.Invalidate();
			}
			else if (IsBandStyleDesigner(e.Component))
			{
				BandedListComponent.UpdateCustomReportItemAndNotify();
			}
			else if (DesignerHelpers.GetSynchSize(e.Member) || DesignerHelpers.GetSynchLocation(e.Member) || (e.Member != null && e.Member.Name == "EndPoint"))
			{
				var host = Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host != null)
				{
					var designer = host.GetDesigner(e.Component as IComponent) as ReportItemDesigner;
					if (designer != null && Contains(designer))
						ValidateBounds();
				}
			}
			else if (e.Member != null && e.Member.Name == "ComponentName")
			{
				var host = Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host != null)
				{
					var designer = host.GetDesigner(e.Component as IComponent) as ReportItemDesigner;
					if (designer != null && Contains(designer) && _bandedListComponent != null)
					{
						_bandedListComponent.UpdateCustomReportItemAndNotify();
					}
				}
			}
			InvalidateFixedSizeArea(e, null);
		}

		/// <summary>
		/// Requires _bands to be built, because every slot's descriptor style designer is compared.
		/// </summary>
		private bool IsBandStyleDesigner(object component)
		{
			var styleDesigner = component as StyleDesigner;
			return styleDesigner != null && _bands.Any(b => b.BandDescriptor.StyleDesigner == styleDesigner);
		}

		#region Properties
		/// <summary>
		/// The properties below are shadow properties forwarded to the wrapper. Each getter returns
		/// a default (empty, false, Next or empty size) and each setter does nothing while the
		/// wrapper is null.
		/// </summary>
		[Category("Data")]
		[ShadowProperty("PropertyBandedListDataSetName", "PropertyBandedListDataSetNameDescription")]
		[TypeConverter(typeof(DataSetNameConverter))]
		string DataSetName
		{
			get => BandedListComponent == null ? string.Empty : BandedListComponent.DataSetName;
			set
			{
				if (BandedListComponent != null)
					BandedListComponent.DataSetName = value;
			}
		}

		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyBandedListKeepTogether", "PropertyBandedListKeepTogetherDescription")]
		bool KeepTogether
		{
			get => BandedListComponent != null && BandedListComponent.KeepTogether;
			set
			{
				if (BandedListComponent != null)
					BandedListComponent.KeepTogether = value;
			}
		}

		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyBandedListPreventOrphanedHeader", "PropertyBandedListPreventOrphanedHeaderDescription")]
		bool PreventOrphanedHeader
		{
			get => BandedListComponent != null && BandedListComponent.PreventOrphanedHeader;
			set
			{
				if (BandedListComponent != null)
					BandedListComponent.PreventOrphanedHeader = value;
			}
		}

		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyBandedListPreventOrphanedFooter", "PropertyBandedListPreventOrphanedFooterDescription")]
		bool PreventOrphanedFooter
		{
			get => BandedListComponent != null && BandedListComponent.PreventOrphanedFooter;
			set
			{
				if (BandedListComponent != null)
					BandedListComponent.PreventOrphanedFooter = value;
			}
		}

		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyBandedListPageBreakAtStart", "PropertyBandedListPageBreakAtStartDescription")]
		bool PageBreakAtStart
		{
			get => BandedListComponent != null && BandedListComponent.PageBreakAtStart;
			set
			{
				if (BandedListComponent != null)
					BandedListComponent.PageBreakAtStart = value;
			}
		}

		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyBandedListPageBreakAtEnd", "PropertyBandedListPageBreakAtEndDescription")]
		bool PageBreakAtEnd
		{
			get => BandedListComponent != null && BandedListComponent.PageBreakAtEnd;
			set
			{
				if (BandedListComponent != null)
					BandedListComponent.PageBreakAtEnd = value;
			}
		}

		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyNewPage", "PropertyNewPageDescription")]
		StartNewPage NewPage
		{
			get => BandedListComponent?.NewPage ?? StartNewPage.Next;
			set
			{
				if (BandedListComponent != null)
					BandedListComponent.NewPage = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ShadowProperty("PropertyNewSection", "PropertyNewSectionDescription")]
		[LocalizedCategory("Layout")]
		internal bool NewSection
		{
			get => BandedListComponent != null && BandedListComponent.NewSection;
			set
			{
				if (BandedListComponent != null)
					BandedListComponent.NewSection = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ShadowProperty("PropertyConsumeWhiteSpace", "PropertyConsumeWhiteSpaceDescription")]
		[Category("Appearance")]
		[CplOnly]
		internal bool ConsumeWhiteSpace
		{
			get => BandedListComponent != null && BandedListComponent.ConsumeWhiteSpace;
			set
			{
				if (BandedListComponent != null)
					BandedListComponent.ConsumeWhiteSpace = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[ShadowProperty("PropertyFixedSize", "PropertyFixedSizeDescription")]
		[FplOnly]
		[LocalizedCategory("Layout")]
		internal DesignSize FixedSize
		{
			get
			{
				if (BandedListComponent == null)
					return DesignSize.Empty;
				return GetComponentFixedSize(BandedListComponent.FixedWidth,
					BandedListComponent.FixedHeight);
			}
			set
			{
				if (BandedListComponent == null)
					return;
				// The fixed size is restricted before it is stored into the wrapper's fixed width
				// and height.
				value = RestrictFixedSize(value);
				BandedListComponent.FixedWidth = value.Width;
				BandedListComponent.FixedHeight = value.Height;
			}
		}

		[FplOnly]
		[Category("Data")]
		[ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
		string OverflowName
		{
			get { return BandedListComponent == null ? null : BandedListComponent.OverflowName; }
			set
			{
				if (BandedListComponent == null)
					return;
				BandedListComponent.OverflowName = value;
			}
		}
		#endregion

		/// <summary>
		/// Replaces RepeatWith with non-browsable Header, Footer, Detail and Groups descriptors
		/// taken from the wrapper type. Dashboard reports also lose the pagination and
		/// keep-together properties.
		/// </summary>
		void AddShadowProxies(IComponent component)
		{
			ShadowProperties.Remove("RepeatWith");
			ShadowProperties["Header"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(BandedListComponent), "Header", typeof(HeaderFooterBand),
					Categories.Layout, new DescriptionAttribute(Resources.CommonResources.PropertyBandedListHeaderDescription), new BrowsableAttribute(false)),
				Resources.CommonResources.PropertyBandedListHeader, false);
			ShadowProperties["Footer"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(BandedListComponent), "Footer", typeof(HeaderFooterBand),
					Categories.Layout, new DescriptionAttribute(Resources.CommonResources.PropertyBandedListFooterDescription), new BrowsableAttribute(false)),
				Resources.CommonResources.PropertyBandedListFooter, false);
			ShadowProperties["Detail"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(BandedListComponent), "Detail", typeof(DetailBand),
					Categories.Layout, new DescriptionAttribute(Resources.CommonResources.PropertyBandedListDetailDescription), new BrowsableAttribute(false)),
				Resources.CommonResources.PropertyBandedListDetail, false);
			ShadowProperties["Groups"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(BandedListComponent), "Groups", typeof(GroupCollection),
					Categories.Layout, new BrowsableAttribute(false), new DescriptionAttribute(Resources.CommonResources.PropertyBandedListGroupsDescription), new BrowsableAttribute(false)),
				Resources.CommonResources.PropertyBandedListGroups, false);
			if (component != null)
			{
				if (DesignerHelpers.IsDashboardReport(component))
				{
					ShadowProperties.Remove(nameof(PageBreakAtEnd));
					ShadowProperties.Remove(nameof(PageBreakAtStart));
					ShadowProperties.Remove(nameof(PreventOrphanedFooter));
					ShadowProperties.Remove(nameof(PreventOrphanedHeader));
					ShadowProperties.Remove(nameof(NewPage));
					ShadowProperties.Remove(nameof(KeepTogether));
					ShadowProperties.Remove(nameof(NewSection));
				}
			}
		}

		/// <summary>
		/// Runs once. Events are detached first so no handler touches half-disposed state.
		/// Descriptors are destroyed only while the item is still sited, the selection image is
		/// released, adorners are removed without repainting, and base disposal always runs in
		/// finally.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (isDisposed) return;
			try
			{
				if (disposing)
				{
					DetachEvents();

					if (ReportItem.Site != null)
						DestroyBands();

					if (_bandedListAdorner != null && _bandedListAdorner.Glyphs.Count >= 1)
						((SelectionGlyph)_bandedListAdorner.Glyphs[0]).Dispose();

					RemoveBandAdorners(false);
					RemoveBandedListAdorner(false);

					if (_fixedSizeGlyph != null)
						BehaviorService.RemoveGlyph(_fixedSizeGlyph);
				}
				isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void AttachEvents()
		{
			if (NotificationService != null)
			{
				NotificationService.SelectionChanged += SelectionChangedHandler;
				NotificationService.ComponentAdded += ComponentAdded;
			}
		}

		/// <summary>
		/// Reacts only to report items added to this component while a band is active. If the new
		/// item's bottom passes the band's height, the band grows to that bottom; for example, a
		/// 1in band with an item at top 0.75in and height 0.5in becomes 1.25in. The list height is
		/// then re-synced.
		/// </summary>
		private void ComponentAdded(object sender, ComponentEventArgs e)
		{
			if (e.Component == null || sender != Component)
				return;

			ReportItem item = e.Component as ReportItem;
			if (item != null)
			{
				if (_activeBandGlyph == null)
					return;

				BandDescriptor bandDescriptor = GetBandDescriptor(_activeBandGlyph.Band);
				if (item.Top + item.Height > bandDescriptor.Height)
				{
					using (new ComponentUpdate(Component))
					{
						bandDescriptor.SetHeight(item.Top + item.Height);
						SynchronizeBandedListWithBands(true, false);
					}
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

		/// <summary>
		/// In FPL reports the fixed-size frame is shown only when this list is the single
		/// selection. Band titles appear while the selection is inside a band, and the list
		/// selection adorner only when the active band's descriptor itself is selected.
		/// </summary>
		private void UpdateAdorners()
		{
			if (DesignerHelpers.IsFplReport(Component))
			{
				if (IsComponentSelected && SelectionService.SelectionCount == 1)
				{
					BehaviorService.AddToDefaultAdorner((Glyph)_fixedSizeGlyph);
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
					BandDescriptor bandDescriptor = GetBandDescriptor(_activeBandGlyph.Band);

					if (bandDescriptor != null && SelectionService.GetComponentSelected(bandDescriptor))
					{
						AddBandedListAdorner();
						return;
					}
				}

				RemoveBandedListAdorner(true);
				return;
			}

			RemoveBandAdorners(true);
			RemoveBandedListAdorner(true);
		}

		/// <summary>
		/// Adorner state is not touched while undo replays.
		/// </summary>
		private void SelectionChangedHandler(object sender, EventArgs e)
		{
			if (!UndoService.UndoInProgress)
				UpdateAdorners();
		}

		/// <summary>
		/// Also updates the active band as a side effect. Selecting the list itself clears it and
		/// returns false. Otherwise the first band whose descriptor, or any item nested at any
		/// depth, is selected becomes active.
		/// </summary>
		private bool ContainsSelection()
		{
			if (SelectionService.GetComponentSelected(Component))
			{
				SetActiveBand(null, true);
				return false;
			}

			foreach (BandGlyph bandGlyph in ContainerGlyphs)
			{
				BandDescriptor bandDescriptor = GetBandDescriptor(bandGlyph.Band);

				if (bandDescriptor != null && SelectionService.GetComponentSelected(bandDescriptor))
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

		/// <summary>
		/// Creating the body glyph and the bands together keeps ControlGlyph and ContainerGlyphs in
		/// step.
		/// </summary>
		void EnsureGlyphsInitialized()
		{
			if (_defaultControlGlyph == null)
			{
				_defaultControlGlyph = new BandedListGlyph(this);
				CreateBands();
			}
		}

		public bool LockResources { get; set; }
		/// <summary>
		/// Disposes the old band glyphs and unregisters this designer from the default adorner, so
		/// no stale glyph stays hit-testable. Child controls are cleared, new glyphs are built in
		/// GetBands order, and the designer is registered again.
		/// </summary>
		void CreateContainerGlyphs()
		{
			_activeBandGlyph = null;
			foreach (BandGlyph bandGlyph in ContainerGlyphs)
				bandGlyph.Dispose();
			BehaviorService.RemoveFromDefaultAdorner(this);
			ContainerGlyphs.Clear();
			Controls.Clear();

			CalculateVerticalOffsets();

			GlyphCollection glyphs = new GlyphCollection();

			if (_bandedListComponent.Header != null)
				glyphs.Add(new BandGlyph(this, _bandedListComponent.Header));

			if (_bandedListComponent.Groups != null)
			{
				foreach (Group bandGroup in _bandedListComponent.Groups)
				{
					if (bandGroup.Header != null)
						glyphs.Add(new BandGlyph(this, bandGroup.Header));
				}
			}

			if (_bandedListComponent.Detail != null)
				glyphs.Add(new BandGlyph(this, _bandedListComponent.Detail));

			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group bandGroup = _bandedListComponent.Groups[i];
					if (bandGroup.Footer != null)
						glyphs.Add(new BandGlyph(this, bandGroup.Footer));
				}
			}

			if (_bandedListComponent.Footer != null)
				glyphs.Add(new BandGlyph(this, _bandedListComponent.Footer));

			ContainerGlyphs.AddRange(glyphs);
			BehaviorService.AddToDefaultAdorner(this);
		}

		/// <summary>
		/// Writes each cached slot height back to its descriptor.
		/// </summary>
		void ApplyBandHeights()
		{
			foreach (BandInfo bandData in _bands)
				bandData.BandDescriptor.SetHeight(bandData.Height);
		}

		/// <summary>
		/// Walks the designer controls under the container and re-syncs each report item designer
		/// with its component, recursing into nested containers. It stops quietly when the
		/// container is unsited or has no host or designer control.
		/// </summary>
		private static void EnsureChildrenSynchronized(ReportItem container)
		{
			if (container == null || container.Site == null)
				return;

			var host = container.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
				return;

			var containerDesigner = host.GetDesigner(container) as Control;
			if (containerDesigner == null)
				return;

			foreach (var ctrl in containerDesigner.Controls)
			{
				var designer = ctrl as ReportItemDesigner;
				if (designer != null)
				{
					var item = designer.ReportItem;
					if (item != null)
					{
						designer.SynchronizeWithComponent();

						EnsureChildrenSynchronized(item);
					}
				}
			}
		}

		/// <summary>
		/// Copies the model's band heights into the slots in GetBands order; the footer fills the
		/// last slot.
		/// </summary>
		void CalculateBandHeights()
		{
			int index = 0;

			if (_bandedListComponent.Header != null)
				_bands[index++].Height = _bandedListComponent.Header.Height;

			if (_bandedListComponent.Groups != null)
			{
				foreach (Group group in _bandedListComponent.Groups)
				{
					if (group.Header != null)
					{
						_bands[index++].Height = group.Header.Height;
					}
				}
			}

			if (_bandedListComponent.Detail != null)
				_bands[index++].Height = _bandedListComponent.Detail.Height;

			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group group = _bandedListComponent.Groups[i];
					if (group.Footer != null)
					{
						_bands[index++].Height = group.Footer.Height;
					}
				}
			}

			if (_bandedListComponent.Footer != null)
				_bands[index].Height = _bandedListComponent.Footer.Height;
		}

		/// <summary>
		/// Offsets accumulate display heights. Example: bands of 96, 192 and 96 pixels get offsets
		/// 0, 96 and 288. If the first slot has no height yet, heights are loaded from the model
		/// first.
		/// </summary>
		void CalculateVerticalOffsets()
		{
			if (_bands == null || GetNumberOfBands() == 0)
				return;

			if (_bands.Length != 0)
			{
				if (_bands[0].Height.IsUndefined)
					CalculateBandHeights();
			}

			int offset = 0;
			for (int i = 0; i < GetNumberOfBands(); i++)
			{
				_bands[i].VerticalOffset = offset;
				offset += ConversionService.ToDisplayHeight(_bands[i].Height);
			}
		}

		/// <summary>
		/// Lazy projection of the slots. It must not be enumerated while _bands is null.
		/// </summary>
		internal IEnumerable<BandDescriptor> GetBandDescriptors()
		{
			return _bands.Select(a => a.BandDescriptor);
		}

		/// <summary>
		/// Dereferences ActiveBand, so it needs an active band.
		/// </summary>
		internal Band GetActiveBand()
		{
			return ActiveBand.Band;
		}

		/// <summary>
		/// Returns the band whose descriptor is selected, or null when none is selected or the
		/// bands are not built.
		/// </summary>
		internal Band GetSelectedBand()
		{
			if (_bands == null)
				return null;

			foreach (var bandInfo in _bands)
			{
				if (SelectionService.GetComponentSelected(bandInfo.BandDescriptor))
				{
					return bandInfo.BandDescriptor.Band;
				}
			}
			return null;
		}

		SmartPanelPage SmartPanelTarget
		{
			get { return _smartPanelTarget; }
			set { _smartPanelTarget = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal int SelectedGroupIndex { get; set; }

		/// <summary>
		/// Builds the smart panel page chosen by SmartPanelTarget. Any other value builds the main
		/// panel.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			switch (SmartPanelTarget)
			{
				case SmartPanelPage.ActionPage:
					return BandedListSmartPanelBuilder.BuildBandActionSmartPanel(this);
				case SmartPanelPage.Groups:
					return BandedListSmartPanelBuilder.BuildBandedListGroupsSmartPanel(this, SelectedGroupIndex);
				case SmartPanelPage.Filters:
					return BandedListSmartPanelBuilder.BuildBandedListFiltersSmartPanel(this);
				default:
					return BandedListSmartPanelBuilder.BuildMainSmartPanel(this);
			}
		}

		/// <summary>
		/// Out-of-range indexes are ignored. Deleting the selected group moves the selection to
		/// index 0 before the groups are removed.
		/// </summary>
		internal void DeleteGroups(IEnumerable<int> indexes)
		{
			var groupsToDelete = new List<Group>();
			foreach (var index in indexes)
			{
				if (index >= 0 && index < BandedListComponent.Groups.Count)
				{
					if (index == SelectedGroupIndex)
					{
						SelectedGroupIndex = 0;
					}
					groupsToDelete.Add(BandedListComponent.Groups[index]);
				}
			}
			DeleteGroups(groupsToDelete);
		}

		/// <summary>
		/// Localized resources of every item in each group's header and footer are removed before
		/// the group is destroyed. After the list is re-synced, the selected index is clamped to
		/// the last group; for example, 3 groups with index 2 and one deleted gives 1, and deleting
		/// every group gives -1.
		/// </summary>
		internal void DeleteGroups(IEnumerable<Group> groupsToDelete)
		{
			foreach (var group in groupsToDelete)
			{
				// A group may lack a header or a footer, so only the bands present are scanned.
				foreach (var item in new Band[] { group.Header, group.Footer }.Where(b => b != null).SelectMany(b => b.ReportItems.Cast<ReportItem>()).ToList())
				{
					DesignerHelpers.RemoveLocalizedResources(item);
				}

				_bandedListComponent.DestroyGroup(group);
			}
			SynchronizeBandedListWithBands(true, false);
			if (SelectedGroupIndex >= _bandedListComponent.Groups.Count)
				SelectedGroupIndex = _bandedListComponent.Groups.Count - 1;
		}

		#region IValidateable
		/// <summary>
		/// Reports an error when no dataset is set, or when the set name is missing from the
		/// DataSetNames list supplied in the context. Page-break flags in FPL or dashboard reports
		/// yield an information entry. Header and footer are always checked; the detail band is
		/// checked only when there are no groups.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			var resultEntries = new List<ValidationEntry>();
			if (string.IsNullOrEmpty(DataSetName))
			{
				var msg = string.Format(CommonResources.DataRegionMustSpecifyDataSet, Component.Name);
				resultEntries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
			}
			else
			{
				if (context.ContextualInformation.Contains("DataSetNames"))
				{
					var dataSetNames = context.ContextualInformation["DataSetNames"] as StringCollection;
					if (dataSetNames != null && !dataSetNames.Contains(DataSetName))
					{
						var msg = string.Format(CommonResources.InvalidDataSetName, DataSetName);
						resultEntries.Add(new ValidationEntry(Severity.Error, msg, new InvalidOperationException(msg), this));
					}
				}
			}
			if (DesignerHelpers.IsFplReport(Component) || DesignerHelpers.IsDashboardReport(Component))
			{
				if (PageBreakAtEnd || PageBreakAtStart)
				{
					var msg = string.Format(CommonResources.PageBreaksIgnored, Component.Type, Component.Name);
					resultEntries.Add(new ValidationEntry(Severity.Information, msg, null, this));
				}
			}

			ValidateBandExpressions(this.BandedListComponent.Header, resultEntries);
			ValidateBandExpressions(this.BandedListComponent.Footer, resultEntries);

			if (this.BandedListComponent.Groups != null && this.BandedListComponent.Groups.Count > 0)
				ValidateGroups(this.BandedListComponent.Groups, resultEntries);
			else if (this.BandedListComponent.Detail != null)
				ValidateBandExpressions(this.BandedListComponent.Detail, resultEntries);

			return resultEntries.ToArray();
		}

		/// <summary>
		/// Checks each group's header and footer bands and its Parent, Label and Hidden
		/// expressions.
		/// </summary>
		private void ValidateGroups(GroupCollection groups, List<ValidationEntry> entries)
		{
			if (groups == null || groups.Count == 0)
				return;

			foreach (Group group in groups)
			{
				ValidateBandExpressions(group.Header, entries);
				ValidateBandExpressions(group.Footer, entries);
				
				CheckIfExpressionIsBad(group.Parent, entries, group.Name + ".Parent", ReportItem);
				CheckIfExpressionIsBad(group.Label, entries, group.Name + ".Label", ReportItem);
				CheckIfExpressionIsBad(group.Visibility.Hidden, entries, group.Name + ".Hidden", ReportItem);
			}
		}

		/// <summary>
		/// An expression that uses the PageNumber or TotalPages globals is an error unless the
		/// component sits inside a page header or footer. The entry names the property and the
		/// report item.
		/// </summary>
		private static void CheckIfExpressionIsBad(ExpressionInfo property, List<ValidationEntry> entries, string propertyName, IReportComponent reportComponent)
		{
			if (reportComponent != null)
			{
				if (property != null)
				{
					if (!IsHostInType(reportComponent, typeof(PageHeaderFooter)))
					{
						if (property.Expression.Contains("Globals!PageNumber")
							|| property.Expression.Contains("Globals!TotalPages"))
						{
							var reportItem = reportComponent as ReportItem;
							if (reportItem != null)
							{
								string message = string.Format(CommonResources.InvalidUsingPageNumberReference, propertyName, reportItem.GetType().Name, reportItem.Name);
								entries.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), reportComponent));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Walks up the parent chain and matches only the exact type, not derived types.
		/// </summary>
		private static bool IsHostInType(IReportComponent component, Type type)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			if (component == null)
				return false;

			if (component.GetType() == type)
				return true;

			var parent = component.Parent;
			return parent != null && IsHostInType(parent, type);
		}

		/// <summary>
		/// Only FPL reports are checked. A band with CanGrow or CanShrink set adds an information
		/// entry.
		/// </summary>
		private void ValidateBandExpressions(Band band, ICollection<ValidationEntry> resultEntries)
		{
			if (band == null)
				return;
			if (DesignerHelpers.IsFplReport(this.Component))
			{
				if (band.CanGrow)
				{
					string message = string.Format(CommonResources.FplTextBoxHasCanGrowSet, band.Name);
					resultEntries.Add(new ValidationEntry(Severity.Information, message, null, this));
				}
				if (band.CanShrink)
				{
					string message = string.Format(CommonResources.FplTextBoxHasCanGrowSet, band.Name);
					resultEntries.Add(new ValidationEntry(Severity.Information, message, null, this));
				}
			}
		}
		#endregion

		#region IComponentUpdateProvider Members
		ComponentUpdate IComponentUpdateProvider.ComponentUpdate
		{
			get { return _componentUpdate; }
		}

		private void StartComponentUpdate()
		{
			_componentUpdate = new ComponentUpdate(this.Component);
		}

		private void EndComponentUpdate()
		{
			_componentUpdate.Dispose();
			_componentUpdate = null;
		}
		#endregion

		/// <summary>
		/// Opens the data region wizard through the designer service with a drop request for the
		/// dataset, builds the resulting item, and adds it to the active band at the drop point.
		/// Bounds are revalidated only when the band accepts it. ActiveBand must be set when this
		/// is called.
		/// </summary>
		void IDataSetItemDropHost.Add(IDataSet dataSet, DesignPoint point)
		{
			DropItemRequest pr = new DropItemRequest(point, DesignSize.Empty, dataSet.Name, true, dataSet.Name, null);

			((IARDesignerService)GetService(typeof(IARDesignerService))).ExecuteAction(DesignerAction.OpenDataRegionWizard, pr);

			var designerHost = GetDesignerHost();
			var component = ReportItemWizardHelper2.ProcessComponentDesigner(pr, designerHost);
			var newItem = component.Item1;
			if (newItem == null)
				return;

			if (newItem != null && ActiveBand.Container.Add(newItem, point))
				ValidateBounds();
		}

		/// <summary>
		/// Every dataset drop is accepted.
		/// </summary>
		bool IDataSetItemDropHost.CanAccept()
		{
			return true;
		}

		#region class: BandedListContainerAdapter
		/// <summary>
		/// Container adapter for one band. Its clamp matches the designer's FixLocationAndSize but
		/// works on the proposed location rather than on the item.
		/// </summary>
		internal sealed class BandedListContainerAdapter : ReportItemContainerAdapter
		{
			readonly BandedListDesigner _designer;

			public BandedListContainerAdapter(BandedListDesigner designer, ReportItemCollection containerControls)
				: base(designer, containerControls)
			{
				_designer = designer;
			}

			/// <summary>
			/// The active band may use the list's spare room. Locations past the right or bottom
			/// edge are pulled back and held at zero.
			/// </summary>
			internal override void FixLocationAndSize(ref DesignPoint location, ref DesignSize size, ReportItem reportItem)
			{
				DesignSize parentSize = _designer.MaximalSize;

				if (_designer.ActiveBand != null)
					parentSize = new DesignSize(parentSize.Width, parentSize.Height - _designer.ComponentHeight + _designer.ActiveBand.Band.Height);

				if (location.Left + size.Width > parentSize.Width)
				{
					Length correction = parentSize.Width - size.Width;
					location = new DesignPoint(correction < Length.Zero ? Length.Zero : correction, location.Top);
				}

				if (location.Top + size.Height > parentSize.Height)
				{
					Length correction = parentSize.Height - size.Height;
					location = new DesignPoint(location.Left, correction < Length.Zero ? Length.Zero : correction);
				}
			}
		}
		#endregion

		#region class: BandGlyph
		/// <summary>
		/// Glyph for one band. Its container adapter wraps the band's report item collection, and
		/// the rubber-band behavior passed to the base constructor is replaced by BandBehavior.
		/// </summary>
		internal sealed class BandGlyph : ReportItemContainerGlyph
		{
			/// <summary>
			/// Height in pixels of the strip along the band's bottom edge that starts a vertical
			/// resize.
			/// </summary>
			const int DragAreaHeight = 3;
			readonly BandedListDesigner _designer;
			readonly Band _band;
			Rectangle _dragArea;

			internal BandGlyph(BandedListDesigner designer, Band band)
				: base(new RubberBandBehavior(), designer, new BandedListContainerAdapter(designer, band.ReportItems))
			{
				_designer = designer;
				_band = band;
				Behavior = new BandBehavior(designer);
				AttachEvents();
			}

			/// <summary>
			/// Bottom-right corner of the band's content, measured from the band's origin, which is
			/// the smallest size that keeps all items inside.
			/// </summary>
			internal DesignSize MinimalSize
			{
				get
				{
					DesignPoint schemaLocation;
					DesignSize schemaSize;
					Container.GetMinimalBounds(out schemaLocation, out schemaSize);
					return new DesignSize(schemaLocation.Left + schemaSize.Width, schemaLocation.Top + schemaSize.Height);
				}
			}

			internal Band Band
			{
				get { return _band; }
			}

			/// <summary>
			/// Any item added to or removed from the band notifies listeners of the list.
			/// </summary>
			private void AttachEvents()
			{
				Container.ReportItems.ItemAdded += ReportItemsChanged;
				Container.ReportItems.ItemRemoved += ReportItemsChanged;
			}

			private void DetachEvents()
			{
				Container.ReportItems.ItemAdded -= ReportItemsChanged;
				Container.ReportItems.ItemRemoved -= ReportItemsChanged;
			}

			/// <summary>
			/// Handlers are detached before the container is disposed.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				if (Container != null)
				{
					DetachEvents();
					Container.Dispose();
				}

				base.Dispose(disposing);
			}

			/// <summary>
			/// Adorner-window rectangle spanning the designer's width, placed at the band's
			/// vertical offset with its display height. Reading it also refreshes the bottom drag
			/// strip when the behavior allows moving.
			/// </summary>
			public override Rectangle Bounds
			{
				get
				{
					if (_designer == null)
						return new Rectangle();

					Point location = _designer.BehaviorService.ControlToAdornerWindow(_designer);
					Rectangle bounds = new Rectangle(location.X, _designer.GetBandVerticalOffset(_band) + location.Y,
						_designer.Width, _designer.GetBandHeight(_band));
					if (Behavior != null && Behavior.CanMoveGlyph(this))
						_dragArea = new Rectangle(bounds.Left, bounds.Bottom - BandGlyph.DragAreaHeight, bounds.Width, BandGlyph.DragAreaHeight);
					return bounds;
				}
			}

			public override void Paint(PaintEventArgs pe)
			{
				base.Paint(pe);
				ControlPaint.DrawBorder(pe.Graphics, Bounds, BandedListConstants.DefaultBorderColor, ButtonBorderStyle.Solid);
			}

			public override Control ComponentDesigner
			{
				get { return _designer; }
			}

			public override IComponent Component
			{
				get { return _designer.Component; }
			}
			/// <summary>
			/// The bottom strip gives the SizeNS cursor, which BandBehavior.GetSizeMoveCapabilities
			/// turns into vertical sizing. Elsewhere in the band the behavior's cursor is used.
			/// </summary>
			public override Cursor GetHitTest(Point point)
			{
				if (_dragArea.Contains(point))
					return Cursors.SizeNS;

				if (Bounds.Contains(point))
					return Behavior.Cursor;

				return null;
			}

			void ReportItemsChanged(object sender, ReportItemCollectionEventArgs e)
			{
				_designer.BandedListComponent.UpdateCustomReportItemAndNotify();
			}

			/// <summary>
			/// Clicking on a band yields its descriptor, so the band itself can be selected and
			/// edited.
			/// </summary>
			internal override object GetObjectAtPoint(Point point)
			{
				return _designer.GetBandDescriptor(_band);
			}

			public override Guid UIContext
			{
				get { return UIContexts.BandedListUIContext; }
			}

			/// <summary>
			/// Checks the band's items, recursing into nested containers, for any selected
			/// component.
			/// </summary>
			internal bool ContainsSelection()
			{
				foreach (ReportItem item in Container.ReportItems)
				{
					if (_designer.SelectionService.GetComponentSelected(item))
						return true;
					IReportComponentContainer container = item as IReportComponentContainer;
					if (container != null && ContainsSelection(container))
						return true;
				}
				return false;
			}

			private bool ContainsSelection(IReportComponentContainer container)
			{
				foreach (var item in container.Components)
				{
					if (_designer.SelectionService.GetComponentSelected(item))
						return true;
					IReportComponentContainer container1 = item as IReportComponentContainer;
					if (container1 != null && ContainsSelection(container1))
						return true;
				}
				return false;
			}

			/// <summary>
			/// Band rectangle in report twips: the band's report offset, the list's width and the
			/// band's own height.
			/// </summary>
			internal override RectangleF GetComponentBoundsAsTwips()
			{
				SizeF offset = _designer.GetReportOffsetForBand(this._band);
				return new RectangleF(offset.Width, offset.Height,
					_designer.ComponentWidth.ToTwips(),
					this._band.Height.ToTwips());
			}

			/// <summary>
			/// Non-active bands leave themselves out of snapping, so only the band being worked in
			/// offers its own edges.
			/// </summary>
			internal override IEnumerable<Glyph> GetAllSnapGlyphs()
			{
				IEnumerable<Glyph> reportItemGlyphs = base.GetAllSnapGlyphs();
				if (this == _designer.ActiveBand)
					return reportItemGlyphs;
				return reportItemGlyphs.Except(new[] { this });
			}
		}
		#endregion

		#region class: BandedListGlyph
		/// <summary>
		/// Body glyph of the whole list, drawn with the band border color and routed to
		/// BandedListBehavior.
		/// </summary>
		sealed class BandedListGlyph : ReportItemBodyGlyph
		{
			readonly BandedListDesigner _designer;
			internal BandedListGlyph(BandedListDesigner designer)
				: base(designer.BehaviorService, designer)
			{
				_designer = designer;
				Behavior = new BandedListBehavior(designer);
			}

			/// <summary>
			/// One pixel is added because the border drawn with DrawRectangle extends one pixel
			/// past the width and height.
			/// </summary>
			public override Rectangle ClipBounds
			{
				get
				{
					Rectangle clipBounds = ControlBounds;
					clipBounds.Width += 1;
					clipBounds.Height += 1;
					return clipBounds;
				}
			}

			/// <summary>
			/// When a fixed-size glyph exists, the hit-test bounds come from its fixed-size area.
			/// </summary>
			public override Rectangle Bounds
			{
				get
				{
					if (_designer == null || _designer._fixedSizeGlyph == null)
						return base.Bounds;
					return _designer._fixedSizeGlyph.GetFixedSizeBounds();
				}
			}

			/// <summary>
			/// The base location with the designer's current size.
			/// </summary>
			protected internal override Rectangle ControlBounds
			{
				get
				{
					if (_designer == null)
						return base.Bounds;

					return new Rectangle(base.Bounds.Location, _designer.Size);
				}
			}
			/// <summary>
			/// The fixed-size frame is drawn first so the body and border paint over it.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				if (_designer._fixedSizeGlyph != null)
					_designer._fixedSizeGlyph.RenderFixedSizeFrame(pe.Graphics);

				base.Paint(pe);
				pe.Graphics.DrawRectangle(new Pen(BandedListConstants.DefaultBorderColor), ControlBounds);
			}

			public override Guid UIContext
			{
				get { return UIContexts.BandedListUIContext; }
			}

			/// <summary>
			/// Adds four snap points per band: top-left and top-right at the band's top, and
			/// bottom-left and bottom-right at its bottom. The list's report position is found by
			/// walking designer parents up to the body and adding cell positions inside table,
			/// tablix or matrix parents. Example: bands of 1440 and 2880 twips give tops at 0 and
			/// 1440 and bottoms at 1440 and 4320 from the list top.
			/// </summary>
			internal override IEnumerable<SnapPoint2> GetFixedPoints()
			{
				var component = GetComponentBoundsAsTwips();

				var result = new List<SnapPoint2>(base.GetFixedPoints());

				var designer = (ReportComponentDesigner)ComponentDesigner;

				var reportTop = designer.ComponentTop;
				var reportLeft = designer.ComponentLeft;
				while (!(designer.Parent is BodyDesigner))
				{
					if (designer.Parent is TableDesigner ||
						designer.Parent is TablixDesigner ||
						designer.Parent is MatrixDesigner)
					{
						var location = ((ReportItemDesigner)designer).CurrentLocation;
						reportTop += location.Top;
						reportLeft += location.Left;
					}
					designer = designer.Parent;
					reportTop += designer.ComponentTop;
					reportLeft += designer.ComponentLeft;
				}

				var snapMarkerPosition = component.Top;

				foreach (var bi in _designer._bands)
				{
					result.Add(new SnapPoint2(SnapLines.SnapLineType.BoundTop, new PointF(component.Left, snapMarkerPosition), HitTestPoints.HitNull)
					{
						ComponentTop = reportTop,
						ComponentLeft = reportLeft,
						ComponentBottom = reportTop + bi.Height,
						ComponentRight = reportLeft + _designer.ComponentWidth
					});
					result.Add(new SnapPoint2(SnapLines.SnapLineType.BoundTop, new PointF(component.Right, snapMarkerPosition), HitTestPoints.HitNull)
					{
						ComponentTop = reportTop,
						ComponentLeft = reportLeft,
						ComponentBottom = reportTop + bi.Height,
						ComponentRight = reportLeft + _designer.ComponentWidth
					});
					snapMarkerPosition += bi.Height.ToTwips();
					result.Add(new SnapPoint2(SnapLines.SnapLineType.BoundBottom, new PointF(component.Left, snapMarkerPosition), HitTestPoints.HitNull)
					{
						ComponentTop = reportTop,
						ComponentLeft = reportLeft,
						ComponentBottom = reportTop + bi.Height,
						ComponentRight = reportLeft + _designer.ComponentWidth
					});
					result.Add(new SnapPoint2(SnapLines.SnapLineType.BoundBottom, new PointF(component.Right, snapMarkerPosition), HitTestPoints.HitNull)
					{
						ComponentTop = reportTop,
						ComponentLeft = reportLeft,
						ComponentBottom = reportTop + bi.Height,
						ComponentRight = reportLeft + _designer.ComponentWidth
					});
					reportTop += bi.Height;
				}

				return result.AsReadOnly();
			}

			/// <summary>
			/// Band glyphs contribute their snap glyphs ahead of the body's own.
			/// </summary>
			internal override IEnumerable<Glyph> GetAllSnapGlyphs()
			{
				return _designer.ContainerGlyphs.Cast<Glyph>()
					.SelectMany(a => a.GetAllSnapGlyphs()).Concat(base.GetAllSnapGlyphs());
			}
		}
		#endregion

		#region class: SelectionGlyph
		/// <summary>
		/// Draws the list selection image near the list's corner when a band descriptor is
		/// selected.
		/// </summary>
		sealed class SelectionGlyph : Glyph
		{
			readonly BandedListDesigner _designer;
			System.Drawing.Image _selectionImage;
			Rectangle _imageBounds;

			internal SelectionGlyph(BandedListDesigner designer)
				: base(new DefaultControlBehavior())
			{
				_designer = designer;
				_selectionImage = ImageHelper2.MakeTransparentCopy(CommonResources.BandedListSelection);
			}

			/// <summary>
			/// Reading Bounds also moves the image rectangle. The value returned is the list's body
			/// bounds.
			/// </summary>
			public override Rectangle Bounds
			{
				get
				{
					if (_designer == null || _selectionImage == null)
						return new Rectangle();

					_imageBounds = new Rectangle(0, 0, _selectionImage.Width, _selectionImage.Height);
					_imageBounds.Location = _designer.BehaviorService.ControlToAdornerWindow(_designer);
					// The image sits one image width right of the designer's origin and is raised
					// by half its height. Example: a 16 by 16 image at (100, 50) is placed at
					// (116, 42).
					_imageBounds.X += _imageBounds.Width;
					_imageBounds.Y -= _imageBounds.Height / 2;

					return _designer.ControlGlyph.Bounds;
				}
			}

			public override Control ComponentDesigner
			{
				get { return _designer; }
			}

			public override IComponent Component
			{
				get { return _designer.Component; }
			}

			/// <summary>
			/// Only the image area hits, showing SizeAll unless the behavior reports that the glyph
			/// cannot be moved.
			/// </summary>
			public override Cursor GetHitTest(Point point)
			{
				if (_imageBounds.Contains(point))
				{
					if (Behavior != null && !Behavior.CanMoveGlyph(this))
						return Behavior.Cursor;
					return Cursors.SizeAll;
				}
				return null;
			}

			public override void Paint(PaintEventArgs pe)
			{
				pe.Graphics.DrawImageUnscaled(_selectionImage, _imageBounds);
			}

			/// <summary>
			/// Releases the transparent image copy made in the constructor; Paint must not run
			/// afterward.
			/// </summary>
			internal void Dispose()
			{
				if (_selectionImage != null)
				{
					_selectionImage.Dispose();
					_selectionImage = null;
				}
			}

			public override Guid UIContext
			{
				get { return UIContexts.BandedListUIContext; }
			}
		}
		#endregion

		#region class: BandSelectedTitle
		/// <summary>
		/// Title strip drawn above the active band with the band's name. Its height constant also
		/// widens the area that InvalidateBands repaints.
		/// </summary>
		sealed class BandSelectedTitleGlyph : Glyph
		{
			readonly BandedListDesigner _designer;
			BandGlyph _selectedBand;
			IComponent _selectedComponent;
			const string FontName = "Tahoma";
			const int FontSize = 8;
			internal static readonly Length TitleHeightLength = new Length("14pt");
			const int TextIndent = 40;

			internal BandSelectedTitleGlyph(BandedListDesigner designer)
				: base(new BandSelectedTitleBehavior())
			{
				_designer = designer;
			}

			private int TitleHeight
			{
				get
				{
					return _designer.ConversionService.ToDisplayHeight(TitleHeightLength);
				}
			}

			/// <summary>
			/// A strip of title height directly above the band, or empty when no band is set.
			/// </summary>
			public override Rectangle Bounds
			{
				get
				{
					if (_designer == null || _selectedBand == null)
						return new Rectangle();

					Rectangle bounds = _selectedBand.Bounds;
					bounds.Y -= TitleHeight;
					bounds.Height = TitleHeight;
					return bounds;
				}
			}

			/// <summary>
			/// The title's component is the band's descriptor, so interacting with the title
			/// targets that band.
			/// </summary>
			internal void SetSelectedBandGlyph(BandGlyph bandGlyph)
			{
				_selectedBand = bandGlyph;
				if (_selectedBand != null)
					_selectedComponent = _designer.GetBandDescriptor(_selectedBand.Band);
				else
					_selectedComponent = null;
			}

			public override Control ComponentDesigner
			{
				get { return _designer; }
			}

			public override IComponent Component
			{
				get { return _selectedComponent; }
			}

			public override Cursor GetHitTest(Point point)
			{
				if (!Bounds.Contains(point))
					return null;
				return Behavior.Cursor;
			}

			/// <summary>
			/// Draws a concave bar and the band name, indented 40 pixels. The text is drawn only
			/// when the bar is taller than the font, and its width never goes negative.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				if (Bounds.Height == 0 || Bounds.Width == 0)
					return;
				using (var dashboardFont =
					new Font(FontName, _designer.ConversionService.ScaleFontSize(FontSize)))
				{
					var rendering = new ControlRendering(_designer.Component.Site, null);
					rendering.DrawHorizontalConcaveRectangle(Bounds, pe.Graphics);
					var textRectangle = new Rectangle(Bounds.Left + TextIndent, Bounds.Top, Bounds.Width - TextIndent, Bounds.Height);
					if (textRectangle.Right > Bounds.Right)
						textRectangle.Width = Math.Max(0, Bounds.Right - textRectangle.Left);

					if (textRectangle.Height > dashboardFont.Height)
					{
						var stringFormat = StringFormat.GenericDefault.Clone() as StringFormat;
						if (stringFormat != null)
						{
							stringFormat.LineAlignment = StringAlignment.Center;
							stringFormat.Alignment = StringAlignment.Near;
							stringFormat.Trimming = StringTrimming.Character;
							stringFormat.FormatFlags = StringFormatFlags.LineLimit;
						}
						pe.Graphics.DrawString(_selectedBand.Band.Name, dashboardFont, SystemBrushes.ControlText, textRectangle, stringFormat);
					}
				}
			}

			public override Guid UIContext
			{
				get { return UIContexts.BandedListUIContext; }
			}
		}

		/// <summary>
		/// Mouse-down on the title gives keyboard focus to the list designer unless focus is
		/// already inside it.
		/// </summary>
		sealed class BandSelectedTitleBehavior : TransparentBehavior
		{
			public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
			{
				if (base.OnMouseDown(g, button, mouseLoc))
					return true;

				if (g == null || g.ComponentDesigner == null)
					return false;

				if (!DesignerHelpers.ContainsFocus(g.ComponentDesigner))
					g.ComponentDesigner.Focus();

				return true;
			}
		}
		#endregion

		#region class: BandTitleGlyph
		/// <summary>
		/// Faded band name drawn across the top of each non-active band. The alpha of 63 keeps it
		/// translucent, and GetHitTest returning null lets clicks pass through to the band.
		/// </summary>
		sealed class BandTitleGlyph : Glyph
		{
			readonly BandedListDesigner _designer;
			BandGlyph _selectedBand;
			IComponent _selectedComponent;
			const string FontName = "Tahoma";
			const int FontSize = 7;
			const int TextAdjustment = 2;
			static readonly Length TitleHeightLength = new Length("11pt");
			const int AlphaValue = 63;
			internal BandTitleGlyph(BandedListDesigner designer, BandGlyph bandGlyph)
				: base(new TransparentBehavior())
			{
				_designer = designer;
				SetBandGlyph(bandGlyph);
			}

			private int TitleHeight
			{
				get
				{
					return _designer.ConversionService.ToDisplayHeight(TitleHeightLength);
				}
			}

			/// <summary>
			/// The band's top strip, never taller than the band.
			/// </summary>
			public override Rectangle Bounds
			{
				get
				{
					if (_designer == null || _selectedBand == null)
						return new Rectangle();

					Rectangle bounds = _selectedBand.Bounds;
					bounds.Height = Math.Min(TitleHeight, bounds.Height);
					return bounds;
				}
			}

			void SetBandGlyph(BandGlyph bandGlyph)
			{
				_selectedBand = bandGlyph;
				_selectedComponent = _selectedBand == null ? null : _designer.GetBandDescriptor(_selectedBand.Band);
			}

			public override Control ComponentDesigner
			{
				get { return _designer; }
			}

			public override IComponent Component
			{
				get { return _selectedComponent; }
			}

			public override Cursor GetHitTest(Point point)
			{
				return null;
			}

			/// <summary>
			/// Skips bands shorter than the title. The name is measured and right-aligned against
			/// whichever is further left, the visible clip edge or the band's right edge. Example:
			/// band right 500, clip right 400 and text width 60 place the text at X 340. If the
			/// result would start left of the band, nothing is drawn.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				if ((Bounds.Height < TitleHeight) || Bounds.Width == 0)
					return;
				using (var dashboardFont =
					new Font(FontName, _designer.ConversionService.ScaleFontSize(FontSize)))
				{
					var stringFormat = StringFormat.GenericDefault.Clone() as StringFormat;
					if (stringFormat != null)
					{
						stringFormat.LineAlignment = StringAlignment.Center;
						stringFormat.Alignment = StringAlignment.Far;
						stringFormat.Trimming = StringTrimming.Character;
						stringFormat.FormatFlags = StringFormatFlags.LineLimit;
					}
					Rectangle titleBackground = Bounds;
					int width = pe.Graphics.MeasureString(_selectedBand.Band.Name, dashboardFont, titleBackground.Width, stringFormat).ToSize().Width;
					width = Math.Min(width + TextAdjustment, titleBackground.Width);
					titleBackground.X = Math.Min((int)(pe.Graphics.ClipBounds.Width + pe.Graphics.ClipBounds.Left), titleBackground.Right) - width;
					if (titleBackground.X < Bounds.Left)
						return;
					titleBackground.Width = width;
					if (titleBackground.Right > Bounds.Right)
						titleBackground.Width = Math.Max(0, Bounds.Right - titleBackground.Left);

					pe.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(AlphaValue, SystemColors.Control)), titleBackground.Left, Bounds.Top, titleBackground.Width, Bounds.Height);

					if (titleBackground.Height > dashboardFont.Height)
						pe.Graphics.DrawString(_selectedBand.Band.Name, dashboardFont, new SolidBrush(Color.FromArgb(AlphaValue, SystemColors.ControlText)), titleBackground, stringFormat);
				}
			}

			public override Guid UIContext
			{
				get { return UIContexts.BandedListUIContext; }
			}
		}
		#endregion

		#region class: BandedListBehavior
		/// <summary>
		/// Resize behavior for the whole list. Key input and field selection are forwarded to the
		/// active band.
		/// </summary>
		sealed class BandedListBehavior : CompositeResizeBehavior
		{
			readonly BandedListDesigner _designer;

			internal BandedListBehavior(BandedListDesigner designer)
			{
				_designer = designer;
			}

			/// <summary>
			/// Skipped for glyphs that cannot be moved or are unsited. The resize runs in a
			/// transaction with GlyphChanged set, so the ComponentSize setter keeps band heights.
			/// The fixed-size glyph is told the position change before and after, and listeners are
			/// notified and the transaction ended in finally.
			/// </summary>
			protected override void ResizeComponent(Glyph g)
			{
				if (g != null && g.Behavior != null && !g.Behavior.CanMoveGlyph(g))
					return;

				var designer = g == null ? null : g.ComponentDesigner as ReportComponentDesigner;
				if (designer == null)
					return;

				if (g.Component == null || g.Component.Site == null)
					return;

				Length prevComponentLeft = designer.ComponentLeft;
				Length prevComponentTop = designer.ComponentTop;

				designer.StartTransaction();
				_designer.GlyphChanged = true;
				try
				{
					var designer2 = g.ComponentDesigner as IFixedSizeDesigner;
					var fixedSizeGlyph = designer2 != null ? designer2.FixedSizeGlyph : null;
					if (fixedSizeGlyph != null)
					{
						var location = designer2.CurrentLocation;
						fixedSizeGlyph.MainGlyphUpdateBeforeResize(location.Left - prevComponentLeft,
							location.Top - prevComponentTop);
					}
					if (!(g is ControlBodyGlyph) && designer.NotificationService != null)
					{
						designer.NotificationService.OnComponentChanging(this,
							new ComponentChangingEventArgs(designer.Component, null));
					}

					UpdateParentDesigners();
					designer.SynchronizeWithDesigner();

					var irdd = designer as IReportItemContainerDesigner;
					if (irdd?.Designers != null)
					{
						for (int i = 0; i < irdd.Designers.Count; i++)
							irdd.Designers[i].SynchronizeWithDesigner();
					}
					if (fixedSizeGlyph != null)
					{
						fixedSizeGlyph.MainGlyphUpdate(designer.ComponentLeft - prevComponentLeft,
							designer.ComponentTop - prevComponentTop);
					}
				}
				finally
				{
					_designer.BandedListComponent.UpdateCustomReportItemAndNotify();
					designer.EndTransaction();
				}
			}

			public override void OnKeyDown(Glyph g, KeyEventArgs e)
			{
				BandGlyph activeBand = _designer.ActiveBand;
				if (activeBand != null)
					activeBand.Behavior.OnKeyDown(activeBand, e);
				else
					base.OnKeyDown(g, e);
			}

			/// <summary>
			/// Live resizing runs with undo disabled so each mouse step is not recorded, and the
			/// previous undo state is restored in finally. Nested child designers are re-synced
			/// after a successful step.
			/// </summary>
			protected override bool ResizeComponentDesigner(Glyph g, Point newLocation)
			{
				var host = _designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (host == null)
					return false;

				var designer = g.ComponentDesigner as ReportComponentDesigner;
				if (designer == null)
					return false;

				var undoService = host.GetService(typeof(UndoService)) as UndoService;
				bool prevUndoEnabled = false;
				if (undoService != null)
				{
					prevUndoEnabled = undoService.Enabled;
					undoService.Enabled = false;
				}

				bool result;
				try
				{
					Length prevComponentLeft = designer.ComponentLeft;
					Length prevComponentTop = designer.ComponentTop;
					result = base.ResizeComponentDesigner(g, newLocation);
					if (result)
					{
						var designer2 = designer as IFixedSizeDesigner;
						var fixedSizeGlyph = designer2 != null ? designer2.FixedSizeGlyph : null;
						if (fixedSizeGlyph != null)
						{
							var location = designer2.CurrentLocation;
							fixedSizeGlyph.MainGlyphResizing(location.Left - prevComponentLeft, location.Top - prevComponentTop);
						}
					}
				}
				finally
				{
					if (undoService != null)
						undoService.Enabled = prevUndoEnabled;
				}

				if (result)
					BandedListDesigner.EnsureChildrenSynchronized(_designer.ReportItem);
				return result;
			}

			/// <summary>
			/// When a resize would shrink the list, EnsureNewHeight keeps the current height if any
			/// band's content would not fit.
			/// </summary>
			protected override Rectangle EnsureFitMinimalDesignersBounds(CompositeReportItemDesignerBase designer, Rectangle newBounds)
			{
				var fitBounds = base.EnsureFitMinimalDesignersBounds(designer, newBounds);
				if (fitBounds.Height < designer.Bounds.Height)
					fitBounds.Height = _designer.EnsureNewHeight(fitBounds.Height);
				return fitBounds;
			}

			public override bool OnFieldSelected(Glyph g, IDataObject data)
			{
				if (_designer.ActiveBand == null)
					return base.OnFieldSelected(g, data);
				return _designer.ActiveBand.Behavior.OnFieldSelected(g, data);
			}
		}
		#endregion

		#region BandBehavior
		/// <summary>
		/// Behavior of a single band: it activates the band on click and drag, resizes it from its
		/// bottom strip, and binds dropped or selected data fields.
		/// </summary>
		sealed class BandBehavior : RubberBandBehavior
		{
			readonly BandedListDesigner _designer;
			/// <summary>
			/// Band bounds captured when sizing starts; GetNewBounds grows from this fixed
			/// rectangle, not from the live one.
			/// </summary>
			Rectangle _trackingArea;
			/// <summary>
			/// Largest height the band may reach in the current drag, set in OnMouseSizeCapture.
			/// </summary>
			Length _maxBandHeight;

			internal BandBehavior(BandedListDesigner designer)
			{
				_designer = designer;
			}

			internal override bool CanAutoResizeGlyph(Glyph g)
			{
				return true;
			}

			/// <summary>
			/// A click makes this band active before the base behavior handles it.
			/// </summary>
			public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
			{
				_designer.SetActiveBand(g as BandGlyph, false);

				return base.OnMouseDown(g, button, mouseLoc);
			}

			/// <summary>
			/// Entering a different band during a drag activates it and shows the band titles.
			/// </summary>
			public override void OnDragOver(Glyph g, DragEventArgs e)
			{
				if (_designer.ActiveBand != g as BandGlyph)
				{
					_designer.SetActiveBand(g as BandGlyph, false);
					_designer.StartDragOver();
				}

				base.OnDragOver(g, e);
			}

			public override void OnDragLeave(Glyph g, EventArgs e)
			{
				_designer.SetActiveBand(null, false);
				_designer.EndDragOver();
				base.OnDragLeave(g, e);
			}

			/// <summary>
			/// All steps run in one ComponentUpdate. The base drop runs first unless this is a copy
			/// or move drag of glyphs onto a band. When nothing was dragged as glyphs and report
			/// data lands on a composite designer, a dataset opens the data region wizard. Any
			/// other field creates an Image for image data or a TextBox otherwise, and binds it,
			/// aggregating outside the detail band. Drag state is then reset.
			/// </summary>
			public override void OnDragDrop(Glyph g, DragEventArgs e)
			{
				using (new ComponentUpdate(_designer.Component))
				{
					if (!(DragDrop.Dragging && g != null && g is BandGlyph && DragDrop.BehaviorService != null &&
					    e != null && e.Data != null && ((e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) != 0)))
					{
						base.OnDragDrop(g, e);
					}

					if (this.DragDrop.Glyphs == null)
					{
						IReportItemCompositeDesigner iterationDesigner;
						iterationDesigner = this.DragDrop.ContainerGlyph?.ComponentDesigner as IReportItemCompositeDesigner;

						if (iterationDesigner != null && this.DragDrop.DataObjectNavigator?.ObjectCategory == DataObjectNavigator.Category.ReportData)
						{
							ClearDraggedGlyphs(g);
							DragDrop = new DragDropInfo(this, g, e, false);
							ReportItem currentReportItem;
							ReportItemDesigner currentReportItemDesigner = null;

							if (this.DragDrop.DataObjectNavigator is IDataSetResolver navRes && navRes.IsDataSet())
							{
								var adder = iterationDesigner as IDataSetItemDropHost;
								if (adder != null)
								{
									var location = _designer.ConversionService.ToGridPoint(this.DragDrop.PointInClient());
									adder.Add(navRes.GetDataSet(), location);
									TrackingInfo = new MouseTrackingInfo();
									DragDrop = new DragDropInfo();
									return;
								}
							}

							if (iterationDesigner == null)
							{
								currentReportItem = this.DragDrop.ContainerGlyph.Component as ReportItem;
								currentReportItemDesigner = this.DragDrop.ContainerGlyph.ComponentDesigner as ReportItemDesigner;
							}
							else
							{
								Type itemType = (this.DragDrop.DataObjectNavigator.GetObject() is EmbeddedImageCollection ||
								                 DesignerHelpers.IsDataSuitableForImage(this.DragDrop.DataObjectNavigator))
									? typeof(PageReportModel.Image)
									: typeof(PageReportModel.TextBox);
								var location = _designer.ConversionService.ToGridPoint(this.DragDrop.PointInClient());
								currentReportItem = iterationDesigner.Add(itemType, location, new DesignSize());
							}
							if (currentReportItem != null && currentReportItem.Site != null)
								currentReportItemDesigner = ((IDesignerHost)currentReportItem.Site.GetService(typeof(IDesignerHost))).GetDesigner(currentReportItem) as ReportItemDesigner;

							bool isBindingDone = false;
							object oArg = this.DragDrop.DataObjectNavigator.GetObject();
							if (currentReportItemDesigner != null &&
							    (currentReportItemDesigner is ImageDesigner ||
							     (currentReportItemDesigner is TextItemDesigner && (oArg is Report || oArg is ReportParameterCollection))))
							{
								isBindingDone = DesignerHelpers.AdjustDataBinding(currentReportItemDesigner, this.DragDrop.DataObjectNavigator);
							}
							if (!isBindingDone)
								this.AssignDataToReportItem(currentReportItemDesigner, this.DragDrop.DataObjectNavigator, !(((BandGlyph)g).Band is DetailBand));

							TrackingInfo = new MouseTrackingInfo();
							DragDrop = new DragDropInfo();
							return;
						}
					}
					base.OnDragDrop(g, e);
				}
			}

			/// <summary>
			/// Binds a selected field to the item under the glyph, aggregating unless the detail
			/// band is active. It falls back to the base behavior when no item designer, site or
			/// navigator factory is available.
			/// </summary>
			public override bool OnFieldSelected(Glyph g, IDataObject data)
			{
				var designer = g.ComponentDesigner as ReportItemDesigner;
				if (designer == null)
					return base.OnFieldSelected(g, data);
				if (g.Component == null || g.Component.Site == null)
					return base.OnFieldSelected(g, data);

				var dataSelectorService =
					g.Component.Site.GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory;
				if (dataSelectorService == null)
					return base.OnFieldSelected(g, data);

				DataObjectNavigator navigator = dataSelectorService.GetDataObjectNavigator(data);
				AssignDataToReportItem(designer, navigator, !_designer.IsDetailBandActive());
				return true;
			}

			/// <summary>
			/// Builds "=" plus the field value expression, wrapped as name(...) when aggregating
			/// with the aggregate name chosen for the field. The list's dataset is set only if it
			/// is still empty. DataElementName is set only for a schema field. Images get the
			/// External source for a non-array field, Database otherwise, and a bitmap MIME type.
			/// All changes share one transaction.
			/// </summary>
			void AssignDataToReportItem(ReportComponentDesigner designer, DataObjectNavigator navigator, bool aggregate)
			{
				var expressionInfo = ExpressionInfo.FromString(string.Empty);
				IDataSet dataSet = navigator.GetObject() as IDataSet;
				ISchemaField schemaField = null;
				if (dataSet != null || navigator.Nodes.Count > 0)
					schemaField = navigator.Nodes[0].GetObject() as ISchemaField;
				if (schemaField != null)
				{
					var sb = new StringBuilder("=");
					var aggr = aggregate ? DesignerHelpers.GetAggregate(schemaField) : string.Empty;

					if (aggregate)
						sb.Append(aggr).Append("(");

					sb.Append(DesignerHelpers.GenerateFieldValueExpression(schemaField.Name));

					if (aggregate)
						sb.Append(")");

					expressionInfo = ExpressionInfo.FromString(sb.ToString());
				}
				designer.StartTransaction();
				try
				{
					if (dataSet != null && string.IsNullOrEmpty(_designer.DataSetName))
					{
						_designer.SetShadowProperty("DataSetName", dataSet.Name);
					}
					designer.SetShadowProperty("Value", expressionInfo);
					// DataElementName is set only when the navigator yields a schema field.
					if (schemaField != null)
						designer.SetShadowProperty("DataElementName", schemaField.Name);
					if (designer is ImageDesigner)
					{
						ImageSource source = (schemaField != null && !schemaField.DataType.IsArray) ? ImageSource.External : ImageSource.Database;
						designer.SetShadowProperty("Source", source);
						designer.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
					}
				}
				finally
				{
					designer.EndTransaction();
				}
			}

			/// <summary>
			/// A locked designer cannot be sized. Otherwise only the SizeNS cursor from the bottom
			/// strip allows sizing, and only vertically.
			/// </summary>
			internal override SizeMoveCapabilities GetSizeMoveCapabilities(Glyph g, Point mouseLoc, Cursor cursor)
			{
				if (DdrDesigner.Behavior.Behavior.GetDesignerLock(g))
					return SizeMoveCapabilities.None;

				if (cursor != Cursors.SizeNS)
					return SizeMoveCapabilities.None;

				return SizeMoveCapabilities.CanSizeVertically;
			}

			/// <summary>
			/// A left-button size drag is committed as one component update, with listeners
			/// notified just before the commit. Other mouse-ups pass straight through.
			/// </summary>
			public override bool OnMouseUp(Glyph g, MouseButtons button)
			{
				ComponentUpdate compUpdate = null;
				if (TrackingInfo.TrackSize && button == MouseButtons.Left)
				{
					compUpdate = new ComponentUpdate(_designer.Component);
				}
				try
				{
					return base.OnMouseUp(g, button);
				}
				finally
				{
					if (compUpdate != null)
					{
						_designer.BandedListComponent.UpdateCustomReportItemAndNotify();
						compUpdate.Commit();
					}
				}
			}

			/// <summary>
			/// During a size drag each move resizes the band instead of the base move handling.
			/// </summary>
			public override bool OnMouseMove(Glyph g, MouseButtons button, Point mouseLoc)
			{
				if (TrackingInfo.TrackSize)
					return ResizeComponentDesigner(g, mouseLoc);

				return base.OnMouseMove(g, button, mouseLoc);
			}

			/// <summary>
			/// The band may grow by the list's spare room: its height plus the maximal height minus
			/// the list height. Example: maximal 10in, list 4in and band 1in give a 7in limit.
			/// </summary>
			internal override void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs capture)
			{
				base.OnMouseSizeCapture(g, capture);
				_trackingArea = g.Bounds;
				_maxBandHeight = Length.Zero;

				Length bandedListSize = _designer.ComponentHeight;
				Length maximalSize = _designer.MaximalSize.Height;
				if (g is BandGlyph)
				{
					BandDescriptor desc = _designer.GetBandDescriptor(((BandGlyph)g).Band);
					if (desc != null)
						_maxBandHeight = desc.Height + maximalSize - bandedListSize;
				}
			}

			/// <summary>
			/// GlyphChanged keeps the ComponentSize setter from re-spreading heights the drag
			/// already set.
			/// </summary>
			protected override void ResizeComponent(Glyph g)
			{
				if (g == null)
					return;

				_designer.GlyphChanged = true;
				base.ResizeComponent(g);
			}

			/// <summary>
			/// When the snapped height changes, it is converted once in the descriptor's unit and
			/// once in the band's unit, each clamped to the drag limit, and written to both. The
			/// list is re-synced with its size written back, and the parent gets the new bounds.
			/// Returns true only when the height changed, false when the host is missing.
			/// </summary>
			protected override bool ResizeComponentDesigner(Glyph g, Point newLocation)
			{
				if (!TrackingInfo.TrackSize || g == null || !(g is BandGlyph) || g.ComponentDesigner == null || g.Component == null)
					return base.ResizeComponentDesigner(g, newLocation);

				BandGlyph band = (BandGlyph)g;
				Rectangle oldBounds = band.Bounds;
				Rectangle newBounds = GetNewBounds(band, newLocation);

				if (oldBounds.Height != newBounds.Height)
				{
					BandDescriptor banddescr = _designer.GetBandDescriptor(band.Band);
					if (banddescr != null)
					{
						Length newBandHeight = _designer.ConversionService.ToGridSize(newBounds.Size, banddescr.Height.OriginalUnit).Height;

						if (newBandHeight > _maxBandHeight)
						{
							newBandHeight = Length.FromTwips(_maxBandHeight.ToTwips(), newBandHeight.OriginalUnit);
						}
						Length newBandDescriptorHeight = _designer.ConversionService.ToGridSize(newBounds.Size, band.Band.Height.OriginalUnit).Height;
						if (newBandDescriptorHeight > _maxBandHeight)
						{
							newBandDescriptorHeight = Length.FromTwips(_maxBandHeight.ToTwips(), newBandDescriptorHeight.OriginalUnit);
						}
						banddescr.SetHeight(newBandHeight);
						band.Band.SetHeight(newBandDescriptorHeight);
						_designer.SynchronizeBandedListWithBands(false, true);
					}
					IDesignerHost host = _designer.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (host == null)
						return false;
					IReportItemCompositeDesigner parentDesigner =
						host.GetDesigner(_designer.Component.Parent) as IReportItemCompositeDesigner ??
						g.ComponentDesigner.Parent as IReportItemCompositeDesigner;
					if (parentDesigner != null)
					{
						parentDesigner.SetBounds(_designer.ConversionService.DisplayPointToDesignPointWithGridSpacing(_designer.Bounds.Location, _designer.ReportItem.Left.OriginalUnit),
							_designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_designer.Bounds.Size, _designer.ReportItem.Width.OriginalUnit));
					}
					return true;
				}

				return false;
			}

			/// <summary>
			/// New height = tracked height plus the vertical change, but at least the larger of the
			/// minimal sizing increment and the band's content height. After snapping to the grid,
			/// the snapped result is used unless removing one increment would drop it below that
			/// minimum. Example: increment 8, minimum 40 and snapped 72 gives 64 ≥ 40, so 72 is
			/// used.
			/// </summary>
			private Rectangle GetNewBounds(BandGlyph glyph, Point point)
			{
				var mss = _designer.ReportDesigner.MinimalSizingIncrement;
				var newBounds = _trackingArea;
				int change = TrackingInfo.GetVerticalSizeChange(point);
				var minDisplaySize = _designer.ConversionService.ToDisplaySize(glyph.MinimalSize.Width, glyph.MinimalSize.Height);
				var minHeight = Math.Max(_designer.ConversionService.ToDisplayWidth(mss), minDisplaySize.Height);
				newBounds.Height = Math.Max(minHeight, newBounds.Height + change);
				var snappedBounds = _designer.ConversionService.SnapToGrid(newBounds, true);
				return ((snappedBounds.Height - _designer.ConversionService.ToDisplayHeight(mss)) < minHeight) ? newBounds : snappedBounds;
			}
		}
		#endregion

		#region BandedListActionList
		/// <summary>
		/// Designer actions and context commands of the banded list. Each UICommand attribute binds
		/// a handler to a command set and command number declared below, optionally with a status
		/// method.
		/// </summary>
		internal sealed class BandedListActionList : DesignerActionListBase
		{
			const string StandardCommandSetId = "5efc7975-14bc-11cf-9b2b-00aa00573819";
			const string ContextMenusCommandSetId = "25E51843-4FFF-4D70-817C-ADE01A6864A0";
			const int BringToFrontId = 11;
			const int PasteId = 26;
			const int PropertiesId = 28;
			const int SendToBackId = 33;
			const int PropertySheetOrPropertiesId = 397;
			const int BandedListHeaderId = 348;
			const int BandedListFooterId = 349;
			const int BandedListInsertGroupId = 350;
			const int BandedListEditGroupId = 351;
			const int BandedListDeleteGroupId = 352;
			const int GridItemsPropertiesId = 61463;
			const int BandedListEditActionId = 61472;
			const int BandedListGroupHeaderId = 61473;
			const int BandedListGroupFooterId = 61474;
			const int BandedListUpdateId = 61475;

			private readonly BandedListComponent _bandedListComponent;
			private readonly BandedListDesigner _designer;

			/// <summary>
			/// With a null designer the fields stay unset. A designer whose wrapper is not yet
			/// created is rejected.
			/// </summary>
			internal BandedListActionList(BandedListDesigner designer)
				: base(designer)
			{
				if (designer == null)
					return;
				_designer = designer;
				_bandedListComponent = designer.BandedListComponent;
				if (_bandedListComponent == null)
					throw new ArgumentException(nameof(designer));
			}

			#region DAL
			/// <summary>
			/// Lists the Appearance and Data categories, then an item for every shadow property
			/// declared on the wrapper, this designer or the custom item. Designer-declared
			/// properties are bound to the designer, the rest to the wrapper. General actions and
			/// inferred command items follow.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var collection = new DesignerActionItemCollection();

				collection.Add(new ActionCategoryItem("Appearance"));
				collection.Add(new ActionCategoryItem("Data"));

				foreach (PropertyDescriptor propDesc in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(propDesc, typeof(BandedListComponent)) ||
							ReportComponentDesigner.IsDesignerProperty(propDesc, typeof(BandedListDesigner)) ||
							ReportComponentDesigner.IsDesignerProperty(propDesc, typeof(CustomReportItem))
						)
						collection.Add(new PropertyActionItem(propDesc,
							propDesc.ComponentType == typeof(BandedListDesigner) ? (IComponent)_designer : _designer.BandedListComponent));
				}
				foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
				{
					collection.Add(item);
				}
				InferCommandItems(this, collection);
				return collection;
			}
			#endregion

			/// <summary>
			/// The middle flag of the state is true only while something is selected and a designer
			/// host exists.
			/// </summary>
			private CommandState UpdateChangeZindexStatus(int commandId)
			{
				return
					new CommandState(true,
						(_designer.SelectionService != null
						&& _designer.SelectionService.SelectionCount > 0
						&& DesignerHost != null),
						false
					);
			}

			#region ZorderCommands
			[UICommand(StandardCommandSetId, BringToFrontId, "UpdateChangeZindexStatus")]
			private CommandStatus OnBringToFront(ICollection selection, out ICollection resultCollection)
			{
				resultCollection = null;

				MoveInZorder(true);

				return CommandStatus.NoError;
			}

			[UICommand(StandardCommandSetId, SendToBackId, "UpdateChangeZindexStatus")]
			private CommandStatus OnSendToBack(ICollection selection, out ICollection resultCollection)
			{
				resultCollection = null;

				MoveInZorder(false);

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Works only inside the active band with a non-empty selection. All selected report
			/// items are reordered inside one transaction, which is committed when at least one
			/// item changed and cancelled otherwise.
			/// </summary>
			private void MoveInZorder(bool toTop)
			{
				//Validate contextdetermination layer
				if (_designer.ActiveBand == null || _designer.ActiveBand.Band == null)
					return;
				var containerControls = _designer.ActiveBand.Band.ReportItems;

				//Validate components to which execute command and Designerhost - context determination layer
				if (_designer.SelectionService == null || _designer.SelectionService.SelectionCount == 0 || DesignerHost == null)
					return;

				var selection = _designer.SelectionService.GetSelectedComponents();

				DesignerTransaction transaction = null;
				if (TransactionService != null)
					transaction = TransactionService.CreateTransaction(Guid.NewGuid().ToString());

				bool updateCommited = false;

				try
				{
					foreach (object o in selection)
					{
						var reportItem = o as ReportItem;
						if (reportItem != null && reportItem.Parent != null)
						{
							//Just make sure we're gonna work with the ReportItem
							AdjustZorder(reportItem, containerControls, toTop);
							updateCommited = true;
						}
					}
					if (updateCommited)
					{
						_designer.ActiveBand.Container.UpdateContainedReportItemsDisplay();
						_designer.BehaviorService.Invalidate(_designer.ControlGlyph.Bounds);
					}
				}
				finally
				{
					if (transaction != null && updateCommited)
					{
						transaction.Commit();
					}
					else if (transaction != null)
					{
						transaction.Cancel();
					}
				}
			}

			/// <summary>
			/// Bring to front: when indexes are unique, the item takes the top index and the items
			/// above it drop by one; for example, indexes 0, 1 and 2 with the 0 item raised give 2,
			/// 0 and 1. Send to back: the item takes 0 and the items below it rise by one. With
			/// duplicate indexes only the moved item changes, to one past the top when brought to
			/// front.
			/// </summary>
			private void AdjustZorder(ReportItem item, ReportItemCollection containerControls, bool located)
			{
				bool indexConflicted = HasItemsWithSameIndex(item, containerControls);

				int zIndex = 0;
				int prevIndex = item.ZIndex;
				if (located)
				{
					zIndex = GetNextZindex(containerControls) - 1;
					if (indexConflicted)
					{
						zIndex++;
					}
					else if (item.ZIndex == zIndex) //If it is the last item in a sequence and we're trying to put it 
						return;                     //in front, don't waste time.
				}
				else if (item.ZIndex == 0 && !indexConflicted) //If index is not conflicted, we won't put it back in order,
					return;                                    //because this may be unnecessary and inappropriate.

				for (int i = 0; i < containerControls.Count; i++)
				{
					PropertyDescriptor descriptor = TypeDescriptor.GetProperties(containerControls[i].GetType())["ZIndex"];
					if (descriptor != null)
					{
						if (containerControls[i] == item)
						{
							descriptor.SetValue(item, located ? zIndex : 0);
						}
						else if (located)
						{
							if (containerControls[i].ZIndex > prevIndex && !indexConflicted)
								descriptor.SetValue(containerControls[i], containerControls[i].ZIndex - 1);
						}
						else
						{
							if (containerControls[i].ZIndex < prevIndex && !indexConflicted)
								descriptor.SetValue(containerControls[i], containerControls[i].ZIndex + 1);
						}
					}
				}
			}

			/// <summary>
			/// True when another item in the container shares the item's z-index.
			/// </summary>
			private bool HasItemsWithSameIndex(ReportItem item, ReportItemCollection containerControls)
			{
				if (item == null)
					return false;

				for (int i = 0; i < containerControls.Count; i++)
				{
					if (containerControls[i] != item && containerControls[i].ZIndex == item.ZIndex)
						return true;
				}
				return false;
			}

			/// <summary>
			/// One more than the highest z-index, or 0 for an empty container.
			/// </summary>
			private int GetNextZindex(ReportItemCollection collection)
			{
				int maxZind = 0;
				for (int i = 0; i < collection.Count; i++)
				{
					if (collection[i] != null && collection[i].ZIndex >= maxZind)
						maxZind = collection[i].ZIndex + 1;
				}
				return maxZind;
			}
			#endregion

			#region OverriddenMembers
			/// <summary>
			/// Pastes only into the active band, inside one transaction.
			/// </summary>
			[UICommand(StandardCommandSetId, PasteId, "UpdatePasteStatus")]
			private CommandStatus OnPaste(ICollection selection, out ICollection resultCollection)
			{
				resultCollection = null;
				var glyph = _designer.ActiveBand;
				if (glyph == null)
					return CommandStatus.NoError;

				_designer.StartTransaction();
				try
				{
					DeserializeClipboard(glyph);
				}
				finally
				{
					_designer.EndTransaction();
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Accepts only clipboard data of the report item category that holds a serialized item
			/// collection. Each item is deserialized against this list, and the primary one is
			/// remembered. The items are positioned, added to the band, and selected, with the
			/// primary item as the primary selection.
			/// </summary>
			private void DeserializeClipboard(BandGlyph glyph)
			{
				if (glyph == null)
					return;

				if (DataObjectService == null || !DataObjectService
						.CheckDataObjectCategory(Clipboard.GetDataObject(),
																		 DataObjectNavigator.Category.ReportItem))
					return;

				DataObjectNavigator nav = DataObjectService.GetDataObjectNavigator(Clipboard.GetDataObject());
				if (nav == null)
					return;
				if (nav.ObjectType != typeof(SerializedReportItemCollection))
					return;

				SerializedReportItemCollection serializedReportItems = nav.SerializedData as SerializedReportItemCollection;
				if (serializedReportItems == null || serializedReportItems.Count <= 0)
					return;

				var items = new List<ReportItem>();
				ReportItem primaryItem = null;
				var primaryIndex = 0;
				for (int i = 0; i < serializedReportItems.Count; i++)
				{
					var serializedItem = serializedReportItems[i];
					ReportItem item = serializedItem.Deserialize(_designer.Component as IRdlContainer);
					if (ReferenceEquals(serializedItem, serializedReportItems.PrimarySelection))
					{
						primaryItem = item;
						primaryIndex = i;
					}
					if (item != null)
						items.Add(item);
				}

				if (items.Count > 0)
				{
					PositionItems(items, primaryIndex, glyph);
					foreach (ReportItem item in items)
						glyph.Container.Add(item);

					SelectionService.SetSelectedComponents(items, SelectionTypes.Replace);
					SelectionService.SetSelectedComponents(new[] { primaryItem }, SelectionTypes.MouseDown);
				}
			}

			/// <summary>
			/// A band's container height is the band's own height, not the list's.
			/// </summary>
			protected override SizeF GetContainerSize(Glyph containerGlyph)
			{
				var size = base.GetContainerSize(containerGlyph);
				var bandGlyph = containerGlyph as BandGlyph;
				if (bandGlyph == null)
					return size;

				return new SizeF(size.Width, bandGlyph.Band.Height.ToTwips());
			}

			/// <summary>
			/// A band's children are only the items of that band.
			/// </summary>
			protected override IEnumerable<ReportItem> GetContainerChildren(Glyph containerGlyph)
			{
				var reportItems = base.GetContainerChildren(containerGlyph);
				var bandGlyph = containerGlyph as BandGlyph;
				if (bandGlyph == null)
					return reportItems;

				var containerReportItems = bandGlyph.Band.ReportItems;
				return containerReportItems;
			}
			#endregion

			#region HeaderFooterCommands
			/// <summary>
			/// Toggles the list header in one update. Items of a header being removed lose their
			/// localized resources before the band is destroyed. Bands are re-synced with resources
			/// locked, and an added header may push the list past its container, so the position is
			/// adjusted afterward.
			/// </summary>
			[UICommand(ContextMenusCommandSetId, BandedListHeaderId, "UpdateHeaderStatus")]
			private CommandStatus OnHeader(ICollection selection, out ICollection resultCollection)
			{
				resultCollection = null;
				using (new ComponentUpdate(_designer.Component))
				{
					bool added = _designer._bandedListComponent.Header == null;
					if (added)
					{
						_designer._bandedListComponent.CreateHeader();
					}
					else
					{
						//Reset LocalizeResourcesKey for banded list child controls
						foreach (ReportItem item in _designer._bandedListComponent.Header.ReportItems.Cast<ReportItem>())
						{
							DesignerHelpers.RemoveLocalizedResources(item);
						}
						_designer._bandedListComponent.DestroyHeader();
					}
					this._designer.RunActionWithLockResource(() => _designer.SynchronizeBandedListWithBands(true, false));
					if (added)
					{
						AdjustForParentContainer();
					}
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Removing the header is allowed only while a detail or footer band remains. It is
			/// shown checked when a header exists.
			/// </summary>
			private CommandState UpdateHeaderStatus(int commandID)
			{
				bool isChecked = _designer._bandedListComponent.Header != null;
				return new CommandState(
					_designer._bandedListComponent.Detail != null ||
					_designer._bandedListComponent.Footer != null,
					isChecked);
			}

			[UICommand(ContextMenusCommandSetId, BandedListFooterId, "UpdateFooterStatus")]
			private CommandStatus OnFooter(ICollection selection, out ICollection resultCollection)
			{
				resultCollection = null;

				using (new ComponentUpdate(_designer.Component))
				{
					bool added = _designer._bandedListComponent.Footer == null;
					if (added)
					{
						_designer._bandedListComponent.CreateFooter();
					}
					else
					{
						//Reset LocalizeResourcesKey for banded list child controls
						foreach (ReportItem item in _designer._bandedListComponent.Footer.ReportItems.Cast<ReportItem>())
						{
							DesignerHelpers.RemoveLocalizedResources(item);
						}
						_designer._bandedListComponent.DestroyFooter();
					}
					this._designer.RunActionWithLockResource(() => _designer.SynchronizeBandedListWithBands(true, false));
					if (added)
					{
						AdjustForParentContainer();
					}
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Removing the footer is allowed only while a header or detail band remains.
			/// </summary>
			private CommandState UpdateFooterStatus(int commandID)
			{
				bool isChecked = _designer._bandedListComponent.Footer != null;
				return new CommandState(
					_designer._bandedListComponent.Header != null ||
					_designer._bandedListComponent.Detail != null,
					isChecked);
			}

			/// <summary>
			/// Opens the groups smart panel on the active band's group, with the list reselected
			/// and its band adorners cleared first. The panel target is reset to the home page
			/// afterward.
			/// </summary>
			[UICommand(ContextMenusCommandSetId, BandedListEditGroupId, "UpdateEditGroupStatus")]
			private CommandStatus OnEditGroup(ICollection selection, out ICollection resultCollection)
			{
				resultCollection = null;
				_designer.SmartPanelTarget = BandedListDesigner.SmartPanelPage.Groups;
				Group groupOfBand = _designer.FindGroup(_designer.ActiveBand);
				int groupIndex = _bandedListComponent.Groups.IndexOf(groupOfBand);
				_designer.SelectedGroupIndex = groupIndex;
				DesignerActionUIService service = null;
				if (Component != null && Component.Site != null)
					service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
				_designer.RemoveBandAdorners(true);
				_designer.RemoveBandedListAdorner(true);
				_designer.SelectionService.SetSelectedComponents(new[] { Component },
					SelectionTypes.Replace);
				service.ShowUI(Component);
				_designer.BandedListComponent.UpdateCustomReportItemAndNotify();
				_designer.UpdateAdorners();
				_designer.SmartPanelTarget = SmartPanelPage.HomePage;
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Enabled only while the active band is a group header or footer.
			/// </summary>
			private CommandState UpdateEditGroupStatus(int command)
			{
				return new CommandState(_designer.IsGroupBand(_designer.ActiveBand), false);
			}

			/// <summary>
			/// The handler owns the update scope unless it is called with a non-empty int array,
			/// whose caller already owns it. A null selection also opens the groups panel on the
			/// newly added last group. The new group may push the list past its container, so the
			/// position is adjusted.
			/// </summary>
			[UICommand(ContextMenusCommandSetId, BandedListInsertGroupId, "UpdateInsertGroupStatus")]
			internal CommandStatus OnInsertGroup(ICollection selection, out ICollection resultCollection)
			{
				bool ownsUpdate = selection == null || !(selection is int[]) || (selection as int[]).Length == 0;
				bool emptySelection = selection == null;
				resultCollection = null;

				if (_designer == null || _designer.ReportItem == null)
					return CommandStatus.CreateExecutionError("Unknown error");

				if (ownsUpdate)
				{
					_designer.StartComponentUpdate();
				}
				try
				{
					_bandedListComponent.CreateGroup();
					_designer.RunActionWithLockResource(() => _designer.SynchronizeBandedListWithBands(true, false));

					AdjustForParentContainer();
					if (emptySelection)
					{
						_designer.SmartPanelTarget = BandedListDesigner.SmartPanelPage.Groups;
						_designer.SelectedGroupIndex = _bandedListComponent.Groups.Count - 1;
						DesignerActionUIService service = null;
						if (Component != null && Component.Site != null)
							service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						_designer.RemoveBandAdorners(true);
						_designer.RemoveBandedListAdorner(true);
						_designer.SelectionService.SetSelectedComponents(new[] { Component },
							SelectionTypes.Replace);
						service.ShowUI(Component);
						_designer.BandedListComponent.UpdateCustomReportItemAndNotify();
						_designer.UpdateAdorners();
						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}
				finally
				{
					if (ownsUpdate)
					{
						_designer.EndComponentUpdate();
					}
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Inserting a group is always enabled.
			/// </summary>
			private CommandState UpdateInsertGroupStatus(int command)
			{
				return new CommandState(true, false);
			}

			/// <summary>
			/// Deletes only the group whose header or footer is the active band. Its items lose
			/// their localized resources before DeleteGroups runs with resources locked.
			/// </summary>
			[UICommand(ContextMenusCommandSetId, BandedListDeleteGroupId, "UpdateDeleteGroupStatus")]
			private CommandStatus OnDeleteGroup(ICollection selection, out ICollection resultCollection)
			{
				resultCollection = null;

				if (_designer == null || _designer.ReportItem == null)
					return CommandStatus.NoError;

				var groupsToDelete = new List<Group>();
				Group groupOfBand = _designer.FindGroup(_designer.ActiveBand);
				if ((groupOfBand != null) && !groupsToDelete.Contains(groupOfBand))
				{
					groupsToDelete.Add(groupOfBand);
				}

				//Reset LocalizeResourcesKey for banded list child controls
				var itemsToDelete =
					groupsToDelete.Where(c => c.Header != null).SelectMany(c => c.Header.ReportItems).Concat(groupsToDelete.Where(f => f.Footer != null).SelectMany(f=>f.Footer.ReportItems)).ToList();

				using (new ComponentUpdate(_designer.Component))
				{
					foreach (ReportItem item in itemsToDelete)
					{
						DesignerHelpers.RemoveLocalizedResources(item);
					}
					_designer.RunActionWithLockResource(() => _designer.DeleteGroups(groupsToDelete));
				}
				return CommandStatus.NoError;
			}

			private CommandState UpdateDeleteGroupStatus(int command)
			{
				return new CommandState(_designer.IsGroupBand(_designer.ActiveBand), false);
			}

			/// <summary>
			/// Expects a single-element int array holding a group index, and toggles that group's
			/// header. Indexes past the last group are ignored.
			/// </summary>
			[UICommand(ContextMenusCommandSetId, BandedListGroupHeaderId)]
			private CommandStatus OnGroupHeader(ICollection selection, out ICollection resultCollection)
			{
				resultCollection = null;
				using (new ComponentUpdate(_designer.Component))
				{
					if (selection == null || selection.Count != 1)
						return CommandStatus.NoError;

					int index = ((int[])selection)[0];
					if (_designer.BandedListComponent.Groups.Count - 1 < index)
						return CommandStatus.NoError;

					Group group = _designer.BandedListComponent.Groups[index];
					if (group == null)
						return CommandStatus.NoError;

					if (group.Header != null)
					{
						//Reset LocalizeResourcesKey for banded list child controls
						foreach (ReportItem item in group.Header.ReportItems.Cast<ReportItem>())
						{
							DesignerHelpers.RemoveLocalizedResources(item);
						}
						group.DestroyHeader();
					}
					else
						group.CreateHeader();

					this._designer.RunActionWithLockResource(() => _designer.SynchronizeBandedListWithBands(true, false));
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Same as OnGroupHeader, but toggles the group's footer.
			/// </summary>
			[UICommand(ContextMenusCommandSetId, BandedListGroupFooterId)]
			private CommandStatus OnGroupFooter(ICollection selection, out ICollection resultCollection)
			{
				resultCollection = null;
				using (new ComponentUpdate(_designer.Component))
				{
					if (selection == null || selection.Count != 1)
						return CommandStatus.NoError;

					int index = ((int[])selection)[0];
					if (_designer.BandedListComponent.Groups.Count - 1 < index)
						return CommandStatus.NoError;

					Group group = _designer.BandedListComponent.Groups[index];
					if (group == null)
						return CommandStatus.NoError;

					if (group.Footer != null)
					{
						//Reset LocalizeResourcesKey for banded list child controls
						foreach (ReportItem item in group.Footer.ReportItems.Cast<ReportItem>())
						{
							DesignerHelpers.RemoveLocalizedResources(item);
						}
						group.DestroyFooter();
					}
					else
						group.CreateFooter();

					this._designer.RunActionWithLockResource(() => _designer.SynchronizeBandedListWithBands(true, false));
				}
				return CommandStatus.NoError;
			}

			#endregion
			#region PanelSizeCommands
			/// <summary>
			/// Property commands open the home page and the grid-items command opens the filters
			/// page. The list is reselected with its band adorners cleared before the panel is
			/// shown.
			/// </summary>
			[UICommand(StandardCommandSetId, PropertySheetOrPropertiesId),
			UICommand(StandardCommandSetId, PropertiesId),
			UICommand(ContextMenusCommandSetId, GridItemsPropertiesId, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnInvokeSmartPanels(ICollection selection, out ICollection resultCollection)
			{
				CommandID commandId = PeekExecutionContext() as CommandID;
				resultCollection = null;
				if (_designer == null || _designer.ReportItem == null)
					return CommandStatus.NoError;

				if (commandId.ID == PropertySheetOrPropertiesId || commandId.ID == PropertiesId)
				{
					_designer.SmartPanelTarget = SmartPanelPage.HomePage;
				}
				else if (commandId.ID == GridItemsPropertiesId)
				{
					_designer.SmartPanelTarget = SmartPanelPage.Filters;
				}

				if (Component != null && Component.Site != null)
				{
					_designer.RemoveBandAdorners(true);
					_designer.RemoveBandedListAdorner(true);
					var service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
					_designer.SelectionService.SetSelectedComponents(new[] { Component },
						SelectionTypes.Replace);
					service.ShowUI(Component);
					_designer.BandedListComponent.UpdateCustomReportItemAndNotify();
					_designer.UpdateAdorners();
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Opens the action page, then resets the panel target to the home page.
			/// </summary>
			[UICommand(ContextMenusCommandSetId, BandedListEditActionId)]
			private CommandStatus OnEditAction(ICollection selection, out ICollection resultCollection)
			{
				var commandId = PeekExecutionContext() as CommandID;
				resultCollection = null;
				if (commandId == null)
					return CommandStatus.UnsupportedCommand;
				if (commandId.ID == BandedListEditActionId)
				{
					_designer.SmartPanelTarget = SmartPanelPage.ActionPage;

					if (Component != null && Component.Site != null)
					{
						var service = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						if (service != null)
						{
							service.ShowUI(Component);
						}
						_designer.BandedListComponent.UpdateCustomReportItemAndNotify();
						_designer.UpdateAdorners();
						_designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Rebuilds all band descriptors from the current model.
			/// </summary>
			[UICommand(ContextMenusCommandSetId, BandedListUpdateId)]
			private CommandStatus OnUpdate(ICollection selection, out ICollection resultCollection)
			{
				resultCollection = null;
				_designer.RebuildDesigner();

				return CommandStatus.NoError;
			}
			#endregion

			#region AdjustForParentContainer
			/// <summary>
			/// A composite parent receives the list's new grid-aligned bounds. On a page, a list
			/// whose bottom passes the page height minus the bottom margin is moved up so its
			/// bottom meets that limit when it fits the printable height; otherwise it is moved to
			/// the top and shrunk to the printable height. The X value passed is the left position
			/// minus the left margin.
			/// </summary>
			private void AdjustForParentContainer()
			{
				var host = (IDesignerHost)_designer.Component.Site.GetService(typeof(IDesignerHost));
				if (host == null)
				{
					return;
				}

				var designer = host.GetDesigner(_designer.Component.Parent) as IReportItemCompositeDesigner;
				if (designer != null)
				{
					designer.SetBounds(_designer.ConversionService.DisplayPointToDesignPointWithGridSpacing(_designer.Bounds.Location, _designer.ReportItem.Left.OriginalUnit),
						_designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(_designer.Bounds.Size, _designer.ReportItem.Width.OriginalUnit));
				}
				else if (_designer.Component.Parent is Page)
				{
					var displayHeight = _designer.ReportItem.Height.OriginalUnit;
					var margins = _designer.GetReportDesigner().Margins;
					var pageSize = _designer.GetReportDesigner().PageSizeInternal;

					var designHeight = _designer.ConversionService.ToDisplayHeight(pageSize.Height - margins.Bottom - margins.Top);
					var maxHeight = _designer.ConversionService.ToDisplayHeight(pageSize.Height - margins.Bottom);
					var displayHeaderWidth = _designer.ConversionService.ToDisplayWidth(margins.Left);

					if (_designer.Bottom <= maxHeight)
						return;
					if (_designer.Height < designHeight)
					{
						var moveUp = maxHeight - _designer.Height;
						_designer.SetShadowProperty(nameof(_designer.ComponentLocation),
							_designer.ConversionService.DisplayPointToDesignPointWithGridSpacing(new Point((_designer.Left - displayHeaderWidth), moveUp), displayHeight));
					}
					else
					{
						_designer.SetShadowProperty(nameof(_designer.ComponentLocation),
							_designer.ConversionService.DisplayPointToDesignPointWithGridSpacing(new Point((_designer.Left - displayHeaderWidth), 0), displayHeight));
						_designer.SetShadowProperty(nameof(_designer.ComponentSize),
							_designer.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(new Size(_designer.Width, designHeight), displayHeight));
					}
				}
			}
			#endregion
		}
		#endregion BandedListActionList

		#region BandInfo struct
		/// <summary>
		/// Per-band cache slot. It is a struct, so updates must be written through the array
		/// element, as _bands[i].Height = ...; assigning to a foreach copy would be lost.
		/// </summary>
		struct BandInfo
		{
			int _verticalOffset;
			BandDescriptor _bandDescriptor;
			Length _height;

			internal int VerticalOffset
			{
				get { return _verticalOffset; }
				set { _verticalOffset = value; }
			}

			internal BandDescriptor BandDescriptor
			{
				get { return _bandDescriptor; }
				set { _bandDescriptor = value; }
			}

			internal Length Height
			{
				get { return _height; }
				set { _height = value; }
			}
		}
		#endregion

		/// <summary>
		/// Smart-panel page that CreateWizard builds.
		/// </summary>
		enum SmartPanelPage
		{
			HomePage,
			Groups,
			Filters,
			ActionPage
		}
	}
}
