/*
 * Exposes a report section's name, margins, page size, paper orientation and size source in the
 * property grid as shadow properties, and adds action-list commands that toggle the page header
 * and footer and insert, delete or duplicate sections. Initialize copies properties from the
 * nested ReportSectionInternalDesigner, drops the layout properties for dashboard reports, makes
 * every property read-only inside a master report and restores the saved paper size. Page size and
 * orientation setters both go through ApplyPageChange, which ends in ApplyPageSizeChange writing
 * the page width, height and paper-kind custom property. Paper state is shared through
 * _pageSizeContext and DesignPaperSizeName.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Properties;
using GrapeCity.ActiveReports.PageReportModel;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using GrapeCity.ActiveReports.Printing;
using CategoryAttribute = System.ComponentModel.CategoryAttribute;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using Rdl = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportSections
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    internal sealed class ReportSectionDesigner : ReportComponentDesigner
    {
        /// <summary>
        /// Supplies the fallback margins, page width and height, and header and footer heights used
        /// when the model leaves a value undefined or a new band is created.
        /// </summary>
        private readonly DesignerCultureService _cultureService;
        /// <summary>
        /// Holds the current paper, the list of available paper sizes and the size-source
        /// descriptor; Initialize seeds it, and SizeSource and ApplyPageSizeChange read from it.
        /// </summary>
        private readonly PageSizeContext _pageSizeContext = new PageSizeContext();
        /// <summary>
        /// Set in Initialize; stays null when there is no host or the root designer is not a
        /// ReportDefinitionDesigner, and in that case no action list is registered.
        /// </summary>
        private ReportDefinitionDesigner _rootDesigner;
        /// <summary>
        /// Re-entrancy flag owned by ApplyPageChange; while it is true, page size and orientation
        /// assignments are dropped.
        /// </summary>
        private bool _isUpdating;

        /// <summary>
        /// Paper name reported by PageSizeInternal; it is filled from the saved paper on load and
        /// overwritten by every ApplyPageSizeChange, and stays empty when no paper was found.
        /// </summary>
        internal string DesignPaperSizeName = string.Empty;

        /// <summary>
        /// Tells ApplyPageChange which handler to run and which nullable argument it will read.
        /// </summary>
        private enum ChangeSource
        {
            PageSize,
            PaperOrientation
        }

        public ReportSectionDesigner()
        {
            _cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
        }

        public override void Initialize(IComponent component)
        {
            // Shadow properties must be set up before AddShadowProxies copies properties into them
            // and edits their read-only state.
            base.Initialize(component);

            // Add the properites that we will use for this component
            InitializeShadowProperties();

            AddShadowProxies(component);

            // An unsited section gets no name sync, no paper restore and no action list.
            if (Component.Site == null)
            {
                return;
            }

            // The model name follows the site name, and DataElementName defaults to that name only
            // when it is empty, so an explicit value is kept.
            Component.Name = Component.Site.Name;
            if (String.IsNullOrEmpty(Component.DataElementName))
            {
                Component.DataElementName = Component.Name;
            }

            // Dashboard and FPL reports skip paper restoring; when no paper is found, the context
            // keeps its defaults and DesignPaperSizeName stays empty.
            if (component is Rdl.ReportSection section && !component.IsDashboardReport() && !component.IsFplReport())
            {
                var customProps = section.CustomProperties;
                var paperSize = PaperSizeFinder.InitializePaperSizeOnLoad(customProps, section.Page.PageWidth, section.Page.PageHeight, section.Page.PaperOrientation, out var descriptor, out var paperName);
                if (paperSize != null)
                {
                    _pageSizeContext.SizeSourceDescriptor = descriptor;
                    _pageSizeContext.SetCurrentPaper(paperSize);
                    DesignPaperSizeName = paperName;
                }
            }

            _rootDesigner = null;
            IDesignerHost host = GetDesignerHost();
            if (host != null)
            {
                // The as-cast leaves _rootDesigner null when the root designer is some other type,
                // which ends Initialize before the action list is added.
                _rootDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
            }
            if (_rootDesigner == null)
            {
                return;
            }
            ActionLists.Add(new ReportSectionActionList(this, _rootDesigner));
        }

        /// <summary>
        /// Pulls Label, DataElementName, DataElementOutput and Hidden in from the internal
        /// designer, then hides or locks properties depending on the report kind.
        /// </summary>
        private void AddShadowProxies(IComponent component)
        {
            GrabProperties(new ReportSectionInternalDesigner(component as Rdl.ReportSection));

            // Dashboard reports lose all four page layout properties, so the grid never shows
            // margins, page size, orientation or size source for them.
            if (component.IsDashboardReport())
            {
                ShadowProperties.Remove("Margins");
                ShadowProperties.Remove("PageSize");
                ShadowProperties.Remove("PaperOrientation");
                ShadowProperties.Remove("SizeSource");
            }

            // In a master report, every shadow property, including the ones just grabbed, is made
            // read-only.
            if (MasterContentService.IsInMasterReport())
            {
                foreach (var propName in ShadowProperties.PropertyNames)
                {
                    (ShadowProperties[propName] as ShadowProperty)?.SetReadonly(true);
                }
            }
        }

        /// <summary>
        /// Called from the PageSize getter, so the lock is recomputed each time the grid reads the
        /// page size: orientation is locked for a zero-height page or inside a master report.
        /// </summary>
        private void DetermineReadOnlyForPaperOrientation(Length currentPageHeight)
        {
            var property = ShadowProperties["PaperOrientation"] as ShadowProperty;
            property?.SetReadonly(currentPageHeight.IsZero || MasterContentService.IsInMasterReport());
        }

        /// <summary>
        /// These getter-only overrides are never assigned here and report the default Length.
        /// </summary>
        public override Length ComponentTop { get; }
        public override Length ComponentLeft { get; }
        public override Length ComponentWidth { get; }
        public override Length ComponentHeight { get; }

        /// <summary>
        /// Combines the component width and height into one grid value under the name Size.
        /// </summary>
        [ShadowProperty("PropertySize", "PropertySizeDescription")]
        [Category("Layout")]
        [DisplayName("Size")]
        private DesignSize ComponentSize => new DesignSize(ComponentWidth, ComponentHeight);

        /// <summary>
        /// Null when the designed component is not a ReportSection.
        /// </summary>
        public Rdl.ReportSection Component => base.Component as Rdl.ReportSection;

        /// <summary>
        /// The getter reads the site name and returns an empty string for an unsited section.
        /// </summary>
        [ShadowProperty("PropertyName", "PropertyNameDescription")]
        [Category("Design")]
        [DisplayName("Name")]
        [ParenthesizePropertyName(true)]
        internal string ComponentName
        {
            get
            {
                if (Component.Site == null)
                {
                    return string.Empty;
                }
                else
                {
                    return Component.Site.Name;
                }
            }
            // Assignments are ignored when there is no component, site or host; the name creation
            // service validates first and may throw before the identifier check.
            set
            {
                if (Component == null || Component.Site == null || GetDesignerHost() == null)
                {
                    return;
                }
                INameCreationService nameCreationService = Component.Site.GetService(typeof(INameCreationService)) as INameCreationService;
                nameCreationService?.ValidateName(value);

                if (!value.IsValidCLRIdentifier())
                {
                    throw new ArgumentException(string.Format(CommonResources.ErrorInvalidReportItemName,value));
                }

                string prevName = Component.Site.Name;
                // The duplicate check runs only when the name changes case-sensitively, and it
                // throws only if the new name also differs ignoring case. Renaming "Section1" to
                // "SECTION1" therefore never raises the duplicate error.
                if (string.Compare(prevName, value, false, System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    if (DesignerUtilities.NameExists(nameCreationService, Component.Site.Container, value, Component) &&
                        string.Compare(prevName, value, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                    {
                        throw new ArgumentException(string.Format(CommonResources.ErrorDuplicateName, value));
                    }

                    Component.Site.Name = value;

                    // When the site did not take the new name, it is set through
                    // DesignerUtilities.HackSiteName and the rename notification is sent from
                    // here.
                    if (Component.Site.Name != value)
                    {
                        DesignerUtilities.HackSiteName(Component.Site, value);
                        NotificationService.OnComponentRename(Component, prevName, value);
                    }
                }
                // These steps run even when the name is unchanged: the model name is synced, the
                // section is reselected and the tab pages are refreshed through the root designer.
                Component.Name = value;
                SelectionService.SetSelectedComponents(new[] { Component }, SelectionTypes.Replace);
                _rootDesigner.ReportDesigner.TabPagesService.Update();
            }
        }

        [ShadowProperty("PropertyMargins", "PropertyReportSectionMarginsDescription")]
        [LocalizedCategory("Layout")]
        [TypeConverter(typeof(DesignMarginsConverter))]
        internal DesignMargins Margins
        {
            // Each side falls back to the culture default on its own, so a section with only a
            // left margin set shows that margin plus three defaults.
            get
            {
                Length lm = Component.Page.LeftMargin;
                if (lm.IsUndefined)
                {
                    lm = _cultureService.MarginDefault;
                }
                Length rm = Component.Page.RightMargin;
                if (rm.IsUndefined)
                {
                    rm = _cultureService.MarginDefault;
                }
                Length tm = Component.Page.TopMargin;
                if (tm.IsUndefined)
                {
                    tm = _cultureService.MarginDefault;
                }
                Length bm = Component.Page.BottomMargin;
                if (bm.IsUndefined)
                {
                    bm = _cultureService.MarginDefault;
                }
                return new DesignMargins(lm, rm, tm, bm);
            }
            // All four sides are written, so default values shown by the getter become explicit
            // values in the model after any edit.
            set
            {
                Component.Page.LeftMargin = value.Left;
                Component.Page.RightMargin = value.Right;
                Component.Page.TopMargin = value.Top;
                Component.Page.BottomMargin = value.Bottom;
            }
        }

        internal SizeSourceDescriptor SizeSourceDescriptor
        {
            get => _pageSizeContext.SizeSourceDescriptor;
            set => _pageSizeContext.SizeSourceDescriptor = value;
        }

        internal DesignPaperSize[] GetAvailablePaperSizes()
        {
            return _pageSizeContext.AvailablePaperSizes;
        }

        internal void SetCurrentPaper(DesignPaperSize paper)
        {
            _pageSizeContext.SetCurrentPaper(paper);
        }

        /// <summary>
        /// Passes an optional paper name along with the size to the shared page-size context.
        /// </summary>
        internal void SetCurrentPaperBySize(Length width, Length height, string name = null)
        {
            _pageSizeContext.SetCurrentPaperBySize(width, height, name);
        }

        [ShadowProperty("PropertySizeSource", "PropertySizeSourceDescription")]
        [LocalizedCategory("Layout")]
        [TypeConverter(typeof(SizeSourceTypeConverter))]
        public string SizeSource
        {
            // Shows the display name of the current descriptor.
            get => SizeSourceDescriptor.DisplayName;
            set
            {
                // An unchanged descriptor is a no-op. Otherwise the change is started without
                // waiting for it, so the setter returns before the new size is applied.
                var newDescriptor = SizeSourceDescriptor.Parse(value);
                if (SizeSourceDescriptor.Equals(newDescriptor))
                {
                    return;
                }

                ApplySizeSourceAsync(newDescriptor); /* Fire and forget */
            }
        }

        /// <summary>
        /// Shows the wait cursor while the context changes its source, and restores it in finally
        /// even if the change throws.
        /// </summary>
        private async Task ApplySizeSourceAsync(SizeSourceDescriptor newDescriptor)
        {
            Cursor preChangeCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                var selectedSize = await _pageSizeContext.ChangeSizeSourceAsync(newDescriptor);
                if (selectedSize != null)
                {
                    // Applying the returned paper through PageSize sends it down the same guarded
                    // path as a user edit, including the landscape swap.
                    PageSize = new PageDesignSize(selectedSize.Name, selectedSize.Width, selectedSize.Height);
                }
                // Makes the grid re-read the properties, since the size source can change the page
                // size and paper list.
                TypeDescriptor.Refresh(Component);
            }
            finally
            {
                Cursor.Current = preChangeCursor;
            }
        }

        [ShadowProperty("PropertyPageSize", "PropertyReportSectionPageSizeDescription")]
        [LocalizedCategory("Layout")]
        [TypeConverter(typeof(PageSizeTypeConverter))]
        public PageDesignSize PageSize
        {
            get
            {
                // Reading the page size also refreshes the read-only state of PaperOrientation.
                DetermineReadOnlyForPaperOrientation(PageSizeInternal.Height);
                return PageSizeInternal;
            }
            set => ApplyPageChange(ChangeSource.PageSize, newPageSize: value);
        }

        /// <summary>
        /// Sets _isUpdating and wraps the change in a ComponentUpdate so the whole edit is one
        /// update. Page changes made during it are dropped rather than nested. Each ChangeSource
        /// reads its matching nullable argument with .Value, so callers must pass it.
        /// </summary>
        private void ApplyPageChange(ChangeSource source, PageDesignSize? newPageSize = null, PaperOrientation? newOrientation = null)
        {
            if (_isUpdating)
            {
                return;
            }

            try
            {
                _isUpdating = true;
                using (new ComponentUpdate(Component))
                {
                    switch (source)
                    {
                        case ChangeSource.PageSize:
                            ApplyPageSizeChange(newPageSize.Value, true);
                            break;
                        case ChangeSource.PaperOrientation:
                            ApplyOrientationChange(newOrientation.Value);
                            break;
                    }
                }
            }
            finally
            {
                _isUpdating = false;
            }
        }

        /// <summary>
        /// rotate is true for direct page-size edits and false from ApplyOrientationChange, which
        /// has already chosen the final shape.
        /// </summary>
        private void ApplyPageSizeChange(PageDesignSize value, bool rotate)
        {
            // The name is stored before the width check, so it is set even when the width is zero
            // and an exception follows.
            DesignPaperSizeName = value.Name;
            if (value.Width.IsZero)
            {
                throw new ArgumentException(CommonResources.Invalid_Grid_Value_Exception);
            }
            // A landscape section given a size that is not landscape has its sides swapped: 8.5 by
            // 11 in becomes PageWidth 11, PageHeight 8.5.
            if (PaperOrientation == PaperOrientation.Landscape && rotate && !value.IsLandscape())
            {
                Component.Page.PageWidth = value.Height;
                Component.Page.PageHeight = value.Width;
            }
            else
            {
                Component.Page.PageWidth = value.Width;
                Component.Page.PageHeight = value.Height;
            }

            // Writes the paper-kind custom property from the name, matched against the sizes the
            // context currently offers.
            var paperSizes = _pageSizeContext.AvailablePaperSizes;
            PageKindWriter.SetPaperKindProperty(value.Name, Component.CustomProperties, paperSizes);
        }

        /// <summary>
        /// Does nothing if the orientation is unchanged. Otherwise it picks the current size or its
        /// rotation, whichever fits the requested orientation according to IsLandscape.
        /// </summary>
        private void ApplyOrientationChange(PaperOrientation newOrientation)
        {
            if (Component.Page.PaperOrientation == newOrientation)
            {
                return;
            }

            var current = PageSize;
            var rotated = current.Rotate();
            // targetStates is the rotated size when switching to Portrait and the current size
            // when switching to Landscape; it is the shape looked up among the known papers.
            var targetStates = newOrientation == PaperOrientation.Portrait ? rotated : current;
            var newSize = (current.IsLandscape() == (newOrientation == PaperOrientation.Landscape)) ? current : rotated;

            // Only an unnamed size is looked up. For example, an unnamed 210 by 297 mm page
            // switched to Landscape looks up 210 by 297, and a match is rotated before use. When
            // switching to Portrait, the match is used as is.
            if (string.IsNullOrEmpty(targetStates.Name) && TryGetMatchingPageSize(targetStates, out var match))
            {
                newSize = newOrientation == PaperOrientation.Portrait ? match : match.Rotate();
            }

            // The orientation is written first, and the size is applied with rotate false so it is
            // not swapped a second time.
            Component.Page.PaperOrientation = newOrientation;
            ApplyPageSizeChange(newSize, false);
        }

        /// <summary>
        /// Compares sizes in whole millimetres, so 209.8 and 210.3 both round to 210 and match. The
        /// width is tested before the height, the first paper in provider order wins, and its name
        /// comes from its PaperKind. A paper listed only in the other orientation does not match.
        /// </summary>
        private bool TryGetMatchingPageSize(PageDesignSize target, out PageDesignSize result)
        {
            var targetWidthInUnits = Math.Round(target.Width.ToMillimeters());
            var targetHeightInUnits = Math.Round(target.Height.ToMillimeters());
            foreach (var paperSize in PaperSizesProvider.GetPaperSizes())
            {
                var currentWidthInUnits = Math.Round(paperSize.Width.ToMillimeters());
                if (currentWidthInUnits != targetWidthInUnits)
                {
                    continue;
                }

                var currentHeightInUnits = Math.Round(paperSize.Height.ToMillimeters());
                if (currentHeightInUnits == targetHeightInUnits)
                {
                    var name = PaperSizeNameResolver.ResolvePaperName(paperSize.PaperKind);
                    result = new PageDesignSize(name, paperSize.Width, paperSize.Height);
                    return true;
                }
            }

            // With no match, result is the default value and the caller keeps its own size.
            result = default;
            return false;
        }

        [ShadowProperty("PropertyPaperOrientation", "PropertyPaperOrientationDescription")]
        [LocalizedCategory("Layout")]
        [DefaultValue(PaperOrientation.Portrait)]
        [NotifyParentProperty(true)]
        public PaperOrientation PaperOrientation
        {
            // Read straight from the model; assignments go through ApplyPageChange.
            get => Component.Page.PaperOrientation;
            set => ApplyPageChange(ChangeSource.PaperOrientation, newOrientation: value);
        }

        internal PageDesignSize PageSizeInternal
        {
            get
            {
                // Undefined width or height falls back to the culture defaults, and the name is
                // DesignPaperSizeName, which may be empty.
                Length width = Component.Page.PageWidth;
                if (width.IsUndefined)
                {
                    width = _cultureService.PageDefaultWidth;
                }
                Length height = Component.Page.PageHeight;
                if (height.IsUndefined)
                {
                    height = _cultureService.PageDefaultHeight;
                }

                return new PageDesignSize(DesignPaperSizeName, width, height);
            }
        }

        /// <summary>
        /// Builds the set of properties that AddShadowProxies copies into the section designer.
        /// Label and the data element settings are registered against the section, and Hidden
        /// against this wrapper. The constructor throws on a null section and copies its site.
        /// </summary>
        internal sealed class ReportSectionInternalDesigner : ItemDesignerBase
        {
            private readonly Rdl.ReportSection _reportSection;

            public ReportSectionInternalDesigner(Rdl.ReportSection reportSection)
            {
                _reportSection = reportSection ?? throw new ArgumentNullException(nameof(reportSection));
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
                    new EditorAttribute(typeof(ExpressionInfoUITypeEditor), typeof(System.Drawing.Design.UITypeEditor)),
                    new DefaultValueAttribute(false),
                    new DescriptionAttribute(CommonResources.PropertyHiddenDescription));
            }

            /// <summary>
            /// Exposes the nested Visibility.Hidden expression as a direct property so AddProperty
            /// can register it with the expression converter and editor.
            /// </summary>
            public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Hidden
            {
                get => _reportSection.Visibility.Hidden;
                set => _reportSection.Visibility.Hidden = value;
            }
        }

        /// <summary>
        /// Its commands are found by InferCommandItems from the UICommand attributes, and each
        /// attribute names the method that reports the command's state.
        /// </summary>
        private sealed class ReportSectionActionList : DesignerActionList
        {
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
                var items = new DesignerActionItemCollection();
                InferCommandItems(this, items);
                return items;
            }

            /// <summary>
            /// Toggles the page header; it fails only when the designer or its component is
            /// missing.
            /// </summary>
            [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 4610, "PageHeaderFooterStatusCheck")]
            private CommandStatus OnPageHeader(ICollection paramsIn, out ICollection paramsOut)
            {
                paramsOut = null;

                if (_designer?.Component == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                _designer.FlipHeader();
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Toggles the page footer in the same way as the header command.
            /// </summary>
            [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 4611, "PageHeaderFooterStatusCheck")]
            private CommandStatus OnPageFooter(ICollection paramsIn, out ICollection paramsOut)
            {
                paramsOut = null;

                if (_designer?.Component == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                _designer.FlipFooter();
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Command id 4610 is checked against the header, and any other id against the footer.
            /// The item is checked when the band exists, and hidden for FPL reports, for a
            /// protected band and inside a master report.
            /// </summary>
            private CommandState PageHeaderFooterStatusCheck(int commandID)
            {
                bool isSet;
                bool isVisible;

                if (4610 == commandID)
                {
                    isSet = _designer.Component.Page.PageHeader != null;
                    isVisible = !_designer.Component.IsFplReport() && !_designer.MasterContentService.IsItemProtected(_designer.Component.Page.PageHeader) &&
                                !_designer.MasterContentService.IsInMasterReport();
                }
                else
                {
                    isSet = _designer.Component.Page.PageFooter != null;
                    isVisible = !_designer.Component.IsFplReport() && !_designer.MasterContentService.IsItemProtected(_designer.Component.Page.PageFooter) &&
                                !_designer.MasterContentService.IsInMasterReport();
                }

                return new CommandState(true, isVisible, isSet);
            }

            /// <summary>
            /// Asks for confirmation only when the body holds report items, so an empty section is
            /// deleted at once. Declining still returns NoError.
            /// </summary>
            [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 4609, "UpdateDeleteReportSectionStatus")]
            private CommandStatus OnDeleteReportSection(ICollection paramsIn, out ICollection paramsOut)
            {
                paramsOut = null;
                bool doDelete = true;
                if (_designer.Component.Body.ReportItems.Count > 0)
                {
                    doDelete = MessageBox.Show(_designer, CommonResources.RdlDeleteSectionPage,
                        CommonResources.RdlDeleteSectionPageTitle, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes;
                }

                if (!doDelete)
                    return CommandStatus.NoError;

                _rootDesigner.ReportDesigner.DeleteReportSection(_designer.Component);
                return CommandStatus.NoError;
            }

            /// <summary>
            /// Shown only when the report has more than one section and is not a master report, so
            /// the last section cannot be deleted here.
            /// </summary>
            private CommandState UpdateDeleteReportSectionStatus(int cookie)
            {
                bool isVisible = _rootDesigner.ReportDesigner.Report.ReportSections.Count > 1 &&
                                 !_designer.MasterContentService.IsInMasterReport();
                return new CommandState(true, isVisible, false);
            }

            /// <summary>
            /// Inserts at this section's index in the report. A section not found in the collection
            /// (index -1) inserts nothing, and a null component adds a section with no index.
            /// </summary>
            [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 4612, "UpdateInsertReportSectionStatus")]
            private CommandStatus OnInsertReportSection(ICollection paramsIn, out ICollection paramsOut)
            {
                paramsOut = null;

                if (_designer == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                Rdl.ReportSection section = _designer.Component;
                if (section != null)
                {
                    int index = _rootDesigner.ReportDesigner.Report.ReportSections.IndexOf(section);
                    if(index >= 0)
                        _rootDesigner.ReportDesigner.AddReportSection(null, index);
                }
                else
                {
                    _rootDesigner.ReportDesigner.AddReportSection(null, null);
                }

                return CommandStatus.NoError;
            }

            private CommandState UpdateInsertReportSectionStatus(int cookie)
            {
                bool isVisible = !_designer.MasterContentService.IsInMasterReport();
                return new CommandState(true, isVisible, false);
            }

            /// <summary>
            /// Duplicates the section at its index; a section not in the collection does nothing
            /// but still reports NoError, and a null component reports an error.
            /// </summary>
            [UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 4613, "UpdateDuplicateReportSectionStatus")]
            private CommandStatus OnDuplicateReportSection(ICollection paramsIn, out ICollection paramsOut)
            {
                paramsOut = null;

                if (_designer == null)
                {
                    return CommandStatus.CreateExecutionError("Unknown error");
                }

                Rdl.ReportSection section = _designer.Component;
                if (section != null)
                {
                    int index = _rootDesigner.ReportDesigner.Report.ReportSections.IndexOf(section);
                    if (index >= 0)
                        _rootDesigner.ReportDesigner.DuplicateSection(index);
                    return CommandStatus.NoError;
                }

                return CommandStatus.CreateExecutionError("Unknown error");
            }

            private CommandState UpdateDuplicateReportSectionStatus(int cookie)
            {
                var isVisible = !_designer.MasterContentService.IsInMasterReport();
                return new CommandState(true, isVisible, false);
            }
        }

        /// <summary>
        /// Adds a page header when there is none and removes it otherwise. It stops without changes
        /// when there is no designer host or the created component is not a PageHeaderFooter.
        /// </summary>
        internal void FlipHeader()
        {
            PageHeaderFooter header = null;
            IDesignerHost host = GetDesignerHost();
            if (host == null)
            {
                return;
            }

            LayoutChangeType type;
            if (Component.Page.PageHeader == null)
            {
                type = LayoutChangeType.SectionAdd;
                // Created through the host so the new band is sited, then given the culture's
                // default height and set to print on the first and last page.
                header = host.CreateComponent(typeof(PageHeaderFooter)) as PageHeaderFooter;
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
                type = LayoutChangeType.SectionDelete;
                // The existing header's designer is taken off the default adorner before the band
                // is removed.
                HeaderFooterDesigner designer = host.GetDesigner(Component.Page.PageHeader) as HeaderFooterDesigner;
                if (BehaviorService != null && designer != null)
                {
                    BehaviorService.RemoveFromDefaultAdorner(designer);
                }
            }

            var changingMember = TypeDescriptor.GetProperties(typeof(Rdl.ReportSectionPage))["PageHeader"];

            // The assignment is wrapped in a ComponentUpdate naming the PageHeader property, and
            // the add or delete layout change is raised only after it completes.
            using (new ComponentUpdate(Component.Page, changingMember))
            {
                Component.Page.PageHeader = header;
            }

            RaiseLayoutChanged(type);
        }

        /// <summary>
        /// Mirrors FlipHeader for the page footer, using the culture's default footer height and
        /// the PageFooter property.
        /// </summary>
        internal void FlipFooter()
        {
            PageHeaderFooter footer = null;
            IDesignerHost host = GetDesignerHost();
            if (host == null)
            {
                return;
            }

            LayoutChangeType type;
            if (Component.Page.PageFooter == null)
            {
                type = LayoutChangeType.SectionAdd;
                footer = host.CreateComponent(typeof(PageHeaderFooter)) as PageHeaderFooter;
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
                type = LayoutChangeType.SectionDelete;
                HeaderFooterDesigner designer = host.GetDesigner(Component.Page.PageFooter) as HeaderFooterDesigner;
                if (BehaviorService != null && designer != null)
                {
                    BehaviorService.RemoveFromDefaultAdorner(designer);
                }
            }

            var changingMember = TypeDescriptor.GetProperties(typeof(Rdl.ReportSectionPage))["PageFooter"];

            using (new ComponentUpdate(Component.Page, changingMember))
            {
                Component.Page.PageFooter = footer;
            }

            RaiseLayoutChanged(type);
        }
    }
}
