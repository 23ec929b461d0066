/*
 * Paints a checkbox input item on the design surface. Paint saves the graphics state and draws the
 * body unless only the selection needs painting. It then draws the selection and borders,
 * restoring the saved state in finally. The body is a fill in the designer back color over the
 * clip bounds. The padding is then converted from twips to display units. The renderer receives
 * that padding together with check settings built from the Checked shadow property, the style
 * color, the border widths and the font size.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	internal class CheckBoxGlyph : ControlBodyGlyph
	{
		public CheckBoxGlyph(BehaviorService behaviorService, BaseInputFieldDesigner componentDesigner)
			: base(behaviorService, componentDesigner, null)
		{
		}

		public override void Paint(PaintEventArgs pe)
		{
			GraphicsState state = pe.Graphics.Save();
			try
			{
				if (!PaintSelectionOnly(pe))
				{
					this.RenderGlyph(pe.Graphics, this.ComponentDesigner.Style);
					// The state is restored before the selection pass, so anything applied to the
					// graphics while drawing the body does not carry into the selection and border
					// drawing.
					pe.Graphics.Restore(state);
				}
				this.RenderSelectionAndBorders(pe, null);
			}
			finally
			{
				pe.Graphics.Restore(state);
			}
		}

		/// <summary>
		/// Narrows the base designer to BaseInputFieldDesigner. The result is null when the base
		/// holds any other designer type.
		/// </summary>
		private BaseInputFieldDesigner ComponentDesigner => base.ComponentDesigner as BaseInputFieldDesigner;

		private void RenderGlyph(Graphics graphics, IStyle style)
		{
			var solidBrush = new SolidBrush(ComponentDesigner.GetDesignerBackColor());
			graphics.FillRectangle(solidBrush, ClipBounds);
			var conversionService = ComponentDesigner.ConversionService;
			// All four sides, top and bottom included, go through the horizontal twips conversion.
			float paddingLeft = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingLeft.ToTwips());
			float paddingTop = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingTop.ToTwips());
			float paddingRight = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingRight.ToTwips());
			float paddingBottom = conversionService.HorizontalTwipsToFloatDisplayUnits(style.PaddingBottom.ToTwips());
			// The paddings are passed by ref, so the renderer may change them, but RenderGlyph
			// does not use the values afterwards.
			this.RenderCheck(graphics, style, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);
		}
		private void RenderCheck(Graphics graphics, IStyle style, ref float paddingLeft, ref float paddingTop, ref float paddingRight, ref float paddingBottom)
		{
			// A missing shadow property gives null. TryParse then fails and leaves checkedValue
			// false. Any text other than True or False, such as "=Fields!X.Value", also gives
			// false.
			var checkedProperty = this.ComponentDesigner.GetShadowProperty("Checked")?.ToString();
			
			bool.TryParse(checkedProperty, out var checkedValue);
			// The font size doubles as the check size. For example, 10pt becomes 200 twips, and
			// the int cast drops any fractional twips.
			float checkSize = style.FontSize.ToTwips();

			// The alignment is fixed to middle-left and the renderer is asked not to draw a
			// border, even though the border widths are still supplied.
			var checkSettings = new CheckSettings()
			{
				CheckAlignment = CheckAlignment.MiddleLeft,
				Color = style.Color.ToColor(),
				IsChecked = checkedValue,
				BottomWidthBorder = ComponentDesigner.BorderStyles.BottomWidth,
				LeftWidthBorder = ComponentDesigner.BorderStyles.LeftWidth,
				RightWidthBorder = ComponentDesigner.BorderStyles.RightWidth,
				TopWidthBorder = ComponentDesigner.BorderStyles.TopWidth,
				NeedBorder = false,
				CheckSizeTwips = (int?) checkSize
			};


			DesignTextRenderer.RenderCheck(graphics, Bounds, checkSettings, ComponentDesigner.ConversionService, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);


		}
	}
}
