/*
 * Wraps one chart data series for the property grid. It builds nested designers for border,
 * values, data label, tooltip and marker, and exposes action, name, opacity, background color and
 * data element settings. The series name is checked against the other series of the same plot. A
 * nested modal editor opens the action editing command for the series.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	[TypeConverter(typeof (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters.DataSeriesVisibilityConverter))]
	internal class DataSeriesDesigner : DvChartPartDesigner<DataSeries>, IPlotItem
	{
		/// <summary>
		/// Read from the parent plot, so the series has no plot type of its own.
		/// </summary>
		public PlotType Type
		{
			get { return ParentPlot.Type; }
		}

    public Plot ParentPlot { get; private set; }

    public DataSeriesDesigner(DataSeries name, ReportItem reportChart, Plot parentPlot, DesignerVerbCollection designerVerbCollection)
		{
      this.Initialize(name, reportChart, designerVerbCollection);
      this.ParentPlot = parentPlot;
      // Only Line and RadarLine plots pass true for the line marker option of the border designer.
      bool hasLineMarker = parentPlot.Type == PlotType.Line || parentPlot.Type == PlotType.RadarLine;
			this.Border = new LineStyleDesigner(name.Style, true, hasLineMarker, false);
			AddProperty(this, (Expression<Func<DataSeriesDesigner, object>>) (x => (object) x.Border), Categories.Appearance);
      // Background color is exposed through this designer's own property, defaulting to an empty
      // expression and edited as a color.
      this.AddProperty(this, (Expression<Func<DataSeriesDesigner, object>>)(x => (object)x.BackgroundColor), Categories.Appearance, ItemDesignerBase.Attributes.Get<object, DefaultValueAttribute>((object)ExpressionInfo.EmptyString), ItemDesignerBase.Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)), ItemDesignerBase.Attributes.Get<TypeConverterAttribute>(typeof(WrappedExpressionConverter<ColorStandardValuesConverter>)), ItemDesignerBase.Attributes.Get<EditorAttribute>(typeof(ColorTypeEditor)));
      // Values, label, tooltip and marker designers wrap the series model's own sub-objects, so
      // edits go straight into the series.
      this.DataValues = new DataValueDesignersCollection(name.Values, reportChart, parentPlot);
			AddProperty(this, (Expression<Func<DataSeriesDesigner, object>>) (x => x.DataValues), Categories.Data, new EditorAttribute(typeof (DataValueCollectionEditor), typeof (UITypeEditor)),
				new DescriptionAttribute(Resources.Ddr.Resources.DataSeriesDesigner_DataValues_Description), new DisplayNameAttribute(Resources.Ddr.Resources.DataSeriesDesigner_DataValues_DisplayName));
      this.DataLabel = new DataSeriesLabelDesigner(name.Label, reportChart);
			AddProperty(this, (Expression<Func<DataSeriesDesigner, object>>) (x => x.DataLabel), Categories.Appearance, new DescriptionAttribute(Resources.Ddr.Resources.DataSeriesDesigner_DataLabel_Description),
				new DisplayNameAttribute(Resources.Ddr.Resources.DataSeriesDesigner_DataLabel_DisplayName));
      this.DataToolTip = new DataTooltipDesigner(name.ToolTip);
			AddProperty(this, (Expression<Func<DataSeriesDesigner, object>>) (x => x.DataToolTip), Categories.Appearance, new DescriptionAttribute(Resources.Ddr.Resources.DataSeriesDesigner_DataToolTip_Description),
				new DisplayNameAttribute(Resources.Ddr.Resources.DataSeriesDesigner_DataToolTip_DisplayName));
      this.Marker = new DataSeriesMarkerDesigner(name.Marker, parentPlot);
			AddProperty(this, (Expression<Func<DataSeriesDesigner, object>>) (x => x.Marker), Categories.Appearance, new DescriptionAttribute(Resources.Ddr.Resources.DataSeriesDesigner_Marker_Description),
				new DisplayNameAttribute(Resources.Ddr.Resources.DataSeriesDesigner_Marker_DisplayName), new TypeConverterAttribute(typeof (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters.DataSeriesMarkerVisibilityConverter)));
			ComponentProperty((Expression<Func<DataSeries, object>>) (x => x.Action), Categories.Behavior, new EditorAttribute(typeof (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DataSeriesDesigner.DataSeriesActionUITypeEditor), typeof (UITypeEditor)), new TypeConverterAttribute(typeof (GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ActionRootConverter)));
			AddProperty(this, (Expression<Func<DataSeriesDesigner, object>>) (x => x.Name), Categories.Common, new DescriptionAttribute(Resources.Ddr.Resources.DataSeriesDesigner_Name_Description),
				new DisplayNameAttribute(Resources.Ddr.Resources.DataSeriesDesigner_Name_DisplayName));
			// Opacity is shown through a percentage converter.
			ComponentProperty((Expression<Func<DataSeries, object>>) (x => x.Opacity), Categories.Appearance, new TypeConverterAttribute(typeof (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters.PercentageValueConverter)));
      ComponentProperty((Expression<Func<DataSeries, object>>)(x => x.DataElementName), Categories.Data);
      ComponentProperty((Expression<Func<DataSeries, object>>)(x => x.DataElementOutput), Categories.Data);
    }

    public ExpressionInfo BackgroundColor
    {
      get
      {
        // Reads and writes the series style directly, with no validation.
        return this.Component.Style.BackgroundColor;
      }
      set
      {
        this.Component.Style.BackgroundColor = value;
      }
    }

		public string Name
		{
			get { return this.Component.Name; }
				set
				{
					// The trim check comes before the blank check. So "  " is ignored without
					// error because its trimmed form differs, while "" passes this check and then
					// throws.
					if (value != value.Trim())
						return;
					if (string.IsNullOrWhiteSpace(value))
						throw new ArgumentException(Resources.CommonResources.NameCreationService_ValidateName_Name_property_can_t_be_empty, "Name");
				// Any series in the parent plot already carrying the new name causes a throw.
				var dataSeries = ParentPlot.DataSeries;
				foreach (var ds in dataSeries)
					if (ds.Name == value)
						throw new Exception(Resources.Ddr.Resources.NotUniqueItemName);
					this.Component.Name = value;
				}
		}

		public LineStyleDesigner Border { get; private set; }

		public StyleDesignerEx Style { get; private set; }

		public DataSeriesMarkerDesigner Marker { get; private set; }

		public DataSeriesLabelDesigner DataLabel { get; private set; }

		public DataTooltipDesigner DataToolTip { get; private set; }

		public DataValueDesignersCollection DataValues { get; private set; }

		public override string ToString()
		{
			return this.Component.Name;
		}

		/// <summary>
		/// A modal editor for the series Action property that routes editing through the property
		/// item provider instead of editing the value in place.
		/// </summary>
		private class DataSeriesActionUITypeEditor : UITypeEditor
		{
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.Modal;
			}

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				// With no context, or an instance that is not a component, the base editor
				// behavior is used.
				if (context == null)
					return base.EditValue(context, provider, value);
				if (context.Instance == null || !(context.Instance is IComponent))
					return base.EditValue(context, provider, value);
				PropertyItemProvider propertyItemProvider =
					PropertyItemProvider.Create((IComponent) context.Instance);
				// The provider's current component must be the series designer; anything else
				// throws.
				if (!(propertyItemProvider.CurrentComponent is DataSeriesDesigner currentComponent))
					throw new Exception("Invalid current component.");
				// Runs the Edit command on the series designer's parent with a one-element index
				// collection.
				propertyItemProvider.ExecuteCommand(ComponentCommand.Edit, (IComponent)currentComponent.Parent, (System.Collections.ICollection)new int[1], out System.Collections.ICollection _);
				// The new action is read back from the instance when it is a ReportItem; otherwise
				// the incoming value is returned unchanged.
				ReportItem reportItem = context.Instance as ReportItem;
				if (reportItem == null)
					return value;
				return reportItem.Action;
			}
		}
	}
}
