/*
 * Provides the design-time surface for a formatted-text report item whose content is an HTML
 * expression stored in the item's custom properties. The glyph's Paint pulls FormattedTextImage,
 * which keeps a cached metafile of the item. It fills that metafile with either a help message or
 * the output of FormattedTextDesignerHelper.Render, which evaluates the HTML, lays it out through
 * BuildContainingBlock and CreateInitialBlock, and draws it on a GDI+ render context. The cache is
 * cleared when the component or its style designer changes, and rebuilt when the size no longer
 * matches. SmartPanelTarget must be set before the smart panel opens, because CreateWizard reads
 * it to choose the wizard page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using System.Drawing.Text;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Annotations;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Enterprise.Data.Expressions;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
    using System.Runtime.InteropServices;
    using System.Globalization;
    using GrapeCity.ActiveReports.Annotations;
    using GrapeCity.ActiveReports.Core.Rendering;
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    using GrapeCity.ActiveReports.Design.Tools;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rendering.Image;
    using GrapeCity.ActiveReports.ReportsCore.Tools;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.HtmlEditor;
    using GrapeCity.ActiveReports.Document;
    using GrapeCity.ActiveReports.Drawing.Core;
    using GrapeCity.ActiveReports.FormattedText.Layout;
    using GrapeCity.ActiveReports.Configuration;
    using GrapeCity.ActiveReports.Drawing.Gdi;

    /// <summary>
    /// Designer for the formatted-text custom report item. It exposes Html, EncodeMailMergeFields
    /// and MailMergeFields as designer properties, all backed by the item's custom property
    /// collection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Guid("6506BA6D-292E-40cc-945E-FDED21347890")]
    [System.ComponentModel.ToolboxItem(false)]
    [GrapeCity.ActiveReports.Design.Win.Internal.DesignerCategory("FormattedText")]
    [ToolboxBitmap(typeof(GrapeCity.ActiveReports.Design.Resources.Toolbox.ToolboxResources), "formattedText.bmp")]
    internal sealed class FormattedTextDesigner : CustomReportItemDesigner
        , IValidateable
        , IWizardProvider
    {
        /// <summary>
        /// Created on first access to ControlGlyph and reused afterwards.
        /// </summary>
        private FormattedTextControlGlyph _controlGlyph;
        /// <summary>
        /// Cached preview metafile. Null means it must be redrawn on the next paint;
        /// OnComponentChanged and a size mismatch both set it back to null.
        /// </summary>
        private Image _formattedTextImage;
        /// <summary>
        /// Built on first use by DesignerHelper, which captures the expression evaluator available
        /// at that moment.
        /// </summary>
        private FormattedTextDesignerHelper _designerHelper;

        /// <summary>
        /// Registers the default width and height for new items with the culture service, but only
        /// when GlobalServices can supply that service.
        /// </summary>
        static FormattedTextDesigner()
        {
            DesignerCultureService designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (designerCultureService != null)
            {
                designerCultureService.AddPreferableComponentSize(typeof(FormattedTextDesigner), new DesignSize(designerCultureService.FormattedTextDefaultWidth, designerCultureService.FormattedTextDefaultHeight));
            }
        }


        public override Glyph ControlGlyph
        {
            get { return _controlGlyph ?? (_controlGlyph = new FormattedTextControlGlyph(this)); }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // The component must already be sited here, since its site name becomes the accessible
            // name.
            AccessibleName = component.Site.Name;
            ActionLists.Add(new FormattedTextActionList(this));
        }

        /// <summary>
        /// Returns null for a zero width or height, so the glyph then draws no image. Otherwise it
        /// reuses the cached metafile while its size still equals Width by Height, and records a
        /// new one when it doesn't.
        /// </summary>
        private Image FormattedTextImage
        {
            get
            {
                if (Width == 0 || Height == 0)
                {
                    return null;
                }
                // The help text is laid out in a rectangle divided by this factor and then scaled
                // back up by it. With Width 200 and a factor of 2 the rectangle is 100 wide, and
                // after ScaleTransform(2) it spans the full 200 pixels.
                var ratio = ConversionService.ScalingFactor;
                var area = new RectangleF(PointF.Empty, new SizeF(Width, Height));
                // Reading the size of the cached image can throw if that image is no longer
                // usable; the cache is then dropped and nothing is drawn for this paint.
                try
                {
                    if (_formattedTextImage != null)
                    {
                        if (area.Width != _formattedTextImage.Width ||
                            area.Height != _formattedTextImage.Height)
                        {
                            _formattedTextImage = null;
                        }
                    }
                }
                catch (Exception)
                {
                    _formattedTextImage = null;
                    return null;
                }
                if (_formattedTextImage != null)
                {
                    return _formattedTextImage;
                }
                // The screen's device context serves as the reference surface for the new
                // metafile, whose frame is given in pixels. The handle is released as soon as the
                // metafile exists.
                using (Graphics g0 = Graphics.FromHwnd(IntPtr.Zero))
                {
                    IntPtr hdc = g0.GetHdc();
                    _formattedTextImage = new Metafile(hdc, area, MetafileFrameUnit.Pixel);
                    g0.ReleaseHdc(hdc);
                }
                using (Graphics g = Graphics.FromImage(_formattedTextImage))
                {
                    g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    // The background goes in first so that the help text or the HTML is drawn over
                    // it.
                    UpdateBackgroundCache(g, new Rectangle(0, 0, Width, Height));
                    // When the evaluated HTML is empty or whitespace, the item name followed by a
                    // help message is drawn in its place.
                    if (string.IsNullOrWhiteSpace(HtmlAsString))
                    {
                        var message = ReportItem.Name + ": " + GrapeCity.ActiveReports.Design.Resources.CommonResources.FormattedTextHelpMessage;
                        // The saved state is restored in finally, so the scale transform never
                        // reaches later drawing on this metafile.
                        var state = g.Save();
                        try
                        {
                            g.ScaleTransform(ConversionService.ScalingFactor, ConversionService.ScalingFactor);
                            g.DrawString(message, Font, Brushes.Black, new RectangleF(PointF.Empty, new SizeF(Width / ratio, Height / ratio)));
                        }
                        finally
                        {
                            g.Restore(state);
                        }
                    }
                    else
                    {
                        // The size passes in twips while the ratio passes separately; Render
                        // applies the ratio as a transform after setting twip units.
                        DesignerHelper.Render(g, FontsFactory, MetricsProvider, new DocRenderersFactory(FontsFactory), new SizeF(ComponentWidth.ToTwips(),ComponentHeight.ToTwips()), StyleDesigner.Style, DesignBackgroundImage, ratio);
                    }
                }

                return _formattedTextImage;
            }
        }

        /// <summary>
        /// Evaluates the Html expression through the site's expression evaluator. It yields an
        /// empty string when the evaluator is unavailable.
        /// </summary>
        private string HtmlAsString
        {
            get
            {
                if (Html == null) return string.Empty;
                var service = Component.Site.GetService<IExpressionEvaluatorService>();
                if (service != null)
                    return Convert.ToString(service.Evaluate(Html));
                else
                    return string.Empty;
            }
        }
        private FormattedTextDesignerHelper DesignerHelper
        {
            get
            {
                if (_designerHelper == null)
                {
                    var expressionEvaluator = Component.Site.GetService<IExpressionEvaluatorService>();
                    _designerHelper = new FormattedTextDesignerHelper(ReportItem, Component.Site, expressionEvaluator);
                }
                return _designerHelper;
            }
        }
        /// <summary>
        /// A change to this item or to its style designer invalidates the cached preview and sets
        /// the style-changed flag before the base handling runs.
        /// </summary>
        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e != null)
            {
                if (Equals(e.Component, Component) || IsComponentStyleDesigner(e.Component) )
                {
                    _formattedTextImage = null;
                    _styleChanged = true; 
                }
            }
            base.OnComponentChanged(sender, e);
        }

        protected internal override bool CanBeReportPart()
        {
            return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
        }

        // a static array for performance optimization
        public override Styles[] StyleProperties
        {
            get { return StylesArray; }
        }

        /// <summary>
        /// Only background and border styles are offered. The array is shared and returned as is by
        /// StyleProperties.
        /// </summary>
        private static readonly Styles[] StylesArray =
        {
            Styles.BackgroundColor,
            Styles.BackgroundImage,
            Styles.BorderColor,
            Styles.BorderStyle,
            Styles.BorderWidth
        };


        /// <summary>
        /// Key of the custom property that stores the encode flag as text.
        /// </summary>
        internal const string EncodeMailMergeFieldsPropertyName = "EncodeMailMergeFields";
        [DefaultValue(true)]
        [ShadowProperty("PropertyEncodeMailMergeFields", "PropertyEncodeMailMergeFieldsDescription")]
        [System.ComponentModel.Category("Data")]
        private bool EncodeMailMergeFields
        {
            // Defaults to true: a missing property, a non-constant expression or text that doesn't
            // parse as a bool all give true. Only a constant that parses to false gives false.
            // "False" parses to false, so !true || false is false; "abc" fails to parse, so the
            // result is true.
            get
            {
                var property = ReportItem.CustomProperties[EncodeMailMergeFieldsPropertyName];
                if (property != null)
                {
                    var value = property.Value;
                    if (value.IsConstant)
                    {
                        bool result;
                        return !bool.TryParse(value.ToString(), out result) || result;
                    }
                }
                return true;
            }
            // Replaces any existing entry instead of editing it. The new value is stored as "True"
            // or "False" through the invariant culture.
            set
            {
                var property = ReportItem.CustomProperties[EncodeMailMergeFieldsPropertyName];
                if (property != null)
                    ReportItem.CustomProperties.Remove(property);
                property = new CustomPropertyDefinition(EncodeMailMergeFieldsPropertyName, (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)value.ToString(CultureInfo.InvariantCulture));
                ReportItem.CustomProperties.Add(property);
            }
        }

        [TypeConverter(typeof(StringExpressionInfoConverter))]
        [ShadowProperty("PropertyHtml", "PropertyHtmlDescription")]
        [Category("Data")]
        [Editor(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
        private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Html
        {
            // A missing Html property reads as an empty expression instead of null.
            get
            {
                var property = ReportItem.CustomProperties["Html"];
                if (property == null)
                    return ExpressionInfo.FromString(string.Empty);
                else
                    return property.Value;
            }
            // Removes the old entry and adds a new one, so the Html property moves to the end of
            // the collection.
            set
            {
                var property = ReportItem.CustomProperties["Html"];
                if (property != null)
                    ReportItem.CustomProperties.Remove(property);
                property = new CustomPropertyDefinition("Html", value);
                ReportItem.CustomProperties.Add(property);
            }
        }

        /// <summary>
        /// Exposes the whole custom property collection, so Html and EncodeMailMergeFields entries
        /// are part of what the editor sees.
        /// </summary>
        [Category("Data")]
        [ShadowProperty("PropertyMailMerge", "PropertyMailMergeDescription")]
        [Editor(typeof(MailMergeFieldsUITypeEditor), typeof(UITypeEditor))]
        public CustomPropertyDefinitionCollection MailMergeFields
        {
            get
            {
                return ReportItem.CustomProperties;
            }
        }

        /// <summary>
        /// Opening the panel normally always resets the target to Home. Only the mail-merge command
        /// sets MailMerge, and it then shows the UI itself.
        /// </summary>
        protected override void OpenSmartPanel()
        {
            SmartPanelTarget = SmartPanelPage.Home;
            base.OpenSmartPanel();
        }

        private SmartPanelPage SmartPanelTarget { get; set; }

        private enum SmartPanelPage
        {
            Home,
            MailMerge
        }

        /// <summary>
        /// Returns the mail-merge page when the panel was opened by the mail-merge command, and the
        /// general properties wizard group in every other case.
        /// </summary>
        public IWizardNavigator CreateWizard()
        {
            if (SmartPanelTarget == SmartPanelPage.MailMerge)
            {
                return FormattedTextWizard.CreateMailMergePage(ReportItem.Site, this);
            }
            return FormattedTextWizard.CreatePropertiesListWizardGroup(ReportItem.Site, this);
        }

        /// <summary>
        /// The item contributes no validation entries.
        /// </summary>
        public ValidationEntry[] Validate(ValidationContext context)
        {
            return new ValidationEntry[0];
        }

        internal override bool IsTransparent { get { return IsTransparentItem(); } }

        protected internal override bool IsAllowedInsideReportPart { get; } = true;

        /// <summary>
        /// Smart panel action list for the designer. It combines shadow properties, general actions
        /// and commands found on this class.
        /// </summary>
        private sealed class FormattedTextActionList : FontCommandDesigner
        {
            private readonly FormattedTextDesigner _designer;

            internal FormattedTextActionList(FormattedTextDesigner designer) : base(designer.ReportItem)
            {
                _designer = designer;
            }

            /// <summary>
            /// Shadow properties that belong to the designer type are bound to the designer, and
            /// any others are bound to the report item. General actions follow, and
            /// InferCommandItems appends the command methods last.
            /// </summary>
            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var actionItemList = new DesignerActionItemCollection();
                foreach (PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
                {
                    if (ReportComponentDesigner.IsDesignerProperty(pd, typeof(CustomReportItem)))
                    {
                        // if the property is belongs to Item's ShadowProperty, then route to its DesignerProperty.
                        actionItemList.Add(new PropertyActionItem(pd, typeof(CustomReportItemDesigner).IsAssignableFrom(pd.ComponentType) ? _designer : (IComponent)_designer.ReportItem));
                    }
                }


                foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
                {
                    actionItemList.Add(item);
                }

                InferCommandItems(this, actionItemList);
                return actionItemList;
            }

            /// <summary>
            /// Sets the panel target to MailMerge before asking the action UI service to show the
            /// panel, so the following CreateWizard call returns the mail-merge page. It reports
            /// NoError even when the component has no site and nothing is shown.
            /// </summary>
            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61476)]
            private CommandStatus OnEditCustomProperties(ICollection args, out ICollection output)
            {
                output = null;
                if (Component?.Site != null)
                {
                    _designer.SmartPanelTarget = SmartPanelPage.MailMerge;
                    // The direct cast expects the site to provide DesignerActionUIService.
                    var designerActionService = (DesignerActionUIService)Component.Site.GetService(typeof(DesignerActionUIService));
                    designerActionService.ShowUI(Component);
                }
                return CommandStatus.NoError;
            }
        }

        /// <summary>
        /// Body glyph that paints the cached preview and the item's borders.
        /// </summary>
        private sealed class FormattedTextControlGlyph : ControlBodyGlyph
        {
            private readonly FormattedTextDesigner _designer;

            public FormattedTextControlGlyph(FormattedTextDesigner designer)
                : base(designer.BehaviorService, designer, new LayerItemCursorBehavior(designer))
            {
                _designer = designer;
            }

            /// <summary>
            /// When more than the selection is being painted, the clip area is filled with the
            /// parent's brush and the preview goes on top. The base class paints afterwards.
            /// </summary>
            public override void Paint(PaintEventArgs pe)
            {
                if (!PaintSelectionOnly(pe))
                {
                    pe.Graphics.FillRectangle(GetParentBrush(_designer), pe.ClipRectangle);
                    DrawImage(pe);
                }
                base.Paint(pe);
            }
            /// <summary>
            /// The preview is stretched into the clip rectangle. Graphics state is restored before
            /// the borders are rendered, so the borders are not limited by this clip.
            /// </summary>
            private void DrawImage(PaintEventArgs pe)
            {
                var state = pe.Graphics.Save();
                try
                {
                    pe.Graphics.SetClip(pe.ClipRectangle, CombineMode.Intersect);
                    var image = _designer.FormattedTextImage;
                    if (image != null)
                    {
                        pe.Graphics.DrawImage(image, pe.ClipRectangle);
                    }
                }
                finally
                {
                    pe.Graphics.Restore(state);
                }

                // draw border styles
                DesignerHelpers.RenderBorders(pe.Graphics, _designer);
            }
        }

    }
    /// <summary>
    /// Stateless apart from its constructor arguments; renders the HTML of one formatted-text item
    /// onto any Graphics passed in.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class FormattedTextDesignerHelper
    {
        private readonly CustomReportItem _formattedText;
        private readonly IServiceProvider _services;
        /// <summary>
        /// Used both to style the background and to evaluate the Html expression. It may be null,
        /// in which case the HTML is used as stored.
        /// </summary>
        private readonly IExpressionEvaluatorService _expressionContext;

        /// <summary>
        /// Only the report item is required; services and the evaluator may be null.
        /// </summary>
        public FormattedTextDesignerHelper(CustomReportItem formattedText,
            IServiceProvider services, IExpressionEvaluatorService expressionContext)
        {
            if (formattedText == null)
                throw new ArgumentNullException("reportItemDefinition", "FormattedTextDesignerHelper: reportItemDefinition is not specified");
            _formattedText = formattedText;
            _services = services;
            _expressionContext = expressionContext;
        }

        /// <summary>
        /// Draws the background colour and background image first, then the laid-out HTML. Graphics
        /// state is restored at the end, so the caller's units and transforms come back unchanged.
        /// </summary>
        public void Render(Graphics graphics, IFontsFactory fontsFactory, ITextMetricsProvider metricsProvider, IRenderersFactory renderersFactory, SizeF fullSize, GrapeCity.ActiveReports.PageReportModel.Style style, DesignImage designerImage, float scale)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics", "DesignerHelper: graphics is null");
            }
            var state = graphics.Save();
            try
            {
                // Point units at a page scale of 1/20 make one unit one twip; 1440 units equal 72
                // points, which is one inch.
                graphics.PageScale = 1 / 20F; //twips is GdiPlus unit
                graphics.PageUnit = GraphicsUnit.Point;
                var area = new RectangleF(0, 0, fullSize.Width, fullSize.Height);
                var evaluatedDesignStyle = new DesignStyle(style, _expressionContext);
                //fill the background using the background color (if any)
                var backColor = evaluatedDesignStyle.BackgroundColor.ToColor();
                // An empty colour becomes transparent, and the alpha check then skips the fill.
                var backBrushColor = backColor.IsEmpty ? Color.Transparent : backColor;
                if (backBrushColor.A != 0)
                {
                    using (var brush = new SolidBrush(backBrushColor))
                        graphics.FillRectangle(brush, area);
                }

                //draw the background
                graphics.PageScale = 1;
                // The background image is drawn in display units. After that the code returns to
                // twips and applies the scale factor for the HTML.
                graphics.PageUnit = GraphicsUnit.Display; //aka Pixel as assumption
                if (designerImage != null)
                    designerImage.Draw(graphics, metricsProvider, area);
                graphics.PageScale = 1 / 20F; //twips is GdiPlus unit
                graphics.PageUnit = GraphicsUnit.Point;
                graphics.ScaleTransform(scale, scale);

                // The HTML is drawn only when the property exists, holds non-whitespace text and
                // isn't the empty expression.
                var html = _formattedText.CustomProperties["Html"]?.Value;
                if (_formattedText != null && !string.IsNullOrWhiteSpace((string)html) && html != ExpressionInfo.EmptyString)
                {
                    if (_expressionContext != null)
                    {
                        // The expression is replaced by its evaluated text before layout, so
                        // fields resolve to values in the preview.
                        html = (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)Convert.ToString(_expressionContext.Evaluate(html));
                    }
                    // BuildContainingBlock divides the size by scale, and the ScaleTransform above
                    // multiplies it back. At scale 2 a 2880-twip width is laid out as 1440 and
                    // drawn across 2880.
                    IContainingBlock initialBlock = BuildContainingBlock(_services, fullSize, scale, (string)html, fontsFactory);
                    //The method calculates configuration settings and passes it 
                    var configuration = GlobalServices.Instance.EnsureConfigurationManager();
                    // Font hinting and line breaking follow the global configuration. The target
                    // device reports no capabilities.
                    var context = new GrapeCity.ActiveReports.Drawing.GraphicsRenderContext(TargetDevice.Instance,
                        GraphicsCanvasFactory.Create(graphics, fontsFactory,
                            new GraphicsCanvasFactory.CanvasSettings()
                            {
                                ImageConverterService = ImageConverterService.InstanceViewer,
                                FontHinting = configuration.IsTrueTypeFontHinting()? FontHinting.TrueType: FontHinting.None,
                                LineBreaking = configuration.GetLineBreaking()
                            }),
                        metricsProvider, renderersFactory);
                    initialBlock.Draw(context);
                }
            }
            finally
            {
                graphics.Restore(state);
            }

        }
        /// <summary>
        /// Escapes "&lt;%" and "/%&gt;" so they are treated as text, not markup; "&lt;%Name%&gt;"
        /// becomes "&amp;lt;%Name%&gt;". It then lays out the HTML in the size divided by scale.
        /// </summary>
        internal static IContainingBlock BuildContainingBlock(IServiceProvider services, SizeF sizeInPoints, float scale, string html, IFontsFactory fontsFactory)
        {
            html = html.Replace("<%", "&lt;%");
            html = html.Replace("/%>", "/%&gt;");
            //The method calculates configuration settings and passes it 
            var configuration = GlobalServices.Instance.EnsureConfigurationManager();
            var metricsProvider = new TextMetricsProvider(fontsFactory,
                new TextMetricsProvider.TextSettings()
                {
                    LineBreaking = configuration.GetLineBreaking()
                });
            return CreateInitialBlock(services, metricsProvider, new SizeF(sizeInPoints.Width / scale, sizeInPoints.Height / scale), html);
        }
        /// <summary>
        /// Returns null for empty text. Otherwise it finds a resource locator, from the service or
        /// from the report, builds the block and measures it against the owner size. A missing body
        /// node or a FormattedTextException produces a red error block; any other exception
        /// produces a red block with that exception's message.
        /// </summary>
        private static IContainingBlock CreateInitialBlock(IServiceProvider services, ITextMetricsProvider provider, SizeF ownerSize, string text)
        {
            // A local copy is captured by the size callback passed to the factory.
            var ownerSize1 = ownerSize;
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return null;
                }
                var report = services?.GetService(typeof(GrapeCity.ActiveReports.PageReport)) as PageReport;
                var sources = services?.GetService(typeof(ResourceLocator)) as ResourceLocator ?? report?.ResourceLocator;
                var block = ContainingBlockFactory.Create(text, sources, provider, new ImageLocatorService(sources, ImageConverterService.InstanceExport, report?.Report), () => ownerSize1);

                if (block == null)
                    return CreateErrorBlock(provider, ownerSize1, $"<html><body><span style='color:red'>{CommonResources.HtmlBodyNodeNotFound}</span></body></html>");

                block.Measure(ownerSize1);
                return block;
            }
            catch (GrapeCity.ActiveReports.FormattedText.FormattedTextException)
            {
                return CreateErrorBlock(provider, ownerSize1, $"<html><body><span style='color:red'>{CommonResources.HtmlBodyNodeNotFound}</span></body></html>");
            }
            catch (Exception ex)
            {
                return CreateErrorBlock(provider, ownerSize1, $"<html><body><span style='color:red'>{String.Format(CommonResources.InvalidHTML, ex.Message)}</span></body></html>");
            }
        }
        /// <summary>
        /// Builds and measures a block from fixed error markup without resources or image lookup.
        /// Exceptions raised here are not caught and reach the caller.
        /// </summary>
        private static IContainingBlock CreateErrorBlock(ITextMetricsProvider provider, SizeF ownerSize, string message)
        {
            var ownerSize1 = ownerSize;
            var block = ContainingBlockFactory.Create(message, null, provider, null, () => ownerSize1);
            block.Measure(ownerSize1);
            return block;
        }


        /// <summary>
        /// Render target that answers every feature query with a capability of false. One shared
        /// instance is used.
        /// </summary>
        private sealed class TargetDevice : ITargetDevice
        {
            public static readonly ITargetDevice Instance = new TargetDevice();

            private TargetDevice() { }

            public DeviceCapabilities this[Features feature] => new DeviceCapabilities(false);
        }
    }
}
