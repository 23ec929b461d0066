/*
 * Smart-panel group that edits the style, colour and width of a line on a bound object, laid out
 * as a single grid row under a titled category. Both the constructor and RebindEditors store the
 * component and then rebuild the whole category from CreateEditors, so rebinding replaces the
 * controls rather than updating them. Subclasses can change the edited object by overriding
 * LineStyleComponent, or change the editor set by overriding CreateEditors.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.ReportItems;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class LineStyleEditor : DesignerActionContainer
	{
		public LineStyleEditor(IServiceProvider serviceProvider, object component, string groupTitle) : base(serviceProvider, false)
		{
			_groupTitle = groupTitle;
			_component = component;
			var property1 = Category(_groupTitle,
				new Control[] {
					this.Grid(CreateEditors(), true)
				});
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(property1);
			}
		}

		/// <summary>
		/// The stored group title is reused, and every editor is recreated against the new
		/// component.
		/// </summary>
		public void RebindEditors(object component)
		{
			_component = component;
			var property1 = Category(_groupTitle,
				new Control[] {
					this.Grid(CreateEditors(), true)
				});
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(property1);
			}
		}

		/// <summary>
		/// CreateEditors binds every editor through this property, not through the field, so an
		/// override here redirects all bindings.
		/// </summary>
		protected virtual object LineStyleComponent => _component;

		protected virtual Control[,] CreateEditors()
		{
			var styleComp = ComponentProperty.Create(LineStyleComponent, "Style");
			var style = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LineStyleLabel, styleComp);

			var colorComp = ComponentProperty.Create(LineStyleComponent, "Color");
			var color = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LineColorLabel, colorComp);

			var widthComp = ComponentProperty.Create(LineStyleComponent, "Width");
			var width = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, widthComp);
			
			Control[,] editors =
			{
				{ style, color, width }
			};

			// When the component is an ItemDesignerBase that has a LinePosition property, the
			// LinePosition editor takes slot [0,2] and the Width editor is dropped. The row then
			// reads Style, Color, LinePosition instead of Style, Color, Width.
			var itemDesigner = LineStyleComponent as ItemDesignerBase;
			if (itemDesigner != null && itemDesigner.GetProperties().Find("LinePosition", true) != null)
			{
				var linePositionComp = ComponentProperty.Create(LineStyleComponent, "LinePosition");
				var linePosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LinePositionLabel, linePositionComp);
				editors[0, 2] = linePosition;
			}
			return editors;
		}
	}
}
