/*
 * Provides design-time support for a List report item. Initialize sets up shadow properties and
 * smart-panel actions, and enlarges the list when its content would not fit in one cell. The
 * list's width or height, chosen by GrowDirection, is divided by RowsOrColumnsCount to get one
 * content cell, and the same split drives the overlap checks and the nested glyph. That glyph
 * paints the real cell and then labeled placeholders for the remaining rows or columns. In
 * fixed-page layouts a FixedSizeGlyph is created, shown only while the list is the sole selection,
 * and its bounds replace the body glyph's hit bounds. Smart-panel commands store a page in
 * _smartPanelTarget before showing the designer action UI and reset it to HomePage afterwards, and
 * CreateWizard reads that field to pick the wizard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DdrResources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using IDesignerHost = System.ComponentModel.Design.IDesignerHost;
using ComponentChangedEventArgs = System.ComponentModel.Design.ComponentChangedEventArgs;
using CommandID = System.ComponentModel.Design.CommandID;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    [ToolboxItem(false)]
    public sealed class ListDesigner : ReportItemContainerDesigner, IFixedSizeDesigner, IWizardProvider
    {
        /// <summary>
        /// Returns the wizard for the page last stored by SetSmartPanelTarget. The command handlers
        /// set the target just before showing the action UI and reset it to HomePage right after,
        /// so the page chosen depends on when this is called. Any value outside the three handled
        /// pages yields null.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            switch (_smartPanelTarget)
            {
                case SmartPanelPage.ActionPage:
                    return ListWizard.CreateActionPageWizard(this);
                case SmartPanelPage.HomePage:
                    return ListWizard.CreateHomePageWizard(this);
                case SmartPanelPage.FiltersPage:
                    return ListWizard.CreateFiltersPageWizard(this);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Lists the style properties exposed for a List. StyleProperties returns this one static
        /// array, so every ListDesigner instance shares the same array object.
        /// </summary>
        private static readonly Styles[] StylesArray =
        {
            Styles.BackgroundColor,
            Styles.BackgroundImage,
            Styles.BorderColor,
            Styles.BorderStyle,
            Styles.BorderWidth,
            Styles.Color,
            Styles.Font,
            Styles.Format,
            Styles.Padding,
            Styles.TextAlign,
            Styles.TextDecoration,
            Styles.VerticalAlign,
            Styles.Calendar,
            Styles.Direction,
            Styles.Language,
            Styles.NumeralLanguage,
            Styles.NumeralVariant,
            Styles.UnicodeBiDi,
            Styles.WritingMode,
            Styles.StyleName
        };

        /// <summary>
        /// Starts as HomePage, the enum's first member, until a command handler changes it.
        /// </summary>
        private SmartPanelPage _smartPanelTarget;

        /// <summary>
        /// These explicit IFixedSizeDesigner members expose the fixed-size glyph, which is null
        /// outside fixed-page layouts, and the base designer location.
        /// </summary>
        FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph => _fixedSizeGlyph;

        DesignPoint IFixedSizeDesigner.CurrentLocation => base.CurrentLocation;

        public IDesignerHost Host => GetDesignerHost();

        private void SetSmartPanelTarget(SmartPanelPage page)
        {
            _smartPanelTarget = page;
        }

        public ListDesigner()
        {
        }

        /// <summary>
        /// Both setters go through the ComponentSize shadow property and keep the other dimension
        /// unchanged, so the clamping and fixed-size update in the ComponentSize setter also apply
        /// to them.
        /// </summary>
        internal void SetWidth(Length width) => SetShadowProperty(nameof(ComponentSize), new DesignSize(width, ComponentHeight));

        internal void SetHeight(Length height) => SetShadowProperty(nameof(ComponentSize), new DesignSize(ComponentWidth, height));

        private FixedSizeGlyph _fixedSizeGlyph;
        private bool _disposed;

        /// <summary>
        /// Unsubscribes from selection changes and removes the fixed-size glyph. The _disposed flag
        /// makes later calls return at once, and base.Dispose runs in finally even if the cleanup
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            try
            {
                if (disposing)
                {
                    if (NotificationService != null)
                        NotificationService.SelectionChanged -= SelectionChangedHandler;
                    if (_fixedSizeGlyph != null)
                        BehaviorService.RemoveGlyph(_fixedSizeGlyph);
                }
                _disposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Gives a typed view of the base report item, and is null when that item is not a List.
        /// </summary>
        internal GrapeCity.ActiveReports.PageReportModel.List ReportItem
        {
            get
            {
                return base.ReportItem as GrapeCity.ActiveReports.PageReportModel.List;
            }
        }

        /// <summary>
        /// A list also counts as overlapped when any child extends beyond the first content cell,
        /// in addition to whatever the base check finds.
        /// </summary>
        internal override bool IsOverlapped
        {
            get
            {
                return base.IsOverlapped || HasItemOutOfBounds();
            }
        }

        /// <summary>
        /// Order matters here. Shadow proxies and dataset parameters are set up before
        /// FixInitialSize, which reads RowsOrColumnsCount and GrowDirection from the report item.
        /// The fixed-size glyph is created only for lists inside a fixed-page layout, and the
        /// SelectionChanged subscription made here is removed in Dispose.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            AccessibleName = component.Site.Name;
            AddShadowProxies(component);
            // Wraps the report item so that GrabProperties can add its dataset parameter
            // properties to this designer.
            DatasetParametersDesigner<GrapeCity.ActiveReports.PageReportModel.List> reportItem = new DatasetParametersDesigner<GrapeCity.ActiveReports.PageReportModel.List>(ReportItem);
            GrabProperties(reportItem);
            FixInitialSize();
            ActionLists.Add(new ListActionList(this));
            if (ReportDesignHelpers.IsInFpl(ReportItem))
                _fixedSizeGlyph = new FixedSizeGlyph(BehaviorService, this, FixedSizeGlyphBehavior.AdjustWidthAndHeight);
            NotificationService.SelectionChanged += SelectionChangedHandler;
        }

        /// <summary>
        /// Shows the fixed-size glyph only while this list is the single selected component, and
        /// removes it in every other selection state. The behavior service is then invalidated so
        /// the change is redrawn. Does nothing when the glyph is null.
        /// </summary>
        private void SelectionChangedHandler(object sender, EventArgs e)
        {
            if (_fixedSizeGlyph != null)
            {
                if (IsComponentSelected && SelectionService.SelectionCount == 1)
                    BehaviorService.AddToDefaultAdorner(_fixedSizeGlyph);
                else
                    BehaviorService.RemoveGlyph(_fixedSizeGlyph);
                BehaviorService.Invalidate();
            }
        }

        private ListBodyGlyph _controlGlyph;

        /// <summary>
        /// Creates the glyph on first access and adds it to the default adorner once; later calls
        /// return the same glyph.
        /// </summary>
        public override Glyph ControlGlyph
        {
            get
            {
                if (_controlGlyph != null)
                {
                    return _controlGlyph;
                }
                _controlGlyph = new ListBodyGlyph(this);
                BehaviorService.AddToDefaultAdorner(_controlGlyph);
                return _controlGlyph;
            }
        }

        /// <summary>
        /// ListBodyGlyph.UIContext returns this value, so the glyph and the designer report the
        /// same context.
        /// </summary>
        public Guid GetUIContext()
        {
            return UIContexts.ListUIContext;
        }

        /// <summary>
        /// Copies list-specific settings from another List and ignores any other source type, or a
        /// designer without a List. Filters and Sorting are appended with AddRange, so entries
        /// already on this list are kept and the source's entries follow them.
        /// </summary>
        public override void CopyReportItemProperties(ReportItem fromItem)
        {
            if (!(fromItem is GrapeCity.ActiveReports.PageReportModel.List list) || ReportItem == null)
                return;

            ReportItem.DataInstanceElementOutput = list.DataInstanceElementOutput;
            ReportItem.DataInstanceName = list.DataInstanceName;
            ReportItem.Filters.AddRange(list.Filters);
            ReportItem.DataSetName = list.DataSetName;
            ReportItem.Grouping = list.Grouping;
            ReportItem.Sorting.AddRange(list.Sorting);
            ReportItem.KeepTogether = list.KeepTogether;
            ReportItem.NoRows = list.NoRows;
            ReportItem.PageBreakAtEnd = list.PageBreakAtEnd;
            ReportItem.NewPage = list.NewPage;
            ReportItem.PageBreakAtStart = list.PageBreakAtStart;
            ReportItem.Action = list.Action;
        }

        /// <summary>
        /// Hides RepeatWith for lists; every other property falls back to the base rule.
        /// </summary>
        protected override bool IsApplicable(string propertyName)
        {
            if (propertyName == "RepeatWith")
                return false;
            return base.IsApplicable(propertyName);
        }

        /// <summary>
        /// Rejects dropped data that contains a content placeholder before the base checks run.
        /// </summary>
        public override CompositionCapabilities CanAccept(object data)
        {
            if (ReportDesignHelpers.DataContainsContentPlaceHolder(GetDesignerHost(), data))
                return new CompositionCapabilities(false);
            return base.CanAccept(data);
        }

        /// <summary>
        /// Lets every toolbox item except TableOfContents be dropped into a list.
        /// </summary>
        internal override bool CanAcceptType(string toolName)
        {
            return toolName != nameof(TableOfContents);
        }

        /// <summary>
        /// For each child, tears down its existing registration and adds it back to the host
        /// container under the same name. It then sites the child again, sets its Parent to this
        /// list and refreshes its type descriptor so property views pick up the new site.
        /// </summary>
        public void ReinitializeReportItems()
        {
            foreach (var item in ReportItem.ReportItems)
            {
                ReportDesignHelpers.DestroyRecursively(Host, item, null, true);
                Host.Container.Add(item, item.Name);
                ReportDesignHelpers.SiteReportComponent(Host, item);
                item.Parent = ReportItem;
                TypeDescriptor.Refresh(item);
            }
        }

        /// <summary>
        /// Invalidates the fixed-size area for the change before the base handling runs.
        /// </summary>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            InvalidateFixedSizeArea(e, Component);
            base.OnComponentChanged(sender, e);
        }

        /// <summary>
        /// Compares child coordinates with the size of one content cell, not the whole list.
        /// Example: a 6in-wide list in row direction with count 3 has a 2in cell, so a child at
        /// Left 1.5in with Width 1in ends at 2.5in and is reported as overlapped.
        /// </summary>
        protected internal override bool IsItemOverlapped(ReportItem reportItem)
        {
            var contentAreaSize = GetContentAreaSize(ReportItem);
            if (reportItem.Left + reportItem.Width > contentAreaSize.Width || reportItem.Top + reportItem.Height > contentAreaSize.Height)
                return true;
            return base.IsItemOverlapped(reportItem);
        }

        /// <summary>
        /// Applies the same bounds test as IsItemOverlapped to every child and stops at the first
        /// one that spills past the cell.
        /// </summary>
        private bool HasItemOutOfBounds()
        {
            var contentAreaSize = GetContentAreaSize(ReportItem);
            foreach (var item in ReportItem.ReportItems)
                if (item.Left + item.Width > contentAreaSize.Width || item.Top + item.Height > contentAreaSize.Height)
                    return true;
            return false;
        }

        private void FixInitialSize()
        {
            // If the ReportItem is not assigned, or RowsOrColumnCount = 1, we don't need to take any action.
            if (ReportItem == null || RowsOrColumnsCount <= 1)
                return;
            // Compares the content size with one cell's size along the grow direction, and
            // multiplies that dimension by the count when the content does not fit. Example: row
            // direction, width 2in and count 3 give a 0.667in cell. Content 1in wide does not fit,
            // so the width becomes 6in and the height stays the same.
            var contentSize = GetContentSize();
            var contentAreaSize = GetContentAreaSize(ReportItem);
            Length width, height;
            switch (GrowDirection)
            {
                case GrowDirection.Column:
                case GrowDirection.ColumnReverse:
                    height = contentAreaSize.Height < contentSize.Height
                        ? Length.Multiply(ReportItem.Height, RowsOrColumnsCount)
                        : ReportItem.Height;
                    width = ReportItem.Width;
                    break;
                default:
                    width = contentAreaSize.Width < contentSize.Width
                        ? Length.Multiply(ReportItem.Width, RowsOrColumnsCount)
                        : ReportItem.Width;
                    height = ReportItem.Height;
                    break;
            }

            // Writes through the shadow property only when a dimension actually changed, so an
            // unchanged list produces no property change.
            if (width != ReportItem.Width || height != ReportItem.Height)
                SetShadowProperty(nameof(ComponentSize), new DesignSize(width, height));
        }

        /// <summary>
        /// Computes the size of one cell. The height is split by RowsOrColumnsCount for Column and
        /// ColumnReverse, and the width for every other direction. Example: a 6in by 1in list in
        /// row direction with count 3 gives a 2in by 1in cell.
        /// </summary>
        private static DesignSize GetContentAreaSize(GrapeCity.ActiveReports.PageReportModel.List list)
        {
            Length width, height;
            switch (list.GrowDirection)
            {
                case GrowDirection.Column:
                case GrowDirection.ColumnReverse:
                    width = list.Width;
                    height = Length.DivideBy(list.Height, list.RowsOrColumnsCount);
                    break;
                default:
                    width = Length.DivideBy(list.Width, list.RowsOrColumnsCount);
                    height = list.Height;
                    break;
            }
            return new DesignSize(width, height);
        }

        public override Styles[] StyleProperties
        {
            get
            {
                return StylesArray;
            }
        }

        #region PropertyCategoryLayout
        [ShadowProperty("PropertyNewSection", "PropertyNewSectionDescription")]
        [LocalizedCategory("Layout")]
        internal bool NewSection
        {
            get
            {
                return ReportItem.NewSection;
            }
            set
            {
                ReportItem.NewSection = value;
            }
        }
        /// <summary>
        /// Gets or sets the size of the control.
        /// </summary>
        [ShadowProperty("PropertySize", "PropertySizeDescription")]
        [LocalizedCategory("Layout")]
        [DisplayName("Size")]
        [RefreshProperties(RefreshProperties.All)]
        protected override DesignSize ComponentSize
        {
            get
            {
                return base.ComponentSize;
            }
            // Outside undo, the new size is clamped to the designer's min and max, and the derived
            // fixed size is written through the shadow property. During undo, clamping is skipped
            // and the fixed size is assigned directly to FixedSize. base.ComponentSize is set
            // last, after the fixed size has been derived from the requested size.
            set
            {
                if (!UndoService.UndoInProgress)
                    value = RestrictToMinMaxSize(value);
                DesignSize fixedSize = UpdateFixedSize(new DesignSize(ReportItem.FixedWidth, ReportItem.FixedHeight), value);
                if (!UndoService.UndoInProgress)
                    SetShadowProperty("FixedSize", fixedSize);
                else
                    FixedSize = fixedSize;
                base.ComponentSize = value;
            }
        }

        /// <summary>
        /// Holds the list's fixed-page size, read through GetComponentFixedSize and written after
        /// RestrictFixedSize.
        /// </summary>
        [ShadowProperty("PropertyFixedSize", "PropertyFixedSizeDescription")]
        [LocalizedCategory("Layout")]
        [FplOnly]
        private DesignSize FixedSize
        {
            get
            {
                return GetComponentFixedSize(ReportItem.FixedWidth, ReportItem.FixedHeight);
            }
            set
            {
                value = RestrictFixedSize(value);
                ReportItem.FixedWidth = value.Width;
                ReportItem.FixedHeight = value.Height;

                // When the list repeats into more than one cell, fills any zero fixed dimension
                // from the list's own size. Example: with RowsOrColumnsCount 2 and a restricted
                // fixed width of zero, FixedWidth becomes the list's Width.
                if (RowsOrColumnsCount > 1)
                {
                    if (ReportItem.FixedWidth.IsZero)
                        ReportItem.FixedWidth = ReportItem.Width;
                    if (ReportItem.FixedHeight.IsZero)
                        ReportItem.FixedHeight = ReportItem.Height;
                }
            }
        }

        /// <summary>
        /// Passes straight through to the report item's OverflowName.
        /// </summary>
        [ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
        [Category("Data")]
        [FplOnly]
        private string OverflowName
        {
            get
            {
                return ReportItem.OverflowName;
            }
            set
            {
                ReportItem.OverflowName = value;
            }
        }

        /// <summary>
        /// Sets how many cells the list repeats into. RefreshProperties.All makes the property grid
        /// reread every property after a change, because sizes and cell bounds depend on this
        /// value.
        /// </summary>
        [ShadowProperty("PropertyRowsOrColumnsCount", "PropertyRowsOrColumnsCountDescription")]
        [Category("Layout")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(1)]
        private int RowsOrColumnsCount
        {
            get { return ReportItem.RowsOrColumnsCount; }
            set { ReportItem.RowsOrColumnsCount = value; }
        }

        /// <summary>
        /// Chooses which dimension is split into cells: Column and ColumnReverse split the height,
        /// and all other values split the width.
        /// </summary>
        [ShadowProperty("PropertyGrowDirection", "PropertyGrowDirectionDescription")]
        [Category("Layout")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(GrowDirection.Column)]
        private GrowDirection GrowDirection
        {
            get { return ReportItem.GrowDirection; }
            set { ReportItem.GrowDirection = value; }
        }

        #endregion
        /// <summary>
        /// Builds property descriptors against a fresh List that serves only as a template for the
        /// selected members. The Filters property is registered on the designer itself with
        /// FiltersUiTypeEditor, and the page-break properties are skipped for dashboard reports.
        /// Grouping is registered but hidden from browsing.
        /// </summary>
        private void AddShadowProxies(IComponent component)
        {
            var reportItem = new GrapeCity.ActiveReports.PageReportModel.List();

            // Seeds the designer-level list from the template's filter collection. ToList makes a
            // separate list, so it is not the report item's Filters collection.
            Filters = reportItem.Filters.ToList();
            this.AddProperty(reportItem, x => x.KeepTogether, Categories.Layout,
                new DescriptionAttribute(CommonResources.PropertyKeepTogetherDescription), new DisplayNameAttribute(CommonResources.PropertyKeepTogether));
            if (!ReportDesignHelpers.IsDashboardReport(component))
            {
                this.AddProperty(reportItem, x => x.PageBreakAtStart, Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyPageBreakAtListStartDescription),
                    new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupStart));
                this.AddProperty(reportItem, x => x.PageBreakAtEnd, Categories.Layout,
                    new DescriptionAttribute(CommonResources.PropertyPageBreakAtListEndDescription),
                    new DisplayNameAttribute(CommonResources.PropertyPageBreakAtGroupEnd));
            }
            this.AddProperty(reportItem, x => x.NewPage, Categories.Layout,
                new DefaultValueAttribute(StartNewPage.Next),
                new DisplayNameAttribute(DdrResources.PropertyNewPage), new DescriptionAttribute(DdrResources.PropertyNewPageDescription));
            this.AddProperty(reportItem, x => x.NoRows, Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyNoRowsDescription), new DisplayNameAttribute(CommonResources.PropertyNoRows));
            this.AddProperty(this, x => x.Filters, Categories.Data,
                new EditorAttribute(typeof(FiltersUiTypeEditor<GrapeCity.ActiveReports.PageReportModel.ReportItem>),
                    typeof(UITypeEditor)),
                        new DescriptionAttribute(CommonResources.PropertyFiltersDescription), new DisplayNameAttribute(CommonResources.PropertyFilters));
            this.AddProperty(reportItem, x => x.DataSetName, Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription), new DisplayNameAttribute(CommonResources.PropertyDataSetName));
            this.AddProperty(reportItem, x => x.DataInstanceName, Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyDataInstanceNameDescription), new DisplayNameAttribute(CommonResources.PropertyDataInstanceName));
            this.AddProperty(reportItem, x => x.DataInstanceElementOutput, Categories.Data,
                new DescriptionAttribute(CommonResources.PropertyDataInstanceElementOutputDescription), new DisplayNameAttribute(CommonResources.PropertyDataInstanceElementOutput));
            this.AddProperty(reportItem, x => x.Grouping, Categories.Data,
                new BrowsableAttribute(false),
                new DescriptionAttribute(CommonResources.PropertyGroupingDescription), new DisplayNameAttribute(CommonResources.PropertyGrouping));
            this.AddProperty(reportItem, x => x.ConsumeWhiteSpace, Categories.Appearance,
                new DescriptionAttribute(CommonResources.PropertyConsumeWhiteSpaceDescription), new DisplayNameAttribute(CommonResources.PropertyConsumeWhiteSpace), new CplOnlyAttribute());
            this.AddProperty(reportItem, x => x.Action,
            new DescriptionAttribute(CommonResources.PropertyActionDescription),
            new DisplayNameAttribute(CommonResources.PropertyAction));
        }

        /// <summary>
        /// Backs the Filters property that AddShadowProxies registers on the designer.
        /// </summary>
        public List<Filter> Filters { get; private set; }

        /// <summary>
        /// Both transparency flags delegate to IsTransparentItem and IsParentsTransparent.
        /// </summary>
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

        /// <summary>
        /// Paints the list body. The first content cell uses the normal container painting, and the
        /// remaining RowsOrColumnsCount minus one cells are drawn as labeled placeholders in the
        /// area after it.
        /// </summary>
        internal sealed class ListBodyGlyph : ReportItemContainerDesigner.ContainerReportItemBodyGlyph
        {
            /// <summary>
            /// Sets the placeholder margin to 10 percent of the cell's undivided side, kept between
            /// 2 and 5 pixels.
            /// </summary>
            const double MultiColumnElementMarginFactor = 0.1;
            const int MinMultiColumnElementMargin = 2;
            const int MaxMultiColumnElementMargin = 5;

            private readonly ListDesigner _designer;

            public ListBodyGlyph(ListDesigner designer)
                : base(designer)
            {
                _designer = designer;
            }

            public override Guid UIContext
            {
                get
                {
                    return _designer.GetUIContext();
                }
            }

            /// <summary>
            /// Widens and heightens the control rectangle by one pixel so the right and bottom
            /// edges of an outline drawn on ControlBounds are not clipped.
            /// </summary>
            public override Rectangle ClipBounds
            {
                get
                {
                    Rectangle rect = ControlBounds;
                    rect.Width += 1;
                    rect.Height += 1;
                    return rect;
                }
            }

            /// <summary>
            /// Makes hit bounds follow the fixed-size frame when one exists; ControlBounds keeps
            /// the plain control rectangle for painting and layout.
            /// </summary>
            public override Rectangle Bounds
            {
                get
                {
                    return _designer == null || _designer._fixedSizeGlyph == null
                        ? base.Bounds
                        : _designer._fixedSizeGlyph.GetFixedSizeBounds();
                }
            }

            protected internal override Rectangle ControlBounds
            {
                get
                {
                    return base.Bounds;
                }
            }

            /// <summary>
            /// Returns the first cell in pixels, rounded up. Example: a control 301 pixels wide in
            /// row direction with count 3 gives ceil(100.33) = 101, so the cell is 101 pixels wide
            /// and full height. Column directions split the height the same way.
            /// </summary>
            protected override Rectangle ContentBounds
            {
                get
                {
                    if (_designer?.ReportItem == null)
                        return base.ContentBounds;
                    switch (_designer.ReportItem.GrowDirection)
                    {
                        case GrowDirection.Column:
                        case GrowDirection.ColumnReverse:
                            {
                                int contentWidth = (int)Math.Ceiling(ControlBounds.Height / (double)_designer.ReportItem.RowsOrColumnsCount);
                                return new Rectangle(ControlBounds.X, ControlBounds.Y, ControlBounds.Width, contentWidth);
                            }
                        default:
                            {
                                int contentHeight = (int)Math.Ceiling(ControlBounds.Width / (double)_designer.ReportItem.RowsOrColumnsCount);
                                return new Rectangle(ControlBounds.X, ControlBounds.Y, contentHeight, ControlBounds.Height);
                            }
                    }
                }
            }

            /// <summary>
            /// Draws the fixed-size frame first, then the normal body, and the placeholders last so
            /// they sit on top of the body.
            /// </summary>
            public override void Paint(PaintEventArgs e)
            {
                if (_designer._fixedSizeGlyph != null)
                    _designer._fixedSizeGlyph.RenderFixedSizeFrame(e.Graphics);
                base.Paint(e);
                RenderMultiColumnElements(e.Graphics);
            }

            /// <summary>
            /// Does nothing when the count is 1 or less. lenghtSide is the cell's undivided side:
            /// the height for Row and RowReverse, otherwise the width. Example margins: a 30-pixel
            /// side gives max(3, 2) = 3, a 10-pixel side gives 2, and a 200-pixel side is capped at
            /// 5. The loop starts at 1 because cell 1 is the real content, so labels run from 2 up
            /// to the count.
            /// </summary>
            private void RenderMultiColumnElements(Graphics graphics)
            {
                if (_designer.ReportItem.RowsOrColumnsCount <= 1)
                    return;
                Rectangle fillArea = GetFillArea();
                RenderFillArea(graphics, fillArea, SystemColors.ControlLight);
                int lenghtSide = _designer.ReportItem.GrowDirection == GrowDirection.Row || _designer.ReportItem.GrowDirection == GrowDirection.RowReverse ? ContentBounds.Height : ContentBounds.Width;
                Padding elementMargin = new Padding(Math.Min((int)Math.Max(lenghtSide * MultiColumnElementMarginFactor, MinMultiColumnElementMargin), MaxMultiColumnElementMargin));
                var elementType = _designer.ReportItem.GrowDirection == GrowDirection.Row || _designer.ReportItem.GrowDirection == GrowDirection.RowReverse ? "Row" : "Column";
                for (var i = 1; i < _designer.ReportItem.RowsOrColumnsCount; i++)
                {
                    var bounds = GetElementBounds(fillArea, _designer.ReportItem.RowsOrColumnsCount, i, elementMargin);
                    RenderMultiColumnElement(graphics, bounds, $"{elementType} {i + 1}", Control.DefaultFont, SystemColors.GrayText, Control.DefaultBackColor, ComponentBorders.DefaultColor);
                }
            }

            /// <summary>
            /// Skips empty rectangles and restores the graphics state afterwards so the caller's
            /// settings are unchanged.
            /// </summary>
            private static void RenderFillArea(Graphics graphics, Rectangle bounds, Color brushColor)
            {
                if (bounds.Width == 0 || bounds.Height == 0)
                    return;
                GraphicsState state = graphics.Save();
                using (Brush brush = new SolidBrush(brushColor))
                    graphics.FillRectangle(brush, bounds);
                graphics.Restore(state);
            }

            /// <summary>
            /// Shrinks the rectangle by one pixel per side, draws the border and fill, and centers
            /// the label. The label is drawn only when its measured size fits inside. Example: a
            /// box shrunk to X 11 and 98 pixels wide, with 40-pixel-wide text, puts the text at X
            /// 11 + 49 - 20 = 40.
            /// </summary>
            private static void RenderMultiColumnElement(Graphics graphics, Rectangle bounds, string label, Font texFont, System.Drawing.Color textColor, System.Drawing.Color fillColor, System.Drawing.Color borderColor)
            {
                if (bounds.Width == 0 || bounds.Height == 0)
                    return;
                GraphicsState state = graphics.Save();
                bounds.Inflate(-1, -1);
                SizeF textSize = graphics.MeasureString(label, texFont);
                int xText = (int)(bounds.X + bounds.Width / 2 - textSize.Width / 2);
                int yText = (int)(bounds.Y + bounds.Height / 2 - textSize.Height / 2);
                var pointText = new Point(xText, yText);
                using (Brush fillBrush = new SolidBrush(fillColor))
                using (Brush textBrush = new SolidBrush(textColor))
                using (Pen borderPen = new Pen(borderColor))
                {
                    graphics.DrawRectangle(borderPen, bounds);
                    graphics.FillRectangle(fillBrush, bounds);
                    if (textSize.Width <= bounds.Width && textSize.Height <= bounds.Height)
                        graphics.DrawString(label, texFont, textBrush, pointText);
                }
                graphics.Restore(state);
            }

            /// <summary>
            /// Returns the area after the first cell, inset by half of each border width and one
            /// extra pixel on the first side across the grow direction. Integer division means a
            /// 1-pixel border adds no inset. Column directions start below the first cell, and
            /// other directions start to its right.
            /// </summary>
            private Rectangle GetFillArea()
            {
                int borderLeftWidth = _designer.BorderStyles.GetWidth(Border.Left) / 2;
                int borderTopWidth = _designer.BorderStyles.GetWidth(Border.Top) / 2;
                int borderRightWidth = _designer.BorderStyles.GetWidth(Border.Right) / 2;
                int borderBottomWidth = _designer.BorderStyles.GetWidth(Border.Bottom) / 2;
                switch (_designer.ReportItem.GrowDirection)
                {
                    case GrowDirection.Column:
                    case GrowDirection.ColumnReverse:
                        return new Rectangle(ControlBounds.X + borderLeftWidth + 1, ControlBounds.Y + ContentBounds.Height, ControlBounds.Width - borderLeftWidth - borderRightWidth - 1, ControlBounds.Height - ContentBounds.Height - borderBottomWidth);
                    default:
                        return new Rectangle(ControlBounds.X + ContentBounds.Width, ControlBounds.Y + borderTopWidth + 1, ControlBounds.Width - ContentBounds.Width - borderRightWidth, ControlBounds.Height - borderTopWidth - borderBottomWidth - 1);
                }
            }

            /// <summary>
            /// Splits the fill area into elementsCount minus one equal slices using integer
            /// division, and returns slice currentElementIndex minus one. The slice is inset by the
            /// margin along the split direction only. Example: a 200-pixel-wide fill area with
            /// count 3 gives 100-pixel slices; index 2 starts at X + 100 + margin.Left and is 100
            /// pixels minus both side margins wide.
            /// </summary>
            private Rectangle GetElementBounds(Rectangle bounds, int elementsCount, int currentElementIndex, Padding elementMargin)
            {
                switch (_designer.ReportItem.GrowDirection)
                {
                    case GrowDirection.Column:
                    case GrowDirection.ColumnReverse:
                        int elementHeight = bounds.Height / (elementsCount - 1);
                        int elementTop = bounds.Y + (currentElementIndex - 1) * elementHeight + elementMargin.Top;
                        return new Rectangle(bounds.X, elementTop, bounds.Width, elementHeight - elementMargin.Top - elementMargin.Bottom);
                    default:
                        int elementWidth = bounds.Width / (elementsCount - 1);
                        return new Rectangle(bounds.X + (currentElementIndex - 1) * elementWidth + elementMargin.Left, bounds.Y, elementWidth - elementMargin.Left - elementMargin.Right, bounds.Height);
                }
            }
        }

        /// <summary>
        /// Provides the smart-panel action list for a List. It builds property and command items,
        /// and its command handlers set the page the panel opens on.
        /// </summary>
        private sealed class ListActionList : ReportItemCompositeCommands
        {
            private readonly GrapeCity.ActiveReports.PageReportModel.List list;
            private readonly ListDesigner designer;

            /// <summary>
            /// A null designer leaves both fields unset, and a designer whose ReportItem is not a
            /// List throws ArgumentException.
            /// </summary>
            public ListActionList(ListDesigner designer)
                : base(designer)
            {
                if (designer == null)
                    return;
                this.designer = designer;
                this.list = designer.ReportItem;
                if (this.list == null)
                    throw new ArgumentException(nameof(designer));
            }

            /// <summary>
            /// Adds the headers first, then one property item per shadow property that applies to
            /// List. Properties declared on ListDesigner are bound to the designer and all others
            /// to the report item. General actions and inferred command items are appended after
            /// them.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var collection = new DesignerActionItemCollection();

                collection.Add(new DesignerActionHeaderItem("Appearance"));
                collection.Add(new DesignerActionHeaderItem("Data"));
                foreach (PropertyDescriptor prop in designer.ShadowProperties.PropertyDescriptors)
                    if (ReportComponentDesigner.IsDesignerProperty(prop, typeof(GrapeCity.ActiveReports.PageReportModel.List)))
                        collection.Add(new DesignerActionPropertyItem(prop, prop.ComponentType == typeof(ListDesigner) ? designer : designer.ReportItem));

                foreach (DesignerActionItem item in designer.GetGeneralActionList(this))
                    collection.Add(item);
                InferCommandItems(this, collection);

                return collection;
            }

            /// <summary>
            /// Registered for two commands. ID 397 or 28 opens the home page, and 61463 opens the
            /// filters page. A context with any other CommandID still shows the UI with the current
            /// target. The target is reset to HomePage after ShowUI, so a later wizard request made
            /// outside a command gets the home page.
            /// </summary>
            [UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61463, "UpdateGridItemsPropertiesStatus")]
            private CommandStatus OnReportProperties(ICollection _, out ICollection __)
            {
                __ = null;
                if (!(PeekExecutionContext() is CommandID cmdId))
                    return CommandStatus.UnsupportedCommand;

                if (cmdId.ID == 397 || cmdId.ID == 28)
                {
                    designer.SetSmartPanelTarget(SmartPanelPage.HomePage);
                }
                else if (cmdId.ID == 61463)
                {
                    designer.SetSmartPanelTarget(SmartPanelPage.FiltersPage);
                }
                
                if (Component != null && Component.Site != null)
                {
                    if (Component.Site.GetService(typeof(DesignerActionUIService)) is DesignerActionUIService designerActionUIService)
                        designerActionUIService.ShowUI(Component);
                }
                designer.SetSmartPanelTarget(SmartPanelPage.HomePage);

                return CommandStatus.NoError;
            }

            /// <summary>
            /// Opens the panel on the action page for command 61472, and returns UnsupportedCommand
            /// when the context is not a CommandID. The reset to HomePage happens only inside the
            /// site check, so with no component or site the target stays ActionPage until another
            /// command sets it.
            /// </summary>
            [UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61472)]
            private CommandStatus OnEditAction(ICollection _, out ICollection __)
            {
                __ = null;
                if (!(PeekExecutionContext() is CommandID cmdId))
                {
                    return CommandStatus.UnsupportedCommand;
                }
                if (cmdId.ID == 61472)
                {
                    designer.SetSmartPanelTarget(SmartPanelPage.ActionPage);
                    if (Component != null && Component.Site != null)
                    {
                        if (Component.Site.GetService(typeof(DesignerActionUIService)) is DesignerActionUIService designerActionUIService)
                            designerActionUIService.ShowUI(Component);
                        designer.SetSmartPanelTarget(SmartPanelPage.HomePage);
                    }
                }
                return CommandStatus.NoError;
            }

        }
        /// <summary>
        /// Lists the pages CreateWizard can build. HomePage comes first, so it is also the field's
        /// default value.
        /// </summary>
        private enum SmartPanelPage
        {
            HomePage,
            FiltersPage,
            ActionPage
        }
    }
}
