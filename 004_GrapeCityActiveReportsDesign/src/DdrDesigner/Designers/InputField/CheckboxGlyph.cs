/*
 * Paints a checkbox input field on the design surface. Paint saves the graphics state and, unless
 * only the selection is being painted, draws the background and the check mark. It then restores
 * the state and draws the selection and borders, so changes that check rendering makes to the
 * graphics do not affect them. RenderGlyph converts the style's padding from twips to display
 * units and passes it by reference into the shared check renderer. The checked state is read from
 * the designer's shadow Checked property.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using CheckAlignment = GrapeCity.ActiveReports.PageReportModel.CheckAlignment;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
    internal class CheckBoxGlyph : ControlBodyGlyph
    {
        public CheckBoxGlyph(BehaviorService behaviorService, BaseInputFieldDesigner reportComponentDesigner) :
            base(behaviorService, reportComponentDesigner, null)
        {
        }

        public override void Paint(PaintEventArgs pe)
        {
            GraphicsState state = pe.Graphics.Save();
            try
            {
                if (!PaintSelectionOnly(pe))
                {
                    RenderGlyph(pe.Graphics, ComponentDesigner.Style);
                    pe.Graphics.Restore(state);
                }

                RenderSelectionAndBorders(pe, null);
            }
            finally
            {
                // Restores the saved state again, so the graphics object is returned as it was
                // received even if painting throws.
                pe.Graphics.Restore(state);
            }
        }
        private BaseInputFieldDesigner ComponentDesigner
        {
            get { return base.ComponentDesigner as BaseInputFieldDesigner; }
        }
        private void RenderGlyph(Graphics graphics, IStyle style)
        {
            if (!ComponentDesigner.IsTransparent)
            {
                SolidBrush brush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
                // Only opaque fields are filled; for a transparent field, the surface behind stays
                // visible.
                graphics.FillRectangle(brush, ClipBounds);
            }

            ConversionService cs = ComponentDesigner.ConversionService;

            float paddingLeft = cs.HorizontalTwipsToFloatDisplayUnits(style.PaddingLeft.ToTwips());
            float paddingTop = cs.HorizontalTwipsToFloatDisplayUnits(style.PaddingTop.ToTwips());
            float paddingRight = cs.HorizontalTwipsToFloatDisplayUnits(style.PaddingRight.ToTwips());
            float paddingBottom = cs.HorizontalTwipsToFloatDisplayUnits(style.PaddingBottom.ToTwips());

            RenderCheck(graphics, style, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);
        }

        private void RenderCheck(Graphics graphics, IStyle style, ref float paddingLeft, ref float paddingTop,
            ref float paddingRight, ref float paddingBottom)
        {

            // A missing value, or text that is not "True" or "False" in any letter case, leaves
            // isChecked false, so the glyph is drawn unchecked.
            bool.TryParse(ComponentDesigner.GetShadowProperty("Checked")?.ToString(), out bool isChecked);
            // The font size in twips becomes the check size; for example, 10pt gives 200 twips.
            float fontSize = style.FontSize.ToTwips();

            // Border widths are still passed while NeedBorder is off, because Paint draws the
            // borders separately through RenderSelectionAndBorders.
            CheckSettings checkSettings = new CheckSettings
            {
                CheckAlignment = CheckAlignment.Center,
                Color = style.Color.ToColor(),
                IsChecked = isChecked,
                BottomWidthBorder = ComponentDesigner.BorderStyles.BottomWidth, 
                LeftWidthBorder = ComponentDesigner.BorderStyles.LeftWidth,
                RightWidthBorder = ComponentDesigner.BorderStyles.RightWidth, 
                TopWidthBorder = ComponentDesigner.BorderStyles.TopWidth,
                NeedBorder = false,
                CheckSizeTwips = (int)fontSize
            };

            DesignTextRenderer.RenderCheck(graphics, Bounds, checkSettings,
                ComponentDesigner.ConversionService, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);
        }
    }
}
