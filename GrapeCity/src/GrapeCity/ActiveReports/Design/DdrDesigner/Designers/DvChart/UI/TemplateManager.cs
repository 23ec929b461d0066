/*
 * Sets up a chart plot and its X and Y axes to match a chosen chart template, and works out the
 * template back from an existing plot. ApplyTemplate and ClearTemplate both start with
 * CreateTemplateContext, which resets the plot and axes passed in (or builds new ones) and wraps
 * them in a ChartTemplateContext. Each template method writes the plot type, subtype and config
 * straight onto the model. It then reshapes the value encodings to the number of fields that chart
 * kind needs and clears the encodings it does not use. The context sends its clear and add
 * operations through the selected plot designer's notifying collections when a designer is given,
 * and to the plain model collections otherwise. ResolveTemplateType reverses the mapping using
 * plot type, subtype, swapped axes, line aspect, inner radius and axis scale.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using FieldItem = GrapeCity.ActiveReports.PageReportModel.DV.FieldItem;
using AxisType = GrapeCity.DataVisualization.Options.AxisType;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    using AxisPosition = GrapeCity.DataVisualization.Options.AxisPosition;
    using LineAspect = GrapeCity.DataVisualization.Options.LineAspect;
    using TickMark = GrapeCity.DataVisualization.Options.TickMark;
    using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;
    using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
    using ValueScaleType = GrapeCity.DataVisualization.Options.ValueScaleType;
    using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
    /// <summary>
    /// Holds no state of its own: apart from the constants below, every method works only on the
    /// chart, plot, axes and designer handed to it.
    /// </summary>
    internal static class TemplateManager
    {
        #region Constants
        /// <summary>
        /// Titles for axes that CreateAxis builds from scratch; an axis passed in keeps its title,
        /// because ResetAxis resets only scale and position.
        /// </summary>
        private const string AxisXTitle = "Category";

        private const string AxisYTitle = "Value";
        /// <summary>
        /// Name given to every plot CreatePlot builds; new axes put this name in their Plots list,
        /// which is how an axis is tied to its plot.
        /// </summary>
        private const string PlotName = "Plot1";
        /// <summary>
        /// Border style text written into grid-line, axis-line and plot style defaults by
        /// CreateAxis, SetUpRadarAxis and several templates.
        /// </summary>
        private const string SolidBorderStyle = "Solid";
        #endregion

        /// <summary>
        /// Carries the plot and the two axes a template works on, plus clear and add operations
        /// that each pick one of two targets: the selected plot designer's collections, using the
        /// WithNotify calls, when a designer was supplied, or the plain collections on Plot
        /// otherwise. Template methods still set plot properties and call PrepareSimpleValues and
        /// PrepareDetails on Plot directly, so only these wrapper operations take the designer
        /// route.
        /// </summary>
        internal class ChartTemplateContext
        {
            /// <summary>
            /// The selected plot designer, taken at construction; null when no designer, or no
            /// selected plot, was given. Each Clear and Add method returns right after the designer
            /// branch, so the model branch runs only while this is null.
            /// </summary>
            public PlotDesigner _PlotDesigner;
            /// <summary>
            /// Get-only and set once in the constructor; templates change the object it points to
            /// and never replace it.
            /// </summary>
            public Plot Plot
            {
                get;
            }

            public Axis AxisX
            {
                get;
            }

            public Axis AxisY
            {
                get;
            }
            /// <summary>
            /// Starts as a fresh BarOption. The pie, pyramid and funnel templates replace it with
            /// their own shape widths, and the caller reads it from the returned context; no code
            /// in this class writes it onto the plot.
            /// </summary>
            public BarOption BarOption
            {
                get;
                set;
            }
            = new BarOption();

            /// <summary>
            /// designer may be null; the null-conditional read then leaves _PlotDesigner null, so
            /// every later operation works on the model collections of plot.
            /// </summary>
            public ChartTemplateContext(Plot plot, Axis axisX, Axis axisY, DvChartDesigner designer)
            {
                this.Plot = plot;
                this.AxisX = axisX;
                this.AxisY = axisY;
                this._PlotDesigner = designer?.SelectedPlot;

            }

            /// <summary>
            /// The designer branch clears the values of the designer's shape encoding; the model
            /// branch clears the items of the shape field on Plot. Only one of the two runs. The
            /// size, color and category clears below follow the same pattern.
            /// </summary>
            public void ClearShapes()
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Encodings.Shape.Values.ClearWithNotify();
                    return;
                }

                this.Plot.Encodings.Shape.Field.Items.Clear();

            }

            public void ClearSizes()
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Encodings.Size.Values.ClearWithNotify();
                    return;
                }

                this.Plot.Encodings.Size.Field.Items.Clear();

            }

            public void ClearColor()
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Encodings.Color.Values.ClearWithNotify();
                    return;
                }

                this.Plot.Encodings.Color.Field.Items.Clear();

            }

            /// <summary>
            /// Unlike the shape, size, color and category clears, details live in a list directly
            /// on Encodings, so the whole detail list is emptied rather than one field's items.
            /// </summary>
            public void ClearDetails()
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Encodings.Details.ClearWithNotify();
                    return;
                }

                this.Plot.Encodings.Details.Clear();

            }

            /// <summary>
            /// Texts, like details, are a list on Encodings and are emptied as a whole.
            /// </summary>
            public void ClearTexts()
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Encodings.Texts.ClearWithNotify();
                    return;
                }

                this.Plot.Encodings.Texts.Clear();

            }

            public void ClearCategory()
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Encodings.Category.Values.ClearWithNotify();
                    return;
                }

                this.Plot.Encodings.Category.Field.Items.Clear();

            }

            /// <summary>
            /// Empties every value encoding. PrepareComplexValues calls this just before AddValues
            /// so the rebuilt encodings replace the old ones instead of being appended after them.
            /// </summary>
            public void ClearValues()
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Encodings.Values.ClearWithNotify();
                    return;
                }

                this.Plot.Encodings.Values.Clear();

            }

            /// <summary>
            /// Appends after any encodings already there; pair it with ClearValues to replace them.
            /// </summary>
            public void AddValues(Collection<ValueAggregateEncoding> value)
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Encodings.Values.AddRangeWithNotify(value);
                    return;
                }

                this.Plot.Encodings.Values.AddRange(value);

            }
            /// <summary>
            /// Appends to the category field; the radar area template uses it to add a single
            /// category item.
            /// </summary>
            public void AddCategories(Collection<FieldItem> value)
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Encodings.Category.Values.AddRangeWithNotify(value);
                    return;
                }

                this.Plot.Encodings.Category.Field.Items.AddRange(value);

            }

            /// <summary>
            /// Appends one color field item built from the expression text VALUESNAME. The gauge
            /// template calls ClearColor first, so this item is not added next to earlier color
            /// items.
            /// </summary>
            public void AddValuesNameColorEncoding()
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Encodings.Color.Values.AddRangeWithNotify(new List<FieldItem>() { new FieldItem("VALUESNAME") });
                    return;
                }
                this.Plot.Encodings.Color.Field.Items.AddRange(new List<FieldItem>() { new FieldItem("VALUESNAME") });
            }

            /// <summary>
            /// Same two-way routing as AddValues, for the plot config's pointer list.
            /// </summary>
            public void AddPointers(Collection<Pointer> value)
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Config.Pointers.AddRangeWithNotify(value);
                    return;
                }

                this.Plot.Config.Pointers.AddRange(value);

            }

            /// <summary>
            /// Same two-way routing, for the plot config's custom label list.
            /// </summary>
            public void AddCustomLabels(Collection<CustomLabel> value)
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Config.CustomLabels.AddRangeWithNotify(value);
                    return;
                }

                this.Plot.Config.CustomLabels.AddRange(value);

            }

            /// <summary>
            /// ApplyTemplate calls this and ClearCustomLabels before choosing a chart kind, so
            /// pointers and custom labels from the earlier template do not carry over.
            /// </summary>
            public void ClearPointers()
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Config.Pointers.ClearWithNotify();
                    return;
                }

                this.Plot.Config.Pointers.Clear();

            }

            public void ClearCustomLabels()
            {
                if (this._PlotDesigner != null)
                {
                    this._PlotDesigner.Config.CustomLabels.ClearWithNotify();
                    return;
                }

                this.Plot.Config.CustomLabels.Clear();

            }
            /// <summary>
            /// Removes only overlays whose Type is ReferenceBand and keeps all other overlays. The
            /// matches are copied with ToList before the loop because the Where query reads the
            /// same collection the loop removes from; enumerating it lazily during removal would
            /// change the collection under the enumerator.
            /// </summary>
            public void ClearReferenceBands()
            {
                if (this._PlotDesigner != null)
                {
                    foreach (var item in this._PlotDesigner.Config.Overlays.Where(overlay => overlay.Type == OverlayType.ReferenceBand).ToList())
                    {
                        this._PlotDesigner.Config.Overlays.RemoveWithNotify(item);
                    }
                }
                else
                {
                    foreach (var item in this.Plot.Config.Overlays.Where(overlay => overlay.Type == OverlayType.ReferenceBand).ToList())
                    {
                        this.Plot.Config.Overlays.Remove(item);
                    }
                }
            }
        }


        #region Public Methods
        /// <summary>
        /// Switches the chart to a template. It builds the context, strips pointers and custom
        /// labels, then dispatches on type to exactly one template method; radar kinds first run
        /// SetUpRadarAxis. An unknown type throws ArgumentOutOfRangeException. Both axes get a
        /// number format matching their final scale, and the context is returned so the caller can
        /// read BarOption and the plot and axes, which may be newly created.
        /// </summary>
        public static ChartTemplateContext ApplyTemplate(
            Chart chart, Plot plot, Axis axisX, Axis axisY, DvChartTemplateType type, DvChartDesigner designer = null)
        {
            // Any null plot or axis is created here, so everything below can use context.Plot,
            // AxisX and AxisY without null checks.
            var context = CreateTemplateContext(chart, plot, axisX, axisY, designer);

            context.ClearPointers();
            context.ClearCustomLabels();

            switch (type)
            {
                case DvChartTemplateType.Column:
                case DvChartTemplateType.ColumnStacked:
                case DvChartTemplateType.ColumnPercent:
                    ApplyColumnTemplate(context, type);
                    break;

                case DvChartTemplateType.RangeColumn:
                    ApplyRangeColumnTemplate(context);
                    break;

                case DvChartTemplateType.Bar:
                case DvChartTemplateType.BarStacked:
                case DvChartTemplateType.BarPercent:
                    ApplyBarTemplate(context, type);
                    break;

                case DvChartTemplateType.RangeBar:
                    ApplyRangeBarTemplate(context);
                    break;

                case DvChartTemplateType.Line:
                case DvChartTemplateType.LineSmooth:
                    ApplyLineTemplate(context, type);
                    break;


                case DvChartTemplateType.Area:
                case DvChartTemplateType.AreaStacked:
                case DvChartTemplateType.AreaPercent:
                    ApplyAreaTemplate(context, type);
                    break;

                case DvChartTemplateType.RangeArea:
                    ApplyRangeAreaTemplate(context);
                    break;

                case DvChartTemplateType.Pie:
                case DvChartTemplateType.PieStacked:
                case DvChartTemplateType.Doughnut:
                case DvChartTemplateType.DoughnutStacked:
                    ApplyPieTemplate(context, type);
                    break;

                case DvChartTemplateType.Spiral:
                case DvChartTemplateType.SpiralStacked:
                case DvChartTemplateType.SpiralPercent:
                    ApplySpiralTemplate(context, type);
                    break;

                case DvChartTemplateType.Polar:
                case DvChartTemplateType.PolarStacked:
                case DvChartTemplateType.PolarPercent:
                    ApplyPolarTemplate(context, type);
                    break;

                case DvChartTemplateType.Pyramid:
                case DvChartTemplateType.PyramidStacked:
                    ApplyPyramidTemplate(context, type);
                    break;

                case DvChartTemplateType.Funnel:
                case DvChartTemplateType.FunnelStacked:
                    ApplyFunnelTemplate(context, type);
                    break;

                case DvChartTemplateType.Bubble:
                    ApplyBubbleTemplate(context);
                    break;

                case DvChartTemplateType.Scatter:
                    ApplyScatterTemplate(context);
                    break;

                case DvChartTemplateType.Gantt:
                    ApplyGanttTemplate(context);
                    break;

                case DvChartTemplateType.Candlestick:
                    ApplyCandlestickTemplate(context);
                    break;

                case DvChartTemplateType.HighLowClose:
                case DvChartTemplateType.HighLowOpenClose:
                    ApplyHighLowOpenCloseTemplate(context, type);
                    break;

                case DvChartTemplateType.RadarArea:
                    // Axis grid setup runs before the radar template because the radar template
                    // methods do not set axis grids themselves.
                    SetUpRadarAxis(context.AxisX, context.AxisY);
                    ApplyRadarAreaTemplate(context);
                    break;

                case DvChartTemplateType.RadarBubble:
                    SetUpRadarAxis(context.AxisX, context.AxisY);
                    ApplyRadarBubbleTemplate(context);
                    break;

                case DvChartTemplateType.RadarScatter:
                    SetUpRadarAxis(context.AxisX, context.AxisY);
                    ApplyRadarScatterTemplate(context);
                    break;

                case DvChartTemplateType.RadarLine:
                    SetUpRadarAxis(context.AxisX, context.AxisY);
                    ApplyRadarLineTemplate(context);
                    break;

                case DvChartTemplateType.Gauge:
                    // This branch reads designer directly, so the Gauge template needs a non-null
                    // designer with a GlobalLegend.
                    designer.GlobalLegend.Component.Hidden = true;
                    ApplyGaugeTemplate(context);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            // Runs after the switch because templates may have just set Scale. For example,
            // ColumnPercent sets AxisY.Scale to Percentage, so AxisY.Format becomes p0, while
            // AxisX keeps whatever scale it had after ResetAxis or CreateAxis.
            SetAxisFormat(context.AxisX);
            SetAxisFormat(context.AxisY);
            return context;
        }

        /// <summary>
        /// Resets or creates the plot and axes the same way ApplyTemplate does, but sets no chart
        /// kind. It empties the category, color, detail, shape, size and value encodings and leaves
        /// texts, pointers and custom labels in place. A supplied axis has its Scale set to Linear
        /// by ResetAxis, so SetAxisFormat clears its format.
        /// </summary>
        public static ChartTemplateContext ClearTemplate(
            Chart chart, Plot plot, Axis axisX, Axis axisY, DvChartDesigner designer = null)
        {
            var ctx = CreateTemplateContext(chart, plot, axisX, axisY, designer);

            ctx.ClearCategory();
            ctx.ClearColor();
            ctx.ClearDetails();
            ctx.ClearShapes();
            ctx.ClearSizes();
            ctx.ClearValues();

            SetAxisFormat(ctx.AxisX);
            SetAxisFormat(ctx.AxisY);

            return ctx;
        }

        /// <summary>
        /// A supplied plot or axis is reset in place and reused; a null one is replaced by a new
        /// default. The plot is settled first because the new axes are bound to plot.Name. The
        /// conditional before each ??= means ResetPlot and ResetAxis run only on non-null input,
        /// and the created objects are never reset.
        /// </summary>
        private static ChartTemplateContext CreateTemplateContext(
            Chart chart, Plot plot, Axis axisX, Axis axisY, DvChartDesigner designer)
        {
            plot = plot != null ? ResetPlot(plot) : null;
            plot ??= CreatePlot();
            axisX = axisX != null ? ResetAxis(axisX) : null;
            axisX ??= CreateAxis(chart, AxisXTitle, AxisType.X, plot.Name);
            axisY = axisY != null ? ResetAxis(axisY) : null;
            axisY ??= CreateAxis(chart, AxisYTitle, AxisType.Y, plot.Name);

            return new ChartTemplateContext(plot, axisX, axisY, designer);
        }

        /// <summary>
        /// Builds a default plot and X and Y axes through CreateAxis, which calls chart.CreateAxis,
        /// so chart must be non-null. It then returns a ChartWizardContext constructed from
        /// designer only.
        /// </summary>
        public static ChartWizardContext CreateWizardContext(
            Chart chart, DvChartDesigner designer)
        {
            var plot = CreatePlot();
            var axisX = CreateAxis(chart, AxisXTitle, AxisType.X, plot.Name);
            var axisY = CreateAxis(chart, AxisYTitle, AxisType.Y, plot.Name);

            return new ChartWizardContext(designer);
        }
        #endregion

        #region Template Methods

        /// <summary>
        /// Handles Column, ColumnStacked and ColumnPercent. Any type other than plain Column gets
        /// the Stacked subtype and Stack detail grouping, so ColumnPercent is stored exactly like
        /// ColumnStacked except that AxisY.Scale is Percentage; ResolveTemplateType uses that
        /// difference to tell them apart.
        /// </summary>
        private static void ApplyColumnTemplate(ChartTemplateContext context, DvChartTemplateType type)
        {
            var plotChartSubtype = type == DvChartTemplateType.Column ? PlotChartSubtype.Plain : PlotChartSubtype.Stacked;
            var groupType = type == DvChartTemplateType.Column ? ValueAggregateEncoding.DetailEncoding.GroupType.None : ValueAggregateEncoding.DetailEncoding.GroupType.Stack;

            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.Column;
            context.Plot.PlotChartSubtype = plotChartSubtype;

            // Keeps only the first field of each value encoding: every encoding is rebuilt as a
            // simple field with exactly one item.
            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            PrepareDetails(context.Plot.Encodings.Details, groupType);

            // Only ColumnPercent gets a Percentage scale; Column and ColumnStacked set it back to
            // Linear.
            context.AxisY.Scale = type == DvChartTemplateType.ColumnPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Range columns need a lower and an upper value, so each value encoding becomes a complex
        /// field with two keyed items, and detail grouping and sorting return to None.
        /// </summary>
        private static void ApplyRangeColumnTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.RangeColumn;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;

            // PlotChartType must already be RangeColumn here: PrepareComplexValues passes it to
            // CreateComplexValues, and only the range and Gantt types yield the lower and upper
            // keys for a count of 2.
            PrepareComplexValues(context, 2);
            PrepareDetails(context.Plot.Encodings.Details);

            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Turns on the major grid for both axes, hides the X axis line and makes the X grid lines
        /// solid; the Y grid style is left as CreateAxis or an earlier template set it.
        /// </summary>
        private static void SetUpRadarAxis(Axis axisX, Axis axisY)
        {
            axisY.MajorGrid = true;
            axisX.MajorGrid = true;
            axisX.AxisLine = false;
            axisX.MajorGridStyle.BorderStyle.Default = SolidBorderStyle;
        }

        /// <summary>
        /// Same as the column template except SwapAxes is true. Both templates store
        /// PlotChartType.Column, so SwapAxes is the only flag ResolveTemplateType can use to tell
        /// Bar from Column.
        /// </summary>
        private static void ApplyBarTemplate(ChartTemplateContext context, DvChartTemplateType type)
        {
            var plotChartSubtype = type == DvChartTemplateType.Bar ? PlotChartSubtype.Plain : PlotChartSubtype.Stacked;
            var groupType = type == DvChartTemplateType.Bar ? ValueAggregateEncoding.DetailEncoding.GroupType.None : ValueAggregateEncoding.DetailEncoding.GroupType.Stack;

            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.Column;
            context.Plot.PlotChartSubtype = plotChartSubtype;
            // ResetPlot restored SwapAxes to the plot default before this point, so templates that
            // never set it, such as Column, do not keep a swap left by an earlier Bar.
            context.Plot.Config.SwapAxes = true;

            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            PrepareDetails(context.Plot.Encodings.Details, groupType);

            context.AxisY.Scale = type == DvChartTemplateType.BarPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Range bar: swapped axes, and values reshaped into lower and upper keys by
        /// PrepareComplexValues, which reads the RangeBar chart type set just above.
        /// </summary>
        private static void ApplyRangeBarTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.RangeBar;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;
            context.Plot.Config.SwapAxes = true;

            PrepareComplexValues(context, 2);
            PrepareDetails(context.Plot.Encodings.Details);

            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Line and LineSmooth differ only in LineAspect, which ResolveTemplateType reads back.
        /// Unlike most templates, this one turns symbols on and leaves the shape and size encodings
        /// in place.
        /// </summary>
        private static void ApplyLineTemplate(ChartTemplateContext context, DvChartTemplateType type)
        {
            context.Plot.Type = ChartType.Line;
            context.Plot.PlotChartType = PlotChartType.Line;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;

            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            PrepareDetails(context.Plot.Encodings.Details);

            context.Plot.Config.Style.BorderStyle.Default = SolidBorderStyle;
            context.Plot.Config.Style.BorderColor.Default = ExpressionInfo.EmptyString;
            context.Plot.Config.Symbols = true;
            // LineSmooth gives Spline; Line gives the straight Line aspect.
            context.Plot.Config.LineAspect = type == DvChartTemplateType.LineSmooth ? LineAspect.Spline : LineAspect.Line;
            context.AxisY.Scale = type == DvChartTemplateType.ColumnPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
        }

        /// <summary>
        /// Handles Area, AreaStacked and AreaPercent with the same plain/stacked and
        /// Linear/Percentage split as the column template.
        /// </summary>
        private static void ApplyAreaTemplate(ChartTemplateContext context, DvChartTemplateType type)
        {
            var plotChartSubtype = type == DvChartTemplateType.Area ? PlotChartSubtype.Plain : PlotChartSubtype.Stacked;
            var groupType = type == DvChartTemplateType.Area ? ValueAggregateEncoding.DetailEncoding.GroupType.None : ValueAggregateEncoding.DetailEncoding.GroupType.Stack;

            context.Plot.Type = ChartType.Area;
            context.Plot.PlotChartType = PlotChartType.Area;
            context.Plot.PlotChartSubtype = plotChartSubtype;

            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            PrepareDetails(context.Plot.Encodings.Details, groupType);

            context.AxisY.Scale = type == DvChartTemplateType.AreaPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Range area: the plain Area chart type with two keyed values, lower and upper.
        /// </summary>
        private static void ApplyRangeAreaTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Area;
            context.Plot.PlotChartType = PlotChartType.RangeArea;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;

            PrepareComplexValues(context, 2);
            PrepareDetails(context.Plot.Encodings.Details);

            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Covers Pie, PieStacked, Doughnut and DoughnutStacked in radial axis mode with axes
        /// explicitly unswapped. Stacked kinds put both axes on a Percentage scale. The X axis is
        /// hidden with AxisPosition.None, and the category encoding is cleared along with shapes
        /// and sizes.
        /// </summary>
        private static void ApplyPieTemplate(ChartTemplateContext context, DvChartTemplateType type)
        {
            // Pie and Doughnut count as plain; PieStacked and DoughnutStacked count as stacked.
            var plotChartSubtype = type == DvChartTemplateType.Pie || type == DvChartTemplateType.Doughnut ? PlotChartSubtype.Plain : PlotChartSubtype.Stacked;
            var groupType = type == DvChartTemplateType.Pie || type == DvChartTemplateType.Doughnut ? ValueAggregateEncoding.DetailEncoding.GroupType.None : ValueAggregateEncoding.DetailEncoding.GroupType.Stack;

            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.Pie;
            context.Plot.PlotChartSubtype = plotChartSubtype;
            context.Plot.Config.SwapAxes = false;
            context.Plot.Config.AxisMode = AxisMode.Radial;
            // DoughnutStacked gives 0.5 and PieStacked gives 0. ResolveTemplateType treats any
            // nonzero inner radius as a doughnut, so this value is what keeps the two families
            // apart.
            context.Plot.Config.InnerRadius = type == DvChartTemplateType.Doughnut || type == DvChartTemplateType.DoughnutStacked ? 0.5 : 0;

            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            PrepareDetails(context.Plot.Encodings.Details, groupType);

            // The scale follows the grouping, not the type name: both stacked kinds get Percentage
            // on both axes, and both plain kinds get Linear.
            context.AxisX.Scale = groupType == ValueAggregateEncoding.DetailEncoding.GroupType.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.AxisY.Scale = groupType == ValueAggregateEncoding.DetailEncoding.GroupType.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.AxisX.Position = AxisPosition.None;
            // These shape values are returned on the context only; this method does not copy them
            // into Plot.Config.Bar.
            context.BarOption = new BarOption
            {
                BottomWidth = 0.55,
                NeckHeight = 1,
                TopWidth = 0.55,
                Overlap = 0,
                Width = 1
            };
            context.ClearCategory();
            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Spiral: the PolarColumn chart type in radial mode. SwapAxes stays at the value ResetPlot
        /// restored, so Spiral and Polar are told apart only by PlotChartType.
        /// </summary>
        private static void ApplySpiralTemplate(ChartTemplateContext context, DvChartTemplateType type)
        {
            var plotChartSubtype = type == DvChartTemplateType.Spiral ? PlotChartSubtype.Plain : PlotChartSubtype.Stacked;
            var groupType = type == DvChartTemplateType.Spiral ? ValueAggregateEncoding.DetailEncoding.GroupType.None : ValueAggregateEncoding.DetailEncoding.GroupType.Stack;

            context.Plot.Config.AxisMode = AxisMode.Radial;
            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.PolarColumn;
            context.Plot.PlotChartSubtype = plotChartSubtype;

            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            PrepareDetails(context.Plot.Encodings.Details, groupType);

            context.AxisY.Scale = type == DvChartTemplateType.SpiralPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Polar: the PolarBar chart type in radial mode with swapped axes, using the same
        /// plain/stacked and percentage split as the column template.
        /// </summary>
        private static void ApplyPolarTemplate(ChartTemplateContext context, DvChartTemplateType type)
        {
            var plotChartSubtype = type == DvChartTemplateType.Polar ? PlotChartSubtype.Plain : PlotChartSubtype.Stacked;
            var groupType = type == DvChartTemplateType.Polar ? ValueAggregateEncoding.DetailEncoding.GroupType.None : ValueAggregateEncoding.DetailEncoding.GroupType.Stack;

            context.Plot.Config.AxisMode = AxisMode.Radial;
            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.PolarBar;
            context.Plot.PlotChartSubtype = plotChartSubtype;
            context.Plot.Config.SwapAxes = true;

            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            PrepareDetails(context.Plot.Encodings.Details, groupType);

            context.AxisY.Scale = type == DvChartTemplateType.PolarPercent ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Pyramid: stacked kinds put both axes on Percentage, details are sorted Ascending,
        /// category is cleared, and the returned BarOption has top width 0 and bottom width 0.9.
        /// </summary>
        private static void ApplyPyramidTemplate(ChartTemplateContext context, DvChartTemplateType type)
        {
            var plotChartSubtype = type == DvChartTemplateType.Pyramid ? PlotChartSubtype.Plain : PlotChartSubtype.Stacked;
            var groupType = type == DvChartTemplateType.Pyramid ? ValueAggregateEncoding.DetailEncoding.GroupType.None : ValueAggregateEncoding.DetailEncoding.GroupType.Stack;

            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.Pyramid;
            context.Plot.PlotChartSubtype = plotChartSubtype;

            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            // Pyramid sorts details ascending; the funnel template sorts them descending.
            PrepareDetails(context.Plot.Encodings.Details, groupType, SortType.Ascending);

            context.AxisX.Scale = groupType == ValueAggregateEncoding.DetailEncoding.GroupType.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.AxisY.Scale = groupType == ValueAggregateEncoding.DetailEncoding.GroupType.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.BarOption = new BarOption
            {
                BottomWidth = 0.9,
                NeckHeight = 0,
                TopWidth = 0,
                Overlap = 0,
                Width = 0,
            };
            context.ClearCategory();
            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Funnel: like the pyramid, but details are sorted Descending and the BarOption widths
        /// narrow from 0.9 at the top to 0.3 at the bottom.
        /// </summary>
        private static void ApplyFunnelTemplate(ChartTemplateContext context, DvChartTemplateType type)
        {
            var plotChartSubtype = type == DvChartTemplateType.Funnel ? PlotChartSubtype.Plain : PlotChartSubtype.Stacked;
            var groupType = type == DvChartTemplateType.Funnel ? ValueAggregateEncoding.DetailEncoding.GroupType.None : ValueAggregateEncoding.DetailEncoding.GroupType.Stack;

            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.Funnel;
            context.Plot.PlotChartSubtype = plotChartSubtype;

            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            PrepareDetails(context.Plot.Encodings.Details, groupType, SortType.Descending);

            context.AxisX.Scale = groupType == ValueAggregateEncoding.DetailEncoding.GroupType.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.AxisY.Scale = groupType == ValueAggregateEncoding.DetailEncoding.GroupType.Stack ? ValueScaleType.Percentage : ValueScaleType.Linear;
            context.BarOption = new BarOption
            {
                BottomWidth = 0.3,
                NeckHeight = 0,
                TopWidth = 0.9,
                Overlap = 0,
                Width = 0.9,
            };
            context.ClearCategory();
            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Bubble keeps two values per encoding; a missing second field is padded with an empty
        /// expression, so a simple field [A] becomes [A, empty]. Shapes are cleared, but the size
        /// encoding is kept, unlike in the scatter template.
        /// </summary>
        private static void ApplyBubbleTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Scatter;
            context.Plot.PlotChartType = PlotChartType.Bubble;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;

            PrepareSimpleValues(context.Plot.Encodings.Values, 2);
            PrepareDetails(context.Plot.Encodings.Details);

            context.Plot.Config.Symbols = true;
            // SymbolShape is one of the settings ResetPlot restores, so the Dot shape does not
            // carry over to the next template.
            context.Plot.Config.SymbolShape = SymbolShape.Dot;
            context.ClearShapes();
        }

        /// <summary>
        /// Scatter keeps two values per encoding, turns symbols on, and clears both the shape and
        /// size encodings.
        /// </summary>
        private static void ApplyScatterTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Scatter;
            context.Plot.PlotChartType = PlotChartType.Scatter;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;
            context.Plot.Config.Symbols = true;

            PrepareSimpleValues(context.Plot.Encodings.Values, 2);
            PrepareDetails(context.Plot.Encodings.Details);

            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Gantt: swapped axes, and each value encoding reshaped into lower and upper keys;
        /// CreateComplexValues lists Gantt with the range types.
        /// </summary>
        private static void ApplyGanttTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.Gantt;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;
            context.Plot.Config.SwapAxes = true;

            PrepareComplexValues(context, 2);
            PrepareDetails(context.Plot.Encodings.Details);

            context.ClearShapes();
            context.ClearSizes();
        }

        /// <summary>
        /// Candlestick keeps four keyed values: high, low, open and close. It removes reference
        /// band overlays and clears the shape, size, detail, color and text encodings.
        /// </summary>
        private static void ApplyCandlestickTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Candlestick;
            context.Plot.PlotChartType = PlotChartType.Candlestick;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;
            context.Plot.Config.Style.BorderStyle.Default = SolidBorderStyle;

            // Trace: for a simple field with items [A, B], GetValues pads to [A, B, empty, empty],
            // and CreateComplexValues maps these to high=A, low=B, open=empty, close=empty.
            PrepareComplexValues(context, 4);

            context.ClearReferenceBands();
            context.ClearShapes();
            context.ClearSizes();
            context.ClearDetails();
            context.ClearColor();
            context.ClearTexts();

        }

        /// <summary>
        /// HighLowClose keeps three keyed values and HighLowOpenClose keeps four; both share the
        /// HighLowOpenClose plot type and differ in PlotChartType.
        /// </summary>
        private static void ApplyHighLowOpenCloseTemplate(ChartTemplateContext context, DvChartTemplateType type)
        {
            context.Plot.Type = ChartType.HighLowOpenClose;
            context.Plot.PlotChartType = type == DvChartTemplateType.HighLowOpenClose ? PlotChartType.HighLowOpenClose : PlotChartType.HighLowClose;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;
            context.Plot.Config.Style.BorderStyle.Default = SolidBorderStyle;
            // Trace: switching an encoding with high=H, low=L, open=O, close=C to HighLowClose
            // takes GetValues' keyed branch for 3 and returns [H, L, C], dropping open;
            // CreateComplexValues then rebuilds high=H, low=L, close=C.
            PrepareComplexValues(context, type == DvChartTemplateType.HighLowClose ? 3 : 4);
            context.AxisY.LineStyle.BorderStyle.Default = SolidBorderStyle;

            context.ClearReferenceBands();
            context.ClearShapes();
            context.ClearSizes();
            context.ClearDetails();
            context.ClearColor();
            context.ClearTexts();
        }

        /// <summary>
        /// Radar area: polygonal axis mode, swapped axes, symbols off, opacity 0.7, and Cluster
        /// grouping for details.
        /// </summary>
        private static void ApplyRadarAreaTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Area;
            context.Plot.PlotChartType = PlotChartType.RadarArea;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;
            context.Plot.Config.SwapAxes = true;
            context.Plot.Config.AxisMode = AxisMode.Polygonal;
            context.Plot.Config.Symbols = false;
            context.Plot.Config.Opacity = 0.7;

            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            // Values are reshaped before the category check below, so Values.Count there counts
            // the rebuilt encodings; PrepareSimpleValues keeps the same number of encodings.
            PrepareDetails(context.Plot.Encodings.Details, ValueAggregateEncoding.DetailEncoding.GroupType.Cluster);

            // Put unpivot data that is not shown in chart on the category to show the name of data.
            if (context.Plot.Config.UnpivotData && context.Plot.Encodings.Values.Count > 1 && context.Plot.Encodings.Category.GetFieldItems().Count() == 0)
                context.AddCategories(new Collection<FieldItem> { new FieldItem("Category0") });
            context.ClearShapes();
            context.ClearSizes();

        }

        /// <summary>
        /// Radar bubble keeps two values per encoding, sets plot and symbol opacity to 0.7, groups
        /// details as Cluster, and clears shapes but keeps sizes.
        /// </summary>
        private static void ApplyRadarBubbleTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Scatter;
            context.Plot.PlotChartType = PlotChartType.RadarBubble;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;
            context.Plot.Config.AxisMode = AxisMode.Polygonal;
            context.Plot.Config.Symbols = true;
            context.Plot.Config.SwapAxes = true;
            context.Plot.Config.Opacity = 0.7;
            context.Plot.Config.SymbolOpacity = 0.7;
            PrepareSimpleValues(context.Plot.Encodings.Values, 2);
            PrepareDetails(context.Plot.Encodings.Details, ValueAggregateEncoding.DetailEncoding.GroupType.Cluster);
            context.ClearShapes();

        }

        /// <summary>
        /// Radar line: polygonal, swapped axes, solid border and symbols on. Details are not
        /// regrouped here, and the shape and size encodings are kept.
        /// </summary>
        private static void ApplyRadarLineTemplate(ChartTemplateContext context)
        {
            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            context.Plot.Type = ChartType.Line;
            context.Plot.PlotChartType = PlotChartType.RadarLine;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;
            context.Plot.Config.SwapAxes = true;
            context.Plot.Config.AxisMode = AxisMode.Polygonal;
            context.Plot.Config.Style.BorderStyle.Default = SolidBorderStyle;
            context.Plot.Config.Style.BorderColor.Default = ExpressionInfo.EmptyString;
            context.Plot.Config.Symbols = true;
            PrepareSimpleValues(context.Plot.Encodings.Values, 1);

        }

        /// <summary>
        /// Radar scatter keeps two values per encoding and clears only sizes; details and shapes
        /// are left as they were.
        /// </summary>
        private static void ApplyRadarScatterTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Scatter;
            context.Plot.PlotChartType = PlotChartType.RadarScatter;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;
            context.Plot.Config.SwapAxes = true;
            context.Plot.Config.AxisMode = AxisMode.Polygonal;
            context.Plot.Config.Style.BorderStyle.Default = SolidBorderStyle;
            context.Plot.Config.Symbols = true;

            PrepareSimpleValues(context.Plot.Encodings.Values, 2);

            context.ClearSizes();
        }

        /// <summary>
        /// Gauge: a radial bar drawn as a 270-degree arc starting at -45 degrees, with inner radius
        /// 0.8. The Y axis sits at the Far position with its line shown, the X axis line is hidden,
        /// grids are off on both axes, and both titles are emptied.
        /// </summary>
        private static void ApplyGaugeTemplate(ChartTemplateContext context)
        {
            context.Plot.Type = ChartType.Bar;
            context.Plot.PlotChartType = PlotChartType.Gauge;
            context.Plot.PlotChartSubtype = PlotChartSubtype.Plain;
            context.Plot.Config.SwapAxes = false;
            context.Plot.Config.AxisMode = AxisMode.Radial;
            context.Plot.Config.Symbols = false;
            context.Plot.Config.StartAngle = -45;
            context.Plot.Config.Sweep = 270;
            context.Plot.Config.InnerRadius = 0.8;
            context.Plot.Config.Bar.Overlap = 1;
            // ResetAxis set Position to Near; Gauge moves the Y axis to Far.
            context.AxisY.Position = AxisPosition.Far;

            context.AxisY.MinorGrid = false;
            context.AxisY.MajorGrid = false;
            context.AxisY.AxisLine = true;
            context.AxisX.MinorGrid = false;
            context.AxisX.MajorGrid = false;
            context.AxisX.AxisLine = false;
            // ResetAxis does not restore titles, so these empty titles stay when a later template
            // is applied to the same axes.
            context.AxisX.Title = String.Empty;
            context.AxisY.Title = String.Empty;

            PrepareSimpleValues(context.Plot.Encodings.Values, 1);
            context.ClearColor();
            // ClearColor runs first, so after this call the color encoding holds just the
            // VALUESNAME item.
            context.AddValuesNameColorEncoding();
            context.ClearSizes();
            context.ClearCategory();
            context.ClearDetails();
            context.ClearSizes();
            context.ClearTexts();
            context.ClearShapes();

        }

        #endregion

        #region Chart Related Init Functions
        /// <summary>
        /// Reads the selected plot and every Y axis in the plot area whose Plots list contains that
        /// plot's name, then hands both to ResolveTemplateType.
        /// </summary>
        public static DvChartTemplateType ResolveCurrentTemplateType(DvChartDesigner designer)
        {
            var plot = designer.SelectedPlot?.Component;
            // The Where query is lazy. If no plot is selected, plot is null, but the query is
            // never enumerated, because ResolveTemplateType returns Column for a null plot before
            // it reads the axes.
            var axisY = designer.PlotArea.Axes.Where(axisDesigner => axisDesigner.Component.Plots.Contains(plot.Name) && axisDesigner.Component.Type == AxisType.Y).Select(axisDesigner => axisDesigner.Component);
            return TemplateManager.ResolveTemplateType(plot, axisY);
        }

        /// <summary>
        /// Inverse of the template methods. The bar-type Column, PolarColumn and PolarBar cases and
        /// the area Area case pick a family, and the subtype and axis scale choose the variant;
        /// Line uses LineAspect; the remaining kinds map one-to-one by PlotChartType. A null or
        /// unmatched plot gives Column.
        /// </summary>
        public static DvChartTemplateType ResolveTemplateType(Plot plot, IEnumerable<Axis> axis)
        {
            var type = DvChartTemplateType.Column;

            if (plot == null) return type;

            var stacked = plot.PlotChartSubtype == PlotChartSubtype.Stacked;
            // A Percentage axis counts only when the plot is stacked, so a plain plot with a
            // Percentage axis still resolves to the plain type. Example: Bar type, Column chart
            // type, swapped axes, Stacked subtype and a Y axis on Percentage give BarPercent.
            var percentageAxis = stacked && axis.Any(item => item.Scale == ValueScaleType.Percentage);
            var swapAxes = plot.Config.SwapAxes;

            // Bar and Column both store PlotChartType.Column; SwapAxes is the only difference
            // between them.
            if ((plot.Type == ChartType.Bar && plot.PlotChartType == PlotChartType.Column) && swapAxes)
            {
                type = DvChartTemplateType.Bar;
                // Later assignments override earlier ones, and percentageAxis implies stacked, so
                // the three lines give Bar, BarStacked or BarPercent.
                type = stacked ? DvChartTemplateType.BarStacked : type;
                type = percentageAxis ? DvChartTemplateType.BarPercent : type;

                return type;
            }

            if ((plot.Type == ChartType.Bar && plot.PlotChartType == PlotChartType.Column) && !swapAxes)
            {
                type = DvChartTemplateType.Column;
                type = stacked ? DvChartTemplateType.ColumnStacked : type;
                type = percentageAxis ? DvChartTemplateType.ColumnPercent : type;

                return type;
            }

            if (plot.Type == ChartType.Bar && plot.PlotChartType == PlotChartType.PolarColumn)
            {
                type = DvChartTemplateType.Spiral;
                type = stacked ? DvChartTemplateType.SpiralStacked : type;
                type = percentageAxis ? DvChartTemplateType.SpiralPercent : type;

                return type;
            }


            if (plot.Type == ChartType.Bar && plot.PlotChartType == PlotChartType.PolarBar)
            {
                type = DvChartTemplateType.Polar;
                type = stacked ? DvChartTemplateType.PolarStacked : type;
                type = percentageAxis ? DvChartTemplateType.PolarPercent : type;

                return type;
            }

            if (plot.Type == ChartType.Area && plot.PlotChartType == PlotChartType.Area)
            {
                type = DvChartTemplateType.Area;
                type = stacked ? DvChartTemplateType.AreaStacked : type;
                type = percentageAxis ? DvChartTemplateType.AreaPercent : type;

                return type;
            }

            if (plot.Type == ChartType.Line && plot.PlotChartType == PlotChartType.Line)
            {
                // Spline means LineSmooth; any other aspect means Line.
                type = plot.Config.LineAspect == LineAspect.Spline ? DvChartTemplateType.LineSmooth : DvChartTemplateType.Line;

                return type;
            }

            // The remaining kinds are matched on PlotChartType alone, without checking plot.Type.
            switch (plot.PlotChartType)
            {
                case PlotChartType.RadarLine:
                    return DvChartTemplateType.RadarLine;

                case PlotChartType.RadarArea:
                    return DvChartTemplateType.RadarArea;

                case PlotChartType.RadarScatter:
                    return DvChartTemplateType.RadarScatter;

                case PlotChartType.RadarBubble:
                    return DvChartTemplateType.RadarBubble;

                case PlotChartType.Gantt:
                    return DvChartTemplateType.Gantt;

                case PlotChartType.HighLowClose:
                    return DvChartTemplateType.HighLowClose;

                case PlotChartType.HighLowOpenClose:
                    return DvChartTemplateType.HighLowOpenClose;

                case PlotChartType.Candlestick:
                    return DvChartTemplateType.Candlestick;

                case PlotChartType.Pyramid:
                    return stacked ? DvChartTemplateType.PyramidStacked : DvChartTemplateType.Pyramid;

                case PlotChartType.Funnel:
                    return stacked ? DvChartTemplateType.FunnelStacked : DvChartTemplateType.Funnel;

                case PlotChartType.Bubble:
                    return DvChartTemplateType.Bubble;

                case PlotChartType.Scatter:
                    return DvChartTemplateType.Scatter;

                case PlotChartType.Pie:
                    // Any nonzero inner radius counts as a doughnut; ApplyPieTemplate writes 0.5
                    // for doughnuts and 0 for pies.
                    if (plot.Config.InnerRadius != 0)
                    {
                        return stacked ? DvChartTemplateType.DoughnutStacked : DvChartTemplateType.Doughnut;
                    }

                    return stacked ? DvChartTemplateType.PieStacked : DvChartTemplateType.Pie;

                case PlotChartType.RangeArea:
                    return DvChartTemplateType.RangeArea;

                case PlotChartType.RangeBar:
                    return DvChartTemplateType.RangeBar;

                case PlotChartType.RangeColumn:
                    return DvChartTemplateType.RangeColumn;

                case PlotChartType.Gauge:
                    return DvChartTemplateType.Gauge;
            }

            // Reached when the chart type matches none of the cases; the caller then gets Column.
            return type;
        }

        /// <summary>
        /// Works on enum names. A name containing Stacked or Percent is itself a subtype and
        /// returns true. Otherwise the name with Stacked appended is parsed: Pie becomes
        /// PieStacked, which parses, so Pie returns true. A name with no parsable Stacked form
        /// returns false.
        /// </summary>
        public static bool HasSubTypes(DvChartTemplateType type)
        {
            if (type.ToString().Contains("Stacked") || type.ToString().Contains("Percent")) return true;

            var concate = type.ToString() + "Stacked";
            DvChartTemplateType val = DvChartTemplateType.Area;

            // val's initial value does not matter, because TryParse always sets the out value;
            // only the success flag is used.
            if (Enum.TryParse<DvChartTemplateType>(concate, out val)) return true;

            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// New axes start from chart.CreateAxis().SetDefault(), have no major or minor tick marks,
        /// are bound to one plot by name, and have a solid axis line.
        /// </summary>
        private static Axis CreateAxis(Chart chart, string scaleTitle, AxisType axisType, string plotName)
        {
            var axis = chart.CreateAxis().SetDefault();
            axis.Type = axisType;
            axis.Title = scaleTitle;
            axis.MajorTicks = TickMark.None;
            axis.MinorTicks = TickMark.None;
            axis.Plots = new Collection<string>() { plotName };

            if (axisType == AxisType.Y)
            {
                // Only Y axes get a solid major grid; X axes keep the grid setting from
                // SetDefault.
                axis.MajorGrid = true;
                axis.MajorGridStyle.BorderStyle.Default = SolidBorderStyle;
            }

            axis.LineStyle.BorderStyle.Default = SolidBorderStyle;

            return axis;
        }

        /// <summary>
        /// A Bar-type plot named Plot1; SetDefault runs after the initializer has set Name and
        /// Type.
        /// </summary>
        private static Plot CreatePlot()
        {
            return new Plot { Name = PlotName, Type = ChartType.Bar }.SetDefault();
        }

        /// <summary>
        /// Copies seven config settings from a freshly defaulted Plot: axis mode, swapped axes,
        /// line aspect, inner radius, symbol shape, border style and border color. This stops
        /// values left by an earlier template, such as a radial mode or a doughnut radius, from
        /// leaking into the next one. Other settings such as Symbols, Opacity, StartAngle, Sweep
        /// and the encodings are not touched here.
        /// </summary>
        private static Plot ResetPlot(this Plot plot)
        {
            var defPlot = new Plot().SetDefault();
            plot.Config.AxisMode = defPlot.Config.AxisMode;
            plot.Config.SwapAxes = defPlot.Config.SwapAxes;
            plot.Config.LineAspect = defPlot.Config.LineAspect;
            plot.Config.InnerRadius = defPlot.Config.InnerRadius;
            plot.Config.SymbolShape = defPlot.Config.SymbolShape;
            plot.Config.Style.BorderStyle.Default = defPlot.Config.Style.BorderStyle.Default;
            plot.Config.Style.BorderColor.Default = defPlot.Config.Style.BorderColor.Default;

            return plot;
        }

        private static void SetAxisFormat(Axis axis)
        {
            if (axis.Scale == ValueScaleType.Percentage)
            {
                // p0 is the .NET percent pattern with zero decimals, so a value such as 0.25 is
                // shown as 25 percent.
                axis.Format = "p0";
            }
            else
            {
                axis.Format = String.Empty;
            }
        }

        /// <summary>
        /// Only scale and position are reset. Titles, grids and line styles set by earlier
        /// templates, such as the radar or gauge grid changes, stay in place.
        /// </summary>
        private static Axis ResetAxis(this Axis axis)
        {
            axis.Scale = ValueScaleType.Linear;
            axis.Position = AxisPosition.Near;

            return axis;
        }

        /// <summary>
        /// Rebuilds each value encoding as a simple field holding exactly valuesToKeepCount items
        /// and keeps its aggregate. Example with count 1: [A, B] becomes [A]; with count 2: [A]
        /// becomes [A, empty]. It writes straight into the collection passed in, which callers take
        /// from Plot.Encodings, so it does not use the context's designer route. An empty
        /// collection is left unchanged.
        /// </summary>
        private static void PrepareSimpleValues(Collection<ValueAggregateEncoding> values, int valuesToKeepCount = 1)
        {
            if (values.Count > 0)
            {
                var newValues = new Collection<ValueAggregateEncoding>();
                foreach (var oldValue in values)
                {
                    var newValue = CreateValueAggregateEncoding(GetValues(oldValue, valuesToKeepCount).ToArray(), oldValue.Aggregate);
                    newValues.Add(newValue);
                }
                // The new encodings are collected first and swapped in afterwards, because
                // clearing the collection while the loop above is still enumerating it would break
                // the enumeration.
                values.Clear();
                values.AddRange(newValues);
            }
        }

        /// <summary>
        /// Same reshaping as PrepareSimpleValues, but into keyed complex fields, and the new
        /// encodings are swapped in through the context's ClearValues and AddValues so a designer
        /// is notified. The keys depend on Plot.PlotChartType and the count, so callers set
        /// PlotChartType before calling this.
        /// </summary>
        private static void PrepareComplexValues(ChartTemplateContext context, int valuesToKeepCount)
        {
            var values = context.Plot.Encodings.Values;
            if (values.Count > 0)
            {
                var newValues = new Collection<ValueAggregateEncoding>();
                foreach (var oldValue in values)
                {
                    var oldValues = GetValues(oldValue, valuesToKeepCount);
                    var newValue = CreateValueAggregateEncoding(CreateComplexValues(context.Plot.PlotChartType, oldValues, valuesToKeepCount), oldValue.Aggregate);
                    newValues.Add(newValue);
                }
                // Clear before add: AddValues appends, so without this step the old encodings
                // would stay next to the new ones.
                context.ClearValues();
                context.AddValues(newValues);
            }
        }

        /// <summary>
        /// Sets every detail's grouping and sort order; both default to None, which is how the
        /// plain templates undo Stack, Cluster or a pyramid or funnel sort.
        /// </summary>
        private static void PrepareDetails(Collection<ValueAggregateEncoding.DetailEncoding> details, ValueAggregateEncoding.DetailEncoding.GroupType groupType = ValueAggregateEncoding.DetailEncoding.GroupType.None, SortType sortType = SortType.None)
        {
            if (details.Count > 0)
            {
                foreach (var detail in details)
                {
                    detail.Group = groupType;
                    detail.Sort = sortType;
                }
            }
        }

        private static ValueAggregateEncoding CreateValueAggregateEncoding(ExpressionInfo[] fields, AggregateType aggregate)
        {
            return new ValueAggregateEncoding { Field = CreateSimpleField(fields), Aggregate = aggregate };
        }

        /// <summary>
        /// Adds one FieldItem per expression in array order, including any empty-expression padding
        /// from GetValues, so the item count equals the array length.
        /// </summary>
        private static SimpleField CreateSimpleField(ExpressionInfo[] fields)
        {
            SimpleField field = new SimpleField();
            EnumerableExtensions3.ForEach(fields, expression =>
            {
                field.Items.Add(new FieldItem(expression));
            });
            return field;
        }

        private static ValueAggregateEncoding CreateValueAggregateEncoding(Dictionary<string, FieldItem> fields, AggregateType aggregate)
        {
            return new ValueAggregateEncoding { Field = CreateComplexField(fields), Aggregate = aggregate };
        }

        /// <summary>
        /// Wraps keyed items such as lower and upper, or high, low, open and close, into a complex
        /// field.
        /// </summary>
        private static ComplexField CreateComplexField(Dictionary<string, FieldItem> fields)
        {
            return new ComplexField { Items = fields };
        }

        /// <summary>
        /// Always returns exactly valuesNeeded expressions, filling gaps with
        /// ExpressionInfo.EmptyString. For a count of 3 or 4 taken from a complex field, it reads
        /// the named keys rather than positions, so a financial encoding keeps each role when
        /// switching between HighLowClose, HighLowOpenClose and Candlestick.
        /// </summary>
        private static List<ExpressionInfo> GetValues(ValueAggregateEncoding veEncoding, int valuesNeeded)
        {
            var result = new List<ExpressionInfo>();

            // Null when the field is simple; a count of 3 or 4 on a simple field then falls
            // through to the positional branch.
            var complexField = veEncoding.Field as ComplexField;

            if (valuesNeeded == 3 && complexField != null)
            {
                complexField.Items.TryGetValue("high", out var _h);
                complexField.Items.TryGetValue("low", out var _l);
                complexField.Items.TryGetValue("close", out var _c);

                result.Add(_h?.Value ?? ExpressionInfo.EmptyString);
                result.Add(_l?.Value ?? ExpressionInfo.EmptyString);
                result.Add(_c?.Value ?? ExpressionInfo.EmptyString);
            }
            else if (valuesNeeded == 4 && complexField != null)
            {
                complexField.Items.TryGetValue("high", out var _h);
                complexField.Items.TryGetValue("low", out var _l);
                complexField.Items.TryGetValue("open", out var _o);
                complexField.Items.TryGetValue("close", out var _c);

                result.Add(_h?.Value ?? ExpressionInfo.EmptyString);
                result.Add(_l?.Value ?? ExpressionInfo.EmptyString);
                result.Add(_o?.Value ?? ExpressionInfo.EmptyString);
                result.Add(_c?.Value ?? ExpressionInfo.EmptyString);
            }
            else
            {
                // Positional branch: with valuesNeeded 2, items [A, B, C] give [A, B] and items
                // [A] give [A, empty]. For a complex field, the order comes from GetFieldItems.
                var fields = veEncoding.GetFieldItems().Select(item => item.Value).ToArray();
                for (var i = 0; i < valuesNeeded; i++)
                {
                    if (fields.Length > i)
                    {
                        result.Add(fields[i]);
                    }
                    else
                    {
                        result.Add(ExpressionInfo.EmptyString);
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Range and Gantt types take lower and upper from the first two values; a count of 4 or 3
        /// then replaces the result with high, low, optional open and close keys. Any other chart
        /// type with a count other than 3 or 4 leaves the result null. The callers shown here pass
        /// 2 only for the range and Gantt types.
        /// </summary>
        private static Dictionary<string, FieldItem> CreateComplexValues(PlotChartType chartType, List<ExpressionInfo> values, int valuesNeeded)
        {
            Dictionary<string, FieldItem> result = null;

            switch (chartType)
            {
                case PlotChartType.Gantt:
                case PlotChartType.RangeArea:
                case PlotChartType.RangeBar:
                case PlotChartType.RangeColumn:
                    // values always holds valuesNeeded items, because GetValues pads; with the
                    // count of 2 used by the range templates, both indexes exist.
                    result = new Dictionary<string, FieldItem> { { "lower", new FieldItem(values[0]) }, { "upper", new FieldItem(values[1]) } };
                    break;
            }

            // Checked after the switch so that the count, not the chart type, decides the
            // financial key set; Candlestick and HighLowOpenClose both pass 4.
            if (valuesNeeded == 4)
            {
                result = new Dictionary<string, FieldItem> { { "high", new FieldItem(values[0]) }, { "low", new FieldItem(values[1]) }, { "open", new FieldItem(values[2]) }, { "close", new FieldItem(values[3]) } };
            }

            if (valuesNeeded == 3)
            {
                result = new Dictionary<string, FieldItem> { { "high", new FieldItem(values[0]) }, { "low", new FieldItem(values[1]) }, { "close", new FieldItem(values[2]) } };
            }

            return result;
        }
        #endregion
    }
}
