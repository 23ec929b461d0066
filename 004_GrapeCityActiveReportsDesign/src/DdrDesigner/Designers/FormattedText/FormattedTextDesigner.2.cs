/*
 * Provides the designer for a formatted-text report item. It keeps the item's HTML expression and
 * its mail-merge encoding flag as custom properties on the report item. It paints a preview
 * through a control glyph, which draws a metafile that FormattedTextImage builds on demand and
 * caches until the size or a component changes. When the evaluated HTML is blank, the preview
 * shows a help message with the item's name; otherwise the helper renders the content. The action
 * list's edit command sets SmartPanelTarget to MailMerge before showing the panel, and
 * CreateWizard reads that value to choose the mail-merge page, while OpenSmartPanel resets it to
 * Home.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Utilities;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using System.Drawing;
using System.Drawing.Text;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Guid("6506BA6D-292E-40cc-945E-FDED21347890")]
    [ToolboxItem(false)]
    [Win.Internal.DesignerName("FormattedText")]
    [ToolboxBitmap(typeof(ToolboxResources), "formattedText.bmp")]
    internal sealed partial class FormattedTextDesigner : CustomReportItemDesigner, IValidateable, IWizardProvider
    {
        /// <summary>
        /// Runs once per type: fixes the style list shown for this item and, if the culture service
        /// is registered, records the default size used when the item is created.
        /// </summary>
        static FormattedTextDesigner()
        {
            StylesArray = new Styles[]
            {
                Styles.BackgroundColor,
                Styles.BackgroundImage,
                Styles.BorderColor,
                Styles.BorderStyle,
                Styles.BorderWidth,
            };

            // When no DesignerCultureService is registered, no preferred size is recorded and the
            // item falls back to whatever size the rest of the designer chooses.
            DesignerCultureService designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (designerCultureService != null)
            {
                designerCultureService.AddPreferableComponentSize(typeof(FormattedTextDesigner),
                    new DesignSize(designerCultureService.FormattedTextDefaultWidth, designerCultureService.FormattedTextDefaultHeight));
            }
        }

        public override Glyph ControlGlyph
        {
            get
            {
                // Created on first access and reused afterwards, so every caller paints through
                // the same glyph instance.
                return _controlGlyph ?? (_controlGlyph = new FormattedTextControlGlyph(this));
            }
        }

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            // Reads Site.Name, so the component must already be sited when Initialize runs.
            this.AccessibleName = component.Site.Name;

            ActionLists.Add(new FormattedTextActionList(this));
        }

        private Image FormattedTextImage
        {
            get
            {
                // A zero width or height yields no image; DrawImage checks for null and then
                // paints only the background and borders.
                if (Width == 0 || Height == 0)
                {
                    return null;
                }

                float factor = ConversionService.ScalingFactor;

                RectangleF bounds = new RectangleF(PointF.Empty, new SizeF(Width, Height));

                try
                {
                    if (_formattedTextImage != null)
                    {
                        // The cached metafile is bound to one size, so a resize discards it and
                        // the code below records a new one at the current Width and Height.
                        if (bounds.Width != _formattedTextImage.Width || bounds.Height != _formattedTextImage.Height)
                            _formattedTextImage = null;
                    }
                }
                catch
                {
                    // If reading the cached image's size throws, the cache is dropped and this
                    // paint shows no preview; the next access tries to rebuild it.
                    _formattedTextImage = null;
                    return null;
                }

                if (_formattedTextImage != null)
                {
                    return _formattedTextImage;
                }

                // A metafile needs a reference device context; a screen Graphics supplies one, and
                // its hdc is released as soon as the metafile exists.
                using (Graphics dummyGraphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    IntPtr hdc = dummyGraphics.GetHdc();
                    _formattedTextImage = new Metafile(hdc, bounds,
                        MetafileFrameUnit.Point);
                    dummyGraphics.ReleaseHdc(hdc);
                }

                // Drawing into a Graphics made from the metafile records the commands, which the
                // glyph later replays, scaled into the clip rectangle.
                using (Graphics graphics = Graphics.FromImage(_formattedTextImage))
                {
                    graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    // The background is recorded first, so the help text or rendered HTML lands on
                    // top of it.
                    UpdateBackgroundCache(graphics, new Rectangle(0, 0, Width, Height));
                    // A null HTML value, a failed evaluation or an all-whitespace result all lead
                    // here and show the help message instead of content.
                    if (string.IsNullOrWhiteSpace(HtmlAsString))
                    {
                        var message = this.ReportItem.Name + ": " + CommonResources.FormattedTextHelpMessage;
                        var state = graphics.Save();
                        try
                        {
                            // The scale transform enlarges the text by the scaling factor, so the
                            // layout rectangle is divided by the same factor; for example, Width
                            // 200 with factor 2 gives a 100-wide rectangle that covers 200 units
                            // after scaling.
                            graphics.ScaleTransform(ConversionService.ScalingFactor, ConversionService.ScalingFactor);
                            graphics.DrawString(message, Font, Brushes.Black, new RectangleF(PointF.Empty, new SizeF(Width / factor, Height / factor)));
                        }
                        finally
                        {
                            // Restores the untransformed state so later drawing into the same
                            // metafile is not scaled twice.
                            graphics.Restore(state);
                        }
                    }
                    else
                    {
                        // Real content is laid out at the component size in twips, with the
                        // current style and design background image, and scaled by the same
                        // factor.
                        DesignerHelper.Render(graphics, FontsFactory, MetricsProvider, new DocRenderersFactory(FontsFactory), new SizeF(ComponentWidth.ToTwips(), ComponentHeight.ToTwips()), StyleDesigner.Style, DesignBackgroundImage, factor);
                    }
                }

                return _formattedTextImage;
            }
        }

        private string HtmlAsString
        {
            get
            {
                // A missing expression evaluates to an empty string, which makes the preview show
                // the help message.
                if (Html == null)
                    return string.Empty;

                var evaluator = Component.Site.GetService<IExpressionEvaluatorService>();
                // Without an evaluator service the result is empty, so the preview falls back to
                // the help message.
                return evaluator != null ? Convert.ToString(evaluator.Evaluate(Html)) : string.Empty;
            }
        }

        private FormattedTextDesignerHelper DesignerHelper
        {
            get
            {
                // Built once, with whatever evaluator service is available at first use; later
                // changes to the site's services are not picked up.
                if (_designerHelper == null)
                {
                    IExpressionEvaluatorService evaluator = Component.Site.GetService<IExpressionEvaluatorService>();
                    _designerHelper = new FormattedTextDesignerHelper(ReportItem, Component.Site, evaluator);
                }
                return _designerHelper;
            }
        }

        protected override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
        {
            if (e != null)
            {
                // A change to this component or to its style designer discards the cached
                // metafile, so the next paint re-renders it with the new values.
                if (Equals(e.Component, Component) || IsComponentStyleDesigner(e.Component))
                {
                    _formattedTextImage = null;
                    _styleChanged = true;
                }
            }
            // The base handler runs for every change, including those for other components and
            // those with null arguments.
            base.OnComponentChanged(sender, e);
        }

        protected internal override bool IsAllowedInsideReportPart { get; } = true;

        protected internal override bool CanBeReportPart()
        {
            // The item can become a report part only when it sits directly in the body and the
            // report designer allows a library.
            return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
        }

        #region Properties

        public override Styles[] StyleProperties => StylesArray;

        [ShadowProperty("PropertyEncodeMailMergeFields", "PropertyEncodeMailMergeFieldsDescription")]
        [Category("Data")]
        [DefaultValue(true)]
        private bool EncodeMailMergeFields
        {
            get
            {
                // A missing property, a non-constant expression or a constant that does not parse
                // as a boolean all read as true, which matches DefaultValue(true).
                var encodePropDef = ReportItem.CustomProperties[EncodeMailMergeFieldsPropertyName];
                if (encodePropDef != null)
                {
                    var value = encodePropDef.Value;
                    if (value.IsConstant)
                    {
                        return bool.TryParse(value.ToString(), out var encode) ? encode : true;
                    }
                }
                return true;
            }
            set
            {
                // The setter removes any existing definition before adding a new one, so the
                // collection holds at most one entry under this name; the value is written with
                // the invariant culture as "True" or "False".
                var encodePropDef = ReportItem.CustomProperties[EncodeMailMergeFieldsPropertyName];
                if (encodePropDef != null)
                    ReportItem.CustomProperties.Remove(encodePropDef);

                encodePropDef = new CustomPropertyDefinition(EncodeMailMergeFieldsPropertyName, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                ReportItem.CustomProperties.Add(encodePropDef);
            }
        }

        [ShadowProperty("PropertyHtml", "PropertyHtmlDescription")]
        [Category("Data")]
        [TypeConverter(typeof(StringExpressionInfoConverter))]
        private ExpressionInfo Html
        {
            get
            {
                // With no "Html" entry, the getter returns an empty expression rather than null.
                var htmlDefinition = ReportItem.CustomProperties["Html"];
                if (htmlDefinition == null)
                {
                    return ExpressionInfo.FromString(string.Empty);
                }
                return htmlDefinition.Value;
            }
            set
            {
                // Same replace pattern as EncodeMailMergeFields: remove the old definition, then
                // add one that holds the new expression.
                CustomPropertyDefinition definition = ReportItem.CustomProperties["Html"];
                if (definition != null)
                    ReportItem.CustomProperties.Remove(definition);

                definition = new CustomPropertyDefinition("Html", value);
                ReportItem.CustomProperties.Add(definition);
            }
        }

        [Category("Data")]
        [ShadowProperty("PropertyMailMerge", "PropertyMailMergeDescription")]
        public CustomPropertyDefinitionCollection MailMergeFields
        {
            // Exposes the item's entire custom-property collection, so the "Html" and encoding
            // entries above appear alongside the mail-merge fields.
            get { return ReportItem.CustomProperties; }
        }

        private SmartPanelPage SmartPanelTarget { get; set; }

        public IWizardNavigator CreateWizard()
        {
            // SmartPanelTarget is set just before the panel opens: MailMerge by the edit command,
            // Home by OpenSmartPanel.
            if (SmartPanelTarget == SmartPanelPage.MailMerge)
            {
                return FormattedTextWizard.CreateMailMergePage(ReportItem.Site, this);
            }
            else
            {
                return FormattedTextWizard.CreatePropertiesListWizardGroup(ReportItem.Site, this);
            }
        }

        protected override void OpenSmartPanel()
        {
            // A normal panel open resets the target, so a previous mail-merge edit does not make
            // the next open land on the mail-merge page.
            SmartPanelTarget = SmartPanelPage.Home;
            base.OpenSmartPanel();
        }

        internal override bool IsTransparent => IsTransparentItem();

        #endregion

        public ValidationEntry[] Validate(ValidationContext context)
        {
            return new ValidationEntry[0];
        }

        private sealed partial class FormattedTextActionList : Win.Internal.ComponentActionList2
        {
            internal FormattedTextActionList(FormattedTextDesigner designer)
                : base(designer.ReportItem)
            {
                _designer = designer;
            }

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                var items = new DesignerActionItemCollection();

                // Only properties that count as designer properties for a CustomReportItem become
                // action items; each item targets the designer when the property belongs to a
                // designer type, and the report item otherwise.
                foreach (PropertyDescriptor property in _designer.ShadowProperties.PropertyDescriptors)
                {
                    if (ReportComponentDesigner.IsDesignerProperty(property, typeof(PageReportModel.CustomReportItem)))
                    {
                        items.Add(new Win.Internal.PropertyActionItem(property, property.ComponentType.IsAssignableFrom(typeof(CustomReportItemDesigner)) ? (IComponent)_designer : _designer.ReportItem));
                    }
                }

                // General actions are appended after the property items, which fixes their order
                // in the panel.
                foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
                {
                    items.Add(item);
                }

                InferCommandItems(this, items);

                return items;
            }

            [UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 61476)]
            private CommandStatus OnEditCustomProperties(ICollection targetObjects, out ICollection newObjects)
            {
                newObjects = null;
                // When the component is not sited nothing happens, but the command still reports
                // NoError.
                if (Component?.Site != null)
                {
                    // The target must be set before ShowUI, because showing the UI leads to
                    // CreateWizard, which reads it.
                    _designer.SmartPanelTarget = SmartPanelPage.MailMerge;
                    Component.Site.GetService<DesignerActionUIService>().ShowUI(Component);
                }
                return CommandStatus.NoError;
            }
        }

        private sealed partial class FormattedTextControlGlyph : ControlBodyGlyph
        {
            public FormattedTextControlGlyph(FormattedTextDesigner designer)
                : base(designer.BehaviorService, designer, new Win.Internal.DesignerGlyphBehavior(designer))
            {
                _designer = designer;
            }

            public override void Paint(System.Windows.Forms.PaintEventArgs e)
            {
                // When only the selection is being painted, the background and preview are
                // skipped; base.Paint still runs every time.
                if (!PaintSelectionOnly(e))
                {
                    e.Graphics.FillRectangle(ControlBodyGlyph.GetParentBrush(_designer), e.ClipRectangle);
                    DrawImage(e);
                }
                base.Paint(e);
            }

            private void DrawImage(System.Windows.Forms.PaintEventArgs e)
            {
                var gst = e.Graphics.Save();
                try
                {
                    // Clipping is intersected inside a saved state, so the preview cannot draw
                    // outside the invalidated area and the clip is undone afterwards.
                    e.Graphics.SetClip(e.ClipRectangle, System.Drawing.Drawing2D.CombineMode.Intersect);
                    // The first read may build the metafile; the second read returns the cached
                    // instance, which is stretched into the clip rectangle.
                    if (_designer.FormattedTextImage != null)
                    {
                        e.Graphics.DrawImage(_designer.FormattedTextImage, e.ClipRectangle);
                    }
                }
                finally
                {
                    e.Graphics.Restore(gst);
                }

                // Borders are drawn after the saved state is restored, so the clip set above does
                // not apply to them.
                ActiveReports.Design.Win.Internal.DesignerHelper.RenderBorders(e.Graphics, (DdrDesigner.Designers.ReportComponentDesigner)_designer);
            }
        }
    }
}
