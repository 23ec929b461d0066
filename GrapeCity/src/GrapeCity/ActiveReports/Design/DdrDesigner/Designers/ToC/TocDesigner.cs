/*
 * Provides the report designer for a table-of-contents item. It exposes the item's properties and
 * styles to the property grid and the smart-panel wizards, and keeps one level designer per level.
 * It also paints a design-time preview. TocDesigner creates a DesignerImpl during Initialize, and
 * that object owns the LevelCollection and the item's StyleDesigner. The nested TocGlyph reads
 * that state on each paint to draw numbered, padded level lines in twips. For reports where
 * IsFplReport is true, a FixedSizeGlyph limits resizing to height. It is shown only while this
 * item is the single selected component.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC.LevelPages;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC.ToCPages;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{

    /// <summary>
    /// Toc designer
    /// </summary>
    [ToolboxItem(false)]
    public sealed class TocDesigner : ReportItemDesigner, GrapeCity.ActiveReports.Design.Win.Internal.DirectReferenceDesigner, IFixedSizeDesigner, IWizardProvider
    {
        /// <summary>
        /// Created in InitializeProperties from Initialize; until then StyleDesigner returns null
        /// and the level-related members cannot be used.
        /// </summary>
        private DesignerImpl _designer;

        /// <summary>
        /// Built with AdjustOnlyHeight, so only the fixed height is adjustable; TocGlyph also uses
        /// it for its bounds and frame.
        /// </summary>
        private FixedSizeGlyph _fixedSizeGlyph;

        private const float TwipsPerPoint = 20f;
        private const float TwipsPerInch = 1440f;

        /// <summary>
        /// Created lazily by ControlGlyph and then reused for every paint.
        /// </summary>
        private TocGlyph _controlGlyph;

        public TocDesigner()
        {
            // Registers the default drop size with the culture service: 13cm by 3cm under metric
            // units, otherwise 5in by 1in.
            var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (cultureService != null)
            {
                cultureService.AddPreferableComponentSize(typeof(TocDesigner), cultureService.IsMetric
                    ? new DesignSize((Length)"13cm", (Length)"3cm")
                    : new DesignSize((Length)"5in", (Length)"1in"));
            }
        }

        FixedSizeGlyph IFixedSizeDesigner.FixedSizeGlyph
        {
            get { return _fixedSizeGlyph; }
        }

        DesignPoint IFixedSizeDesigner.CurrentLocation
        {
            get { return CurrentLocation; }
        }

        internal IStyleSheetService StyleSheetService
        {
            get;
            private set;
        }

        internal override StyleDesigner StyleDesigner
        {
            get { return _designer == null ? null : _designer.StyleDesigner; }
        }

        private TableOfContents Toc
        {
            get { return ReportItem as TableOfContents; }
        }

        /// <summary>
        /// Initialize toc designer
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // InitializeProperties must run before the Levels subscription below, because it is
            // what creates _designer and its LevelCollection.
            AccessibleName = component.Site.Name;
            InitializeProperties(Toc);

            if (_designer != null && _designer.Levels != null)
                _designer.Levels.ListChanged += LevelsOnListChanged;
            if (NotificationService != null)
                NotificationService.SelectionChanged += SelectionChangedCallback;

            // The style sheet service is resolved last; the glyph passes it to numbering,
            // background and brush lookups, which must tolerate it being null.
            StyleSheetService = GetService(typeof(IStyleSheetService)) as IStyleSheetService;
        }

        /// <summary>
        /// Called after table of contents is created
        /// </summary>
        public override void InitializeComponentDefaults()
        {
            base.InitializeComponentDefaults();
            if (Toc == null)
                return;
            // Every existing level gets 2pt padding on all four sides, matching what
            // LevelCollection.CreateItem gives newly added levels.
            var padding = new PaddingDesigner("2pt", "2pt", "2pt", "2pt");
            foreach (var level in _designer.Levels)
                level.Style.Padding = padding;
        }

        /// <summary>
        /// Applies only when IsFplReport is true: the fixed-size glyph is attached only when this
        /// item is the sole selection, otherwise removed, and the adorner layer is repainted either
        /// way.
        /// </summary>
        private void SelectionChangedCallback(object sender, EventArgs e)
        {
            if (GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(Component))
            {
                if (IsComponentSelected && SelectionService.SelectionCount == 1)
                {
                    BehaviorService.AddToDefaultAdorner(_fixedSizeGlyph);
                }
                else
                {
                    BehaviorService.RemoveGlyph(_fixedSizeGlyph);
                }

                BehaviorService.Invalidate();
            }
        }

        /// <summary>
        /// Unhooks the level list handler; the selection handler and fixed-size glyph are removed
        /// only when IsFplReport is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_designer != null && _designer.Levels != null)
                    _designer.Levels.ListChanged -= LevelsOnListChanged;
                if (GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(Component))
                {
                    NotificationService.SelectionChanged -= SelectionChangedCallback;
                    BehaviorService.RemoveGlyph(_fixedSizeGlyph);
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Any add, remove or change in the level list only triggers a repaint; the glyph rebuilds
        /// the whole preview from the current levels.
        /// </summary>
        private void LevelsOnListChanged(object sender, ListChangedEventArgs e)
        {
            if (BehaviorService != null)
                BehaviorService.Invalidate();
        }

        /// <summary>
        /// Label is always hidden; FixedHeight and OverflowName are shown only when IsFplReport is
        /// true for the item; other names defer to the base rule.
        /// </summary>
        protected override bool IsApplicable(string propertyName)
        {
            switch (propertyName)
            {
                case "Label":
                    return false;
                case "FixedHeight":
                case "OverflowName":
                    return GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsFplReport(ReportItem);
            }

            return base.IsApplicable(propertyName);
        }

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // Any change to a component drops cached rendering objects and repaints, so the
            // preview picks up the new values.
            if (e != null && e.Component != null)
            {
                DeleteRenderingObjects();
                BehaviorService.Invalidate();
            }

            // A style sheet change matters only when the item or a level uses a named style; each
            // level's cached computed style is then invalidated so it is resolved again.
            if (e != null && e.Component is StyleSheetDesigner && HasStyleName())
            {
                foreach (LevelDesigner level in _designer.Levels)
                {
                    level.Style.InvalidateComputedStyle();
                }
            }

            base.OnComponentChanged(sender, e);
        }

        /// <summary>
        /// True if the item itself has a style name or at least one level uses a StyleName that
        /// differs from the default style's name.
        /// </summary>
        protected override bool HasStyleName()
        {
            return base.HasStyleName() || _designer.Levels.Any(a => a.Style.StyleName != Style.DefaultStyle.StyleName);
        }

        /// <summary>
        /// See base
        /// </summary>
        public override void CopyReportItemProperties(ReportItem fromItem)
        {
        }

        private void InitializeProperties(TableOfContents reportItem)
        {
            _designer = new DesignerImpl(reportItem, this);
            _fixedSizeGlyph = new FixedSizeGlyph(BehaviorService, this, FixedSizeGlyphBehavior.AdjustOnlyHeight);

            // Each property descriptor built by DesignerImpl is stored as a shadow property under
            // its own name, which is how the grid shows FixedHeight, Levels, OverflowName and the
            // style entries.
            foreach (PropertyDescriptor property in _designer.GetProperties().OfType<PropertyDescriptor>())
            {
                ShadowProperties[property.Name] = property;
            }

            // FixedSize stays settable in code but is not shown in the property grid.
            AddProperty(this, x => x.FixedSize, new BrowsableAttribute(false));
        }

        [ShadowProperty("PropertySize", "PropertySizeDescription", true)]
        [LocalizedCategory("Layout")]
        [DisplayName("Size")]
        [RefreshProperties(RefreshProperties.All)]
        protected override DesignSize ComponentSize
        {
            get
            {
                return base.ComponentSize;
            }
            set
            {
                // The requested size is first clamped to the designer's min/max; the fixed size is
                // then derived from that clamped size with no width and the current FixedHeight.
                value = RestrictToMinMaxSize(value);

                var fixedSize = UpdateFixedSize(new DesignSize(Length.Empty, Toc.FixedHeight), value);
                // Outside an undo the new fixed size goes through SetShadowProperty; while an undo
                // is replaying it is written straight to FixedSize. The component size is applied
                // last in both cases.
                if (!UndoService.UndoInProgress)
                {
                    SetShadowProperty("FixedSize", fixedSize);
                }
                else
                {
                    FixedSize = fixedSize;
                }

                base.ComponentSize = value;
            }
        }

        /// <summary>
        /// Gets or sets fixed size for toc
        /// </summary>
        public DesignSize FixedSize
        {
            // Width comes from the component width; height comes from the item's FixedHeight.
            get { return GetComponentFixedSize(ComponentWidth, Toc.FixedHeight); }
            set
            {
                // The value is clamped first, and only its height is stored; the width part is
                // dropped.
                value = RestrictFixedSize(value);
                Toc.FixedHeight = value.Height;
            }
        }

        /// <summary>
        /// Creates <see cref="IWizardNavigator"/> instance for Toc.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            var title = Resources.ToCSmartPanel.ToCSmartPanelTitle;
            ISite site = ReportItem.Site;
            var wizard = new WizardGroup(null, null, site);
            // Four steps, in this order: general, visibility, appearance and data output. Each
            // page is attached to the shared DesignerImpl, so edits in the wizard and the property
            // grid act on the same objects.
            wizard.AddStep(new ToCPages.GeneralPage(site, this).Attach(_designer, true), title, Resources.ToCSmartPanel.StepGeneral, Resources.ToCSmartPanel.General_16);
            wizard.AddStep(new ToCPages.VisibilityPage(site, this).Attach(_designer, true), title, Resources.ToCSmartPanel.StepVisibility, Resources.ToCSmartPanel.Visibility_16);
            wizard.AddStep(new ToCPages.AppearancePage(site, this).Attach(_designer, true), title, Resources.ToCSmartPanel.StepAppearance, Resources.ToCSmartPanel.Appearance_16);
            wizard.AddStep(new ToCPages.DataOutputPage(site, this).Attach(_designer, true), title, Resources.ToCSmartPanel.StepDataOutput, Resources.ToCSmartPanel.DataOutput_16);
            return wizard;
        }

        public override Glyph ControlGlyph
        {
            get { return _controlGlyph ?? (_controlGlyph = new TocGlyph(BehaviorService, this)); }
        }

        /// <summary>
        /// Toc designer implementation
        /// </summary>
        internal sealed class DesignerImpl : ItemDesignerBase
        {
            /// <summary>
            /// The item being designed; its Style and properties are what the registered
            /// descriptors read and write.
            /// </summary>
            private readonly TableOfContents _toc;
            private readonly TocDesigner _tocDesigner;
            private readonly StyleDesigner _styleDesigner;

            public DesignerImpl(TableOfContents toc, TocDesigner designer)
            {
                _toc = toc;
                _tocDesigner = designer;
                Site = toc.Site;
                // Builds one LevelDesigner per existing level of the item through
                // LevelCollection.New.
                Levels = LevelCollection.New(toc, Site);
                // FixedHeight is registered on this object rather than on the item, so grid edits
                // go through TocDesigner.FixedSize and its clamping.
                AddProperty(this, x => x.FixedHeight, Categories.Layout, new TypeConverterAttribute(typeof(LengthConverter)));
                AddProperty(toc, x => x.OverflowName, Categories.Data, new TypeConverterAttribute(typeof(OverflowNameConverter)),
                    new DescriptionAttribute(Resources.CommonResources.PropertyOverflowNameDescription));
                AddProperty(this, x => x.Levels, Categories.Data, new DescriptionAttribute(Resources.CommonResources.PropertyLevelsDescription));
                // Page break properties are offered only when the item is not in a dashboard
                // report.
                if (!GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsDashboardReport(toc))
                {
                    AddProperty(toc, x => x.PageBreakAtStart, Categories.Layout);
                    AddProperty(toc, x => x.PageBreakAtEnd, Categories.Layout);
                }
                AddProperty(toc, x => x.NewPage, new DisplayNameAttribute(Resources.Ddr.Resources.PropertyNewPage),
                    new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription), Categories.Layout,
                    Attributes.Get<object, DefaultValueAttribute>(DesignerDefaults.NewPage));

                // Only these style properties are editable on the item itself; per-level text
                // styling lives on each LevelDesigner.
                var designedProperties = new[] { Styles.BorderStyle, Styles.BorderWidth, Styles.BorderColor,
                    Styles.BackgroundColor, Styles.MaxLevel, Styles.StyleName };
                _styleDesigner = new StyleDesigner(toc.Style, toc, designedProperties);
                _styleDesigner.SetBordersNotExpandableTypeConverters();
                _styleDesigner.SetRdl2008();

                RegisterStyles(this, _styleDesigner, designedProperties);
            }

            public StyleDesigner StyleDesigner
            {
                get { return _styleDesigner; }
            }

            public LevelCollection Levels { get; private set; }

            /// <summary>
            /// Proxies TocDesigner.FixedSize; setting passes a zero width, which the FixedSize
            /// setter ignores anyway since it keeps only the height.
            /// </summary>
            public Length FixedHeight
            {
                get { return _tocDesigner.FixedSize.Height; }
                set { _tocDesigner.FixedSize = new DesignSize(_tocDesigner.DesignerCultureService.ZeroLength, value); }
            }
        }

        [Editor(typeof(SmartPanelComponentEditor), typeof(ComponentEditor))]
        internal sealed class LevelDesigner : ItemDesignerBase, IItemDesigner<TableOfContentsLevel>, IWizardProvider
        {
            /// <summary>
            /// Name of level
            /// </summary>
            public readonly PropertyDescriptor NameProperty;
            public const string DefaultPadding = "2pt";

            public LevelDesigner(TableOfContentsLevel level)
            {
                Component = level;
                AddProperty(level, x => x.DataElementName, Categories.Data);
                // The Name descriptor is kept so other code can refer to the level's name property
                // directly.
                NameProperty = AddProperty(level, x => x.Name, Categories.Misc);
                // The level's style editor covers text, fill, padding, indent and page-number
                // options; the glyph reads most of these from ComputedStyle when painting.
                var designedProperties = new[] { Styles.BackgroundColor, Styles.Color, Styles.Font, Styles.Padding,
                    Styles.TextAlign, Styles.TextDecoration, Styles.DisplayFillCharacters, Styles.DisplayPageNumber,
                    Styles.LeadingChar, Styles.TextIndent, Styles.StyleName};
                Style = new StyleDesigner(level.Style, designedProperties, false);

                RegisterStyles(this, Style, designedProperties);
            }

            [Browsable(false)]
            public new TableOfContentsLevel Component
            {
                get;
                private set;
            }

            [Browsable(false)]
            public new StyleDesigner Style
            {
                get;
                private set;
            }

            public IWizardNavigator CreateWizard()
            {
                var title = Resources.ToCSmartPanel.LevelSmartPanelTitle;
                // Four steps, in this order: general, appearance, font and format, each attached
                // to this level designer.
                var wizard = new WizardGroup(null, null, Site);
                wizard.AddStep(new LevelPages.GeneralPage(Site).Attach(this, true), title, Resources.ToCSmartPanel.StepGeneral, Resources.ToCSmartPanel.General_16);
                wizard.AddStep(new LevelPages.AppearancePage(Site).Attach(this, true), title, Resources.ToCSmartPanel.StepAppearance, Resources.ToCSmartPanel.Appearance_16);
                wizard.AddStep(new LevelPages.FontPage(Site).Attach(this, true), title, Resources.ToCSmartPanel.StepFont, Resources.ToCSmartPanel.Font_16);
                wizard.AddStep(new LevelPages.FormatPage(Site).Attach(this, true), title, Resources.ToCSmartPanel.StepFormat, Resources.ToCSmartPanel.Format_16);
                return wizard;
            }
        }

        internal sealed class LevelCollection : DesignCollection<TableOfContentsLevel, LevelDesigner>
        {
            private readonly TableOfContents _toc;

            private LevelCollection(TableOfContents toc)
            {
                _toc = toc;
            }

            /// <summary>
            /// Construction goes through New so the site is set before Initialize fills the
            /// collection from the item's levels.
            /// </summary>
            public static LevelCollection New(TableOfContents toc, ISite site)
            {
                var col = new LevelCollection(toc)
                {
                    Site = site
                };
                col.Initialize(toc.Levels);
                return col;
            }

            /// <summary>
            /// Picks the first free name of the form prefix plus number, counting up from 1: if
            /// levels named with 1 and 2 already exist, the new one gets 3. Levels with empty names
            /// are ignored in the check.
            /// </summary>
            protected override TableOfContentsLevel CreateItem(Type itemType)
            {
                string name;
                var num = 1;
                do
                {
                    name = Resources.ToCSmartPanel.LevelPrefix + num++;
                } while (_toc.Levels.Any(level => !string.IsNullOrEmpty(level.Name) && level.Name.Equals(name)));
                TableOfContentsLevel item = new TableOfContentsLevel()
                {
                    Name = name
                };
                // A new level starts with 2pt padding on every side, the same value
                // InitializeComponentDefaults sets.
                item.Style.PaddingLeft = item.Style.PaddingRight = "2pt";
                item.Style.PaddingTop = item.Style.PaddingBottom = "2pt";
                return item;
            }

            public override LevelDesigner CreateDesigner(TableOfContentsLevel item)
            {
                return new LevelDesigner(item);
            }
        }

        private sealed class TocGlyph : ControlBodyGlyph
        {
            /// <summary>
            /// A placeholder shown where a real page number would appear, after the last tab of
            /// each preview line.
            /// </summary>
            private static readonly string PageNumberFake = GrapeCity.ActiveReports.Design.Resources.CommonResources.PageNumberFakeSymbol;

            private readonly TocDesigner _designer;
            /// <summary>
            /// A preview-only level that is not part of the item; it is built once on first use and
            /// reused.
            /// </summary>
            private LevelDesigner _licenseItemLevel;

            public TocGlyph(BehaviorService behaviorService, TocDesigner designer)
                : base(behaviorService, designer, null)
            {
                _designer = designer;
            }


            public override Rectangle ClipBounds
            {
                get
                {
                    // Grows the clip by one pixel in width and height, so drawing on the right and
                    // bottom edge of ControlBounds is still visible.
                    var clipBounds = ControlBounds;
                    clipBounds.Width = clipBounds.Width + 1;
                    clipBounds.Height = clipBounds.Height + 1;
                    return clipBounds;
                }
            }

            public override Rectangle Bounds
            {
                get
                {
                    // When a fixed-size glyph exists, hit testing and selection use its fixed-size
                    // bounds; ControlBounds keeps the plain base bounds for painting.
                    return _designer != null && _designer._fixedSizeGlyph != null
                        ? _designer._fixedSizeGlyph.GetFixedSizeBounds() : base.Bounds;
                }
            }

            protected internal override Rectangle ControlBounds => base.Bounds;

            private LevelDesigner LicenseItemLevel
            {
                get
                {
                    if (_licenseItemLevel == null)
                    {
                        // The banner level has red, centered text at the minimum text indent, and
                        // page numbers are switched off below. Its name is a formatted resource
                        // string that Paint compares against to skip extending the numbering.
                        var component = new TableOfContentsLevel()
                        {
                            Name = string.Format(Resources.ToCSmartPanel.TocLicenseBanner, GrapeCity.ActiveReports.Design.Win.Internal.ProductInfo.MajorVersion, "sales@vendor.example"),
                            Style =
                            {
                                Color = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Red"),
                                TextAlign = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("Center"),
                                TextIndent = Style.MinTextIndent.ToString(CultureInfo.InvariantCulture),
                            }
                        };
                        var designer = _designer._designer;
                        _licenseItemLevel = new LevelDesigner(component)
                        {
                            Style =
                            {
                                DisplayPageNumber = false
                            }
                        };
                        // The site resolves the DesignerImpl site only when it is asked for, under
                        // the name "licenseItem".
                        _licenseItemLevel.Site = new ItemSite(() => designer.Site, _licenseItemLevel, "licenseItem");
                    }
                    return _licenseItemLevel;
                }
            }

            public override void Paint(PaintEventArgs e)
            {
                // The fixed-size frame is drawn before anything else, so it also appears when only
                // the selection is painted.
                if (_designer._fixedSizeGlyph != null)
                    _designer._fixedSizeGlyph.RenderFixedSizeFrame(e.Graphics);

                if (PaintSelectionOnly(e))
                {
                    base.Paint(e);
                    return;
                }

                var graphics = e.Graphics;
                // Graphics state is saved here and restored in the finally block, so the unit,
                // scale, transform and text hint changes below never reach the caller.
                var savedState = graphics.Save();
                graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;

                try
                {
                    // Pixels to twips: at 96 DPI each factor is 1440 / 96 = 15, so a 480 px wide
                    // control becomes 7200 twips (5 in).
                    var hScale = TwipsPerInch / graphics.DpiX;
                    var vScale = TwipsPerInch / graphics.DpiY;
                    // The current translation is converted to twips and the difference is
                    // appended, so the origin stays in place once the page unit becomes twips.
                    var x = graphics.Transform.OffsetX * hScale;
                    var y = graphics.Transform.OffsetY * vScale;
                    graphics.TranslateTransform(x - graphics.Transform.OffsetX, y - graphics.Transform.OffsetY, System.Drawing.Drawing2D.MatrixOrder.Append);

                    var savedUnit = graphics.PageUnit;
                    var savedScale = graphics.PageScale;
                    // The control rectangle in twips; savedTransform is the running top-left
                    // corner where each level line starts.
                    var bounds = new RectangleF(ControlBounds.X * hScale, ControlBounds.Y * vScale, ControlBounds.Width * hScale, ControlBounds.Height * vScale);
                    var savedTransform = new PointF(bounds.Left, bounds.Top);

                    var evaluator = _designer.GetService(typeof(Core.Rendering.IExpressionEvaluatorService))
                        as Core.Rendering.IExpressionEvaluatorService;
                    // Without an expression evaluator nothing is drawn; the finally block still
                    // restores the graphics, but the base paint is skipped.
                    if (evaluator == null) return;
                    GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions.TwipsUnit(graphics);

                    var configurationManager = GlobalServices.Instance.EnsureConfigurationManager();
                    var canvas = GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.Create(graphics, _designer.FontsFactory, new GrapeCity.ActiveReports.Drawing.Gdi.GraphicsCanvasFactory.CanvasSettings
                    {
                        LineBreaking = GrapeCity.ActiveReports.Configuration.SettingsExtensions.GetLineBreaking(configurationManager)
                    });

                    // The item's own background is filled first, and each level's background is
                    // painted over it.
                    FillRectangle(canvas, evaluator, _designer.Toc.Style, _designer.StyleSheetService, bounds);
                    var docMap = _designer.GetReportDefinition()?.Report.DocumentMap ?? new DocumentMap();
                    // levelIndexes starts as {1} and gains one more 1 after every real level. The
                    // first level is numbered "1", the second "1.1", the third "1.1.1", which
                    // shows the nesting depth of each level.
                    int[] pn = { 1 };
                    var levelIndexes = pn;
                    var designer = _designer._designer;
                    var levelDesigners = new List<LevelDesigner>();
                    var report = _designer.GetReportDefinition();
                    // Under any license level other than Professional or ProfessionalTrial, the
                    // banner level is drawn first, above the real levels.
                    if (report.LicenseLevel != Extensibility.Rendering.Components.LicenseLevel.Professional && report.LicenseLevel != Extensibility.Rendering.Components.LicenseLevel.ProfessionalTrial)
                        levelDesigners.Add(LicenseItemLevel);
                    levelDesigners.AddRange(designer.Levels);
                    foreach (var levelDesigner in levelDesigners)
                    {
                        var level = levelDesigner.Component;
                        var levelStr = FormatLevels(docMap, levelIndexes, _designer.StyleSheetService);

                        // Only real levels extend the numbering; the banner is drawn with the
                        // current indexes but does not deepen them.
                        if (level.Name != string.Format(Resources.ToCSmartPanel.TocLicenseBanner, GrapeCity.ActiveReports.Design.Win.Internal.ProductInfo.MajorVersion, "sales@vendor.example"))
                        {
                            levelIndexes = levelIndexes.Concat(pn).ToArray();
                        }
                        // The index is -1 for the banner, which then has no style sheet level and
                        // takes the document map's default numbering style.
                        var ind = designer.Levels.IndexOf(levelDesigner);
                        var styleLevel = ind < 0 ? null : _designer.StyleSheetService.GetStyle(ind + 1);
                        NumberingStyle? numStyle = styleLevel != null ? (NumberingStyle?)Enum.Parse(typeof(NumberingStyle), styleLevel.NumberingStyle.ToString(), true) : null;
                        // Numbering style, in order of preference: the style sheet level at ind +
                        // 1 if it is set and not None, then the document map level at ind, then
                        // the document map default.
                        numStyle = numStyle.HasValue == true && numStyle.Value != NumberingStyle.None
                            ? numStyle.Value
                            : ind >= 0 && ind < docMap.Levels.Count ? docMap.Levels[ind].NumberingStyle : docMap.NumberingStyle;
                        // A number is shown only when the formatted number is not empty, the line
                        // is not the banner, and the chosen style is not None.
                        var isEnableNumeration = !string.IsNullOrEmpty(levelStr) &&
                            ReferenceEquals(levelDesigner, _licenseItemLevel) == false && numStyle.Value != NumberingStyle.None;
                        string fillChar = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Evaluate<string>(evaluator, levelDesigner.Style.ComputedStyle.LeadingChar, "");
                        IPadding padding = levelDesigner.Style.ComputedStyle.Padding;
                        var left = new Length((string)evaluator.Evaluate(padding.Left));
                        var right = new Length((string)evaluator.Evaluate(padding.Right));
                        var top = new Length((string)evaluator.Evaluate(padding.Top));
                        var bottom = new Length((string)evaluator.Evaluate(padding.Bottom));

                        // Padding is converted to twips and multiplied by the conversion service's
                        // scaling factor, so it scales together with the text.
                        float scl = _designer.ConversionService.ScalingFactor;
                        var lft = left.ToTwips() * scl;
                        var tp = top.ToTwips() * scl;
                        var rgt = right.ToTwips() * scl;
                        var btm = bottom.ToTwips() * scl;

                        // Text and tab stops use the width left after padding: a 7200 twip line
                        // with 40 twips of padding on each side leaves 7120.
                        var lineWidth = bounds.Width - lft - rgt;

                        var color = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.ColorFromString(GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Evaluate<string>(evaluator, levelDesigner.Style.ComputedStyle.Color, "Black"));
                        var font = GetFont(evaluator, levelDesigner.Style);
                        var pageNum = levelDesigner.Style.DisplayPageNumber;
                        var canDrawFillChar = levelDesigner.Style.DisplayFillCharacters;
                        var tabStop = "\t" + PageNumberFake;
                        // Layout of a line: optional number and tab, then the level name, then a
                        // tab and the page-number placeholder. With numbering and page numbers on,
                        // level 2 gives "1.1", tab, its name, tab, placeholder.
                        var docStr = string.Format("{0}{1}{2}", isEnableNumeration ? levelStr + "\t" : "", level.Name, pageNum ? tabStop : "");
                        var horStringFormat = GetStringFormat(evaluator, levelDesigner.Style.ComputedStyle.TextAlign);
                        // The width of the number alone sets the minimum position of the first tab
                        // stop, so the name never overlaps the number.
                        var levelSize = _designer.MetricsProvider.MeasureString(font, levelStr, horStringFormat, float.PositiveInfinity, float.PositiveInfinity).Width;
                        var strFormat = GetStringFormatEx(levelDesigner, levelSize, lineWidth,
                            horStringFormat, isEnableNumeration, canDrawFillChar ? fillChar : " ");
                        // Measuring against lineWidth with word wrap gives the wrapped height; it
                        // is rounded, and that height sets how far the cursor moves down.
                        var textMetrics = _designer.MetricsProvider.MeasureString(font, docStr, strFormat, lineWidth, float.PositiveInfinity);
                        var levelBounds = new SizeF((float)Math.Round(textMetrics.Width), (float)Math.Round(textMetrics.Height));

                        // The background covers the text height plus top and bottom padding,
                        // starting at the current cursor before the top padding is added.
                        DrawLevelBackground(_designer, levelDesigner, evaluator, savedTransform.Y, bounds, levelBounds.Height + tp + btm, canvas);
                        savedTransform.Y += tp;
                        DrawText(docStr, canvas, font, color, strFormat, savedTransform.X + lft,
                            savedTransform.Y, bounds.Right - rgt, bounds.Bottom, levelBounds);
                        // Moves the cursor past the text and bottom padding, so the next level
                        // starts right below this one.
                        savedTransform.Y += levelBounds.Height + btm;
                    }

                    // Page unit and scale are reset before DoParentSelection, so the selection is
                    // drawn in the caller's units rather than in twips.
                    graphics.PageUnit = savedUnit;
                    graphics.PageScale = savedScale;

                    DoParentSelection(e.Graphics);
                }
                finally
                {
                    graphics.Restore(savedState);
                }

                base.Paint(e);
            }



            private static Drawing.StringAlignmentEx GetHorizontalAlignment(Core.Rendering.IExpressionEvaluatorService evaluator, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo horAlignExpression)
            {
                // Empty, General, Left and Justify become Near alignment, Center becomes Center,
                // and any other value, such as Right, becomes Far.
                var horAlignment = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Evaluate<string>(evaluator, horAlignExpression, "General");
                if (string.IsNullOrEmpty(horAlignment) ||
                    string.Equals(horAlignment, "General", StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(horAlignment, "Left", StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(horAlignment, "Justify", StringComparison.InvariantCultureIgnoreCase))
                    return Drawing.StringAlignmentEx.Near;
                return string.Equals(horAlignment, "Center", StringComparison.InvariantCultureIgnoreCase) ? Drawing.StringAlignmentEx.Center : Drawing.StringAlignmentEx.Far;
            }

            private Drawing.StringFormatEx GetStringFormatEx(LevelDesigner levelDesigner, float levelSize, float lineWidth, Drawing.StringFormatEx horStringFormat,
                bool isEnableNumeration, string fillChar)
            {
                // At most two tab stops: a left stop for the name after the number, and a right
                // stop for the page number.
                var tabStops = new List<Extensibility.Rendering.Components.TabStop>();
                if (isEnableNumeration == true)
                {
                    // The left stop sits at the level's text indent in scaled twips, but never
                    // before the end of the number: an indent of 0 with a 180-twip wide number
                    // puts the stop at 180.
                    var textIndent = new Length((string)levelDesigner.Style.ComputedStyle.TextIndent).ToTwips() * _designer.ConversionService.ScalingFactor;
                    if (textIndent < levelSize) textIndent = levelSize;
                    tabStops.Add(new Extensibility.Rendering.Components.TabStop((int)textIndent, " ", Extensibility.Rendering.Components.TabType.Left));
                }

                // The right stop sits at the full line width, so the page number ends at the right
                // padding; the gap before it is filled with the leader character, or a space when
                // fill characters are off.
                if (levelDesigner.Style.DisplayPageNumber)
                    tabStops.Add(new Extensibility.Rendering.Components.TabStop((int)lineWidth, fillChar, Extensibility.Rendering.Components.TabType.Right));

                // The shared horizontal format is cloned so the word wrap and tab stops added here
                // do not change the format used to measure the number width.
                var strFormat = horStringFormat.Clone();
                strFormat.WrapMode = Drawing.WrapMode.WordWrap;
                strFormat.TabStops = Extensibility.Rendering.Components.ItemCollectionExtensions.ToItemCollection(tabStops);
                return strFormat;
            }

            private static void DrawText(string docStr, Drawing.IDrawingCanvas canvas, Drawing.FontInfo font, Color color,
                GrapeCity.ActiveReports.Drawing.StringFormatEx strFormat,
                float left, float top, float right, float bottom, SizeF levelBounds)
            {
                // The text box runs from the padded left edge to the padded right edge, and its
                // height is clipped to the space left in the control.
                var bounds = CalculateBounds(left, top, right, bottom, levelBounds.Height);
                canvas.DrawString(docStr, font, canvas.CreateSolidBrush(color), bounds, strFormat);
            }

            private static void DrawLevelBackground(TocDesigner designer, LevelDesigner levelDesigner, Core.Rendering.IExpressionEvaluatorService evaluator, float top, RectangleF pageRect, float height, Drawing.IDrawingCanvas canvas)
            {
                // The level background spans the full width of the item, not just the padded text
                // area; nothing is painted once the cursor is past the bottom.
                var bounds = CalculateBounds(pageRect.Left, top, pageRect.Right, pageRect.Bottom, height);
                if (bounds.IsEmpty) return;
                FillRectangle(canvas, evaluator, levelDesigner.Component.Style, designer.StyleSheetService, bounds);
            }

            /// <summary>
            /// Formats each index by its position: position i uses the style sheet level i + 1 if
            /// it has a numbering style other than None, else document map level i, else the map
            /// default. Empty parts are dropped and the rest are joined with dots, for example
            /// "1.1".
            /// </summary>
            private static string FormatLevels(DocumentMap docMap, IEnumerable<int> levelIndices, IStyleSheetService styleSheetService)
            {
                return string.Join(".",
                    levelIndices.Select((index, i) =>
                                    {
                                        var styleLevel = styleSheetService == null ? null : styleSheetService.GetStyle(i + 1);
                                        NumberingStyle? numStyle = styleLevel != null ? (NumberingStyle?)Enum.Parse(typeof(NumberingStyle), styleLevel.NumberingStyle.ToString(), true) : null;
                                        if (numStyle.HasValue && numStyle.Value != NumberingStyle.None)
                                        {
                                            return Rendering.Tools.ConvertNumber.ToString(index, numStyle.Value);
                                        }
                                        else
                                        {
                                            var numberingStyle = i < docMap.Levels.Count ? docMap.Levels[i].NumberingStyle : docMap.NumberingStyle;
                                            return Rendering.Tools.ConvertNumber.ToString(index, numberingStyle);
                                        }
                                    }
                    ).Where(levelStr => !string.IsNullOrEmpty(levelStr)).ToArray());
            }

            private static Drawing.StringFormatEx GetStringFormat(Core.Rendering.IExpressionEvaluatorService evaluator, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo horAlignExpression)
            {
                // Starts from the generic default; trailing spaces are measured so tab and padding
                // widths count; text is trimmed at word boundaries, and lines stop at the layout
                // height.
                var strFormat = Drawing.StringFormatEx.GetGenericDefault;
                strFormat.LineLimit = true;
                strFormat.MeasureTrailingSpaces = true;
                strFormat.Trimming = Drawing.StringTrimmingEx.Word;
                strFormat.Alignment = GetHorizontalAlignment(evaluator, horAlignExpression);
                return strFormat;
            }

            private static RectangleF CalculateBounds(float left, float top, float right, float bottom, float contentHeight)
            {
                // Returns an empty rectangle when there is no horizontal or vertical room.
                // Otherwise the height is clipped to the room left: top 1000, bottom 1200 and
                // content 300 give height 200.
                if (left >= right || top >= bottom)
                    return RectangleF.Empty;
                var width = right - left;
                var height = Math.Min(contentHeight, bottom - top);
                if (width < 0 || height < 0)
                    return RectangleF.Empty;
                return new RectangleF(left, top, width, height);
            }

            private Drawing.FontInfo GetFont(Core.Rendering.IExpressionEvaluatorService evaluator, StyleDesigner style)
            {
                // Each font part falls back to a default when it does not evaluate: Arial, 10pt,
                // Normal style, Normal weight, no decoration. The size in points is then scaled by
                // the conversion service.
                IFont font = style.ComputedStyle.Font;
                var fontFamily = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Evaluate<string>(evaluator, font.FontFamily, "Arial");

                var length = new Length(GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Evaluate<string>(evaluator, font.FontSize, "10pt"));
                var fontStyle = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Evaluate<string>(evaluator, font.FontStyle, "Normal");
                var fontWeight = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Evaluate<string>(evaluator, font.FontWeight, "Normal");
                var textDecoration = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Evaluate<string>(evaluator, style.ComputedStyle.TextDecoration, "None");
                return new Drawing.FontInfo(fontFamily, _designer.ConversionService.ScaleFontSize(length.ToPoints()), fontStyle, fontWeight, textDecoration);
            }

            private static void FillRectangle(Drawing.IDrawingCanvas canvas, Core.Rendering.IExpressionEvaluatorService evaluator, Style style, IStyleSheetService styleSheetService, RectangleF bounds)
            {
                // The brush is built from a DesignStyle that combines the style with the style
                // sheet and evaluator, so named styles and expressions affect the fill. The brush
                // is disposed right after the fill.
                RectangleF savedBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);
                using (Drawing.BrushEx brush = Rendering.GraphicalRenderers.DrawingCanvasExtension.CreateBrush(canvas, new DesignStyle(style, styleSheetService, evaluator), savedBounds))
                    canvas.FillRectangle(brush, savedBounds);
            }
        }
    }
}
