/*
 * Edits a single data value of a chart series, exposing its Value and Caption with validation
 * before they are written to the model. Value may be cleared only at positions that the plot type
 * treats as optional. The position is found by searching every series of the plot. Caption must be
 * a valid expression and unique among all values in all series of the plot.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using DataValue = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.DataValue;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	[TypeConverter(typeof(PlotVisibilityConverter))]
	internal class DataValueDesigner : ItemDesignerBase<DataValue>, IReportItemChild
	{
		/// <summary>
		/// The report item that owns the chart, kept for the IReportItemChild contract.
		/// </summary>
		public ReportItem Parent
		{
			get;
			private set;
		}

		/// <summary>
		/// The plot is used to find the value's position and to check caption uniqueness across its
		/// series.
		/// </summary>
		public Plot Plot
		{
			get;
			private set;
		}

		public DataValueDesigner(DataValue value, ReportItem parent, Plot plot) : base(value)
		{
			Parent = parent;
			Plot = plot;
			Component = value;

			AddProperty(this, b => b.Value, new DescriptionAttribute(Resources.DataSeriesValueDesigner_Value_Description), new TypeConverterAttribute(typeof(FieldsListVariantExpressionInfoConverter)));
			AddProperty(this, b => b.Caption, new DisplayNameAttribute(Resources.DataSeriesValueDesigner_Caption_DisplayName), new DescriptionAttribute(Resources.DataSeriesValueDesigner_Caption_Description));
		}

		public string GetLabel()
		{
			return Component.Value.ToString();
		}

		public ExpressionInfo Value
		{
			get
			{
				return Component.Value;
			}
			set
			{
				// Setting the same expression again returns before validation runs, so reassigning
				// an empty value does not throw.
				if (Component.Value.Expression == value.Expression)
					return;
				ValidateValue(value);

				Component.Value = value;
			}
		}

		public ExpressionInfo Caption
		{
			get { return Component.Caption; }
			set
			{
				// Empty captions bypass both the validity check and the uniqueness check, so
				// several values can have no caption.
				if (Component.Caption.Expression == value.Expression)
					return;

				if (!value.IsNullOrEmpty())
				{
					if (!value.IsValid())
						throw new Exception(CommonResources.InvalidCaption);

					string valueAsString = value.Expression;

					// The comparison uses ReferenceEquals, so the value's own caption is not
					// counted as a duplicate. The comparison is exact and case-sensitive.
					if (Plot.DataSeries.SelectMany(a => a.Values).Any(a => !ReferenceEquals(a, Component) && a.Caption.Expression == valueAsString))
						throw new Exception(Resources.Ddr.Resources.NotUniqueItemName);
				}

				Component.Caption = value;
			}
		}

		private void ValidateValue(ExpressionInfo value)
		{
			// IndexOf gives -1 for each series that does not contain this value, so the maximum is
			// its position in the series that does, or -1 if no series contains it.
			int index = Plot.DataSeries.Max(c => c.Values.IndexOf(Component));

			if (value.IsNullOrEmpty())
			{
				if (!CheckPlotValues(Plot.Type, index))
					throw new Exception(CommonResources.ValueCannotBeEmpty);
			}
		}

		/// <summary>
		/// Returns true when the value at this index may be empty.
		/// </summary>
		private static bool CheckPlotValues(PlotType type, int index)
		{
			switch (type)
			{
				// For these types the first two values are required, because only index 2 and
				// later may be empty. For example, clearing index 1 of a RangeBar throws
				// ValueCannotBeEmpty.
				case PlotType.Gantt:
				case PlotType.Candlestick:
				case PlotType.HighLowClose:
				case PlotType.HighLowOpenClose:
				case PlotType.RangeArea:
				case PlotType.RangeBar:
				case PlotType.RangeColumn:
					return index >= 2;
				// For these types only index 1 is required, so index 0 (and -1) may be empty.
				case PlotType.Line:
				case PlotType.Scatter:
				case PlotType.Bubble:
				case PlotType.RadarBubble:
				case PlotType.RadarScatter:
				case PlotType.RadarLine:
					return index != 1;
				// For every other type only the first value is required.
				default:
					return index >= 1;
			}
		}
	}
}
