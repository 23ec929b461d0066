/*
 * Design-time behaviour for a banded list custom report item, whose body is a vertical stack of
 * bands, each holding its own report items. Resizing goes through ComponentSize, which keeps every
 * band at least its minimal size and then resynchronizes bands, the custom item and child
 * designers. The CanAccept overloads decide what may be dropped or pasted in; they share the
 * TableOfContents rule and the MaximalSize check. The active band glyph (_activeBandGlyph) steers
 * deletion, containment, DefaultGlyphIndex, location fixing and the band title adorners. Child
 * offsets and overlap tests stack the heights of the bands in _bands from top to bottom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using Drawing2D = System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Commands;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using DataObjectNavigator = GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	#region BandedListDesigner

	[EditorBrowsable(EditorBrowsableState.Never)]
	[Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA")]
	[ToolboxItem(false)]
	[DesignerName("BandedList")]
	[ToolboxBitmap(typeof(ToolboxResources), "bandedList.bmp")]
	internal sealed partial class BandedListDesigner : CompositeReportItemDesignerBase, IValidateable,
		IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, IDataSetItemDropHost, ILocalizationResources
	{
		public BandedListDesigner()
		{
		}

		#region properties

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
			get
			{
				return _bandedListComponent;
			}
		}

		private bool GlyphChanged { get; set; }

		public new CustomReportItem Component
		{
			get { return base.Component as CustomReportItem; }
		}

		[Category("Layout"), ShadowProperty("PropertySize", "PropertySizeDescription", true),
		RefreshProperties(RefreshProperties.All)]
		protected override DesignSize ComponentSize
		{
			get
			{
				return new DesignSize(ComponentWidth, ComponentHeight);
			}
			set
			{
				// After clamping to the min/max size, a shrink in either direction is checked
				// against the bands: width is raised to the widest band minimum, and height falls
				// back to the current bounds if any band's share would drop below its minimum.
				value = RestrictToMinMaxSize(value);
				if (value.Height < ReportItem.Height || value.Width < ReportItem.Width)
				{
					value = new DesignSize(EnsureNewWidth(value.Width), EnsureNewHeight(value.Height));
				}

				var newFixedSize = UpdateFixedSize(new DesignSize(_bandedListComponent.FixedWidth, _bandedListComponent.FixedHeight), value);
				// Outside undo the fixed size is set through the shadow property; while undo
				// replays, FixedSize is assigned directly.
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
				// Only while undoing does the parent re-place this item in its container after the
				// size is restored.
				if (UndoService != null && UndoService.UndoInProgress)
				{
					var parent = Parent as IReportItemCompositeDesigner;
					if (parent != null)
						parent.RePositionInContainer(ReportItem, true, true);
				}
				SynchronizeWithComponent();
				// GlyphChanged skips one band resync and is cleared right after, so it affects
				// only the current assignment.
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
			UpdateChildDesignerLocations();
		}

		/// <summary>
		/// Splits h (display units) across the bands in proportion and returns h only if every band
		/// glyph's minimal height fits its share; otherwise it keeps the current Bounds.Height.
		/// </summary>
		private int EnsureNewHeight(int h)
		{
			var hs = GetProportionalBandHeights(h, true);
			var notFit = false;
			foreach (BandGlyph g in ContainerGlyphs)
			{
				if (g.MinimalSize.Height > hs[GetBandIndex(g.Band)])
				{
					notFit = true;
					break;
				}
			}

			return notFit ? Bounds.Height : h;
		}

		/// <summary>
		/// Same test as the integer overload, but h is converted to display height first, and the
		/// fallback is the bounds height turned back into twips in h's original unit.
		/// </summary>
		private Length EnsureNewHeight(Length h)
		{
			var hs = GetProportionalBandHeights(ConversionService.ToDisplayHeight(h), true);
			var notFit = false;
			foreach (BandGlyph g in ContainerGlyphs)
			{
				if (g.MinimalSize.Height > hs[GetBandIndex(g.Band)])
				{
					notFit = true;
					break;
				}
			}
			return notFit ? Length.FromTwips(ConversionService.VerticalPixelToTwips(Bounds.Height), h.OriginalUnit) : h;
		}

		/// <summary>
		/// Returns the larger of w and the widest band minimum, in w's unit; e.g. band minimums of
		/// 2in and 3in with w = 1in give 3in.
		/// </summary>
		private Length EnsureNewWidth(Length w)
		{
			float width = 0;
			foreach (BandGlyph g in ContainerGlyphs)
			{
				width = Math.Max(width, g.MinimalSize.Width.ToTwips());
			}

			return Length.FromTwips(Math.Max(width, w.ToTwips()), w.OriginalUnit);
		}

		public override Glyph ControlGlyph
		{
			get
			{
				// Glyphs are created lazily on first access.
				if (_defaultControlGlyph == null) EnsureGlyphsInitialized();
				return _defaultControlGlyph;
			}
		}

		/// <summary>
		/// Getter reports the active band's index, or the base index when no band is active.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal override int DefaultGlyphIndex
		{
			get
			{
				if (_activeBandGlyph == null) return base.DefaultGlyphIndex;
				return GetBandIndex(_activeBandGlyph.Band);
			}
			set
			{
				// If no band glyph matches the band at this index, the active band becomes null.
				var band = GetBand(value);
				_activeBandGlyph = ContainerGlyphs.Cast<BandGlyph>().FirstOrDefault(a => a.Band == band);
			}
		}

		#endregion

		#region overrides
		public override ReportItem Add(Type type, DesignPoint point, DesignSize size)
		{
			using (new ComponentUpdate(Component)) return base.Add(type, point, size);
		}

		/// <summary>
		/// Only navigator data without a content placeholder is considered. Report data, non-glyph
		/// objects and multi-glyph or empty selections are accepted; a single report item is
		/// accepted only if its designer's size fits within MaximalSize.
		/// </summary>
		public override CompositionCapabilities CanAccept(Point pointToScreen, object data)
		{
			var dataObjectNavigator = data as DataObjectNavigator;
			if (dataObjectNavigator != null)
			{
				if (!GetDesignerHost().DataContainsContentPlaceHolder(data))
				{
					if (dataObjectNavigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
						return new CompositionCapabilities(true);

					var gc = dataObjectNavigator.GetObject() as GlyphCollection;
					if (gc == null)
						return new CompositionCapabilities(true);

					if (gc.Count > 1 || gc[0] == null || gc[0].Component == null)
						return new CompositionCapabilities(true);

					var ri = gc[0].Component as ReportItem;
					var designer = GetDesignerHost().GetDesigner(ri) as ReportItemDesigner;
					if (designer != null)
						return new CompositionCapabilities(designer.ComponentWidth <= MaximalSize.Width && designer.ComponentHeight <= MaximalSize.Height);
				}
			}

			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// The only type refused is TableOfContents.
		/// </summary>
		private bool CanAccept(Type type)
		{
			return type != typeof(TableOfContents);
		}

		/// <summary>
		/// A library candidate is refused when no PageReport service exists, when it is local but
		/// the report is a server report, or when its type name is TableOfContents.
		/// </summary>
		private bool CanAccept(ComponentCandidate data)
		{
			var report = GetService(typeof(PageReport)) as PageReport;
			if (report == null)
				return new CompositionCapabilities(false);

			if (!data.IsRemote)
			{
				if (report.Report.IsServerReport())
					return new CompositionCapabilities(false);
			}

			return new CompositionCapabilities(data.Type != typeof(TableOfContents).Name);
		}

		public bool CanAccept(ReportItem ri)
		{
			var host = _bandedListComponent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			var riDesigner = host.GetDesigner(ri) as ReportItemDesigner;

			// A null item or an item without a designer is rejected; otherwise the item is rejected
			// when either its type or its designer's type is refused.
			if (ri == null || riDesigner == null || !CanAccept(ri.GetType()) || !CanAccept(riDesigner.GetType()))
				return false;

			// Containers are checked recursively, so one nested TableOfContents rejects the whole
			// item.
			var container = ri as IRdlContainer;
			if (container != null)
			{
				foreach (ReportItem innerRi in container.ReportItems)
				{
					if (!CanAccept(innerRi))
						return false;
				}
			}

			// The item's size is clamped to this list's MaximalSize; any clamping means it does
			// not fit. E.g. a 5in-wide item against a 4in maximum clamps to 4in < 5in and is
			// refused.
			var componentSize = new DesignSize(riDesigner.ComponentWidth, riDesigner.ComponentHeight);
			var lldesigner = host.GetDesigner(Component) as BandedListDesigner;

			if (lldesigner != null)
			{
				var currentMaximalSize = lldesigner.MaximalSize;
				var currentSize = new DesignSize(currentMaximalSize.Width, currentMaximalSize.Height);
				componentSize = componentSize.RestrictAtMaxSize(currentSize);
			}

			if (componentSize.Width < riDesigner.ComponentWidth || componentSize.Height < riDesigner.ComponentHeight)
				return false;
			return true;
		}

		public override CompositionCapabilities CanAccept(object data)
		{
			// Content placeholders are refused first, then typed data goes to the matching
			// overload; anything still undecided falls through to the base check.
			if (data != null)
			{
				if (GetDesignerHost().DataContainsContentPlaceHolder(data))
					return new CompositionCapabilities(false);

				if (data is Type)
					return new CompositionCapabilities(CanAccept(data as Type));
				if (data is ComponentCandidate)
					return new CompositionCapabilities(CanAccept(data as ComponentCandidate));
				if (data is ReportItem)
					return new CompositionCapabilities(CanAccept(data as ReportItem));

				var navigator = data as DataObjectNavigator;
				if (navigator != null)
				{
					if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
					{
						var info = (ComponentCandidate)navigator.SerializedData;
						return new CompositionCapabilities(CanAccept(info));
					}

					if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportData)
						return new CompositionCapabilities(true);

					if (navigator.ObjectCategory == DataObjectNavigator.Category.ReportItem && !CanAccept(navigator.ObjectType))
						return new CompositionCapabilities(false);

					var gc = navigator.GetObject() as GlyphCollection;

					// Every component in a dragged glyph collection must itself pass CanAccept,
					// which recurses through the overloads above.
					if (gc != null && gc.Count > 0)
						if (gc.OfType<Glyph>().Any(g => g.Component != null && !(bool)CanAccept((object)g.Component)))
							return new CompositionCapabilities(false);
				}
			}
			return base.CanAccept(data);
		}

		/// <summary>
		/// The band that holds ri is made active temporarily so the base delete works on that band;
		/// the previous index is restored afterwards.
		/// </summary>
		public override bool Delete(ReportItem ri)
		{
			var saveIndex = DefaultGlyphIndex;
			foreach (BandGlyph bg in ContainerGlyphs.Cast<BandGlyph>())
			{
				if (bg.Container.Contains(ri))
				{
					DefaultGlyphIndex = GetBandIndex(bg.Band);
					break;
				}
			}
			var reValue = base.Delete(ri);
			DefaultGlyphIndex = saveIndex;
			return reValue;
		}

		/// <summary>
		/// While a band is active, containment is checked only against that band's items.
		/// </summary>
		public override bool Contains(ReportItemDesigner rid)
		{
			return _activeBandGlyph != null
				   ? _activeBandGlyph.Band.ReportItems.Contains(rid.ReportItem)
				   : base.Contains(rid);
		}

		public override void CopyReportItemProperties(ReportItem sourceReportItem)
		{
			var src = sourceReportItem as CustomReportItem;
			if (Component != null && src != null)
			{
				Component.Type = src.Type;
				Component.AltReportItem = src.AltReportItem;
				Component.Custom = src.Custom;
				Component.CustomData = src.CustomData;
				// Custom properties are appended to the existing collection rather than replacing
				// it.
				Component.CustomProperties.AddRange(src.CustomProperties);
				Component.InnerXml = src.InnerXml;
			}
		}
		#endregion

		#region transparent
		internal override bool IsTransparent
		{
			get
			{
				return IsTransparentItem();
			}
		}
		internal override bool IsTransparentParent
		{
			get
			{
				return IsParentsTransparent();
			}
		}
		#endregion
		#region overlapping

		/// <summary>
		/// The first loop sets the offset to minus the heights of the bands above the item's band;
		/// the second adds each band's height as it goes, so items of every band are compared in
		/// the item's band coordinates. E.g. bands of 1440 and 2880 twips with the item in the
		/// second band: the first band is tested at -1440, the second at 0.
		/// </summary>
		protected internal override bool IsItemOverlapped(ReportItem item)
		{
			if (item == null)
				return false;
			var reportItemOffset = 0f;
			foreach (var reportBand in _bands)
			{
				var band = reportBand.BandDescriptor.Band;
				// don't care about bands under reportItem
				if (band.ReportItems.Contains(item))
					break;
				reportItemOffset -= band.Height.ToTwips();
			}
			foreach (var reportBand in _bands)
			{
				foreach (var currentReportItem in reportBand.BandDescriptor.Band.ReportItems)
				{
					var riItem = (ReportItem)currentReportItem;
					if (ReportComponentDesigner.AreItemsOverlapped(riItem, item, new PointF(0, reportItemOffset)))
					{
						return true;
					}
				}
				reportItemOffset += reportBand.BandDescriptor.Band.Height.ToTwips();
			}
			return false;
		}
		#endregion

		/// <summary>
		/// Width is the widest band minimum and height the sum of band minimums; e.g. (2in, 0.5in)
		/// and (3in, 1in) give (3in, 1.5in).
		/// </summary>
		protected internal override DesignSize MinimalSize
		{
			get
			{
				Length zero = DesignerCultureService.ZeroLength;
				return ContainerGlyphs.Cast<BandGlyph>().Aggregate(new DesignSize(zero, zero), (a, g) =>
				{
					var w = a.Width;
					var h = a.Height;
					var gs = g.MinimalSize;

					if (w < gs.Width)
						w = gs.Width;
					h += gs.Height;
					return new DesignSize(w, h);
				});
			}
		}

		/// <summary>
		/// With an active band, the height limit becomes that band's share: the maximal height
		/// minus the whole component height plus the band height.
		/// </summary>
		protected override void FixLocationAndSize(ReportItem ri)
		{
			var currentMaximalSize = MaximalSize;
			if (ActiveBand != null)
			{
				currentMaximalSize = new DesignSize(currentMaximalSize.Width,
					currentMaximalSize.Height - ComponentHeight + ActiveBand.Band.Height);
			}
			// Items that overflow are moved left or up to fit, never past zero; their size is left
			// unchanged.
			if (ri.Left + ri.Width > currentMaximalSize.Width)
			{
				Length left = currentMaximalSize.Width - ri.Width;
				ri.Left = left < Length.Zero ? DesignerCultureService.ZeroLength : left;
			}
			if (ri.Top + ri.Height > currentMaximalSize.Height)
			{
				Length height = currentMaximalSize.Height - ri.Height;
				ri.Top = height < Length.Zero ? DesignerCultureService.ZeroLength : height;
			}
		}

		/// <summary>
		/// The base offset plus the heights of all bands listed before the given band.
		/// </summary>
		private SizeF GetReportOffsetForBand(Band band)
		{
			var reportOffset = GetReportOffsetForChild(null);
			reportOffset.Height += _bands.Select(d => d.BandDescriptor.Band).TakeWhile(d => d != band).Aggregate(0f, (f, b) => f + b.Height.ToTwips());
			return reportOffset;
		}

		/// <summary>
		/// Adds the heights of the bands above the one that holds the item; null descriptors are
		/// skipped, and if no band holds it, the heights of all bands are added.
		/// </summary>
		internal override SizeF GetReportOffsetForChild(ReportComponent ri)
		{
			var reportOffset = base.GetReportOffsetForChild(ri);
			var reportItem = ri as ReportItem;
			if (reportItem == null)
				return reportOffset;
			Band lastBand = null;
			var offset = 0f;
			foreach (var band in _bands.Select(b => b.BandDescriptor).Where(h => h != null))
			{
				lastBand = band.Band;
				if (lastBand.ReportItems.Contains(reportItem))
					break;
				offset += lastBand.Height.ToTwips();
			}
			if (lastBand != null)
				reportOffset.Height += offset;
			return reportOffset;
		}

		/// <summary>
		/// Changing the band updates the selected title glyph at adorner index 0 and rebuilds the
		/// other titles; any change forces a repaint even if invalidate was false.
		/// </summary>
		private void SetActiveBand(BandGlyph g, bool invalidate)
		{
			if (_activeBandGlyph != g)
			{
				_activeBandGlyph = g;
				if (_bandAdorners != null)
					if (_bandAdorners.Glyphs.Count >= 1)
					{
						((BandSelectedTitleGlyph)_bandAdorners.Glyphs[0]).SetSelectedBandGlyph(g);
						CreateNonSelectedBandTitles();
					}
				invalidate = true;
			}
			if (invalidate)
				BehaviorService.Invalidate();
		}

		private void CreateNonSelectedBandTitles()
		{
			if (_bandAdorners == null)
				return;
			// Index 0 is the selected band title and is kept; the rest are rebuilt with one title
			// per non-active band glyph.
			while (_bandAdorners.Glyphs.Count > 1)
			{
				_bandAdorners.Glyphs.RemoveAt(1);
			}

			foreach (Glyph b in ContainerGlyphs)
			{
				var bandGlyph = b as BandGlyph;
				if (bandGlyph != null && !IsActiveBand(bandGlyph))
				{
					var gly = new BandTitleGlyph(this, bandGlyph);
					_bandAdorners.Glyphs.Add(gly);
				}
			}
		}

		/// <summary>
		/// Band adorners are shown only while a drag is over the list and removed when it ends.
		/// </summary>
		private void StartDragOver()
		{
			AddBandAdorners();
		}

		private void EndDragOver()
		{
			RemoveBandAdorners(true);
		}

		private BandGlyph ActiveBand
		{
			get { return _activeBandGlyph; }
		}

		/// <summary>
		/// Returns the first container glyph whose vertical span encloses bg's; horizontal position
		/// is not checked, and null means no band encloses it.
		/// </summary>
		internal Glyph GetParentBandGlyph(Glyph bg)
		{
			var bottom = bg.Bounds.Location.Y + bg.Bounds.Height;
			// Looking for a container in which bg is placed
			foreach (var g in ContainerGlyphs)
			{
				if (g.Bounds.Location.Y <= bg.Bounds.Location.Y)
					if (g.Bounds.Location.Y + g.Bounds.Height >= bottom)
						return g;
			}
			return null;
		}
	}

	#endregion
}
