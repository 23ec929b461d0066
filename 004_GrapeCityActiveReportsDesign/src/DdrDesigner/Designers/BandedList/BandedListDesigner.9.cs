using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	/// <exclude />
	[System.Runtime.InteropServices.Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA")]
	[System.ComponentModel.ToolboxItem(false)]
	[global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerIdentity("BandedList")]
	[System.Drawing.ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources), "bandedList.bmp")]
	public sealed partial class BandedListDesigner : GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CompositeReportItemDesignerBase, GrapeCity.ActiveReports.PageReportModel.IValidateable, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.IComponentUpdateProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFixedSizeDesigner, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider
	{
		public BandedListDesigner()
		{
		}

		GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.FixedSizeGlyph GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFixedSizeDesigner.FixedSizeGlyph => _fixedSizeGlyph;

		GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFixedSizeDesigner.CurrentLocation => base.CurrentLocation;

		internal BandedListComponent BandedListComponent => _bandedListComponent;

		private bool GlyphChanged
		{
			get; set;
		}

		/// <summary>
		/// Gets the custom report item component.
		/// </summary>
		/// <value>
		/// The custom report item component.
		/// </value>
		public CustomReportItem Component => base.Component as CustomReportItem;

		/// <summary>
		/// Gets or sets the component size.
		/// </summary>
		/// <value>
		/// The component size.
		/// </value>
		[GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty("PropertySize", "PropertySizeDescription", true)]
		[System.ComponentModel.Category("Layout")]
		[System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
		protected override GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize ComponentSize
		{
			get => new(ComponentWidth, ComponentHeight);
		set
		{
			// Clamp to the min/max range first; the band-minimum checks below only run when the
			// new size shrinks below the current item size.
			value = RestrictToMinMaxSize(value);
			if (value.Height < ReportItem.Height || value.Width < ReportItem.Width)
			{
				// Shrinking is limited per band: the width never goes below the widest band
				// minimum, and the height falls back to the current bounds if any band would drop
				// under its minimum.
				value = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(EnsureNewWidth(value.Width), EnsureNewHeight(value.Height));
			}
			// When grid is visible and we changing size of banded list control 
			// seletion of banded list control is not changing to grid aligned
			if (ReportDesigner.SnapToGrid)
			{
				// Snapping works on display pixels, so the size is converted to pixels, snapped,
				// and brought back in the caller's original unit.
				Size ds = new(ConversionService.ToDisplayWidth(value.Width), ConversionService.ToDisplayHeight(value.Height));
				value = ConversionService.ToGridSize(ds, value.Width.OriginalUnit);
			}

			GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize newFixedSize = UpdateFixedSize(new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(BandedListComponent.FixedWidth, BandedListComponent.FixedHeight), value);

			// Outside an undo the fixed size goes through the shadow property so the change is
			// recorded; during an undo it is set directly so no new undo entry is made.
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

			// Only while undoing, the parent container re-positions this item, because the
			// restored size can leave it out of place in the container.
			if (UndoService != null && UndoService.UndoInProgress)
			{
				IReportItemCompositeDesigner rpCompositeDesigner = Parent as IReportItemCompositeDesigner;
				if (rpCompositeDesigner != null)
				{
					rpCompositeDesigner.RePositionInContainer(ReportItem, true, true);
				}
			}
			SynchronizeWithComponent();

			// GlyphChanged is consumed once: when a glyph drove this resize, the bands are already
			// in step and are not re-synchronized; the flag is cleared right after so the next
			// resize syncs normally.
			if (!GlyphChanged)
			{
				SynchronizeBandsWithBandedListDesigner(true);
			}
			BandedListComponent.UpdateCustomReportItemAndNotify();
			GlyphChanged = false;

			// Children are synchronized last, after the model size, component and bands all hold
			// their final values.
			EnsureChildrenSynchronized(ReportItem);
		}
		}

		/// <summary>
		/// Called when [scale changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			base.OnScaleChanged(sender, e);
			UpdateChildDesignerLocations();
		}

		private int EnsureNewHeight(int a)
		{
			// Scales the band heights to the requested pixel height; if any band's minimum is
			// larger than its scaled share, the request is rejected and the current height is
			// kept.
			Length[] l = GetProportionalBandHeights(a, true);
			bool isOk = false;
			foreach (BandGlyph g in ContainerGlyphs)
			{
				if (g.MinimalSize.Height > l[GetBandIndex(g.Band)])
				{
					isOk = true;
					break;
				}
			}
			if (isOk == false)
				return a;
			return this.Bounds.Height;
		}

		private Length EnsureNewHeight(Length a)
		{
			// Same rule as the pixel overload, with the request converted to display pixels first
			// and the fallback height returned in twips, in the request's unit.
			Length[] l = GetProportionalBandHeights(ConversionService.ToDisplayHeight(a), true);
			bool isOk = false;
			foreach (BandGlyph g in ContainerGlyphs)
			{
				if (g.MinimalSize.Height > l[GetBandIndex(g.Band)])
				{
					isOk = true;
					break;
				}
			}
			if (isOk == false)
				return a;
			return Length.FromTwips(ConversionService.VerticalPixelToTwips(this.Bounds.Height), a.OriginalUnit);
		}

		private Length EnsureNewWidth(Length a)
		{
			// Width floor is the widest band minimum, so every band can hold its content; e.g.
			// band minimums of 1440 and 2880 twips with a request of 2000 give 2880.
			float val = 0f;
			foreach (BandGlyph g in ContainerGlyphs)
				val = Math.Max(val, g.MinimalSize.Width.ToTwips());
			return Length.FromTwips(Math.Max(val, a.ToTwips()), a.OriginalUnit);
		}

		/// <summary>
		/// Gets the glyph that defines the primary control of this designer.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph"/> that is the primary control of the designer.
		/// </returns>
		public override Behavior.Glyph ControlGlyph
		{
			get
			{
				// If banded list is empty and not composited the glyphs are not initialized.
				// We have to wait until something added and banded list accepts it.
				if (_defaultControlGlyph == null)
					EnsureGlyphsInitialized();
				return _defaultControlGlyph;
			}
		}

		internal override int DefaultGlyphIndex
		{
			get
			{
				// With no active band the base index is used; otherwise the index of the active
				// band.
				if (_activeBandGlyph == null)
					return base.DefaultGlyphIndex;

				return GetBandIndex(_activeBandGlyph.Band);
			}
			set
			{
				Band band = GetBand(value);
				// Setting an index with no matching band glyph leaves the active band null.
				_activeBandGlyph = ContainerGlyphs.Cast<BandGlyph>().FirstOrDefault(a => a.Band == band);
			}
		}

		/// <summary>
		/// Adds reportitem of specific type to the composite designer.
		/// </summary>
		/// <param name="reportItemType">Receives the type of reportitem.</param>
		/// <param name="location">Receives the location of reportitem model.</param>
		/// <param name="size">Receives the size of reportitem model.</param>
		/// <returns></returns>
		public override ReportItem Add(Type reportItemType, Tools.DesignPoint location, Tools.DesignSize size)
		{
			// Adding inside a ComponentUpdate scope groups the component changes made by the add.
			using (new Tools.ComponentUpdate.ComponentUpdate(Component))
				return base.Add(reportItemType, location, size);
		}

		/// <summary>
		/// This function distinguishes between the types of composite designers which can accept the data.
		/// </summary>
		/// <param name="point">current location of the mouse cursor</param>
		/// <param name="data">the reportitem being moved</param>
		/// <returns>the value which defines the capability of accepting the drop data</returns>
		public override CompositionCapabilities CanAccept(Point point, object data)
		{
			if (data is Services.Data.DataObjectNavigator)
			{
				Services.Data.DataObjectNavigator odn = data as Services.Data.DataObjectNavigator;
				// Only navigator data without a content placeholder can be accepted here; report
				// data is always allowed, and anything that is not a single selected item is
				// allowed without a size check.
				if (!DesignerUtilities.DataContainsContentPlaceHolder(GetDesignerHost(), data))
				{
					if (odn.ObjectCategory == Services.Data.DataObjectNavigator.Category.ReportData)
						return new CompositionCapabilities(true);
					Behavior.GlyphCollection selGlyphs = odn.GetObject() as Behavior.GlyphCollection;
					if (selGlyphs == null)
						return new CompositionCapabilities(true);
					if (selGlyphs.Count > 1 || selGlyphs[0] == null || selGlyphs[0].Component == null)
						return new CompositionCapabilities(true);
					ReportItem crgReportItem = selGlyphs[0].Component as ReportItem;
					ReportItemDesigner rpDesigner = GetDesignerHost().GetDesigner(crgReportItem) as ReportItemDesigner;
					if (rpDesigner != null)
						return new CompositionCapabilities(rpDesigner.ComponentWidth <= this.MaximalSize.Width && rpDesigner.ComponentHeight <= this.MaximalSize.Height);
				}
			}
			return new CompositionCapabilities(false);
		}

		/// <summary>
		/// Determines whether specified type of item can be added to banded list.
		/// </summary>
		/// <param name="type">The type of item to add.</param>
		/// <returns></returns>
		private bool CanAccept(Type type)
		{
			return type != typeof(TableOfContents);
		}

		/// <summary>
		/// Determines whether the specified metadata can be accepted.
		/// </summary>
		/// <param name="md">The md data.</param>
		/// <returns></returns>
		private bool CanAccept(ComponentDropInfo md)
		{
			PageReport PageReport = GetService(typeof(PageReport)) as PageReport;
			if (PageReport is null)
			{
				// Without a PageReport service nothing can be dropped.
				return (bool)new CompositionCapabilities(false);
			}
			if (!md.IsRemote)
			{
				// Local items are refused on a server report; remote items skip this check.
				if (ServerReportChecker.IsServerReport(PageReport.Report))
				{
					return (bool)new CompositionCapabilities(false);
				}
			}
			return (bool)new CompositionCapabilities(md.Type != typeof(TableOfContents).Name);
		}

		/// <summary>
		/// Determines whether the specified report item can be accepted.
		/// </summary>
		/// <param name="reportItem">The report item.</param>
		/// <returns>
		/// 	<c>true</c> if the specified report item can be accepted; otherwise, <c>false</c>.
		/// </returns>
		public bool CanAccept(ReportItem reportItem)
		{
			IDesignerHost host = _bandedListComponent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;

			ReportItemDesigner itemDesigner = host.GetDesigner(reportItem) as ReportItemDesigner;

			// An item is refused when its own type or its designer's type is not accepted; a null
			// item is refused before the designer is used.
			if (reportItem == null || !CanAccept(reportItem.GetType()) || (itemDesigner != null && !CanAccept(itemDesigner.GetType())))
			{
				return false;
			}

			IRdlContainer container = reportItem as IRdlContainer;

			if (container != null)
			{
				// Containers are accepted only if every nested item is accepted too, checked
				// recursively.
				foreach (ReportItem a in container.ReportItems)
				{
					if (!CanAccept(a))
					{
						return false;
					}
				}
			}

			if (itemDesigner == null)
				return true;

			Tools.DesignSize size = new(itemDesigner.ComponentWidth, itemDesigner.ComponentHeight);

			BandedListDesigner bandedListDesigner = host.GetDesigner(Component) as BandedListDesigner;
			if (bandedListDesigner != null)
			{
				Tools.DesignSize b = bandedListDesigner.MaximalSize;
				Tools.DesignSize maxSize = new(b.Width, b.Height);
				// The item size is clamped to the maximal size; if clamping shrank either side,
				// the item does not fit and is refused.
				size = DesignerUtilities.RestrictAtMaxSize(size, maxSize);
			}

			if (size.Width < itemDesigner.ComponentWidth || size.Height < itemDesigner.ComponentHeight)
				return false;

			return true;
		}

		/// <summary>
		/// This function distinguishes between the types of composite designers which can accept the data.
		/// </summary>
		/// <param name="data">the reportitem being moved</param>
		/// <returns>the value which defines the capability of accepting the drop data</returns>
		public override CompositionCapabilities CanAccept(object data)
		{
			if (data != null)
			{
				// Content placeholders are refused before any type-specific check.
				if (DesignerUtilities.DataContainsContentPlaceHolder(GetDesignerHost(), data))
					return new CompositionCapabilities(false);
				else if (data is Type)
					return new CompositionCapabilities(CanAccept(data as Type));
				else if (data is ComponentDropInfo)
					return new CompositionCapabilities(CanAccept(data as ComponentDropInfo));
				else if (data is ReportItem)
					return new CompositionCapabilities(CanAccept(data as ReportItem));
				else if (data is Services.Data.DataObjectNavigator dataObjectNavigator)
				{
					if (dataObjectNavigator.ObjectCategory == Services.Data.DataObjectNavigator.Category.ReportsLibraryReportItem)
					{
						// Library items carry their drop info as serialized data and go through
						// the same rules as a direct ComponentDropInfo.
						var res = (ComponentDropInfo)dataObjectNavigator.SerializedData;
						return new CompositionCapabilities(CanAccept(res));
					}
					if (dataObjectNavigator.ObjectCategory == Services.Data.DataObjectNavigator.Category.ReportData)
						return new CompositionCapabilities(true);
					if (dataObjectNavigator.ObjectCategory == Services.Data.DataObjectNavigator.Category.ReportItem)
					{
						if (!CanAccept(dataObjectNavigator.ObjectType))
							return new CompositionCapabilities(false);
					}
					Behavior.GlyphCollection selGlyphs = dataObjectNavigator.GetObject() as Behavior.GlyphCollection;
					// A selection is refused if any selected component is refused by the base
					// rules.
					if (selGlyphs != null && selGlyphs.Count > 0 && selGlyphs.OfType<Behavior.Glyph>().Any(a => a.Component != null && !(bool)base.CanAccept(a.Component)))
					{
						return new CompositionCapabilities(false);
					}
				}
			}
			return base.CanAccept(data);
		}

		/// <summary>
		/// Deletes reportitem from composite designer.
		/// </summary>
		/// <param name="item">Receives the reportitem to delete.</param>
		public override bool Delete(ReportItem item)
		{
			// The base delete works on the active band, so the band that holds the item is made
			// active for the call and the previous index is restored afterwards.
			int index = this.DefaultGlyphIndex;
			foreach (BandGlyph bandGlyph in ContainerGlyphs.Cast<BandGlyph>())
			{
				if (bandGlyph.Container.Contains(item))
				{
					this.DefaultGlyphIndex = GetBandIndex(bandGlyph.Band); //Making the container active
					break;
				}
			}
			bool result = base.Delete(item);
			this.DefaultGlyphIndex = index; //Restoring active control
			return result;
		}

		/// <summary>
		/// Contains item designer.
		/// </summary>
		/// <param name="itemDesigner">The item designer to check.</param>
		/// <returns><see langword="True"/> if designer exists in collection of child designers otherwise <see langword="false"/>.</returns>
		public override bool Contains(ReportItemDesigner itemDesigner)
		{
			if (_activeBandGlyph != null)
				return _activeBandGlyph.Band.ReportItems.Contains(itemDesigner.ReportItem);
			return base.Contains(itemDesigner);
		}

		/// <summary>
		/// Copies the report item properties.
		/// </summary>
		/// <param name="fromItem">From item.</param>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			CustomReportItem otherComponent = fromItem as CustomReportItem;
			if (Component == null || otherComponent == null)
				return;

			Component.Type = otherComponent.Type;
			Component.AltReportItem = otherComponent.AltReportItem;
			Component.Custom = otherComponent.Custom;
			Component.CustomData = otherComponent.CustomData;
			// Custom properties are appended, not replaced, so existing entries stay.
			Component.CustomProperties.AddRange(otherComponent.CustomProperties);
			Component.InnerXml = otherComponent.InnerXml;
		}

		internal override bool IsTransparent => IsTransparentItem();

		internal override bool IsTransparentParent => IsParentsTransparent();

		/// <summary>
		/// Defines if the specfied child reportitem is overlapped with other childs.
		/// </summary>
		protected internal override bool IsItemOverlapped(ReportItem reportItem)
		{
			if (reportItem == null)
			{
				return false;
			}
			// Starts at minus the total height of the bands above the item's band, so the running
			// offset is zero at that band and items in other bands are compared in the same
			// coordinate space; e.g. bands of 1000 and 500 twips with the item in the second give
			// -1000, then 0 after the first band.
			float currentTop = 0;
			foreach (BandInfo info in _bands)
			{
				Band band = info.BandDescriptor.Band;
				if (band.ReportItems.Contains(reportItem))
				{
					break;
				}
				currentTop -= band.Height.ToTwips();
			}
			foreach (BandInfo info in _bands)
			{
				foreach (object a in info.BandDescriptor.Band.ReportItems)
				{
					if (ReportComponentDesigner.AreItemsOverlapped((ReportItem)a, reportItem, new PointF(0, currentTop)))
					{
						return true;
					}
				}
				currentTop += info.BandDescriptor.Band.Height.ToTwips();
			}
			return false;
		}

		/// <summary>
		/// Gets the minimal size of the component.
		/// </summary>
		/// <value>The minimal size of the component.</value>
		protected internal override Tools.DesignSize MinimalSize => ContainerGlyphs
			.Cast<BandGlyph>()
			.Aggregate(new Tools.DesignSize(DesignerCultureService.ZeroLength, DesignerCultureService.ZeroLength),
				(a, b) => {
					Length width = a.Width;
					Length height = a.Height;
					Tools.DesignSize d = b.MinimalSize;
					if (width < d.Width)
					{
						width = d.Width;
					}
					height += d.Height;

					return new Tools.DesignSize(width, height);
				});

		/// <summary>
		/// Corrects the location of a grend and corrects its size if the <paramref name="newItem"/> boundaries
		/// do not fit in boundaries defined by <see cref="MaximalSize"/>.
		/// </summary>
		/// <param name="newItem">Receives the rectangle to fix.</param>
		protected override void FixLocationAndSize(ReportItem newItem)
		{
			Tools.DesignSize maximalSize = this.MaximalSize;
			// With an active band, the vertical limit becomes the space left beside the other
			// bands: the maximal height minus the component height plus the active band's height.
			if (ActiveBand != null)
				maximalSize = new Tools.DesignSize(maximalSize.Width, maximalSize.Height - ComponentHeight + ActiveBand.Band.Height);
			if (newItem.Left + newItem.Width > maximalSize.Width)
			{
				Length diff = maximalSize.Width - newItem.Width;
				// An item too large to fit is pinned at zero instead of getting a negative
				// position.
				newItem.Left = diff < Length.Zero ? DesignerCultureService.ZeroLength : diff;
			}
			if (newItem.Top + newItem.Height > maximalSize.Height)
			{
				Length diff = maximalSize.Height - newItem.Height;
				newItem.Top = diff < Length.Zero ? DesignerCultureService.ZeroLength : diff;
			}
		}

		/// <summary>
		/// Calculate the offset, which is needed to convert controls inside of list to report's coordinates
		/// </summary>
		/// <returns>Offset as SizeF instance.</returns>
		private System.Drawing.SizeF GetReportOffsetForBand(Band band)
		{
			Band targetBand = band;
			SizeF result = base.GetReportOffsetForChild(null);
			// Adds the heights of all bands above the target band; if the band is not found, all
			// band heights are added.
			result.Height += _bands.Select(d => d.BandDescriptor.Band).TakeWhile(e => e != targetBand).Aggregate(0f, (f, b) => f + b.Height.ToTwips());
			return result;
		}

		/// <summary>
		/// Determine an offset, which is needed to convert controls inside a list to report's coordinates.
		/// </summary>
		/// <param name="reportComponent">Valid instance of <see cref="ReportComponent"/> class.</param>
		/// <returns>Offset as SizeF instance.</returns>
		internal override SizeF GetReportOffsetForChild(ReportComponent reportComponent)
		{
			SizeF offset = base.GetReportOffsetForChild(reportComponent);
			ReportItem reportItem = reportComponent as ReportItem;
			if (reportItem == null) return offset;

			Band targetBand = null;
			float translation = 0;
			// Sums the heights of the bands before the one that holds the item; if no band holds
			// it, the heights of all but the last band are summed.
			foreach (Band band in _bands.Select(h => h.BandDescriptor).Where(i => i != null).Select(j => j.Band))
			{
				targetBand = band;
				if (targetBand.ReportItems.Contains(reportItem))
					break;
				translation += band.Height.ToTwips();
			}

			if (targetBand != null)
				offset.Height += translation;

			return offset;
		}

		private void SetActiveBand(BandGlyph glyph, bool raiseInvalidated)
		{
			// Title markers are rebuilt only when the active band changes; a change always forces
			// an invalidate.
			if (_activeBandGlyph != glyph)
			{
				_activeBandGlyph = glyph;
				if (_bandAdorners != null)
				{
					// Slot 0 always holds the selected-band title; the other slots hold titles for
					// the bands that are not selected.
					if (_bandAdorners.Glyphs.Count >= 1)
					{
						((BandSelectedTitleGlyph)_bandAdorners.Glyphs[0]).SetSelectedBandGlyph(glyph);
						CreateNonSelectedBandTitles();
					}
				}
				raiseInvalidated = true;
			}
			if (raiseInvalidated)
				this.BehaviorService.Invalidate();
		}

		private void CreateNonSelectedBandTitles()
		{
			if (_bandAdorners == null)
				return;
			// Clears every title except the selected one at slot 0 before adding them again, so no
			// titles are doubled.
			while (_bandAdorners.Glyphs.Count > 1)
				_bandAdorners.Glyphs.RemoveAt(1);
			foreach (Behavior.ContainerGlyph glyph in ContainerGlyphs)
			{
				BandGlyph bandGlyph = glyph as BandGlyph;
				if (bandGlyph != null && !IsActiveBand(bandGlyph))
				{
					BandTitleGlyph titleGlyph = new(this, bandGlyph);
					_bandAdorners.Glyphs.Add(titleGlyph);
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

		private BandGlyph ActiveBand => _activeBandGlyph;

		internal Behavior.Glyph GetParentBandGlyph(Behavior.Glyph glyph)
		{
			int bottom = glyph.Bounds.Location.Y + glyph.Bounds.Height;
			foreach (Behavior.Glyph bandGlyph in ContainerGlyphs)
			{
				// Returns the first band whose vertical span holds the glyph's whole span; a glyph
				// that crosses a band border gets null.
				if (bandGlyph.Bounds.Location.Y <= glyph.Bounds.Location.Y)
				{
					if (bandGlyph.Bounds.Location.Y + bandGlyph.Bounds.Height >= bottom)
					{
						return bandGlyph;
					}
				}
			}
			return null;
		}
	}
}
