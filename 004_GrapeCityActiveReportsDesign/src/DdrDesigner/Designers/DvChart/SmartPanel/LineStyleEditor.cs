/*
 * Builds a titled grid of editors for a line-style component: style, color and width. The width
 * cell is replaced by a LinePosition editor when the component exposes that property. The
 * constructor and RebindEditors run the same steps: store the component, call the virtual
 * CreateEditors, wrap the result in a category titled _groupTitle, and swap it in as the content
 * with layout suspended. PlotLineStyleEditor redirects the base editors to the plot config's
 * BarLineStyle. It also adds a BarLines toggle and rearranges the editors into a two-by-two grid.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ObjectLinkUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.ObjectLinkUI.Editors;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	using IServiceProvider = System.IServiceProvider;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

	
	internal class LineStyleEditor : DesignerActionContainer
	{
		protected object _component;
		protected string _groupTitle;

		/// <summary>
		/// _component is assigned before CreateEditors is called. An override of CreateEditors
		/// therefore runs before the subclass constructor body, and it can rely only on state set
		/// here.
		/// </summary>
		public LineStyleEditor(IServiceProvider provider, object component, string groupTitle) : base(provider, showLabels: false)
		{
			_groupTitle = groupTitle;
			_component = component;

			Control editor = Category(_groupTitle,
				this.Grid(CreateEditors(), spanLast: true));
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(editor);
			}
		}

		/// <summary>
		/// Rebuilds every editor from scratch for the new component. Controls.Clear takes the
		/// previous category out before the new one is added.
		/// </summary>
		public void RebindEditors(object component)
		{
			_component = component;
			Control editor = Category(_groupTitle,
				this.Grid(CreateEditors(), spanLast: true));
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(editor);
			}
		}

		protected virtual object LineStyleComponent => _component;

		protected virtual Control[,] CreateEditors()
		{
			var component = LineStyleComponent;
			var lineStyle = ComponentProperty.Create(component, "Style");
			var lineStyleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				Resources.SmartPanels.DvChart.LineStyleLabel, lineStyle);

			var lineColor = ComponentProperty.Create(component, "Color");
			var lineColorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				Resources.SmartPanels.DvChart.LineColorLabel, lineColor);

			var width = ComponentProperty.Create(component, "Width");
			var widthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				Resources.SmartPanels.DvChart.WidthLabel, width);

			Control[,] editors = new Control[,]
			{
				{ lineStyleEditor, lineColorEditor, widthEditor }
			};

			// The property lookup ignores case. When it finds LinePosition, the width editor in
			// cell [0,2] is replaced, so such components get editors for style, color and position
			// but none for width.
			if (component is ItemDesignerBase item && item.GetProperties().Find("LinePosition", true) != null)
			{
				var linePosition = ComponentProperty.Create(component, "LinePosition");
				var linePositionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Resources.SmartPanels.DvChart.LinePositionLabel, linePosition);
				editors[0, 2] = linePositionEditor;
			}

			return editors;
		}
	}

	internal sealed class PlotLineStyleEditor : LineStyleEditor
	{
		public PlotLineStyleEditor(IServiceProvider provider, PlotConfigDesigner plotConfigDesigner, string groupTitle) : base(provider, plotConfigDesigner, groupTitle)
		{
		}

		/// <summary>
		/// The base CreateEditors reads this property, so its style, color and width editors target
		/// BarLineStyle, while the BarLines toggle stays bound to the config itself.
		/// </summary>
		protected override object LineStyleComponent => ((PlotConfigDesigner)_component).BarLineStyle;

		protected override Control[,] CreateEditors()
		{
			var showBars = ComponentProperty.Create(_component, "BarLines");
			var showBarEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
				Resources.SmartPanels.DvChart.ShowBarLinesLabel, showBars);

			showBarEditor.Margin = Padding.Empty;
			showBarEditor.BottomControl.Margin = Padding.Empty;
			
			Control[,] baseEditors = base.CreateEditors();
			// Row 0 holds the BarLines toggle and the color editor. Row 1 holds the third base
			// editor (width, or LinePosition) followed by the style editor.
			Control[,] editors = new Control[2, 2]
			{
				{showBarEditor, baseEditors[0,1] },
				{baseEditors[0,2], baseEditors[0,0] }
			};


			return editors;
		}
	}
}
