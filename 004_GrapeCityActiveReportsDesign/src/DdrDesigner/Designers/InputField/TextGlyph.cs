/*
 * Paints an input field's value text on the design surface. The constructor installs the text
 * behavior and builds a drawing factory from the configured line breaking and font hinting. Paint
 * fills the background, draws the shortened value inside the style's padding, then draws the
 * selection, borders, the field selector icon when shown, and refreshes a focused inline editor.
 * When the control is bound, UIContext borrows the parent glyph's context.
 */
using System;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
    internal partial class TextGlyph : FieldSelectorGlyph
    {
        public TextGlyph(BehaviorService behaviorService, BaseInputFieldDesigner designer) : base(behaviorService, designer)
        {
            // Mouse and keyboard handling on this glyph goes through TextBehavior instead of the
            // base selector behavior.
            Behavior = new TextBehavior(designer);

            IConfigurationManager cm = GlobalServices.Instance.EnsureConfigurationManager();
            // Hinting is TrueType when the configuration enables it and Compatible otherwise; the
            // factory is created once and reused by every paint.
            _drawingFactory = new DesignTextRenderer.GcDrawingFactory(designer.FontsFactory, designer.MetricsProvider,
                cm.GetLineBreaking(), cm.IsTrueTypeFontHinting() ? Drawing.Gdi.FontHinting.TrueType : Drawing.Gdi.FontHinting.Compatible);
        }

        /// <summary>
        /// Returns null when the designer is not a BaseInputFieldDesigner, so Paint expects the
        /// designer to be of that type.
        /// </summary>
        private BaseInputFieldDesigner ComponentDesigner { get => base.ComponentDesigner as BaseInputFieldDesigner; }

        public override Guid UIContext
        {
            get
            {
                // A bound field takes its UI context from the parent's glyph when one exists;
                // otherwise it uses the input-field text context.
                if (ControlIsBound)
                {
                    if (ComponentDesigner != null)
                    {
                        var parentDesigner = ComponentDesigner.Parent;
                        if (parentDesigner != null && parentDesigner.ControlGlyph != null)
                        {
                            return parentDesigner.ControlGlyph.UIContext;
                        }
                    }
                }

                return Win.Internal.DesignUIContexts.InputFieldTextUIContext;
            }
        }

        public override void Paint(System.Windows.Forms.PaintEventArgs e)
        {
            System.Drawing.Drawing2D.GraphicsState transform = e.Graphics.Save();
            try
            {
                // The background and text are skipped when only the selection is repainted; the
                // selection, borders and selector below are always drawn.
                if (!PaintSelectionOnly(e))
                {
                    RenderGlyph(e.Graphics, ComponentDesigner.Style);
                    e.Graphics.Restore(transform);
                }

                RenderSelectionAndBorders(e);

                // The field selector bitmap is drawn at its bounds only when the designer asks to
                // show it.
                if (((IFieldSelectorDesigner)ComponentDesigner).ShowFieldSelector)
                {
                    e.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds.X, FieldSelectorBounds.Y);
                }

                var te = ComponentDesigner as ITextEditorDesigner;
                // A focused inline editor is invalidated so it repaints over the glyph that was
                // just drawn beneath it.
                if (te != null && te.TextEditor.Focused)
                {
                    te.TextEditor.InvalidateEditor();
                }
            }
            finally
            {
                e.Graphics.Restore(transform);
            }
        }

        private void RenderGlyph(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style)
        {
            // The background is filled over ClipBounds before any text check, so an empty value
            // still shows the designer's back color.
            using (var brush = new System.Drawing.SolidBrush(ComponentDesigner.GetDesignerBackColor()))
            {
                graphics.FillRectangle(brush, ClipBounds);
            }

            // The displayed text comes from the "Value" shadow property; a null value becomes an
            // empty string.
            var text = ComponentDesigner.GetShadowProperty("Value")?.ToString() ?? string.Empty;
            // An empty expression displays as nothing; any other text is shortened for display
            // before layout.
            var shortenText = Win.Internal.DesignerHelper.ShortenDisplayText(Win.Internal.DesignerHelper.IsEmptyExpression((ExpressionInfo)text) ? string.Empty : text);

            if (string.IsNullOrEmpty(shortenText))
            {
                return;
            }

            var conversionService = ComponentDesigner.ConversionService;
            // Each padding value is converted from twips to float display units before it is
            // passed to the text layout.
            var paddingLeft = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingLeft.ToTwips());
            var paddingTop = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingTop.ToTwips());
            var paddingRight = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingRight.ToTwips());
            var paddingBottom = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingBottom.ToTwips());

            RenderText(graphics, style, shortenText, paddingLeft, paddingTop, paddingRight, paddingBottom);
        }

        private void RenderText(System.Drawing.Graphics graphics, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style, string text, float paddingLeft, float paddingTop, float paddingRight, float paddingBottom)
        {
            // The layout box is the item's full size in display units, with the text vertically
            // centred and word-wrapped. TextAlign must name a ComponentAlignment member, with case
            // ignored, or Enum.Parse throws.
            var textOptions = new TextSettings()
            {
                Height = ComponentDesigner.ConversionService.VerticalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Height),
                Width = ComponentDesigner.ConversionService.HorizontalLengthToFloatDisplayUnits(ComponentDesigner.ReportItem.Width),
                ForeColor = GrapeCity.ActiveReports.Rendering.Tools.ColorExtension.ToColor(style.Color),
                FontInfo = Win.Internal.DesignerHelper.CreateFontFrodalteVikStyles(ComponentDesigner),
                HorizontalAlignment = (Actions.ComponentAlignment)Enum.Parse(typeof(Actions.ComponentAlignment), style.TextAlign, true),
                VerticalAlignment = Actions.ComponentVerticalAlignment.Middle,
                PaddingBottom = paddingBottom,
                PaddingLeft = paddingLeft,
                PaddingRight = paddingRight,
                PaddingTop = paddingTop,
                WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode.Word,
                Justify = GetTextJustify(style.TextJustify),
            };

            DesignTextRenderer.RenderText(graphics, Bounds, textOptions, text, _drawingFactory);
        }

        /// <summary>
        /// Maps the style's TextJustify string; only "Distribute" and "DistributeAllLines" are
        /// recognised, and any other value, including null, becomes Auto.
        /// </summary>
        private static Drawing.TextJustify GetTextJustify(string value)
        {
            switch (value)
            {
                case "Distribute":
                    return Drawing.TextJustify.Distribute;
                case "DistributeAllLines":
                    return Drawing.TextJustify.DistributeAllLines;
                default:
                    return Drawing.TextJustify.Auto;
            }
        }
    }
}
