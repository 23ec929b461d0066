/*
 * Keeps a banded list's design-time view in step with its bands: header, group headers, detail,
 * group footers and footer, each wrapped in a host-created BandDescriptor stored in _bands.
 * GetBands, CreateBands and GetProportionalBandHeights all walk the bands in one fixed order, so
 * an index from GetBandIndex addresses the matching _bands entry. Height changes flow both ways:
 * the Synchronize methods either rescale band heights to the designer's height or resize the
 * designer to the bands' total. The _ignoreSizeChanged flag is raised during these updates so the
 * size changes they cause do not re-enter the same logic. Child moves and minimal-bounds checks
 * can grow a band or the list, then pass the new bounds up to the parent designer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.Interfaces;
using GrapeCity.ActiveReports.Design.DdrDesigner.Exceptions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.CodeDom;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.SelectionSnap;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.TypeDescriptorService;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportExplorer.Common;
using GrapeCity.ActiveReports.Design.ReportExplorer;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyBar;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Utility;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	[Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA")]
    [ToolboxItem(false)]
    [DesignerIdentity("BandedList")]
    [ToolboxBitmap(typeof(Resources.Toolbox.ToolboxResources), "bandedList.bmp")]
	public sealed partial class BandedListDesigner : CompositeReportItemDesignerBase, IValidateable, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider
	{
        /// <summary>
        /// Assumes ActiveBand is set; true only when its band is the detail band, not a header or
        /// footer.
        /// </summary>
        internal bool IsDetailBandActive()
        {
            return ActiveBand.Band is DetailBand;
        }

        /// <summary>
        /// Compares by reference with the glyph currently marked active.
        /// </summary>
        private bool IsActiveBand(BandGlyph glyph)
        {
            return glyph == _activeBandGlyph;
        }

        private bool IsGroupBand(BandGlyph glyph)
        {
            return FindGroup(glyph) != null;
        }

        /// <summary>
        /// Linear scan of the groups; a glyph whose band is either a group's header or its footer
        /// maps to that group. Returns null for a null glyph, for the list's own header, footer and
        /// detail, and for a band no group owns.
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

        /// <summary>
        /// Removes every descriptor from the designer host, then clears _bands so later checks see
        /// no bands. If no host is available the descriptors are left alone, but _bands is still
        /// cleared.
        /// </summary>
        private void DestroyBands()
        {
            if (_bands != null)
            {
                IDesignerHost host = GetDesignerHost();
                if (host != null)
                {
                    foreach (BandInfo bri in _bands)
                    {
                        host.DestroyComponent(bri.BandDescriptor);
                    }
                }
                _bands = null;
            }
        }

        /// <summary>
        /// Order matters: the descriptors are destroyed first, so the sync call below sees _bands
        /// as null and builds them again; the children are synchronized only after the new bands
        /// exist.
        /// </summary>
        private void RebuildDesigner()
        {
            //Destroy Bands and rebuild them
            DestroyBands();
            SynchronizeBandedListWithBands(false, false);
            EnsureChildrenSynchronized(ReportItem);
        }

        /// <summary>
        /// Enumerates GetBands each time, so the count follows the component's current header,
        /// group, detail and footer state.
        /// </summary>
        private int GetNumberOfBands()
        {
            return GetBands().Count();
        }

        /// <summary>
        /// Rebuilds the descriptors from scratch, filling _bands in the same order as GetBands so
        /// index i matches GetBandIndex. For example, with a header, groups G1 and G2 that each
        /// have a header and footer, a detail and a footer, the slots are Header 0, G1.Header 1,
        /// G2.Header 2, Detail 3, G2.Footer 4, G1.Footer 5, Footer 6.
        /// </summary>
        private void CreateBands()
        {
            if (_bands != null)
            {
                DestroyBands();
            }
            // Glyphs and shadow proxies are created before the descriptors; heights, offsets and
            // child locations are worked out only after every slot is filled.
            CreateContainerGlyphs();
            _bands = new BandInfo[GetNumberOfBands()];
            int i = 0;
            IDesignerHost host = GetDesignerHost();
            AddShadowProxies(Component);
            
            if (_bandedListComponent.Header != null)
            {
                CreateBandDescriptor(host, _bandedListComponent.Header.Name, i, _bandedListComponent.Header);
                ++i;
            }

            if (_bandedListComponent.Groups != null)
            {
                foreach (Group grp in _bandedListComponent.Groups)
                {
                    if (grp.Header != null)
                    {
                        CreateBandDescriptor(host, grp.Header.Name, i, grp.Header);
                        ++i;
                    }
                }
            }

            if (_bandedListComponent.Detail != null)
            {
                CreateBandDescriptor(host, _bandedListComponent.Detail.Name, i, _bandedListComponent.Detail);
                ++i;
            }

            // Group footers go innermost first (last group down to the first), so each footer
            // closes its own header in reverse nesting order.
            if (_bandedListComponent.Groups != null)
            {
                for (int j = _bandedListComponent.Groups.Count - 1; j >= 0; j--)
                {
                    Group grp = _bandedListComponent.Groups[j];
                    if (grp.Footer != null)
                    {
                        CreateBandDescriptor(host, grp.Footer.Name, i, grp.Footer);
                        ++i;
                    }
                }
            }

            // Last slot, so the index is not advanced after it.
            if (_bandedListComponent.Footer != null)
            {
                CreateBandDescriptor(host, _bandedListComponent.Footer.Name, i, _bandedListComponent.Footer);
            }

            

            // Heights first, then offsets, since each band's vertical offset depends on the
            // heights of the bands above it.
            CalculateBandHeights();

            CalculateVerticalOffsets();

            UpdateChildDesignerLocations();
		}

            /// <summary>
            /// Creates the descriptor through the designer host under the band's name and binds it
            /// to this designer and the band. For FPL and dashboard reports the page-break shadow
            /// properties are removed so they cannot be edited; FPL reports also lose BreakLocation
            /// and NewPage.
            /// </summary>
            private void CreateBandDescriptor(IDesignerHost host, string bandName, int index, Band band)
        {
            BandDescriptor bd = host.CreateComponent(typeof(BandDescriptor), bandName) as BandDescriptor;
            bd.Initialize(this, band);
            var fplReport = DesignerUtilities.IsFplReport(Component);
            if (fplReport || DesignerUtilities.IsDashboardReport(Component))
            {
                bd.ShadowProperties.Remove("PageBreakAtStart");
                bd.ShadowProperties.Remove("PageBreakAtEnd");
                if (fplReport)
                {
                    bd.ShadowProperties.Remove("BreakLocation");
                    bd.ShadowProperties.Remove("NewPage");
                }
            }

            _bands[index].BandDescriptor = bd;            
        }

        /// <summary>
        /// Returns null when no descriptors exist yet or when the band is not found (negative
        /// index) or lies past the stored array, which can happen if the band set changed since
        /// CreateBands.
        /// </summary>
        internal BandDescriptor GetBandDescriptor(Band band)
        {
            if (_bands == null)
            {
                return null;
            }
            int bandIndex = GetBandIndex(band);
            if (bandIndex < 0 || bandIndex >= _bands.Length)
            {
                return null;
            }
            return _bands[bandIndex].BandDescriptor;
        }

        /// <summary>
        /// Creates the default header, detail and footer. With a non-zero width, the current height
        /// is split 25/50/25; for example, a height of 2880 twips gives a 720-twip header, a
        /// 1440-twip detail and a 720-twip footer, all kept in the height's original unit.
        /// Otherwise the component's own default band sizes are used.
        /// </summary>
        public override void InitializeComponentDefaults()
        {
            try
            {
                // Raised so the size notifications caused by creating bands and updating the item
                // do not start a resync while the bands are half built.
                _ignoreSizeChanged = true;
                if (ComponentWidth != DesignerCultureService.ZeroLength)
                {
                    _bandedListComponent.CreateHeader(Length.FromTwips(ComponentHeight.ToTwips() * 0.25f, ComponentHeight.OriginalUnit));
                    _bandedListComponent.CreateDetail(Length.FromTwips(ComponentHeight.ToTwips() * 0.5f, ComponentHeight.OriginalUnit));
                    _bandedListComponent.CreateFooter(Length.FromTwips(ComponentHeight.ToTwips() * 0.25f, ComponentHeight.OriginalUnit));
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
            // Runs after the flag is reset, so the descriptors are built from the finished band
            // set.
            CreateBands();
        }

        /// <summary>
        /// Out-of-range indexes give null rather than throwing.
        /// </summary>
        private Band GetBand(int index)
        {
            return GetBands().ElementAtOrDefault(index);
        }

        /// <summary>
        /// Lazy iterator that defines the canonical band order used for every index into _bands:
        /// header, group headers from the first group on, detail, group footers from the last group
        /// back, footer. Missing bands are skipped, so indexes move when a band is added or
        /// removed.
        /// </summary>
        internal IEnumerable<Band> GetBands()
        {
            if (_bandedListComponent.Header != null)
            {
                yield return _bandedListComponent.Header;
            }

            if (_bandedListComponent.Groups != null)
            {
                foreach (Group grp in _bandedListComponent.Groups)
                {
                    if (grp.Header != null)
                    {
                        yield return grp.Header;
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
                    Group grp = _bandedListComponent.Groups[i];
                    if (grp.Footer != null)
                    {
                        yield return grp.Footer;
                    }
                }
            }

            if (_bandedListComponent.Footer != null)
            {
                yield return _bandedListComponent.Footer;
            }
        }

        /// <summary>
        /// Re-enumerates the bands on every call, so it costs a walk of the whole band list.
        /// </summary>
        private int GetBandIndex(Band band)
        {
            return GetBands().IndexOf(band);
        }

        /// <summary>
        /// Offset in the same units _bands stores; 0 is returned both for the first band and for a
        /// band that is not found.
        /// </summary>
        internal int GetBandVerticalOffset(Band band)
        {
            if (_bands != null)
            {
                int index = GetBandIndex(band);
                if (index >= 0 && index < _bands.Length)
                {
                    return _bands[index].VerticalOffset;
                }
            }
            return 0;
        }

        /// <summary>
        /// Converts the stored design height to display units; returns 0 when bands are missing or
        /// the band is unknown.
        /// </summary>
        private int GetBandHeight(Band band)
        {
            if (_bands != null)
            {
                int index = GetBandIndex(band);
                if (index >= 0 && index < _bands.Length)
                {
                    return ConversionService.ToDisplayHeight(_bands[index].Height);
                }
            }
            return 0;
        }

        /// <summary>
        /// Fits the band heights to the designer's current display height. The target model height
        /// is the descriptors' total when synchronizeBands is set; a zero result (or
        /// synchronizeBands off) falls back to the item's own height. Bands are rescaled only when
        /// that target, shown on screen, differs from Height.
        /// </summary>
        private void UpdateBandedList(bool synchronizeBands)
        {
            if (!_ignoreSizeChanged)
            {
                // The flag is saved and restored rather than just cleared, so nested callers keep
                // their own state.
                bool oldIgnoreSizeChanged = _ignoreSizeChanged;
                _ignoreSizeChanged = true;
                try
                {
                    // A change in the number of bands (a group or band added or removed) makes the
                    // old index mapping invalid, so the descriptors are rebuilt.
                    if (_bands == null || _bands.Length != GetNumberOfBands())
                    {
                        CreateBands();
                    }
                    Length totalBandHeight = DesignerCultureService.ZeroLength;
                    Length newComponentHeight = totalBandHeight;

                    if (synchronizeBands)
                    {
                        newComponentHeight = GetTotalBandDescriptorHeight();
                    }

                    if (newComponentHeight == totalBandHeight)
                    {
                        newComponentHeight = ReportItem.Height;
                    }

                    if (ConversionService.ToDisplayHeight((newComponentHeight)) != Height)
                    {
                        // New heights come back in canonical band order and are copied slot by
                        // slot into _bands; offsets are then recomputed from them.
                        Length[] newHeights = GetProportionalBandHeights(Height, synchronizeBands);

                        for (int i = 0; i < newHeights.Length; ++i)
                        {
                            _bands[i].Height = newHeights[i];
                        }

                        CalculateVerticalOffsets();
                    }
                    // Heights are written back to the bands when no band sync was asked for, or
                    // when the control glyph's behavior refuses a move.
                    if (!synchronizeBands || (ControlGlyph != null && ControlGlyph.Behavior != null && !ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph)))
                    {
                        ApplyBandHeights();
                        CalculateVerticalOffsets();
                    }
                }
                finally
                {
                    _ignoreSizeChanged = oldIgnoreSizeChanged;
                }
            }
        }

        /// <summary>
        /// Builds one height per band in canonical order by passing the item's model height, the
        /// target display height and the band's own height to ConversionService.CalculateHeight;
        /// cutOut is forwarded unchanged. The array length comes from GetNumberOfBands, so it lines
        /// up with _bands when the counts match.
        /// </summary>
        private Length[] GetProportionalBandHeights(int displayHeight, bool cutOut)
        {
            Length[] heights = new Length[GetNumberOfBands()];
            int i = 0;
            if (_bandedListComponent.Header != null)
            {
                heights[i++] = ConversionService.CalculateHeight(ReportItem.Height, displayHeight, _bandedListComponent.Header.Height, cutOut);
            }

            if (_bandedListComponent.Groups != null)
            {
                foreach (Group grp in _bandedListComponent.Groups)
                {
                    if (grp.Header != null)
                    {
                        heights[i++] = ConversionService.CalculateHeight(ReportItem.Height, displayHeight, grp.Header.Height, cutOut); ;
                    }
                }
            }

            if (_bandedListComponent.Detail != null)
            {
                heights[i++] = ConversionService.CalculateHeight(ReportItem.Height, displayHeight, _bandedListComponent.Detail.Height, cutOut); ;
            }

            if (_bandedListComponent.Groups != null)
            {
                for (int j = _bandedListComponent.Groups.Count - 1; j >= 0; j--)
                {
                    Group grp = _bandedListComponent.Groups[j];
                    if (grp.Footer != null)
                    {
                        heights[i++] = ConversionService.CalculateHeight(ReportItem.Height, displayHeight, grp.Footer.Height, cutOut);
                    }
                }
            }

            if (_bandedListComponent.Footer != null)
            {
                heights[i] = ConversionService.CalculateHeight(ReportItem.Height, displayHeight, _bandedListComponent.Footer.Height, cutOut);
            }

            return heights;
        }

        /// <summary>
        /// Rescales band heights after the designer itself was resized. If the item's height
        /// already matches the display height, each band is scaled from the descriptors' total to
        /// the item's height; otherwise, if that total differs from the display height, each band
        /// is scaled to the display height. With synchronizeBandedList false no rescale happens,
        /// but offsets and heights are still applied.
        /// </summary>
        private void SynchronizeBandsWithBandedListDesigner(bool synchronizeBandedList)
        {
            if (!_ignoreSizeChanged)
            {
                bool oldIgnoreSizeChanged = _ignoreSizeChanged;
                _ignoreSizeChanged = true;
                try
                {
                    if (_bands == null || _bands.Length != GetNumberOfBands())
                    {
                        CreateBands();
                    }
                    Length totalBandHeight = GetTotalBandDescriptorHeight();

                    if (ConversionService.ToDisplayHeight(ReportItem.Height) == Height && synchronizeBandedList)
                    {
                        for (int i = 0; i < _bands.Length; ++i)
                        {
                            _bands[i].Height = ConversionService.CalculateHeight(totalBandHeight, ReportItem.Height, _bands[i].BandDescriptor.Band.Height, true);
                        }
                    }
                    else if (ConversionService.ToDisplayHeight(totalBandHeight) != Height && synchronizeBandedList)
                    {
                        for (int i = 0; i < _bands.Length; ++i)
                        {
                            _bands[i].Height = ConversionService.CalculateHeight(totalBandHeight, Height, _bands[i].BandDescriptor.Band.Height, true);
                        }
                    }

                    CalculateVerticalOffsets();

                    ApplyBandHeights();
                }
                finally
                {
                    _ignoreSizeChanged = oldIgnoreSizeChanged;
                }

                // Repaint runs after the flag is restored, outside the try block.
                Refresh();
                BehaviorService.Invalidate();
            }
        }

        /// <summary>
        /// Needs _bands to be non-null; sums descriptor heights starting from the zero length.
        /// </summary>
        private Length GetTotalBandDescriptorHeight()
        {
            Length height = DesignerCultureService.ZeroLength;
            foreach (BandInfo bri in _bands)
            {
                height += bri.BandDescriptor.Height;
            }
            return height;
        }

        /// <summary>
        /// Opposite direction to SynchronizeBandsWithBandedListDesigner: the list takes its height
        /// from the bands. Each band is first raised to its glyph's minimal height, descriptors are
        /// rebuilt if the band count changed, and the designer's Height is set to the bands' total
        /// in display units. synchronizeBands also writes that size through SetBounds, and
        /// synchronizeComponent pushes the change to the custom report item.
        /// </summary>
        internal void SynchronizeBandedListWithBands(bool synchronizeComponent, bool synchronizeBands)
        {
            if (!_ignoreSizeChanged)
            {
                bool oldIgnoreSizeChanged = _ignoreSizeChanged;
                _ignoreSizeChanged = true;
                Length oldComponentHeight = ComponentHeight;
                int oldDisplayHeight = Height;
                // Bands are compared in display units, so a band only a fraction of a pixel below
                // its minimum is not enlarged.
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

                    Length totalBandHeight = GetTotalBandDescriptorHeight();
                    
                    int displayHeight = ConversionService.ToDisplayHeight(totalBandHeight);
                    
                    if (displayHeight != Height)
                    {
                        Height = displayHeight;
                        if (synchronizeBands)
                        {
                            SetBounds(ComponentLocation,
                                new DesignSize(ComponentWidth, totalBandHeight));
                        }
                    }
                    
                    if (synchronizeComponent)
                    {
                        BandedListComponent.UpdateCustomReportItemAndNotify();
                    }
                }
                finally
                {
                    _ignoreSizeChanged = oldIgnoreSizeChanged;
                }
                // If the control glyph's behavior does not allow a move, the display and model
                // heights go back to what they were before this call, even though band heights may
                // have changed.
                if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
                {
                    Height = oldDisplayHeight;
                    ReportItem.Height = oldComponentHeight;
                }

                Refresh();
                BehaviorService.Invalidate();
            }
        }

        /// <summary>
        /// Setup order matters: the base designer is initialized first, then the custom report item
        /// is wrapped in BandedListComponent, which later members read through
        /// _bandedListComponent. Events are attached last so no handler runs before the adorners
        /// and glyphs exist.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            AccessibleName = component.Site.Name;
			_bandedListComponent = new BandedListComponent(component as CustomReportItem);
			var datasetParametersDesigners = new BandedListDatasetParametersDesigner(_bandedListComponent);
			// Pulls the dataset-parameter properties from a helper designer into this one's
			// property set.
			GrabProperties(datasetParametersDesigners);
	        ActionLists.Add(new BandedListActionList(this));

			EnsureGlyphsInitialized();

			// Two separate adorners: one carries the whole-list selection glyph, the other the
			// band title glyphs, so each can be shown or hidden on its own.
			_bandedListAdorner = new Adorner(BehaviorService);

            _bandedListAdorner.Glyphs.Add(new SelectionGlyph(this));

            _bandAdorners = new Adorner(BehaviorService);
            _bandAdorners.Glyphs.Add(new BandSelectedTitleGlyph(this));
            CreateNonSelectedBandTitles();

            _fixedSizeGlyph = new FixedSizeGlyph(BehaviorService, this, FixedSizeGlyphBehavior.AdjustWidthAndHeight);
			AttachEvents();
		}
        
        /// <summary>
        /// The Contains check keeps the adorner from being added twice; inserting at index 0 puts
        /// it first in the service's adorner list.
        /// </summary>
        private void AddBandedListAdorner()
		{
            if (!BehaviorService.Adorners.Contains(_bandedListAdorner))
            {
                BehaviorService.Adorners.Insert(0, _bandedListAdorner);
                InvalidateBands();
            }
		}

		/// <summary>
		/// invalidate lets callers skip the repaint when they are about to repaint anyway.
		/// </summary>
		private void RemoveBandedListAdorner(bool invalidate)
		{
            if (BehaviorService.Adorners.Contains(_bandedListAdorner))
            {
                BehaviorService.Adorners.Remove(_bandedListAdorner);
                if (invalidate)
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

        private void RemoveBandAdorners(bool invalidate)
        {
            if (BehaviorService.Adorners.Contains(_bandAdorners))
            {
                BehaviorService.Adorners.Remove(_bandAdorners);
                if (invalidate)
                {
                    InvalidateBands();
                }
            }
        }

        /// <summary>
        /// Skipped during undo. The repaint area is the control's bounds stretched upward by the
        /// band title height, so the title drawn above the list is included, then widened by the
        /// thin selection frame. Update forces the paint to happen at once instead of waiting for
        /// the next message.
        /// </summary>
        private void InvalidateBands()
        {
            if (UndoService.UndoInProgress) return;
            Rectangle rect = ControlGlyph.Bounds;
            int offset = ConversionService.ToDisplayHeight(BandSelectedTitleGlyph.TitleHeightLength);
            rect.Y -= offset;
            rect.Height += offset;
            rect.Inflate(ControlBodyGlyph.ThinSelectionFrameSize);
            BehaviorService.Invalidate(rect);
            BehaviorService.Update();
        }

        /// <summary>
        /// Inside a grid the list always takes its parent cell's size, and the model item is
        /// updated before the bands are rescaled to the new designer height.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (IsParentGrid)
            {
                Length newWidth, newHeight;
                GetParentCellSize(out newWidth, out newHeight);
                ReportItem.Width = newWidth;
                ReportItem.Height = newHeight;
                SynchronizeWithComponent();
            }
            SynchronizeBandsWithBandedListDesigner(true);
        }

        /// <summary>
        /// Registers the default banded-list width and height as the preferred size for this
        /// designer type, once per type; nothing is registered if the culture service is not
        /// available.
        /// </summary>
        static BandedListDesigner()
        {
            DesignerCultureService designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (designerCultureService != null)
            {
                designerCultureService.AddPreferableComponentSize(typeof(BandedListDesigner),
                                         new DesignSize(designerCultureService.BandedListDefaultWidth,
                                                        designerCultureService.BandedListDefaultHeight));
            }
        }

        #region IValidateable Members
        /// <summary>
        /// Works out the union of the minimal bounds of every container's content. When a band is
        /// shorter than its content's bottom edge (top plus height), the band's descriptor is grown
        /// to that edge and the list is resynced first. Each container's bounds are shifted by its
        /// glyph offset into the list's coordinates before taking the minimum left/top and maximum
        /// right/bottom.
        /// </summary>
        public override void ValidateBounds()
        {
            Point offset;
            // A default Length counts as undefined, so the first glyph sets all four edges and
            // later glyphs only widen them.
            Length left = new Length();
            Length right = new Length();
            Length top = new Length();
            Length bottom = new Length();
            DesignPoint containerLocation;
            DesignSize containerSize;
            DesignPoint newLocation;
            DesignSize newSize;
            foreach (ContainerGlyph glyph in ContainerGlyphs)
            {
                glyph.Container.GetMinimalBounds(out containerLocation, out containerSize);
                if (glyph is BandGlyph && ((BandGlyph)glyph).Band.Height < (containerLocation.Top + containerSize.Height))
                {
                    BandDescriptor band = GetBandDescriptor(((BandGlyph)glyph).Band);
                    if (band != null)
                    {
                        band.SetHeight(containerLocation.Top + containerSize.Height);
                    }
                    SynchronizeBandedListWithBands(true, true);
                }
                offset = GetGlyphOffset(glyph);
                containerLocation = new DesignPoint(
                        containerLocation.Left + ConversionService.XToRoundedDesignLength(offset.X, containerLocation.Left.OriginalUnit),
                        containerLocation.Top + ConversionService.YToRoundedDesignLength(offset.Y, containerLocation.Top.OriginalUnit));
                if (left.IsUndefined || left > containerLocation.Left)
                {
                    left = containerLocation.Left;
                }
                if (top.IsUndefined || top > containerLocation.Top)
                {
                    top = containerLocation.Top;
                }
                if (right.IsUndefined || containerLocation.Left + containerSize.Width > right)
                {
                    right = containerLocation.Left + containerSize.Width;
                }
                if (bottom.IsUndefined || containerLocation.Top + containerSize.Height > bottom)
                {
                    bottom = containerLocation.Top + containerSize.Height;
                }
            }
            newLocation = new DesignPoint(left, top);
            // Width and height are rebuilt in twips and given the original unit of left and top.
            newSize = new DesignSize(Length.FromTwips((right - left).ToTwips(), left.OriginalUnit),
                Length.FromTwips((bottom - top).ToTwips(), top.OriginalUnit));
            SetBounds(newLocation, newSize);
        }
        #endregion

        /// <summary>
        /// Only grows the item: each dimension keeps the larger of the current and requested value,
        /// and the shadow property is written only if one of them grew. The parent receives the
        /// item's own Left and Top, and the parent designer is looked up first from the item's
        /// parent, then from this designer's Parent.
        /// </summary>
        public override void SetBounds(DesignPoint location, DesignSize size)
        {
            Length height = ComponentHeight < size.Height ? size.Height : ComponentHeight;
            Length width = ComponentWidth < size.Width ? size.Width : ComponentWidth;
            var newComponentSize = new DesignSize(width, height);

            if (ComponentHeight < size.Height || ComponentWidth < size.Width)
            {
                SetShadowProperty("ComponentSize", newComponentSize);
            }

            if (ReportItem.Parent != null)
            {
                IReportItemCompositeDesigner parent = GetDesignerHost().GetDesigner(ReportItem.Parent) as IReportItemCompositeDesigner;
                if (parent == null)
                {
                    var designer = GetDesignerHost().GetDesigner(ReportItem) as ReportComponentDesigner;
                    if (designer != null)
                    {
                        parent = designer.Parent as IReportItemCompositeDesigner;
                    }
                }
                if (parent != null)
                {
                    parent.SetBounds(new DesignPoint(ReportItem.Left, ReportItem.Top), newComponentSize);
                }
            }
        }

        /// <summary>
        /// Called when a child item moves or resizes. The child's location is turned into
        /// band-local coordinates by subtracting the band glyph's offset; its right and bottom
        /// edges (negative sizes count as zero) are snapped to the grid, and the width or band
        /// height grows to fit. For example, a child at top 0.5in with height 0.3in needs 0.8in, so
        /// a 0.6in band grows to 0.8in before grid snapping.
        /// </summary>
        public override void NotifyChildBoundsUpdate(ReportItem childItem, DesignPoint location, DesignSize size)
        {
            foreach (var containerGlyph in ContainerGlyphs)
            {
                var bandGlyph = containerGlyph as BandGlyph;

                if (bandGlyph != null && bandGlyph.Band.ReportItems.Contains(childItem))
                {
                    var offset = GetGlyphOffset(containerGlyph);
                    location = new DesignPoint(
                       location.Left - ConversionService.XToRoundedDesignLength(offset.X, location.Left.OriginalUnit),
                       location.Top - ConversionService.YToRoundedDesignLength(offset.Y, location.Top.OriginalUnit)
                    );
                    // The container designer is looked up before any size change so the parent can
                    // be told about this list's new bounds afterward.
                    var containerDesigner = (this.Component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost)
                        .GetDesigner(Component.Parent) as IReportItemCompositeDesigner;
                            
                    var needUpdateParent = false;
                    
                    Length newHeight = location.Top + Length.FromTwips(Math.Max(0, size.Height.ToTwips()), size.Height.OriginalUnit);
					Length newWidth = location.Left + Length.FromTwips(Math.Max(0, size.Width.ToTwips()), size.Width.OriginalUnit);

					newHeight = ConversionService.ToGridSize(new DesignSize(default(Length), newHeight)).Height;
					newWidth = ConversionService.ToGridSize(new DesignSize(newWidth, default(Length))).Width;

					if (ComponentWidth < newWidth)
                    {
                        ComponentSize = new DesignSize(newWidth, ComponentHeight);
                        needUpdateParent = true;
                    }
                    if (bandGlyph.Band.Height < newHeight)
                    {
                        // The descriptor and the band model are both set, so the next resync reads
                        // the new height from either source.
                        GetBandDescriptor(((BandGlyph)containerGlyph).Band).SetHeight(newHeight);
                        // To synchronize height property
                        bandGlyph.Band.SetHeight(newHeight);
                        SynchronizeBandedListWithBands(false, true);
                        needUpdateParent = true;
                    }
                    // The parent gets this designer's current display bounds converted back to
                    // design units with grid spacing, using the child's location and size units.
                    if (needUpdateParent && containerDesigner !=null)
                    {
                        containerDesigner.NotifyChildBoundsUpdate(
                            ReportItem,
                            ConversionService.DisplayPointToDesignPointWithGridSpacing(
                                Bounds.Location, location.Left.OriginalUnit),
                            ConversionService.DisplaySizeToDesignSizeWithGridSpacing(
                                Bounds.Size, size.Width.OriginalUnit));
                    }
                    // A child belongs to one band only, so the search ends at the first band that
                    // holds it.
                    break;
                }
			}
        }
    }
}
