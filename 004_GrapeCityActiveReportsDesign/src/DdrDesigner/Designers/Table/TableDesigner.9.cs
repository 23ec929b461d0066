using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Linq;

using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Commands;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Serialization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using ReportDom = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using Tools = GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
#if !RIVERPARK
using GrapeCity.ActiveReports.Design.DdrDesigner.Serialization.Extension;
using LocalizedCategory = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.LocalizedCategory;
#endif
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CommandSets;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.UIAdorners;
using GrapeCity.ActiveReports.Design.DdrDesigner.Serialization.ReportDesign;
using IGridAdapter = GrapeCity.ActiveReports.Design.Win.Internal.IGridDesigner;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table
{
    [ToolboxItem(false)]
    public sealed partial class TableDesigner : ReportItemDesigner, IReportItemCompositeDesigner, IGridAdapter, IComponentUpdateProvider, IFixedSizeDesigner,IWizardProvider
    {        
        #region Public properties
        public override Styles[] StyleProperties
        {
            get { return StylesArray; }
        }
        public CompositionCapabilities CanAccept(Point point, object data)
        {
            if ((bool)CanAccept(data))
                return new CompositionCapabilities(gridUI.CanAccept(point, data));
            else
                return new CompositionCapabilities(false);
        }
        #endregion

        #region Public methods
        public void ValidateBounds()
        { }
        public void SetBounds(Tools.DesignPoint location, Tools.DesignSize size)
        { }

        public void NotifyChildBoundsUpdate(ReportItem childItem, Tools.DesignPoint location, Tools.DesignSize size)
        {
            SetBounds(location, size);
        }

        public bool TransferItems(ReportItemCollection reportItems, Point offset, bool move)
        {
            return false;
        }

        public Point GetDesignerPosition(ReportItem item, out Point containerOffset)
        {
            containerOffset = Point.Empty;
            return Point.Empty;
        }
        public Point GetComponentPosition(ReportItem item, out Point containerOffset)
        {
            containerOffset = Point.Empty;
            return Point.Empty;
        }
        public void RePositionInContainer(ReportItem item, bool updateLocation, bool updateSize)
        {
        }

        /// <summary>
        /// Replace old report item with new one
        /// </summary>
        /// <param name="oldInstance">Old report item</param>
        /// <param name="newInstance">New report item</param>
        public void ReplaceItem(ReportItem oldInstance, ReportItem newInstance)
        {
            if (oldInstance == null)
                return;
            GridCell cell = gridUI.GetIemCell(oldInstance);

            if (cell == null)
                return;

            ((IGridAdapter)this).AssignReportItemToCell(newInstance, cell);
            gridUI.Reset(false);
        }
        #endregion

        #region Properties
        [ShadowProperty("PropertyRepeatFooterOnNewPage", "PropertyRepeatFooterOnNewPageDescription"), Category("Layout")]
        internal bool RepeatFooterOnNewPage
        {
            get { return ReportItem.Footer != null && ReportItem.Footer.RepeatOnNewPage; }
            set { ReportItem.Footer.RepeatOnNewPage = value; }
        }

        [ShadowProperty("PropertyRepeatHeaderOnNewPage", "PropertyRepeatHeaderOnNewPageDescription"), Category("Layout")]
        internal bool RepeatHeaderOnNewPage
        {
            get { return ReportItem.Header != null && ReportItem.Header.RepeatOnNewPage; }
            set { ReportItem.Header.RepeatOnNewPage = value; }
        }

        [ShadowProperty("PropertyNewSection", "PropertyNewSectionDescription")]
        [LocalizedCategory("Layout")]
        internal bool NewSection
        {
            get { return ReportItem.NewSection; }
            set { ReportItem.NewSection = value; }
        }

        [ShadowProperty("PropertyPreventOrphanedFooter", "PropertyPreventOrphanedFooterDescription")]
        [LocalizedCategory("Layout")]
        internal bool PreventOrphanedFooter
        {
            get { return ReportItem.PreventOrphanedFooter; }
            set { ReportItem.PreventOrphanedFooter = value; }
        }

        [ShadowProperty("PropertyPreventOrphanedHeader", "PropertyPreventOrphanedHeaderDescription")]
        [LocalizedCategory("Layout")]
        internal bool PreventOrphanedHeader
        {
            get { return ReportItem.PreventOrphanedHeader; }
            set { ReportItem.PreventOrphanedHeader = value; }
        }

        [ShadowProperty("PropertyRepeatBlankRows", "PropertyRepeatBlankRowsTableDescription")]
        [LocalizedCategory("Layout")]
        [FplOnly]
        RepeatBlankRows RepeatBlankRows
        {
            get { return ReportItem.RepeatBlankRows; }
            set { ReportItem.RepeatBlankRows = value; }
        }

        [ShadowProperty("PropertySize", "PropertySizeDescription", true)]
        [LocalizedCategory("Layout")]
        [DisplayName("Size")]
        [RefreshProperties(RefreshProperties.All)]
        protected override Tools.DesignSize ComponentSize
        {
            get
            {
                return base.ComponentSize;
            }
            set
            {
                value = RestrictToMinMaxSize(value);
                var oldSize = UpdateFixedSize(new Tools.DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight),
                    value);
                if (!UndoService.UndoInProgress)
                {
                    SetShadowProperty("FixedSize", oldSize);
                }
                else
                {
                    FixedSize = oldSize;
                }
                base.ComponentSize = value;
            }
        }

        [ShadowProperty("PropertyFixedSize", "PropertyFixedSizeDescription")]
        [LocalizedCategory("Layout")]
        [FplOnly]
        Tools.DesignSize FixedSize
        {
            get { return GetComponentFixedSize(ReportItem.FixedWidth, ReportItem.FixedHeight); }
            set
            {
                value = RestrictFixedSize(value);
                ReportItem.FixedWidth = value.Width;
                ReportItem.FixedHeight = value.Height;
            }
        }

        [ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription"), Category("Data")]
        [FplOnly]
        string OverflowName
        {
            get { return ReportItem.OverflowName; }
            set { ReportItem.OverflowName = value;}
        }
        #endregion
    }
}
