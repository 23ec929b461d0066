/*
 * Wraps one chart data value for the property grid, exposing its Value and Caption expressions and
 * checking them before they are written to the underlying DataValue. The designer keeps the owning
 * report item and the plot, and it searches the plot's data series on each edit. Caption must be
 * unique among all values of all series. Value may be left empty only at positions the plot type
 * allows. Edits that leave the expression text unchanged return early without any checks.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using ExpressionExtensions = GrapeCity.Enterprise.Data.Expressions.ExpressionExtensions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    /// <summary>
    /// Design class for the data series value.
    /// </summary>
    [TypeConverter(typeof(PlotVisibilityConverter))]
    internal class DataValueDesigner : ItemDesignerBase<DataValue>, IReportItemChild
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataValueDesigner"/> class.
        /// </summary>
        /// <param name="component">Data series value</param>
        /// <param name="plot">Plot</param>
        /// <param name="parent">Report item</param>
        public DataValueDesigner(DataValue component, ReportItem parent, Plot plot) : base(component)
        {
            // Parent and Plot are fixed at construction; the setters below consult the plot for
            // validation.
            Parent = parent;
            Plot = plot;
            Component = component;

            // Both properties are registered against this designer rather than the component, so
            // grid edits pass through the checking setters.
            this.AddProperty(this, x => x.Value,
                new DescriptionAttribute(Resources.Ddr.Resources.DataSeriesValueDesigner_Value_Description),
                new TypeConverterAttribute(typeof(FieldsListVariantExpressionInfoConverter)));

            this.AddProperty(this, x => x.Caption, 
                new DisplayNameAttribute(Resources.Ddr.Resources.DataSeriesValueDesigner_Caption_DisplayName), 
                new DescriptionAttribute(Resources.Ddr.Resources.DataSeriesValueDesigner_Caption_Description));
        }

        /// <summary>
        /// Gets the label of the data series value.
        /// </summary>
        public string GetLabel()
        {
            return Component.Value.ToString();
        }

        /// <summary>
        /// Gets report item.
        /// </summary>
        public ReportItem Parent { get; private set; }

        /// <summary>
        /// Gets plot.
        /// </summary>
        public Plot Plot { get; private set; }

        /// <summary>
        /// Gets or sets expression to retrieve the series value used as data point.
        /// </summary>
        public ExpressionInfo Value
        {
            get { return Component.Value; }
            set
            {
                // The comparison is on expression text, so assigning an equal expression skips
                // validation and leaves the component untouched.
                if (Component.Value.Expression == value.Expression)
                {
                    return;
                }

                ValidateValue(value);

                Component.Value = value; 
            }
        }

        /// <summary>
        /// Gets or sets the caption of the data point value in the category or data point tooltips.
        /// </summary>
        public ExpressionInfo Caption
        {
            get { return Component.Caption; }
            set
            {
                if (Component.Caption.Expression == value.Expression)
                {
                    return;
                }

                // An empty caption is always accepted; a non-empty one must be a valid expression
                // and then must be unique.
                if (!value.IsNullOrEmpty())
                {
                    if (!value.IsValid())
                    {
                        throw new Exception(GrapeCity.ActiveReports.Design.Resources.CommonResources.InvalidCaption);
                    }

                    var valueAsString = value.Expression;

                    // Uniqueness is checked by exact, case-sensitive text across every value of
                    // every series in the plot, skipping this value itself.
                    if (Plot.DataSeries.SelectMany(x => x.Values).Any(v => v != Component && v.Caption.Expression == valueAsString))
                    {
                        throw new Exception(GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.NotUniqueItemName);
                    }
                }

                Component.Caption = value;
            }
        }

        private void ValidateValue(ExpressionInfo value)
        {
            // IndexOf gives -1 for series that do not contain this value, so Max yields the
            // value's position in the series that holds it, or -1 if none does.
            var index = Plot.DataSeries.Max(s => s.Values.IndexOf(Component));

            // Only emptying is restricted here; any non-empty expression passes.
            if (value.IsNullOrEmpty())
            {
                if (!CheckPlotValues(Plot.Type, index))
                {
                    throw new Exception(GrapeCity.ActiveReports.Design.Resources.CommonResources.ValueCannotBeEmpty);
                }
            }
        }

        /// <summary>
        /// Returns true when the value at itemIndex may be empty for this plot type. For Bubble,
        /// Candlestick and the other types in the first group, positions 0 and 1 are required and
        /// positions from 2 on are optional. For Curve through XY, only position 1 is required, so
        /// an empty value at 0 is allowed. Other types require only position 0, and -1 is allowed
        /// empty only in the Curve through XY group.
        /// </summary>
        private static bool CheckPlotValues(PlotType type, int itemIndex)
        {
            switch (type)
            {
                case PlotType.Bubble:
                case PlotType.Candlestick:
                case PlotType.LineBreak:
                case PlotType.ThreeLineBreak:
                case PlotType.ErrorBar:
                case PlotType.Floating:
                case PlotType.SurfaceNormals: return itemIndex >= 2;

                case PlotType.Curve:
                case PlotType.PointAndFigure: 
                case PlotType.RenkoChart:
                case PlotType.Kagi:
                case PlotType.EquiVolume: 
                case PlotType.XY: return itemIndex != 1;

                default: return itemIndex >= 1;
            }
        }
    }
}
