/*
 * Decides whether dragged data can be dropped onto a table, swaps the report item held by a grid
 * cell, and exposes table layout and data settings as shadow properties that read and write the
 * underlying ReportItem. Drop checks run in two stages: CanAccept(data) classifies the payload,
 * then CanAccept(point, data) asks gridUI whether that spot takes it. Setting ComponentSize also
 * recomputes FixedSize so both stay consistent. The composite-designer and component-update
 * members return false or empty points and change nothing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.List;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.GridUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.DesignerVerbs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Desktop.UI.Controls.DesignSurface;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    [ToolboxItem(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IDesigner, IDisposable, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner, IWizardProvider, ILocalizationResources
    {
        #region drop behaviors

        /// <summary>
        /// Checks run in a fixed order. A null payload or one containing a content placeholder is
        /// rejected first, then direct report items, types and candidates are tested. A
        /// DataObjectNavigator is handled last, by its category.
        /// </summary>
        public CompositionCapabilities CanAccept(object data)
        {
            // check for placeholders
            if (data == null || DesignerHelper.DataContainsContentPlaceHolder(GetDesignerHost(), data))
                return new CompositionCapabilities(false);

            // An existing item is judged by its runtime type, so it goes through the same
            // CanAccept(Type) overload as a type dragged from the toolbox.
            if (data is ReportItem)
                return new CompositionCapabilities(CanAccept(data.GetType()));

            if (data is Type)
                return new CompositionCapabilities(CanAccept(data as Type));

            if (data is ComponentCandidate)
                return new CompositionCapabilities(CanAccept(data as ComponentCandidate));

            var dataObject = data as DataObjectNavigator;
            if (dataObject != null)
            {
                // A library item carries its ComponentCandidate in SerializedData, so it is tested
                // like a directly dropped candidate.
                if (dataObject.ObjectCategory == DataObjectNavigator.Category.ReportsLibraryReportItem)
                {
                    ComponentCandidate libData = (ComponentCandidate)dataObject.SerializedData;
                    return new CompositionCapabilities(CanAccept(libData));
                }
                else if (dataObject.ObjectCategory == DataObjectNavigator.Category.ReportData)
                {
                    // Report data such as fields is accepted here without further checks; whether
                    // the drop spot fits is decided later by the point overload.
                    return new CompositionCapabilities(true);
                }
                else if (dataObject.ObjectCategory == DataObjectNavigator.Category.ReportItem)
                {
                    return new CompositionCapabilities(CanAccept(dataObject.ObjectType));
                }
                else
                {
                    // Any other category is tried as a glyph collection from dragging items
                    // already on the surface.
                    var glyphs = dataObject.GetObject() as GlyphCollection;
                    if (glyphs != null)
                    {
                        // Only a single glyph with a component is considered; dragging two
                        // selected items, for example, returns false.
                        if (glyphs.Count > 1 || glyphs[0] == null || glyphs[0].Component == null)
                            return new CompositionCapabilities(false);
                        return new CompositionCapabilities(CanAccept(glyphs[0].Component.GetType()));
                    }
                }
            }
            // Anything not matched above, including a navigator whose object is not a
            // GlyphCollection, is refused.
            return new CompositionCapabilities(false);
        }

        public CompositionCapabilities CanAccept(Point point, object data)
        {
            // The cheap payload check runs first, and gridUI is asked about the position only when
            // it passes. The bool cast uses CompositionCapabilities' conversion.
            if ((bool)CanAccept(data))
            {
                return new CompositionCapabilities(gridUI.CanAccept(point, data));
            }
            return new CompositionCapabilities(false);
        }

        #endregion drop behaviors

        #region IComponentUpdateProvider members

        public void ValidateBounds()
        {
        }

        public void SetBounds(DesignPoint newLocation, DesignSize newSize)
        {
        }

        public void NotifyChildBoundsUpdate(ReportItem item, DesignPoint newLocation, DesignSize newSize)
        {
            // Passes the child's new bounds to SetBounds. SetBounds has an empty body in this
            // class, so a child bounds update leaves the table's bounds as they are.
            this.SetBounds(newLocation, newSize);
        }

        #endregion IComponentUpdateProvider members

        #region IReportItemCompositeDesigner members

        /// <summary>
        /// Returns false for every collection and offset, and moves no items.
        /// </summary>
        public bool TransferItems(ReportItemCollection items, Point offset, bool sourceChange)
        {
            return false;
        }

        public Point GetDesignerPosition(ReportItem item, out Point actualComponentPosition)
        {
            // Both the out value and the return value are Point.Empty for every item.
            // GetComponentPosition behaves the same way.
            actualComponentPosition = Point.Empty;
            return Point.Empty;
        }

        public Point GetComponentPosition(ReportItem item, out Point actualComponentPosition)
        {
            actualComponentPosition = Point.Empty;
            return Point.Empty;
        }

        public void RePositionInContainer(ReportItem item, bool forceLocation, bool forceSize)
        {
        }

        #endregion IReportItemCompositeDesigner members

        #region IGridAdapter members

        /// <summary>
        /// Finds the cell that holds targetItem through gridUI. A null target, or an item that is
        /// in no cell, ends the call without changes. Otherwise the new item is assigned to that
        /// cell and gridUI is reset.
        /// </summary>
        public void ReplaceItem(ReportItem targetItem, ReportItem newItem)
        {
            if (targetItem == null)
            {
                return;
            }

            var cell = gridUI.GetItemCell(targetItem);

            if (cell == null)
            {
                return;
            }
            ((IGridAdapter)this).AssignReportItemToCell(newItem, cell);
            gridUI.Reset(false);
        }

        #endregion IGridAdapter members

        #region Properties

        public override Styles[] StyleProperties
        {
            // Returns this class's StylesArray instead of the base designer's list.
            get { return StylesArray; }
        }

        #region Category Layout

        [ShadowProperty("PropertyRepeatFooterOnNewPage", "PropertyRepeatFooterOnNewPageDescription")]
        [Category("Layout")]
        internal bool RepeatFooterOnNewPage
        {
            // Reads false when the table has no footer.
            get { return ReportItem.Footer != null ? ReportItem.Footer.RepeatOnNewPage : false; }
            set { ReportItem.Footer.RepeatOnNewPage = value; }
        }

        [ShadowProperty("PropertyRepeatHeaderOnNewPage", "PropertyRepeatHeaderOnNewPageDescription")]
        [Category("Layout")]
        internal bool RepeatHeaderOnNewPage
        {
            // Reads false when the table has no header.
            get { return ReportItem.Header != null ? ReportItem.Header.RepeatOnNewPage : false; }
            set { ReportItem.Header.RepeatOnNewPage = value; }
        }

        [ShadowProperty("PropertyNewSection", "PropertyNewSectionDescription")]
        [LocalizedCategory("Layout")]
        internal new bool NewSection
        {
            get { return this.ReportItem.NewSection; }
            set { this.ReportItem.NewSection = value; }
        }

        [ShadowProperty("PropertyPreventOrphanedFooter", "PropertyPreventOrphanedFooterDescription")]
        [LocalizedCategory("Layout")]
        internal new bool PreventOrphanedFooter
        {
            get { return this.ReportItem.PreventOrphanedFooter; }
            set { this.ReportItem.PreventOrphanedFooter = value; }
        }

        [ShadowProperty("PropertyPreventOrphanedHeader", "PropertyPreventOrphanedHeaderDescription")]
        [LocalizedCategory("Layout")]
        internal new bool PreventOrphanedHeader
        {
            get { return this.ReportItem.PreventOrphanedHeader; }
            set { this.ReportItem.PreventOrphanedHeader = value; }
        }

        /// <summary>
        /// Hides the base member with new and passes the value straight through to
        /// ReportItem.RepeatBlankRows.
        /// </summary>
        [ShadowProperty("PropertyRepeatBlankRows", "PropertyRepeatBlankRowsTableDescription")]
        [FplOnly]
        [LocalizedCategory("Layout")]
        private new RepeatBlankRows RepeatBlankRows
        {
            get { return this.ReportItem.RepeatBlankRows; }
            set { this.ReportItem.RepeatBlankRows = value; }
        }

        #region Size

        [ShadowProperty("PropertySize", "PropertySizeDescription", true)]
        [LocalizedCategory("Layout")]
        [DisplayName("Size")]
        [RefreshProperties(RefreshProperties.All)]
        protected override DesignSize ComponentSize
        {
            
            get { return base.ComponentSize; }
            // The steps run in order. The new size is first clamped to the min/max limits. A fixed
            // size consistent with it is then derived from the current FixedWidth/FixedHeight.
            // Outside an undo, that fixed size goes through SetShadowProperty like a normal
            // property edit; during an undo it is assigned to FixedSize directly. The base size is
            // set last.
            set
            {
                value = RestrictToMinMaxSize(value);
                // validate fixedSize
                var @fixed = UpdateFixedSize(new DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight), value);
                if (!UndoService.UndoInProgress)
                    SetShadowProperty(nameof(FixedSize), @fixed);
                else
                    FixedSize = @fixed;
                base.ComponentSize = value;
            }
        }

        #region Fixed Size

        [ShadowProperty("PropertyFixedSize", "PropertyFixedSizeDescription")]
        [LocalizedCategory("Layout")]
        [FplOnly]
        private DesignSize FixedSize
        {
            get
            {
                // Built from ReportItem.FixedWidth and FixedHeight by GetComponentFixedSize.
                return GetComponentFixedSize(ReportItem.FixedWidth, ReportItem.FixedHeight);
            }
            set
            {
                // The value is restricted first, so the width and height stored on the ReportItem
                // are always the restricted ones.
                value = RestrictFixedSize(value);
                ReportItem.FixedWidth = value.Width;
                ReportItem.FixedHeight = value.Height;
            }
        }

        #endregion Fixed Size

        #endregion Size

        #endregion Category Layout

        #region Category Data

        [ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
        [Category("Data")]
        [FplOnly]
        private string OverflowName
        {
            // Passes through to ReportItem.OverflowName with no checks.
            get { return this.ReportItem.OverflowName; }
            set { this.ReportItem.OverflowName = value; }
        }

        #endregion Category Data

        #endregion Properties
    }
}
