/*
 * Builds and maintains a designer for a banded list report item. The designer maps the model's
 * report header, group headers, detail, group footers and report footer onto the `_bands` array,
 * which holds one BandDescriptor component, height and vertical offset per band. Resizing flows in
 * two directions. UpdateBandedList and SynchronizeBandsWithBandedListDesigner fit band heights to
 * the designer's height, and SynchronizeBandedListWithBands fits the designer's height to the sum
 * of the bands. All three share the `_ignoreSizeChanged` flag so that nested size events do not
 * re-enter them. Initialize must run first to create `_bandedListComponent` and the adorners;
 * bands are then built by InitializeComponentDefaults or lazily whenever the band count changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	[System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never), System.Runtime.InteropServices.Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA"), System.ComponentModel.ToolboxItem(false), global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerNameAttribute("BandedList"), System.Drawing.ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources), "bandedList.bmp")]
	internal sealed partial class BandedListDesigner : CompositeReportItemDesignerBase, GrapeCity.ActiveReports.PageReportModel.IValidateable, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.IComponentUpdateProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFixedSizeDesigner, GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IDataSetItemDropHost, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ILocalizationResources
	{
		internal bool IsDetailBandActive() => ActiveBand.Band is DetailBand;

		/// <summary>
		/// Casting both sides to object forces a reference comparison, so any overloaded equality
		/// operator on BandGlyph is bypassed.
		/// </summary>
		private bool IsActiveBand(BandGlyph a) => (object)a == (object)_activeBandGlyph;

		private bool IsGroupBand(BandGlyph a) => FindGroup(a) != null;

		/// <summary>
		/// Returns the group whose header or footer is the glyph's band; null for a null glyph, the
		/// detail band, or the list's own header and footer.
		/// </summary>
		private Group FindGroup(BandGlyph a)
		{
			if (a != null)
			{
				foreach (Group group in _bandedListComponent.Groups)
				{
					if ((group.Header == a.Band) || (group.Footer == a.Band))
					{
						return group;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Descriptors are destroyed through the designer host so they leave the design container.
		/// The array is cleared either way, which makes the next sync call rebuild it.
		/// </summary>
		private void DestroyBands()
		{
			if (this._bands != null)
			{
				var designerHost = GetDesignerHost();

				if (designerHost != null)
				{
					foreach (BandInfo band in this._bands)
					{
						designerHost.DestroyComponent(band.BandDescriptor);
                    }
				}

				this._bands = null;
			}
		}

		/// <summary>
		/// Clearing `_bands` first guarantees that SynchronizeBandedListWithBands sees a null array
		/// and recreates every descriptor before the child designers are resynchronized.
		/// </summary>
		private void RebuildDesigner()
		{
			DestroyBands();
			SynchronizeBandedListWithBands(false, false);
			EnsureChildrenSynchronized(ReportItem);
		}

		private int GetNumberOfBands() => GetBands().Count();

		/// <summary>
		/// Slot order here must match GetBands exactly, because GetBandIndex looks up positions
		/// through GetBands and uses them to index `_bands`.
		/// </summary>
		private void CreateBands()
		{
			if (_bands != null)
				DestroyBands();

			CreateContainerGlyphs();

			// The array is sized before any CreateBandDescriptor call, since that method writes
			// into `_bands[index]`.
			_bands = new BandInfo[GetNumberOfBands()];

			int index = 0;

			var host = GetDesignerHost();
			AddShadowProxies(Component);

			if (_bandedListComponent.Header != null)
			{
				CreateBandDescriptor(host, _bandedListComponent.Header.Name, index, _bandedListComponent.Header);
				index++;
			}
			if (_bandedListComponent.Groups != null)
			{
				foreach (Group group in _bandedListComponent.Groups)
				{
					if (group.Header != null)
					{
						CreateBandDescriptor(host, group.Header.Name, index, group.Header);
						index++;
					}
				}
			}
			if (_bandedListComponent.Detail != null)
			{
				CreateBandDescriptor(host, _bandedListComponent.Detail.Name, index, _bandedListComponent.Detail);
				index++;
			}
			// Group footers are added innermost first, mirroring the reverse loop in GetBands.
			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group group = _bandedListComponent.Groups[i];
					if (group.Footer != null)
					{
						CreateBandDescriptor(host, group.Footer.Name, index, group.Footer);
						index++;
					}
				}
			}
			// The footer is the last slot, so index needs no further increment.
			if (_bandedListComponent.Footer != null)
				CreateBandDescriptor(host, _bandedListComponent.Footer.Name, index, _bandedListComponent.Footer);

			CalculateBandHeights();
			CalculateVerticalOffsets();
			UpdateChildDesignerLocations();
		}

		/// <summary>
		/// Depends on `_bands` already being allocated with a slot at index. Page-break properties
		/// are hidden for both report kinds checked here; BreakLocation and NewPage are hidden for
		/// the FPL case only.
		/// </summary>
		private void CreateBandDescriptor(IDesignerHost host, string bandName, int index, Band band)
		{
			BandDescriptor bandDescriptor = host.CreateComponent(typeof(BandDescriptor), bandName) as BandDescriptor;
			bandDescriptor.Initialize(this, band);

			bool fplReport = DesignerHelper.IsFplReport(Component);
			if (fplReport || DesignerHelper.IsDashboardReport(Component))
			{
				bandDescriptor.ShadowProperties.Remove("PageBreakAtStart");
				bandDescriptor.ShadowProperties.Remove("PageBreakAtEnd");
				if (fplReport)
				{
					bandDescriptor.ShadowProperties.Remove("BreakLocation");
					bandDescriptor.ShadowProperties.Remove("NewPage");
				}
			}

			_bands[index].BandDescriptor = bandDescriptor;
		}

		/// <summary>
		/// Returns null when bands have not been built yet or the band is not currently in the
		/// list, where the looked-up index is negative.
		/// </summary>
		internal BandDescriptor GetBandDescriptor(Band band)
		{
			if (_bands == null)
				return null;

			int bandIndex = GetBandIndex(band);
			if (bandIndex < 0 || bandIndex >= _bands.Length)
				return null;

			return _bands[bandIndex].BandDescriptor;
		}

		/// <summary>
		/// `_ignoreSizeChanged` is held while the header, detail and footer are created, so the
		/// resulting size notifications cannot trigger a sync against a half-built band set.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			try
			{
				_ignoreSizeChanged = true;

				// With a non-zero width, the current height is split 25/50/25. For example, 2000
				// twips yields a 500-twip header, a 1000-twip detail band and a 500-twip footer,
				// each in the height's original unit.
				if (ComponentWidth != DesignerCultureService.ZeroLength)
				{
					_bandedListComponent.CreateHeader(PageReportModel.Length.FromTwips(ComponentHeight.ToTwips() * .25f, ComponentHeight.OriginalUnit));
					_bandedListComponent.CreateDetail(PageReportModel.Length.FromTwips(ComponentHeight.ToTwips() * .50f, ComponentHeight.OriginalUnit));
					_bandedListComponent.CreateFooter(PageReportModel.Length.FromTwips(ComponentHeight.ToTwips() * .25f, ComponentHeight.OriginalUnit));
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

			// Runs after the flag is cleared, once the model holds all three bands.
			CreateBands();
		}

		private Band GetBand(int bandPos) => GetBands().ElementAtOrDefault(bandPos);

		/// <summary>
		/// Yields bands in nesting order. With groups G1 and G2 the sequence is Header, G1.Header,
		/// G2.Header, Detail, G2.Footer, G1.Footer, Footer. Missing bands are skipped, so positions
		/// shift.
		/// </summary>
		internal IEnumerable<Band> GetBands()
        {
			if(_bandedListComponent.Header!=null)
				yield return _bandedListComponent.Header;

			if (_bandedListComponent.Groups != null)
			{
				foreach (Group group in _bandedListComponent.Groups)
				{
					if (group.Header != null)
						yield return group.Header;
				}
			}
			
			if (_bandedListComponent.Detail != null)
				yield return _bandedListComponent.Detail;
			
			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group group = _bandedListComponent.Groups[i];
					if (group.Footer != null)
						yield return group.Footer;
				}
			}
			
			if (_bandedListComponent.Footer != null)
				yield return _bandedListComponent.Footer;
        }

		/// <summary>
		/// The index is the band's position in the GetBands sequence, which is also its slot in
		/// `_bands`. Callers treat negative or out-of-range values as not found.
		/// </summary>
		private int GetBandIndex(Band band) => CollectionHelper.IndexOf(GetBands(), band);

		/// <summary>
		/// Returns 0 both for the first band and for a band that is unknown or not yet built.
		/// </summary>
		internal int GetBandVerticalOffset(Band band)
		{
			if (this._bands != null)
			{
				int index = GetBandIndex(band);
				if (index >= 0 && index < _bands.Length)
				{
					return _bands[index].VerticalOffset;
				}
			}
			return 0;
		}

		private int GetBandHeight(Band band)
		{
			if (this._bands != null)
			{
				int index = GetBandIndex(band);
				if (index >= 0 && index < _bands.Length)
				{
					// The stored height is a model length; it is converted to display units here.
					return this.ConversionService.ToDisplayHeight(_bands[index].Height);
				}
			}
			return 0;
		}

		/// <summary>
		/// When cascadeToBands is true, the reference height is the sum of descriptor heights,
		/// falling back to ReportItem.Height when that sum is zero. When false, ReportItem.Height
		/// is used directly.
		/// </summary>
		private void UpdateBandedList(bool cascadeToBands)
		{
			if (_ignoreSizeChanged)
				return;

			_ignoreSizeChanged = true;
			try
			{
				if (_bands == null || _bands.Length != GetNumberOfBands())
					CreateBands();

				PageReportModel.Length zero = DesignerCultureService.ZeroLength;
				PageReportModel.Length totalBandDescriptorHeight = zero;
				if (cascadeToBands)
				{
					totalBandDescriptorHeight = GetTotalBandDescriptorHeight();
				}
				if (totalBandDescriptorHeight == zero)
				{
					totalBandDescriptorHeight = ReportItem.Height;
				}

				// Band heights are recomputed only if the reference height, shown in display
				// units, differs from the designer's current pixel height.
				if (ConversionService.ToDisplayHeight(totalBandDescriptorHeight) != base.Height)
				{
					PageReportModel.Length[] lengthArray = GetProportionalBandHeights(base.Height, cascadeToBands);
					for (int i = 0; i < lengthArray.Length; i++)
					{
						_bands[i].Height = lengthArray[i];
					}
					CalculateVerticalOffsets();
				}

				// Band heights are written back to the model when not cascading, or when the
				// control glyph's behavior refuses movement.
				if (!cascadeToBands || ((ControlGlyph != null) && (ControlGlyph.Behavior != null) && (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))))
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
		/// Each band is computed by passing the item's current model height, the new display height
		/// and the band's own height to CalculateHeight. Fill order follows GetBands, so the array
		/// lines up with `_bands`.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.Length[] GetProportionalBandHeights(int itemNewHeight, bool isResizingBands)
		{
			var heights = new PageReportModel.Length[GetNumberOfBands()];
			int index = 0;
			if (_bandedListComponent.Header != null)
				heights[index++] = ConversionService.CalculateHeight(ReportItem.Height, itemNewHeight, _bandedListComponent.Header.Height, isResizingBands);
			if (_bandedListComponent.Groups != null)
			{
				foreach (Group group in _bandedListComponent.Groups)
				{
					if (group.Header != null)
						heights[index++] = ConversionService.CalculateHeight(ReportItem.Height, itemNewHeight, group.Header.Height, isResizingBands);
				}
			}
			if (_bandedListComponent.Detail != null)
				heights[index++] = ConversionService.CalculateHeight(ReportItem.Height, itemNewHeight, _bandedListComponent.Detail.Height, isResizingBands);

			if (_bandedListComponent.Groups != null)
			{
				for (int i = _bandedListComponent.Groups.Count - 1; i >= 0; i--)
				{
					Group group = _bandedListComponent.Groups[i];
					if (group.Footer != null)
						heights[index++] = ConversionService.CalculateHeight(ReportItem.Height, itemNewHeight, group.Footer.Height, isResizingBands);
				}
			}
			if (_bandedListComponent.Footer != null)
				heights[index] = ConversionService.CalculateHeight(ReportItem.Height, itemNewHeight, _bandedListComponent.Footer.Height, isResizingBands);
			return heights;
		}

		/// <summary>
		/// Called on designer size changes to redistribute the designer's height across the bands,
		/// then write the results back and repaint.
		/// </summary>
		private void SynchronizeBandsWithBandedListDesigner(bool synchronizeBandDescriptorHeights)
		{
			if (_ignoreSizeChanged)
				return;

			_ignoreSizeChanged = true;

			try
			{
				if (_bands == null || _bands.Length != GetNumberOfBands())
					CreateBands();

				PageReportModel.Length totalBandDescriptorHeight = GetTotalBandDescriptorHeight();

				// If the model height already matches the designer height, band heights are
				// rescaled from the descriptor total to ReportItem.Height. Otherwise, if the
				// descriptor total differs from the designer height, they are rescaled to the
				// pixel height. When neither holds, heights are left as they are.
				if ((ConversionService.ToDisplayHeight(ReportItem.Height) == base.Height) && synchronizeBandDescriptorHeights)
				{
					for (int i = 0; i < _bands.Length; i++)
						_bands[i].Height = ConversionService.CalculateHeight(totalBandDescriptorHeight, ReportItem.Height, _bands[i].BandDescriptor.Band.Height, true);
				}
				else if ((!(ConversionService.ToDisplayHeight(totalBandDescriptorHeight) == base.Height)) && synchronizeBandDescriptorHeights)
				{
					for (int i = 0; i < _bands.Length; i++)
						_bands[i].Height = ConversionService.CalculateHeight(totalBandDescriptorHeight, base.Height, _bands[i].BandDescriptor.Band.Height, true);
				}

				// Offsets are recomputed from the new heights before ApplyBandHeights pushes them
				// to the model.
				CalculateVerticalOffsets();
				ApplyBandHeights();
			}
			finally
            {
				_ignoreSizeChanged = false;
			}

			// The repaint happens outside the guarded block, so painting cannot observe the flag
			// still set.
			this.Refresh();
			BehaviorService.Invalidate();
		}

		private PageReportModel.Length GetTotalBandDescriptorHeight()
		{
			var totalBandDescriptorHeight = DesignerCultureService.ZeroLength;
			foreach (BandInfo band in _bands)
			{
				totalBandDescriptorHeight += band.BandDescriptor.Height;
			}
			return totalBandDescriptorHeight;
		}

		/// <summary>
		/// This is the reverse of the previous method: the designer takes on the summed band
		/// height. updateComponent pushes the change into the custom report item, and updateBounds
		/// also resizes through SetBounds.
		/// </summary>
		internal void SynchronizeBandedListWithBands(bool updateComponent, bool updateBounds)
		{
			if (_ignoreSizeChanged)
				return;

			_ignoreSizeChanged = true;
			PageReportModel.Length prevHeightLength = ComponentHeight;
			int prevHeight = base.Height;
			// Bands shorter than their glyph's minimal size, compared in display units, are raised
			// to that minimum before heights are summed.
			foreach (BandGlyph glyph in ContainerGlyphs)
			{
				if (ConversionService.ToDisplayHeight(glyph.Band.Height) < ConversionService.ToDisplayHeight(glyph.MinimalSize.Height))
					glyph.Band.SetHeight(glyph.MinimalSize.Height);
			}
			try
			{
				if (_bands == null || _bands.Length != GetNumberOfBands())
					CreateBands();

				CalculateBandHeights();
				CalculateVerticalOffsets();

				PageReportModel.Length bandReportItemHeight = GetTotalBandDescriptorHeight();
				int bandedListDesignerHeight = ConversionService.ToDisplayHeight(bandReportItemHeight);

				if (bandedListDesignerHeight != base.Height)
				{
					base.Height = bandedListDesignerHeight;
					if (updateBounds)
						SetBounds(ComponentLocation, new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(ComponentWidth, bandReportItemHeight));
				}

				if (updateComponent)
					this.BandedListComponent.UpdateCustomReportItemAndNotify();
			}
			finally
			{
				_ignoreSizeChanged = false;
			}

			// If the glyph may not move, the height captured before the sync is restored on both
			// the designer and the model.
			if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
			{
				base.Height = prevHeight;
				ReportItem.Height = prevHeightLength;
			}

			this.Refresh();
			BehaviorService.Invalidate();
		}

		/// <summary>
		/// Order matters here: the base designer must be initialized before the site name and
		/// component are read, and events are attached last, once the adorners and glyphs they may
		/// touch exist.
		/// </summary>
		public override void Initialize(System.ComponentModel.IComponent component)
        {
			base.Initialize(component);

			base.AccessibleName = component.Site.Name;
			_bandedListComponent = new BandedListComponent(component as PageReportModel.CustomReportItem);
			var parameterDesigner = new BandedListDatasetParametersDesigner(_bandedListComponent);
			this.GrabProperties(parameterDesigner);
			this.ActionLists.Add(new BandedListActionList(this));
			EnsureGlyphsInitialized();
			_bandedListAdorner = new Behavior.Adorner(BehaviorService);
			_bandedListAdorner.Glyphs.Add(new SelectionGlyph(this));
			_bandAdorners = new Behavior.Adorner(BehaviorService);
			_bandAdorners.Glyphs.Add(new BandSelectedTitleGlyph(this));
			CreateNonSelectedBandTitles();
			_fixedSizeGlyph = new FixedSizeGlyph(BehaviorService, this, FixedSizeGlyphBehavior.AdjustWidthAndHeight);
			AttachEvents();
		}

		/// <summary>
		/// The adorner is inserted at position 0 of the adorner list and only when absent, so
		/// repeated calls neither duplicate it nor repaint needlessly.
		/// </summary>
		private void AddBandedListAdorner()
		{
			if (!BehaviorService.Adorners.Contains(this._bandedListAdorner))
			{
				BehaviorService.Adorners.Insert(0, this._bandedListAdorner);
				InvalidateBands();
			}
		}

		/// <summary>
		/// updateBandEditor lets callers skip the repaint, for example when several adorners are
		/// removed in a row.
		/// </summary>
		private void RemoveBandedListAdorner(bool updateBandEditor)
		{
			if (BehaviorService.Adorners.Contains(this._bandedListAdorner))
			{
				BehaviorService.Adorners.Remove(this._bandedListAdorner);

				if (updateBandEditor)
				{
					InvalidateBands();
				}
			}
		}

		private void AddBandAdorners()
		{
			if (!BehaviorService.Adorners.Contains(_bandAdorners))
			{
				BehaviorService.Adorners.Insert(0, _bandAdorners);
				InvalidateBands();
			}
		}

		private void RemoveBandAdorners(bool updateBandEditor)
		{
			if (BehaviorService.Adorners.Contains(_bandAdorners))
			{
				BehaviorService.Adorners.Remove(_bandAdorners);
				if (updateBandEditor)
					InvalidateBands();
			}
		}

		/// <summary>
		/// Skipped while an undo is in progress. The repaint rectangle is the control bounds,
		/// extended upward by the title height so the band title above the control is included,
		/// then inflated by the selection frame size.
		/// </summary>
		private void InvalidateBands()
		{
			if (UndoService.UndoInProgress)
				return;

			var r = ControlGlyph.Bounds;
			int height = ConversionService.ToDisplayHeight(BandSelectedTitleGlyph.TitleHeightLength);
			r.Y -= height; r.Height += height;
			r.Inflate(ControlBodyGlyph.ThinSelectionFrameSize);
			BehaviorService.Invalidate(r);
			BehaviorService.Update();
		}

		/// <summary>
		/// Inside a grid the item is forced to its cell size before the bands are redistributed
		/// over the new height.
		/// </summary>
		protected override void OnSizeChanged(EventArgs args)
		{
			base.OnSizeChanged(args);

			if (IsParentGrid)
			{
				PageReportModel.Length cellWidth, cellHeight;
				GetParentCellSize(out cellWidth, out cellHeight);
				ReportItem.Width = cellWidth;
				ReportItem.Height = cellHeight;
				SynchronizeWithComponent();
			}
			SynchronizeBandsWithBandedListDesigner(true);
		}

		/// <summary>
		/// Registers the default width and height as this designer's preferred component size, when
		/// the culture service is available.
		/// </summary>
		static BandedListDesigner()
		{
			var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (cultureService != null)
				cultureService.AddPreferableComponentSize(typeof(BandedListDesigner), new DesignSize(cultureService.BandedListDefaultWidth, cultureService.BandedListDefaultHeight));
		}

		/// <summary>
		/// Computes the smallest rectangle enclosing every container glyph's minimal bounds,
		/// shifted by each glyph's offset within the designer. A band too short for its content is
		/// grown first, and the list is then resynced.
		/// </summary>
		public override void ValidateBounds()
		{
			PageReportModel.Length boundsLeft = new PageReportModel.Length();
			PageReportModel.Length boundsRight = new PageReportModel.Length();
			PageReportModel.Length boundsTop = new PageReportModel.Length();
			PageReportModel.Length boundsBottom = new PageReportModel.Length();

			foreach (ContainerGlyph containerGlyph in ContainerGlyphs)
			{
				containerGlyph.Container.GetMinimalBounds(out var newOffset, out var minimalSize);
				if (containerGlyph is BandGlyph bandGlyph && bandGlyph.Band.Height < newOffset.Top + minimalSize.Height)
				{
					var bandDescriptor = GetBandDescriptor(bandGlyph.Band);
					bandDescriptor?.SetHeight(newOffset.Top + minimalSize.Height);
					SynchronizeBandedListWithBands(true, true);
				}
				var glyphOffset = GetGlyphOffset(containerGlyph);
				newOffset = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint(
					newOffset.Left + ConversionService.XToRoundedDesignLength(glyphOffset.X, newOffset.Left.OriginalUnit),
					newOffset.Top + ConversionService.YToRoundedDesignLength(glyphOffset.Y, newOffset.Top.OriginalUnit));

				// The bounds start undefined, so the first glyph seeds all four edges and later
				// glyphs only widen them.
				if (boundsLeft.IsUndefined || (boundsLeft > newOffset.Left))
					boundsLeft = newOffset.Left;
				if (boundsTop.IsUndefined || (boundsTop > newOffset.Top))
					boundsTop = newOffset.Top;

				if (boundsRight.IsUndefined || (newOffset.Left + minimalSize.Width > boundsRight))
					boundsRight = newOffset.Left + minimalSize.Width;
				if (boundsBottom.IsUndefined || (newOffset.Top + minimalSize.Height > boundsBottom))
					boundsBottom = newOffset.Top + minimalSize.Height;
			}

			var newComponentLocation = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint(boundsLeft, boundsTop);
			// Widths and heights are rebuilt in twips so the result carries the original unit of
			// the left and top edges.
			var newComponentSize = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(
				PageReportModel.Length.FromTwips((boundsRight - boundsLeft).ToTwips(), boundsLeft.OriginalUnit),
				PageReportModel.Length.FromTwips((boundsBottom - boundsTop).ToTwips(), boundsTop.OriginalUnit));
			SetBounds(newComponentLocation, newComponentSize);
		}

		/// <summary>
		/// Size only grows: each dimension takes the larger of the current and requested value. For
		/// example, a current 3in x 2in with a request of 2in x 4in gives 3in x 4in. The size
		/// property is written only when something actually grew.
		/// </summary>
		public override void SetBounds(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint newLocation, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize newSize)
		{
			var newComponentHeight = ComponentHeight < newSize.Height ? newSize.Height : ComponentHeight;
			var newComponentWidth = ComponentWidth < newSize.Width ? newSize.Width : ComponentWidth;
			var componentSize = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(newComponentWidth, newComponentHeight);
			if (ComponentHeight < newSize.Height || ComponentWidth < newSize.Width)
			{
				SetShadowProperty("ComponentSize", componentSize);
			}
			// The resulting size is also passed to the parent composite designer, found from the
			// model parent or, failing that, from this item's designer's Parent.
			if ((ReportItem as PageReportModel.ReportItem).Parent != null)
			{
				var parent = GetDesignerHost().GetDesigner((ReportItem as GrapeCity.ActiveReports.PageReportModel.ReportItem).Parent) as IReportItemCompositeDesigner;
				if (parent == null)
				{
					var item = GetDesignerHost().GetDesigner(ReportItem) as ReportComponentDesigner;
					if (item != null)
						parent = item.Parent as IReportItemCompositeDesigner;
				}
				parent?.SetBounds(new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint(ReportItem.Left, ReportItem.Top), componentSize);
			}
		}
	}
}
