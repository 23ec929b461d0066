/*
 * Presents a chart report item in the designer's property grid. The constructor wraps the chart
 * model and its parts (palette, plot area, header, footer, plots, data, layout, no-rows and style
 * settings) in designer objects. It registers each one as a property with its category, editor and
 * localized texts. It also subscribes to the chart designer's component-changed notification so
 * the custom palette wrapper is rebuilt, and Dispose removes that subscription before the base
 * cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using static GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using DataSetNameConverter = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataSetNameConverter;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed partial class DvChartItemDesigner : ItemDesignerBase<Core.ReportItems.Chart.Definition.Chart>
	{
		public DvChartItemDesigner(Core.ReportItems.Chart.Definition.Chart component, DvChartDesigner reportComponent)
			: base(component)
		{
			// Keeps the model so ComponentChanged can rebuild CustomPalette from it. Keeps the
			// chart designer for its verbs, its notification service and the unsubscription in
			// Dispose.
			_chartModel = component;
			_chart = reportComponent;
			Site = component.Site;
			// Dispose removes this handler; while it is attached, the notification service holds a
			// reference to this designer and keeps calling it.
			reportComponent.NotificationService.ComponentChanged += ComponentChanged;

			//properties
			ComponentProperty(x => x.Palette);

			//properties customized as collection
			CustomPalette = new DesignColorExpressionCollection(component.CustomPalette, component);
			// CustomPalette is shown through the collection wrapper built above, with
			// TypeDisplayItem as its editor, rather than through the model's own collection.
			AddProperty(x => x.CustomPalette,
						new EditorAttribute(typeof(TypeDisplayItem), typeof(System.Drawing.Design.UITypeEditor)),
						new DescriptionAttribute(DvChartItemDesigner_CustomPalette_Description),
						new DisplayNameAttribute(DvChartItemDesigner_CustomPalette_DisplayName));

			//other designers
			PlotArea = new PlotAreaDesigner(component.PlotArea, component, _chart);
			AddProperty(x => x.PlotArea,
						new DescriptionAttribute(DvChartItemDesigner_PlotArea_Description),
						new DisplayNameAttribute(DvChartItemDesigner_PlotArea_DisplayName));

			// The last argument is true here and false for the footer, and both designers share
			// the chart designer's verbs.
			Header = new HeaderFooterDesigner(component.Header, component, _chart.Verbs, true);
			AddProperty(x => x.Header,
						new DescriptionAttribute(DvChartItemDesigner_Header_Description),
						new DisplayNameAttribute(DvChartItemDesigner_Header_DisplayName));

			Footer = new HeaderFooterDesigner(component.Footer, component, _chart.Verbs, false);
			AddProperty(x => x.Footer,
						new DescriptionAttribute(DvChartItemDesigner_Footer_Description),
						new DisplayNameAttribute(DvChartItemDesigner_Footer_DisplayName));

			// The plot collection gets the chart designer, and PlotCollectionEditor is its grid
			// editor.
			Plots = new PlotCollection(component.Plots, component, reportComponent);
			AddProperty(x => x.Plots,
						new DescriptionAttribute(DvChartItemDesigner_Plots_Description),
						new DisplayNameAttribute(DvChartItemDesigner_Plots_DisplayName),
						new EditorAttribute(typeof(PlotCollectionEditor), typeof(System.Drawing.Design.UITypeEditor)));

			//Data behavior
			AddProperty(component,
						x => x.DataSetName,
						Categories.Data,
						ItemDesignerBase.Attributes.Get<System.ComponentModel.TypeConverterAttribute>(typeof(DataSetNameConverter)));

			DataSetParameters = new DatasetParameterCollection(component.DataSetParameters);
			AddProperty(x => x.DataSetParameters, Categories.Data);

			// Built as a new List from the model's filters, so the grid works on this list
			// instance.
			Filters = new List<Filter>(component.Filters);
			AddProperty(x => x.Filters,
						Categories.Data,
						new EditorAttribute(typeof(FiltersUiTypeEditor<ReportItem>), typeof(System.Drawing.Design.UITypeEditor)));

			//Layout
			if (!DesignerHelper.IsDashboardReport(component))
			{
				// Page-break and new-page settings are added only when the report is not a
				// dashboard report, so dashboards never show them.
				AddProperty(component,
							x => x.PageBreakAtStart,
							Categories.Layout,
							new DescriptionAttribute(DVChartItemDesigner_PageBreakAtStart_Description));
				AddProperty(component,
							x => x.PageBreakAtEnd,
							Categories.Layout,
							new DescriptionAttribute(DVChartItemDesigner_PageBreakAtEnd_Description));
				AddProperty(component,
							x => x.NewPage,
							Categories.Layout);
			}

			// The no-rows settings are wrapped in their own designer and listed under Data.
			NoRows = new NoRowsDesigner(component);
			AddProperty(x => x.NoRows,
						Categories.Data);

			AddProperty(component,
						x => x.AccessibleDescription,
						Categories.Misc);

			//styles
			GrabProperties(new StyleDesigner(component.Style,
												new[]
												{
													Styles.BackgroundColor,
													Styles.BorderColor,
													Styles.BorderStyle,
													Styles.BorderWidth,
													Styles.BackgroundGradientEndColor,
													Styles.BackgroundGradientType,
													Styles.BackgroundImage
												},
												false));
		}

		/// <summary>
		/// Visible tells the designer serializer to persist this list property.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public List<global::GrapeCity.ActiveReports.PageReportModel.Filter> Filters { get; private set; }

		private void ComponentChanged(object sender, EventArgs e)
		{
			// Runs on every change notification, whichever component raised it, and replaces the
			// wrapper so it reflects the model's current CustomPalette.
			CustomPalette = new DesignColorExpressionCollection(_chartModel.CustomPalette, _chartModel);
		}

		public override void Dispose()
		{
			// Detaches the handler added in the constructor before the base cleanup runs.
			_chart.NotificationService.ComponentChanged -= ComponentChanged;
			base.Dispose();
		}
	}
}
