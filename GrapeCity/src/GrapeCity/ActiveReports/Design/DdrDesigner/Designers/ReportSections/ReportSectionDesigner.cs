/*
 * Designs one section of a page report. It exposes the section's name, margins, page size and
 * paper orientation as shadow properties, and it offers context commands for page headers and
 * footers and for inserting, duplicating and deleting sections. Initialize must run first: it
 * builds the shadow properties, copies extra properties from a nested ItemDesignerBase, and then
 * finds the root ReportDefinitionDesigner and the master content service that the commands depend
 * on. PageSize and PaperOrientation share a flag, so that changing the orientation swaps the page
 * dimensions exactly once. Undefined margins and page dimensions are shown with culture defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;
using ReportSectionPage = GrapeCity.ActiveReports.PageReportModel.ReportSectionPage;
using Size = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections
{
    using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
    using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
    [ToolboxItem(false)]
    public sealed class ReportSectionDesigner : ReportComponentDesigner
    {
        /// <summary>
        /// Supplies the defaults used when margins or page dimensions are undefined, and the
        /// initial heights of new headers and footers.
        /// </summary>
        private readonly DesignerCultureService _cultureService;
        /// <summary>
        /// Stays null when there is no host or the root's designer is not a
        /// ReportDefinitionDesigner; Initialize then returns before the action list and master
        /// content service are set up.
        /// </summary>
        private ReportDefinitionDesigner _rootDesigner;
        private IMasterContentService _masterContentService;

        /// <summary>
        /// Holds the paper size name, because PageSizeInternal rebuilds the size from the stored
        /// width and height and would otherwise lose a custom name.
        /// </summary>
        internal string DesignPaperSizeName = string.Empty;
        /// <summary>
        /// Set only by the PaperOrientation setter and cleared on every PageSize set, so the
        /// rotation that PageSize applies for landscape is skipped when orientation itself
        /// triggered the change.
        /// </summary>
        private bool _setPageSizeFromOrientation;

        public ReportSectionDesigner()
        {
            _cultureService = GlobalServices.Instance.GetService(
                typeof(DesignerCultureService)) as DesignerCultureService;
        }

        /// <summary>
        /// Shadow properties must exist before AddShadowProxies adds to and removes from them.
        /// Without a site, the naming and command setup is skipped.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            InitializeShadowProperties();
            AddShadowProxies(component);

            if (Component.Site == null)
                return;

            Component.Name = Component.Site.Name;

            // A section with no DataElementName takes its name, for example "ReportSection1".
            if (string.IsNullOrEmpty(Component.DataElementName))
                Component.DataElementName = Component.Name;

            _rootDesigner = null;
            var host = GetDesignerHost();
            if (null != host)
                _rootDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
            if (null == _rootDesigner) return;

            _masterContentService = GetService(typeof(IMasterContentService)) as IMasterContentService;

            ActionLists.Add(new ReportSectionActionList(this, _rootDesigner));
        }

        /// <summary>
        /// Pulls Label, DataElementName, DataElementOutput and Hidden from the nested designer.
        /// Dashboard reports lose the Margins, PageSize and PaperOrientation entries.
        /// </summary>
        private void AddShadowProxies(IComponent component)
        {
            GrabProperties(new ReportSectionInternalDesigner(component as ReportSection));

            if(component.IsDashboardReport())
            {
                ShadowProperties.Remove("Margins");
                ShadowProperties.Remove("PageSize");
                ShadowProperties.Remove("PaperOrientation");
            }
        }

        #region Section Properties

        /// <summary>
        ///     A report section has no top of its own (this model holds only its width): zero
        /// </summary>
        public override Length ComponentTop
        {
            get { return default(Length); }
        }

        /// <summary>
        ///     A report section has no left of its own: zero
        /// </summary>
        public override Length ComponentLeft
        {
            get { return default(Length); }
        }

        /// <summary>
        ///     Expose Width property of ReportSection to PropertyGrid
        /// </summary>
        public override Length ComponentWidth
        {
            get { return Component.Width; }
        }

        /// <summary>
        ///     A report section has no height of its own: zero
        /// </summary>
        public override Length ComponentHeight
        {
            get { return default(Length); }
        }

        [ShadowPropertyAttribute("PropertySize", "PropertySizeDescription")]
        [Category("Layout")]
        [DisplayName("Size")]
        private DesignSize ComponentSize
        {
            // The width comes from the section, and the height is always zero.
            get { return new DesignSize(ComponentWidth, ComponentHeight); }
        }

        #endregion

        public ReportSection Component
        {
            get { return base.Component as ReportSection; }
        }

        [ShadowPropertyAttribute("PropertyName", "PropertyNameDescription")]
        [Category("Design")]
        [DisplayName("Name")]
        [ParenthesizePropertyName(true)]
        internal protected string ComponentName
        {
            get
            {
                // Without a site the name shows as empty.
                if (Component.Site == null)
                    return String.Empty;

                return Component.Site.Name;
            }
            // Validates the name through the naming service when one exists and then as a CLR
            // identifier. A name reported as taken is still accepted when it differs from the old
            // one only by case, for example "Section1" to "SECTION1". An identical name skips the
            // site rename, but the section is still renamed, reselected and the tab pages are
            // refreshed.
            set
            {
                if (Component == null || Component.Site == null || GetDesignerHost() == null)
                    return;

                var namingService = Component.Site.GetService(typeof(INameCreationService))
                    as INameCreationService;

                if (namingService != null)
                    namingService.ValidateName(value);

                if (!value.IsValidCLRIdentifier())
                {
                    throw new ArgumentException(string.Format(CommonResources.ErrorInvalidReportItemName, value));
                }

                var oldName = Component.Site.Name;

                if (string.Compare(oldName, value, false, CultureInfo.InvariantCulture) != 0)
                {
                    if (ReportDesignHelpers.NameExists(namingService, Component.Site.Container, value, Component)
                        && string.Compare(oldName, value, true, CultureInfo.InvariantCulture) != 0)
                    {
                        throw new ArgumentException(string.Format(CommonResources.ErrorDuplicateName, value));
                    }

                    Component.Site.Name = value;

                    // hack name in Site for VS to get a consistent view
                    if (Component.Site.Name != value)
                    {
                        ReportDesignHelpers.HackSiteName(Component.Site, value);

                        // and throw notification about that
                        NotificationService.OnComponentRename(Component, oldName, value);
                    }
                }

                Component.Name = value;

                // make sure that the newly renamed section is selected, since renaming may kill the selection
                SelectionService.SetSelectedComponents(new[] {Component}, SelectionTypes.Replace);

                _rootDesigner.ReportDesigner.TabPagesService.Update();
            }
        }

        [ShadowPropertyAttribute("PropertyMargins", "PropertyReportSectionMarginsDescription")]
        [LocalizedCategory("Layout")]
        [TypeConverter(typeof(DesignMarginsConverter))]
        internal DesignMargins Margins
        {
            // Each undefined side is shown with the culture default, so a page with only
            // LeftMargin set shows defaults for the other three.
            get
            {
                var left = Component.Page.LeftMargin;
                if (left.IsUndefined)
                    left = _cultureService.MarginDefault;
                var right = Component.Page.RightMargin;
                if (right.IsUndefined)
                    right = _cultureService.MarginDefault;
                var top = Component.Page.TopMargin;
                if (top.IsUndefined)
                    top = _cultureService.MarginDefault;
                var bottom = Component.Page.BottomMargin;
                if (bottom.IsUndefined)
                    bottom = _cultureService.MarginDefault;

                return new DesignMargins(left, right, top, bottom);
            }
            // Writes all four sides, so any displayed defaults become stored values once the
            // property is set.
            set
            {
                Component.Page.LeftMargin = value.Left;
                Component.Page.RightMargin = value.Right;
                Component.Page.TopMargin = value.Top;
                Component.Page.BottomMargin = value.Bottom;
            }
        }

        [ShadowPropertyAttribute("PropertyPageSize", "PropertyReportSectionPageSizeDescription")]
        [LocalizedCategory("Layout")]
        [TypeConverter(typeof(PageSizeTypeConverter))]
        public PageDesignSize PageSize
        {
            get
            {
                // Reading the size also updates the PaperOrientation entry: it becomes read-only
                // while the height is zero.
                DetermineReadOnlyForPaperOrientation(PageSizeInternal.Height);
                return PageSizeInternal;
            }
            // Runs inside a ComponentUpdate for the section. In landscape, a taller-than-wide size
            // is rotated unless the orientation setter sent it, so picking 8.5x11in while in
            // landscape stores 11x8.5in. A zero width throws before either dimension is written.
            set
            {
                using (new ComponentUpdate(Component))
                {
                    // We need to store the name since converting it into DesignSize 
                    // would clear the custom name of the page size
                    DesignPaperSizeName = value.Name;

                    // We need to flip page
                    if (!_setPageSizeFromOrientation
                        && PaperOrientation == PaperOrientation.Landscape
                        && value.Height > value.Width)
                    {
                        value = value.Rotate();
                    }

                    _setPageSizeFromOrientation = false;

                    Component.Page.PageWidth = value.Width.IsZero
                        ? throw new ArgumentException(CommonResources.Invalid_Grid_Value_Exception)
                        : value.Width;

                    Component.Page.PageHeight = value.Height;
                }
            }
        }

        /// <summary>
        /// Do not allow to set PaperOrientation when Height is Zero
        /// </summary>
        /// <param name="height">PageSize Height</param>
        private void DetermineReadOnlyForPaperOrientation(Length height)
        {
            (this.ShadowProperties["PaperOrientation"] as ShadowProperty)?.SetReadonly(height.IsZero);
        }

        [ShadowPropertyAttribute("PropertyPaperOrientation", "PropertyPaperOrientationDescription")]
        [LocalizedCategory("Layout")]
        [DefaultValue(PaperOrientation.Portrait)]
        [NotifyParentProperty(true)]
        public PaperOrientation PaperOrientation
        {
            // Comes straight from the page model, unlike PageSize, which substitutes defaults.
            get { return Component.Page.PaperOrientation; }
            set
            {
                // Setting the same orientation does nothing, so the page is not flipped twice.
                if (PaperOrientation == value)
                    return;

                using (new ComponentUpdate(Component))
                {
                    // The flag stops the PageSize setter from adding its own landscape rotation,
                    // so an orientation change always swaps width and height once; 8.5x11in
                    // becomes 11x8.5in.
                    _setPageSizeFromOrientation = true;
                    Component.Page.PaperOrientation = value;
                    PageSize = PageSize.Rotate(); // flip the page
                }
            }
        }

        /// <summary>
        /// Substitutes culture defaults for an undefined width or height and attaches the
        /// remembered paper size name.
        /// </summary>
        internal PageDesignSize PageSizeInternal
        {
            get
            {
                var width = Component.Page.PageWidth;
                if (width.IsUndefined)
                    width = _cultureService.PageDefaultWidth;
                var height = Component.Page.PageHeight;
                if (height.IsUndefined)
                    height = _cultureService.PageDefaultHeight;

                return new PageDesignSize(DesignPaperSizeName, width, height);
            }
        }

        /// <summary>
        /// Toggles the page header. A missing header is created through the host, with the default
        /// height and printing on the first and last pages. An existing header has its designer
        /// removed from the default adorner and is replaced by null. Nothing changes when there is
        /// no host or creation fails.
        /// </summary>
        internal void FlipHeader()
        {
            PageHeaderFooter header = null;
            var host = GetDesignerHost();
            if (host == null)
            {
                return;
            }

            LayoutChangeType headerChange;
            if (Component.Page.PageHeader == null)
            {
                headerChange = LayoutChangeType.SectionAdd;
                header = host.CreateComponent(typeof(PageHeaderFooter))
                    as PageHeaderFooter;
                if (header == null)
                {
                    return;
                }

                header.Height = _cultureService.PageHeaderDefaultHeight;
                header.PrintOnFirstPage = true;
                header.PrintOnLastPage = true;
            }
            else
            {
                headerChange = LayoutChangeType.SectionDelete;
                var headerDesigner = host.GetDesigner(Component.Page.PageHeader) as HeaderFooterDesigner;
                if (BehaviorService != null && headerDesigner != null)
                {
                    BehaviorService.RemoveFromDefaultAdorner(headerDesigner);
                }
            }

            // The assignment is wrapped in a ComponentUpdate on the page, scoped to its PageHeader
            // property.
            using (new ComponentUpdate(Component.Page, TypeDescriptor.GetProperties(typeof(ReportSectionPage))["PageHeader"]))
            {
                Component.Page.PageHeader = header;
            }

            //Raise LayoutChanged event to update page shadow
            RaiseLayoutChanged(headerChange);
        }

        /// <summary>
        /// Same toggle as FlipHeader, applied to the page footer with the footer default height.
        /// </summary>
        internal void FlipFooter()
        {
            PageHeaderFooter footer = null;
            var host = GetDesignerHost();
            if (host == null)
            {
                return;
            }

            LayoutChangeType footerChange;
            if (Component.Page.PageFooter == null)
            {
                footerChange = LayoutChangeType.SectionAdd;
                footer = host.CreateComponent(typeof(PageHeaderFooter))
                    as PageHeaderFooter;
                if (footer == null)
                {
                    return;
                }

                footer.Height = _cultureService.PageFooterDefaultHeight;
                footer.PrintOnFirstPage = true;
                footer.PrintOnLastPage = true;
            }
            else
            {
                footerChange = LayoutChangeType.SectionDelete;
                var footerDesigner = host.GetDesigner(Component.Page.PageFooter) as HeaderFooterDesigner;
                if (BehaviorService != null && footerDesigner != null)
                {
                    BehaviorService.RemoveFromDefaultAdorner(footerDesigner);
                }
            }

            using (new ComponentUpdate(Component.Page, TypeDescriptor.GetProperties(typeof(ReportSectionPage))["PageFooter"]))
            {
                Component.Page.PageFooter = footer;
            }

            //Raise LayoutChanged event to update page shadow
            RaiseLayoutChanged(footerChange);
        }

        #region SubClasses
        #region InternalSectionDesigner

        /// <summary>
        /// Exposes section properties on a separate object whose properties the outer designer
        /// grabs. Hidden is a wrapper property because the value lives on the section's nested
        /// Visibility object. A null section throws.
        /// </summary>
        internal sealed class ReportSectionInternalDesigner : ItemDesignerBase
        {
            private readonly ReportSection _reportSection;

            public ReportSectionInternalDesigner(ReportSection reportSection)
            {
                if (reportSection == null)
                {
                    throw new ArgumentNullException("reportSection");
                }

                _reportSection = reportSection;
                Site = reportSection.Site;
                AddProperty(reportSection, x => x.Label, Categories.General);
                AddProperty(reportSection, x => x.DataElementName,
                    Categories.Data,
                    new DescriptionAttribute(CommonResources.PropertyDataElementNameDescription),
                    new DisplayNameAttribute(CommonResources.PropertyDataElementName));
                AddProperty(reportSection, x => x.DataElementOutput,
                    Categories.Data,
                    new DefaultValueAttribute(DataElementOutput.Auto),
                    new DescriptionAttribute(CommonResources.PropertyDataElementOutputDescription),
                    new DisplayNameAttribute(CommonResources.PropertyDataElementOutput));
                AddProperty(this, x => x.Hidden,
                    Categories.Appearance,
                    new TypeConverterAttribute(typeof(BooleanExpressionInfoConverter)),
                    new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor)),
                    new DefaultValueAttribute(false),
                    new DescriptionAttribute(CommonResources.PropertyHiddenDescription));
            }

            public ExpressionInfo Hidden
            {
                get { return _reportSection.Visibility.Hidden; }
                set { _reportSection.Visibility.Hidden = value; }
            }
        }

        #endregion

        #region ReportSectionActionList

        /// <summary>
        /// Context commands for a section. Each UICommand names the status method that decides
        /// whether the command is shown, enabled or checked.
        /// </summary>
        private sealed class ReportSectionActionList : DesignerActionList
        {
            private const int DeleteReportSectionCommandId = 4609;
            private const int InsertPageHeaderCommandId = 4610;
            private const int InsertPageFooterCommandId = 4611;
            private const int InsertReportSectionCommandId = 4612;
            private const int DuplicateReportSectionCommandId = 4613;
            private const string UnknownErrorMessage = "Unknown error";

            private readonly ReportSectionDesigner _designer;
            private readonly ReportDefinitionDesigner _rootDesigner;
            public ReportSectionActionList(ReportSectionDesigner designer, ReportDefinitionDesigner rootDesigner)
                : base(designer)
            {
                _designer = designer;
                _rootDesigner = rootDesigner;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var actions = new DesignerActionItemCollection();
                InferCommandItems(this, actions);
                return actions;
            }

            #region Command Handlers

            [UICommand(
                "15A1F97F-378D-43FA-BF6C-171F3B473B29",
                InsertPageHeaderCommandId,
                "PageHeaderFooterStatusCheck")]
            private CommandStatus OnPageHeader(ICollection selectedComponents, out ICollection resultComponents)
            {
                resultComponents = null;

                if (_designer?.Component == null)
                {
                    return CommandStatus.CreateExecutionError(UnknownErrorMessage);
                }

                _designer.FlipHeader();
                return CommandStatus.NoError;
            }

            [UICommand(
                "15A1F97F-378D-43FA-BF6C-171F3B473B29",
                InsertPageFooterCommandId,
                "PageHeaderFooterStatusCheck")]
            private CommandStatus OnPageFooter(ICollection selectedComponents, out ICollection resultComponents)
            {
                resultComponents = null;

                if (_designer?.Component == null)
                {
                    return CommandStatus.CreateExecutionError(UnknownErrorMessage);
                }

                _designer.FlipFooter();
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Checked when the header or footer exists. Enabled only outside FPL reports, when the
            /// item is not protected and the report is not a master report. Any id other than the
            /// header id is treated as the footer.
            /// </summary>
            private CommandState PageHeaderFooterStatusCheck(int commandId)
            {
                bool itemChecked, itemEnabled;

                if (InsertPageHeaderCommandId == commandId)
                {
                    itemChecked = _designer.Component.Page.PageHeader != null;
                    itemEnabled = !ReportDesignHelpers.IsFplReport(_designer?.Component)
                        && !_designer._masterContentService.IsItemProtected(_designer.Component.Page.PageHeader)
                        && !_designer._masterContentService.IsInMasterReport();
                }
                else
                {
                    itemChecked = _designer.Component.Page.PageFooter != null;
                    itemEnabled = !ReportDesignHelpers.IsFplReport(_designer?.Component)
                        && !_designer._masterContentService.IsItemProtected(_designer.Component.Page.PageFooter)
                        && !_designer._masterContentService.IsInMasterReport();
                }

                return new CommandState(true, itemEnabled, itemChecked);
            }

            [UICommand(
                "15A1F97F-378D-43FA-BF6C-171F3B473B29",
                DeleteReportSectionCommandId,
                "UpdateDeleteReportSectionStatus")]
            private CommandStatus OnDeleteReportSection(ICollection selectedComponents,
                out ICollection resultComponents)
            {
                resultComponents = null;
                var result = true;
                // A confirmation is asked only when the body holds items; answering No returns
                // NoError without deleting.
                if (_designer.Component.Body.ReportItems.Count > 0)
                {
                    result =
                        MessageBox.Show(
                            CommonResources.RdlDeleteSectionPage,
                            CommonResources.RdlDeleteSectionPageTitle,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
                }

                if (!result)
                    return CommandStatus.NoError;

                _rootDesigner.ReportDesigner.DeleteReportSection(_designer.Component);
                return CommandStatus.NoError;
            }

            private CommandState UpdateDeleteReportSectionStatus(int commandId)
            {
                // Needs more than one section, so the last remaining section can never be deleted
                // from here.
                var itemEnabled = _rootDesigner.ReportDesigner.Report.ReportSections.Count > 1 
                                  && !_designer._masterContentService.IsInMasterReport();
                return new CommandState(true, itemEnabled, false);
            }

            [UICommand(
                "15A1F97F-378D-43FA-BF6C-171F3B473B29",
                InsertReportSectionCommandId,
                "UpdateInsertReportSectionStatus")]
            private CommandStatus OnInsertReportSection(ICollection selectedComponents, out ICollection resultComponents)
            {
                resultComponents = null;
                if (_designer == null)
                {
                    return CommandStatus.CreateExecutionError(UnknownErrorMessage);
                }

                // Passes the current section's index to AddReportSection. An index of -1 inserts
                // nothing but still reports NoError, and with no section the parameterless
                // AddReportSection is used.
                var currReportSection = _designer.Component;
                if (currReportSection != null)
                {
                    // Get the current section index
                    var currIndex = _rootDesigner.ReportDesigner.Report.ReportSections.IndexOf(currReportSection);
                    if (currIndex >= 0)
                    {
                        _rootDesigner.ReportDesigner.AddReportSection(null, currIndex);
                    }

                    return CommandStatus.NoError;
                }

                _rootDesigner.ReportDesigner.AddReportSection();
                return CommandStatus.NoError;
            }

            private CommandState UpdateInsertReportSectionStatus(int commandId)
            {
                var itemEnabled = !_designer._masterContentService.IsInMasterReport();
                return new CommandState(true, itemEnabled, false);
            }

            [UICommand(
                "15A1F97F-378D-43FA-BF6C-171F3B473B29",
                DuplicateReportSectionCommandId,
                "UpdateDuplicateReportSectionStatus")]
            private CommandStatus OnDuplicateReportSection(ICollection selectedComponents,
                out ICollection resultComponents)
            {
                resultComponents = null;
                if (_designer == null)
                {
                    return CommandStatus.CreateExecutionError(UnknownErrorMessage);
                }

                // Duplicates the section at its own index. An index of -1 duplicates nothing but
                // still reports NoError, and a missing section is an error.
                var currReportSection = _designer.Component;
                if (currReportSection != null)
                {
                    // Get the current section index
                    var currIndex = _rootDesigner.ReportDesigner.Report.ReportSections.IndexOf(currReportSection);
                    if (currIndex >= 0)
                    {
                        _rootDesigner.ReportDesigner.DuplicateSection(currIndex);
                    }

                    return CommandStatus.NoError;
                }

                return CommandStatus.CreateExecutionError(UnknownErrorMessage);
            }

            private CommandState UpdateDuplicateReportSectionStatus(int commandId)
            {
                // Duplicating, like inserting, is disabled inside a master report.
                var itemEnabled = !_designer._masterContentService.IsInMasterReport();
                return new CommandState(true, itemEnabled, false);
            }

            #endregion
        }

        #endregion
        #endregion
    }
}
