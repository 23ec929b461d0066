/*
 * Paints the check box body while the item is selected: unless only the selection is painted, it
 * fills the background with the designer back color and draws a check mark sized by the font size,
 * then draws the selection and borders. Graphics state is saved around the whole paint and
 * restored before the selection is drawn, so the check drawing does not affect it.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Styling;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	/// <summary>
	/// Represents glyph which is painted and displayed when Check Box item is selected
	/// </summary>
	internal class CheckBoxGlyph : ControlBodyGlyph
	{
		public CheckBoxGlyph(BehaviorService service, BaseInputFieldDesigner designer) : base(service, designer, null)
		{
		}

		/// <summary>
		/// See <see cref="M:System.Windows.Forms.Design.Behavior.Glyph.Paint(System.Windows.Forms.PaintEventArgs)" />
		/// </summary>
		public override void Paint(PaintEventArgs pe)
		{
			// Saved so that state changes made while drawing the check do not carry into the
			// selection drawing or into later glyphs.
			var graphicsState = pe.Graphics.Save();
			try
			{
				if (!PaintSelectionOnly(pe))
				{
					RenderGlyph(pe.Graphics, ComponentDesigner.Style);
					// Restoring here lets the selection be drawn with the original state; the
					// finally block restores again when drawing was skipped or failed.
					pe.Graphics.Restore(graphicsState);
				}
				RenderSelectionAndBorders(pe, null);
			}
			finally
			{
				pe.Graphics.Restore(graphicsState);
			}
		}

		private BaseInputFieldDesigner ComponentDesigner
		{
			get
			{
				return base.ComponentDesigner as BaseInputFieldDesigner;
			}
		}

		private void RenderGlyph(Graphics g, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style)
		{
			// The whole clip area is filled first so that the check is drawn over the designer's
			// background color.
			var backgroundBrush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
			g.FillRectangle(backgroundBrush, ClipBounds);
			var conversionService = ComponentDesigner.ConversionService;
			// Each padding goes through twips into display units, and all four use the horizontal
			// conversion, top and bottom included.
			float paddingLeft = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingLeft.ToTwips());
			float paddingTop = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingTop.ToTwips());
			float paddingRight = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingRight.ToTwips());
			float paddingBottom = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingBottom.ToTwips());
			// The paddings are passed by reference so the renderer can adjust them; the adjusted
			// values are not used after this call.
			RenderCheck(g, style, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);
		}

		private void RenderCheck(Graphics g, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style, ref float paddingLeft, ref float paddingTop, ref float paddingRight, ref float paddingBottom)
		{
			bool isChecked = false;
			// The Checked shadow property holds an expression; its text parses only as a literal
			// True or False in any letter case, so a null value or any other expression leaves
			// isChecked false and an unchecked box is drawn.
			bool.TryParse(ComponentDesigner.GetShadowProperty("Checked")?.ToString(), out isChecked);
			// The check size comes from the font size in twips and the cast drops fractions: 10pt
			// gives 200 twips, so CheckSizeTwips is 200.
			var twips = style.FontSize.ToTwips();
			// Alignment is fixed at MiddleLeft and NeedBorder is false, because borders are drawn
			// afterwards by RenderSelectionAndBorders.
			var checkSettings = new CheckSettings
			{
				CheckAlignment = GrapeCity.ActiveReports.PageReportModel.CheckAlignment.MiddleLeft,
				Color = style.Color.ToColor(),
				IsChecked = isChecked,
				BottomWidthBorder = ComponentDesigner.BorderStyles.BottomWidth,
				LeftWidthBorder = ComponentDesigner.BorderStyles.LeftWidth,
				RightWidthBorder = ComponentDesigner.BorderStyles.RightWidth,
				TopWidthBorder = ComponentDesigner.BorderStyles.TopWidth,
				NeedBorder = false,
				CheckSizeTwips = (int)twips
			};
			DesignTextRenderer.RenderCheck(g, Bounds, checkSettings, ComponentDesigner.ConversionService, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);
		}
	}
}
