/*
 * Acts as the design-time designer for a chart report item. It wraps the chart definition in a
 * DvChartItemDesigner whose header, footer, plot area, axes, plots and legends are themselves
 * components, and it maps rendered chart geometry onto those components so that clicks and
 * highlights land on the right part. SetModel turns a rendered ChartModel into a list of Area
 * rectangles shown by an AreaAdorner, and a DataAdorner is shown while a chart part is selected.
 * The selection service's SelectionChanged event decides which sub-item is selected, and that
 * choice sets the SelectedPlot that every Add*, Remove* and GetPlot* helper works on. Edits run
 * inside ComponentUpdate scopes, and the smart panel content comes from CreateWizard, chosen by
 * the target page or by the selected item's type.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.TemplateManager;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using AxisType = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.AxisType;
using AxisMode = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.AxisMode;
using PlotType = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.PlotType;
using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
using LegendMode = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.LegendMode;
using LegendType = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.LegendType;
using Plot = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Plot;
using CategoryGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.CategoryGrouping;
using SeriesGrouping = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.SeriesGrouping;
using Axis = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Axis;
using Position = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Position;
using Pointer = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Pointer;
using CustomLabel = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.CustomLabel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.DataEngine.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using DesignerActionUI = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using ChartModel = GrapeCity.ActiveReports.Rendering.Components.DV.ChartModel;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using Chart = GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart;
    using IChart = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IChart;
    using DefaultServiceProvider = GrapeCity.ActiveReports.Design.Win.Internal.DesignerHost2;
    /// <summary>
    /// Implements DesignerActionUI.IWizardProvider so the smart panel gets its content from
    /// CreateWizard. The verbs, adorners and selected sub-item below are per-instance state for one
    /// chart on the design surface.
    /// </summary>
    [Guid("1891AF09-E7AA-4D69-8225-77CA14F9A635")]
    [ToolboxItem(false)]
    [DisplayName("Chart")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class DvChartDesigner:ReportItemDesigner, DesignerActionUI.IWizardProvider
    {
        /// <summary>
        /// Created once per designer and also passed as Verbs to each axis, series and grouping
        /// designer built here, so they all share one verb list. AddSmartPanelVerb keeps a
        /// duplicate smart panel verb out of it.
        /// </summary>
        readonly DesignerVerbCollection _chartVerbs = new DesignerVerbCollection();
        /// <summary>
        /// The item designer built in Initialize. Header, Footer, PlotArea and Plots all read
        /// through it, so members that touch it depend on Initialize having run.
        /// </summary>
        DvChartItemDesigner _designer;
        /// <summary>
        /// Created lazily by ControlGlyph and disposed in Dispose.
        /// </summary>
        private ChartBodyGlyph _controlGlyph;
        /// <summary>
        /// The selected chart part or the chart itself, or null when the selection is outside the
        /// chart. Assign it only through SelectedItem so that the plot, adorner and notification
        /// updates happen.
        /// </summary>
        private IComponent _selectedItem;
        /// <summary>
        /// Shown while a part of the chart is selected. Its visibility per plot type is refreshed
        /// whenever the working plot changes.
        /// </summary>
        internal DataAdorner DataAdorner;
        /// <summary>
        /// Null until SetModel first runs. When the area list changes, it is replaced rather than
        /// updated.
        /// </summary>
        internal AreaAdorner? AreaAdorner;
        /// <summary>
        /// Chooses the page that CreateWizard builds before it falls back to the selected item's
        /// type.
        /// </summary>
        private SmartPanelTargetPage _smartPanelTarget;
        /// <summary>
        /// The last area list passed to AreaAdorner. SetModel compares each new list against it and
        /// skips rebuilding when nothing changed.
        /// </summary>
        internal List<Area>? Areas;
        private ChartBehavior? _behavior;
        /// <summary>
        /// The explicitly chosen plot. When it is null, SelectedPlot falls back to the first plot.
        /// RemovePlot clears it when that plot is removed.
        /// </summary>
        private PlotDesigner _selectedPlot;

        /// <summary>
        /// Raised at the end of the private SetTemplate, after designers for any new plot or axes
        /// have been added.
        /// </summary>
        internal event EventHandler? PlotTemplateChanged;

        internal SmartPanelTargetPage SmartPanelTarget { get => _smartPanelTarget; set => _smartPanelTarget = value; }

        /// <summary>
        /// Legend type passed to the encoding action panel when SmartPanelTarget is
        /// EncodingActionPage.
        /// </summary>
        internal LegendType EncodingType { get; set; }

        /// <summary>
        /// Returns the axes whose Plots list is empty, or null when there is no plot area or axis
        /// collection. CreateAreas gives these axes the first plot's axis rectangles.
        /// </summary>
        internal IEnumerable<AxisDesigner>? AxesWithoutPlots() => PlotArea?.Axes?.Where(axis => axis.Component.Plots.Count == 0);

        internal HeaderFooterDesigner Header => _designer.Header;

        internal HeaderFooterDesigner Footer => _designer.Footer;

        internal PlotAreaDesigner PlotArea => _designer.PlotArea;

        internal PlotCollection Plots => _designer.Plots;

        /// <summary>
        /// Returns an element from Legends collection.
        /// </summary>
        /// <returns>Legend element</returns>
        internal IComponent Legend(int index, Position legendPosition, LegendType type)
        {
            // Keeps the plots whose component supports this legend type and takes each one's
            // matching legend designer. It then keeps only legends at the given position, in plot
            // order. A type other than Size, Color or Shape throws IndexOutOfRangeException from
            // the switch.
            List<LegendSeriesDesigner> legends = _designer.Plots
                .Where(plot => plot.Component.SupportedLegends.Contains(type))
                .Select(plot => type switch
                {
                    LegendType.Size => plot.SizeLegendDesigner,
                    LegendType.Color => plot.ColorLegendDesigner,
                    LegendType.Shape => plot.ShapeLegendDesigner,
                    _ => throw new IndexOutOfRangeException()
                }).ToList().Where(legend => legend.Component.Position == legendPosition).ToList();

            // An index past the end falls back to the first matching legend: index 2 with two
            // legends at that position returns legends[0]. With no match at all, First throws
            // InvalidOperationException.
            if (legends.Count > index)
                return legends[index];

            return legends.First();
        }

        /// <summary>
        /// Matches on the plot component's Name. Returns null when no plot has that name or when
        /// the item designer or plot list is null.
        /// </summary>
        internal IComponent? Plot(string plotName) => _designer?.Plots?.FirstOrDefault(plot => plot.Component.Name == plotName);

        internal IComponent? Axis(string plotName, AxisType type)
        {
            // The requested type is flipped first when the plot swaps its axes. Asking for the X
            // axis of a swapped plot therefore returns the Y axis bound to that plot.
            type = GetAxisType(plotName, type);
            // Besides having the right type, the axis must list the plot's name among its Plots.
            // The first such axis wins.
            return PlotArea?.Axes?.FirstOrDefault(axis => axis.Component.Type == type && axis.Component.Plots.Contains(plotName));
        }

        private AxisType GetAxisType(string plotName, AxisType type)
        {
            // The type is flipped only when the plot designer's config has SwapAxes set to true: X
            // becomes Y and anything else becomes X. An unknown plot name leaves the type as
            // given.
            if (Plot(plotName) is PlotDesigner designer
                && designer.Config?.Component?.SwapAxes == true)
                type = type == AxisType.X ? AxisType.Y : AxisType.X;

            return type;
        }

        internal void SetModel(ChartModel model)
        {
            // OrderByDescending on a bool puts plot-body areas first. LINQ ordering is stable, so
            // the other areas keep the order CreateAreas produced.
            var areaComponents = CreateAreas(model).OrderByDescending(area => area.Component is PlotDesigner)
                .ToList();

            if (Areas != null)
            {
                // Compares the lists element by element using Area's equality. An unchanged list
                // returns early and keeps the current adorner and its glyph states.
                if (Areas.SequenceEqual(areaComponents))
                    return;
            }

            // The old adorner is taken off the behavior service before it is replaced, so two area
            // adorners are never registered at the same time.
            if (AreaAdorner != null)
                RemoveAreaAdorner();

            Areas = areaComponents;
            // The new adorner is built with the current SelectedItem and then registered by
            // AddAreaAdorner.
            AreaAdorner = new AreaAdorner(this, Areas, SelectedItem);
            AddAreaAdorner();
        }

        /// <summary>
        /// Add AreaAdorner if necessary
        /// </summary>
        public void AddAreaAdorner()
        {
            // Does nothing before SetModel has created an adorner, or when the adorner is already
            // registered, so repeated calls from the selection handlers have no extra effect.
            if (AreaAdorner != null)
            {
                if (!BehaviorService.Adorners.Contains(AreaAdorner.Adorner))
                {
                    // Inserted at index 0 of the behavior service's adorner list rather than
                    // appended.
                    BehaviorService.Adorners.Insert(0, AreaAdorner.Adorner);
                    // Selection listeners are told the chart is the action target only while this
                    // designer has focus. The area under ControlGlyph is then repainted.
                    if (ContainsFocus)
                        NotificationService.OnDesignerActionSelectionChanged(this, ReportItem);
                    BehaviorService.Invalidate(ControlGlyph.Bounds);
                }
            }
        }

        /// <summary>
        /// Remove AreaAdorner if necessary
        /// </summary>
        internal void RemoveAreaAdorner()
        {
            // Checks membership first. If the adorner was never added or is null, the adorner list
            // and display are left untouched.
            if (BehaviorService.Adorners.Contains(AreaAdorner?.Adorner))
            {
                BehaviorService.Adorners.Remove(AreaAdorner?.Adorner);
                BehaviorService.Invalidate(ControlGlyph.Bounds);
            }
        }

        private List<Area> CreateAreas(ChartModel model)
        {
            // Width and Height are divided by the scaling factor to match the scale of the model
            // bounds: 400 by 300 at factor 1.25 gives a 320 by 240 rectangle. Legend areas and
            // radial plot areas are clipped to this rectangle.
            float _scaleFactor = ConversionService.ScalingFactor;
            RectangleF actualChartBounds = new RectangleF(0, 0, Width / _scaleFactor, Height / _scaleFactor);
            List<Area> areaComponents = new List<Area>();
            // Header and footer areas are added only when the model reports bounds for them.
            if (model.HeaderBounds != null)
                areaComponents.Add(new Area((RectangleF)model.HeaderBounds, _designer.Header));
            if (model.FooterBounds != null)
                areaComponents.Add(new Area((RectangleF)model.FooterBounds, _designer.Footer));

            foreach (PlotAreaModel plotArea in model.PlotAreas)
            {
                // Legends are handled one type at a time. The i-th legend of a type in this plot
                // area maps through Legend(i, position, type), which counts only legends at that
                // position and falls back to the first when i runs past them.
                var colorLegends =
                    plotArea.Legends.Where(legendModel => legendModel.Type == LegendType.Color).ToList();
                for (int i = 0; i < colorLegends.Count; i++)
                {
                    LegendModel legend = colorLegends[i];
                    Area area = new Area(RectangleF.Intersect(legend.Bounds, actualChartBounds), Legend(i, legend.Position, LegendType.Color));
                    areaComponents.Add(area);
                }

                var shapeLegends =
                    plotArea.Legends.Where(legendModel => legendModel.Type == LegendType.Shape).ToList();
                for (int i = 0; i < shapeLegends.Count; i++)
                {
                    LegendModel legend = shapeLegends[i];
                    Area area = new Area(RectangleF.Intersect(legend.Bounds, actualChartBounds), Legend(i, legend.Position, LegendType.Shape));
                    areaComponents.Add(area);
                }

                var sizeLegends =
                    plotArea.Legends.Where(legendModel => legendModel.Type == LegendType.Size).ToList();
                for (int i = 0; i < sizeLegends.Count; i++)
                {
                    LegendModel legend = sizeLegends[i];
                    Area area = new Area(RectangleF.Intersect(legend.Bounds, actualChartBounds), Legend(i, legend.Position, LegendType.Size));
                    areaComponents.Add(area);
                }

                // Axis areas and plot bodies are inserted at the front, while legends, header and
                // footer are appended, so axes and plot bodies come before them in the list.
                foreach (PlotModel plot in plotArea.Plots)
                {
                    PlotDesigner? designerPlot = Plot(plot.Name) as PlotDesigner;
                    // A plot with no designer counts as neither radial nor swapped.
                    bool isRadialAxisMode = designerPlot != null && designerPlot.Component.Config.AxisMode == AxisMode.Radial;
                    bool isPlotSwapped = designerPlot != null && designerPlot.Component.Config.SwapAxes;

                    // Axis() already applies the swap, so for a swapped plot this is still the
                    // axis drawn in the Y slot.
                    IComponent? designer = Axis(plot.Name, AxisType.Y);
                    if (plot.AxisYBounds != null && designer != null)
                        areaComponents.Insert(0, new Area((RectangleF)plot.AxisYBounds, designer));

                    // Radial plots get no X axis area; only their Y axis rectangle, if any, is
                    // kept.
                    if (plot.AxisXBounds != null && !isRadialAxisMode)
                    {
                        designer = Axis(plot.Name, AxisType.X);
                        if (designer != null)
                            areaComponents.Insert(0, new Area((RectangleF)plot.AxisXBounds, designer));
                    }

                    // A plot body needs a designer and at least one rendered point. The union of
                    // all point rectangles is the tight box around the data.
                    if (designerPlot != null && plot.Points.Count > 0)
                    {
                        var body = plot.Points
                            .Select(point => point.Bounds)
                            .Aggregate(RectangleF.Union);

                        // Horizontal extent comes from the X axis rectangle and vertical extent
                        // from the Y axis rectangle. For example, X axis (10, 200, 300, 20) and Y
                        // axis (0, 15, 10, 185) give (10, 15, 300, 185). A missing axis
                        // contributes zeros from RectangleF.Empty.
                        RectangleF bounds = new RectangleF(plot.AxisXBounds?.X ?? RectangleF.Empty.X, plot.AxisYBounds?.Y ?? RectangleF.Empty.Y, 
                            plot.AxisXBounds?.Width ?? RectangleF.Empty.Width, plot.AxisYBounds?.Height ?? RectangleF.Empty.Height);
                        // Radial plots use the point union clipped to the chart rectangle, because
                        // they have no X axis area to bound them.
                        if (isRadialAxisMode)
                        {
                            areaComponents.Insert(0,
                                new Area(RectangleF.Intersect(new RectangleF(0, 0, actualChartBounds.Width, actualChartBounds.Height), body), designerPlot));
                        }
                        else if (designerPlot.Component.Type != PlotType.Area && designerPlot.Component.Type != PlotType.RadarArea && designerPlot.Component.Type != PlotType.RangeArea)
                        {
                            // single Plot area
                            areaComponents.Insert(0,
                                new Area(RectangleF.Intersect(bounds, body), designerPlot));
                        }
                        else
                        {
                            // single Area plot area

                            bool reversed = (designer as AxisDesigner)?.Component.Reversed == true;
                            // For Area, RadarArea and RangeArea plots, the region runs from the
                            // data to the far side of bounds instead of covering just the point
                            // union. The reversed flag comes from the X axis when X axis bounds
                            // exist, otherwise from the Y axis. Not swapped, not reversed: body
                            // top to bounds bottom, so bounds (10,15,300,185) with body top 60
                            // give (10,60,300,140). Not swapped, reversed: bounds top to body
                            // bottom. Swapped: bounds left to body right, or with reversed, body
                            // left to bounds right. The result is clipped to bounds.
                            areaComponents.Insert(0,
                                new Area(RectangleF.Intersect(bounds,
                                        new RectangleF(reversed && isPlotSwapped ? body.X : bounds.X, isPlotSwapped || reversed ? bounds.Y : body.Y,
                                            isPlotSwapped ? (reversed ? bounds.Width - body.X + bounds.X : body.X - bounds.X + body.Width) : bounds.Width,
                                            !isPlotSwapped && reversed ? body.Y - bounds.Y + body.Height : bounds.Height)),
                                    designerPlot));
                        }
                    }
                }

                // swapped chart - reasigned axesx with specific category axes (because they have different mesures). lost width indicator for selected in encoding panel axis.
                var firstPlot = plotArea.Plots.FirstOrDefault();
                // Axes without plots borrow the first plot's axis rectangles, so they still get an
                // area on the chart.
                if (firstPlot != null)
                {
                    // True when the first plot swaps its axes, which shows up as GetAxisType
                    // turning X into Y.
                    bool isSwapped = GetAxisType(firstPlot.Name, AxisType.X) != AxisType.X;

                    AxesWithoutPlots()?.ForEach(axis =>
                    {
                        // Uses X axis XOR swapped. An X axis in an unswapped chart, or a Y axis in
                        // a swapped one, takes AxisXBounds; the other two cases take AxisYBounds.
                        // A missing rectangle becomes an empty area.
                        var bounds = axis.Component.Type == AxisType.X ^ isSwapped
                            ? firstPlot.AxisXBounds
                            : firstPlot.AxisYBounds;

                        areaComponents.Add(new Area(bounds ?? RectangleF.Empty, axis));
                    });
                }

                // The whole plot area is added last for each plot area, so it comes after the more
                // specific areas in list order.
                areaComponents.Add(new Area((RectangleF)plotArea.Bounds, _designer.PlotArea));
            }

            return areaComponents;
        }

        public override Glyph ControlGlyph
        {
            get
            {
                // Created on first access and registered once with the default adorner. Later
                // calls return the same glyph.
                if (_controlGlyph == null)
                {
                    _controlGlyph = new ChartBodyGlyph(this);
                    BehaviorService.AddToDefaultAdorner(_controlGlyph); 
                }
                return _controlGlyph;
            }
        }

        /// <summary>
        /// Hides the base property with a typed view. Returns null when the component is not a
        /// Chart.
        /// </summary>
        public Chart? ReportItem => base.ReportItem as Chart;
       
        /// <summary>
        /// Created on first use and kept for the lifetime of the designer.
        /// </summary>
        internal ChartBehavior Behavior => _behavior ?? (_behavior = new ChartBehavior(this));

        /// <summary>
        /// Builds a new ChartComponent on every access, from the current definition and the item
        /// designer's site.
        /// </summary>
        internal IChart DesignTimeChart => new UI.ChartComponent(ReportItem, _designer.Site);

        public override void Initialize(IComponent component)
        {
            // base.Initialize comes first because ReportItem and Component read the component it
            // stores.
            base.Initialize(component);

            // The accessible name is taken from the component's site name.
            AccessibleName = component.Site.Name;

            // The item designer must exist before DataAdorner and SelectedPlot are used, because
            // both read its plots.
            _designer = new DvChartItemDesigner(ReportItem, this);
            GrabProperties(_designer);
            DataAdorner = new DataAdorner(this);

            // SelectedPlot falls back to the first plot here, so the data adorner matches that
            // plot's type from the start.
            if (SelectedPlot != null)
                DataAdorner.SetVisibility(SelectedPlot.Component.Type);

            ActionLists.Add(new ChartActionList(this));
            // Subscribes to SelectionChanged; DetachEvents in Dispose removes the subscription.
            AttachEvents();
            AddSmartPanelVerb();
            // Runs last, once the location property can be read, to store the location in global
            // units.
            UpdateLocationMeasurementUnits();
        }

        private void UpdateLocationMeasurementUnits() {
            // Both coordinates are converted and written back through ComponentLocation. Its
            // setter also clamps them to MaximalLocation unless validation is suppressed.
            Length left = ComponentLocation.Left.ConvertToGlobalUnits();
            Length top = ComponentLocation.Top.ConvertToGlobalUnits();
            ComponentLocation = new DesignPoint(left, top);
        }

        private void AddSmartPanelVerb()
        {
            // The verb's handler opens the smart panel for the whole chart.
            DesignerVerb verb = new DesignerVerb(GrapeCity.ActiveReports.Design.Resources.CommonResources.OpenSmartPanelLinkText,
                        (sender, e) => OpenSmartPanel());

            // If a verb with the same CommandID and Text is already in the list, it counts as
            // present and nothing is added.
            for (int i = 0; i < _chartVerbs.Count; i++)
            {
                DesignerVerb vb = _chartVerbs[i];
                if (vb.CommandID == verb.CommandID)
                {
                    if (vb.Text == verb.Text)
                        return;
                }
            }

            _chartVerbs.Add(verb);
        }

        [ShadowProperty("PropertyLocation", "PropertyLocationDescription")]
        [Category("Layout"), DisplayName("Location")]
        protected override DesignPoint ComponentLocation
        {
            get
            {
                // Reads the position straight from the chart definition each time, not from a
                // cached value.
                return new DesignPoint(ReportItem.Left, ReportItem.Top);
            }
            set
            {
                // Unless validation is suppressed, the point is pulled back to MaximalLocation
                // before it is written to the definition.
                if (!SuppressComponentLocationValidation)
                {
                    value = value.RestrictAtMaxLocation(MaximalLocation);
                }

                ReportItem.Left = value.Left;
                ReportItem.Top = value.Top;
            }
        }

        /// <summary>
        /// True while DataAdorner's adorner is registered. OnComponentChanged uses it to choose
        /// between a full repaint and a repaint of the chart glyph only.
        /// </summary>
        public bool DataAdornersVisible => BehaviorService.Adorners.Contains(DataAdorner.Adorner);

        public IComponent SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Setting the same item again does nothing, so no extra notification or repaint is
                // raised.
                if (!Equals(_selectedItem, value))
                {
                    _selectedItem = value;
                    // Selecting a plot makes it the working plot for every Add*, Remove* and
                    // GetPlot* helper.
                    if (_selectedItem is PlotDesigner p)
                    {
                        _selectedPlot = p;
                        DataAdorner.SetVisibility(_selectedPlot.Component.Type);
                    }

                    // Selecting a legend makes its parent plot the working plot. The plot is found
                    // by comparing plot components with the legend's ParentPlot.
                    if (_selectedItem is LegendSeriesDesigner legendSeries)
                    {
                        _selectedPlot = Plots.FirstOrDefault(plot => plot.Component == legendSeries.ParentPlot);
                        DataAdorner.SetVisibility(_selectedPlot.Component.Type);
                    }

                    // Listeners learn the new target, which is null when the selection left the
                    // chart, and the chart glyph area is repainted.
                    NotificationService.OnDesignerActionSelectionChanged(this, _selectedItem);
                    BehaviorService.Invalidate(ControlGlyph.Bounds);
                }
            }
        }

        /// <summary>
        /// 'Semi-private'.
        /// Internal method to provide IDesignerHost service.
        /// </summary>
        /// <returns>Requested IDesignerHost service</returns>
        protected IDesignerHost? GetDesignerHost()
        {
            // Returns null when GetService supplies no IDesignerHost.
            return GetService(typeof(IDesignerHost)) as IDesignerHost;
        }

        /// <summary>
        /// The designer host service. Nullable.
        /// </summary>
        public IDesignerHost? DesignerHost => GetDesignerHost();

        internal PlotDesigner SelectedPlot
        {
            get
            {
                // An explicitly chosen plot wins. Otherwise this returns the first plot, or null
                // when the chart has none.
                if (_selectedPlot != null)
                    return _selectedPlot;

                return _designer.Plots.FirstOrDefault();
            }
            set
            {
                // Null is ignored, so this setter cannot clear the choice; RemovePlot clears the
                // field directly.
                if (value != null)
                {
                    // When the plot is already the selected item, the SelectedItem setter has
                    // already made it the working plot, so nothing is repeated.
                    if (!ReferenceEquals(_selectedItem, value))
                    {
                        _selectedPlot = value;
                        DataAdorner.SetVisibility(_selectedPlot.Component.Type);
                    }
                }
            }
        }

        private void SetDataSetName(string? name)
        {
            using (new ComponentUpdate(Component))
            {
                // Only fills an empty data set name. The first field dropped on an unbound chart
                // binds it, and later fields from other data sets do not rebind it. Null or empty
                // names are ignored.
                if (name != null && ReportItem.DataSetName.Length == 0 && name.Length > 0)
                {
                    ReportItem.DataSetName = name;
                }
            }
        }

        internal bool IsDataSetCompatible(IDataSet? dataSet)
        {
            // Compatible when the chart has no data set yet, or when the names are equal ignoring
            // case under the current culture.
            if (dataSet != null && (ReportItem.DataSetName.Length <= 0 ||
                String.Compare(ReportItem.DataSetName, dataSet.Name, true, CultureInfo.CurrentCulture) == 0))
            {
                return true;
            }
            else
            {
                IDataSet? ds2 = dataSet;
                if (ds2 != null)
                {
                    Report? report = RomUtils.GetReportFrodalteVik(ReportItem);
                    DataSetCollection? collection = report?.DataSets;
                    if (collection != null)
                    {
                        // Otherwise walks up the parent data sets until none is found, and returns
                        // true when any ancestor has the chart's data set name. For example, a
                        // field from a child data set whose parent is the chart's bound data set
                        // is compatible.
                        do
                        {
                            IDataSet? ds1 = DataSetUtils.FindParentDataSet(ds2, collection);
                            if (ds1 != null)
                            {
                                if (String.Compare(ReportItem.DataSetName, ds1.Name, true, CultureInfo.CurrentCulture) == 0)
                                    return true;
                            }
                            ds2 = ds1;
                        } while (ds2 != null);
                    }
                }
            }
            // Reached for a null data set, for a report without a data set collection, and for a
            // parent chain with no matching name.
            return false;
        }
   
        public void AddDataAdorner()
        {
            // Unlike AddAreaAdorner, this notifies listeners regardless of focus and repaints the
            // whole surface.
            if (!BehaviorService.Adorners.Contains(DataAdorner.Adorner))
            {
                BehaviorService.Adorners.Insert(0, DataAdorner.Adorner);
                NotificationService.OnDesignerActionSelectionChanged(this, ReportItem);
                BehaviorService.Invalidate();
            }
        }

        internal void RemoveDataAdorner()
        {
            // Does nothing when the adorner is not registered; a repaint happens only after an
            // actual removal.
            if (BehaviorService.Adorners.Contains(DataAdorner.Adorner))
            {
                BehaviorService.Adorners.Remove(DataAdorner.Adorner);
                BehaviorService.Invalidate();
            }
        }

        private void DetachEvents()
        {
            // Unsubscribes only when the notification service exists, matching AttachEvents.
            if (NotificationService != null)
            {
                NotificationService.SelectionChanged -= SelectionChangedCallback;
            }
        }

        private void AttachEvents()
        {
            if (NotificationService != null)
            {
                NotificationService.SelectionChanged += SelectionChangedCallback;
            }
        }

       
        private bool IsPartOfChart(IComponent? chartSubitem)
        {
            IComponent? component = chartSubitem;
            if (component is null)
                return false;

            // Top-level parts of every plot count: plots, axes, all three legends of each plot,
            // the plot area, the header and the footer.
            if (_designer.Plots.Any(plot => plot == component))
                return true;
            if (_designer.PlotArea.Axes.Any(axis => axis == component))
                return true;
            if ((_designer.Plots.Select(plot => plot.ColorLegendDesigner).Concat(_designer.Plots.Select(plot => plot.ShapeLegendDesigner))
                .Concat(_designer.Plots.Select(plot => plot.SizeLegendDesigner))).Any(legend => legend == component))
                return true;
            if (_designer.PlotArea == component || _designer.Header == component || _designer.Footer == component)
                return true;

            // Data series, groupings, custom labels and pointers count only when they belong to
            // SelectedPlot, so those items of another plot return false.
            if (SelectedPlot != null
                && (SelectedPlot.DataSeries.Any(series => series == component)
                    || SelectedPlot.CategoryGroupings.Any(grouping => grouping == component)
                    || SelectedPlot.ColorLegendDesigner == component
                    || SelectedPlot.SeriesGroupings.Any(grouping => grouping == component)
                    || SelectedPlot.SizeLegendDesigner == component
                    || SelectedPlot.ShapeLegendDesigner == component
                    || SelectedPlot.Config.CustomLabels.Any(label => label == component)
                    || SelectedPlot.Config.Pointers.Any(pointer => pointer == component)))
                return true;
            return false;
        }

        public bool TryGetPartOfChartComponent(IPlotItem? plotItem, out IComponent? foundPart)
        {
            IPlotItem? name = plotItem;
            foundPart = null;
            if (name is null)
                return false;
            // The owning plot is found by the name of the item's ParentPlot.
            PlotDesigner? designer = _designer.Plots.FirstOrDefault(plot => plot.Name == name.ParentPlot?.Name);
            // Series match by Name, and category and series groupings match by Grouping.Name,
            // searching only within that plot.
            if (name is DataSeriesDesigner series)
            {
                foundPart = designer.DataSeries.FirstOrDefault(item => item.Name == series.Name);
            }

            if (name is CategoryGroupingDesigner category)
            {
                foundPart = designer.CategoryGroupings.FirstOrDefault(item => item.Grouping.Name == category.Grouping.Name);
            }

            if (name is SeriesGroupingDesigner detail)
            {
                foundPart = designer.SeriesGroupings.FirstOrDefault(item => item.Grouping.Name == detail.Grouping.Name);
            }

            // Returns false for null input, for item types other than these three, or when nothing
            // matched.
            if (foundPart is null)
                return false;

            return true;
        }

        public bool TryGetPartOfChart(string identifier, out IComponent? designer)
        {
            string? name = identifier;
            designer = null;
            // Null or empty identifiers return false without searching.
            if (string.IsNullOrEmpty(name))
                return false;

            // Collects every part of every plot, not only the selected plot's. Legends appear
            // twice, which does not change the result because FirstOrDefault returns the first
            // match.
            List<IComponent> components = new List<IComponent>();
            components.AddRange(_designer.Plots);
            components.AddRange(_designer.PlotArea.Axes);
            components.AddRange(_designer.Plots.Select(plot => plot.ColorLegendDesigner));
            components.AddRange(_designer.Plots.Select(plot => plot.ShapeLegendDesigner));
            components.AddRange(_designer.Plots.Select(plot => plot.SizeLegendDesigner));
            components.Add(_designer.PlotArea);
            components.Add(_designer.Header);
            components.Add(_designer.Footer);
            components.AddRange(_designer.Plots.SelectMany(plot => plot.DataSeries));
            components.AddRange(_designer.Plots.SelectMany(plot => plot.CategoryGroupings));
            components.AddRange(_designer.Plots.SelectMany(plot => plot.SeriesGroupings));
            components.AddRange(_designer.Plots.Select(plot => plot.ColorLegendDesigner));
            components.AddRange(_designer.Plots.Select(plot => plot.SizeLegendDesigner));
            components.AddRange(_designer.Plots.Select(plot => plot.ShapeLegendDesigner));
            components.AddRange(_designer.Plots.SelectMany(plot => plot.Config.CustomLabels));
            components.AddRange(_designer.Plots.SelectMany(plot => plot.Config.Pointers));
            // Matches on the site name. Components without a site fall through the
            // null-conditional and never match.
            designer = components.FirstOrDefault(component => (component?.Site?.Name) == name);
            return designer != null;
        }

       

        internal void SetSelectedPlot(string name)
        {
            // An unknown name yields null, which the SelectedPlot setter ignores, so the working
            // plot stays as it was.
            SelectedPlot = _designer.Plots.FirstOrDefault(plot => plot.Name == name);
        }

        private void SelectionChangedCallback(object sender, EventArgs e)
        {
            // When the chart is the logical selection, both adorners are made visible before the
            // selection itself is examined.
            if (SelectionService.LogicalSelection == Component)
            {
                AddDataAdorner();
                AddAreaAdorner();
            }

            // A single selection is handled directly; zero or several selected components go
            // through HandleMultipleSelection.
            if (SelectionService.SelectionCount == 1)
            {
                HandleSingleSelection(SelectionService.PrimarySelection as IComponent);
            }
            else
            {
                HandleMultipleSelection();
            }
        }
       
        private void HandleSingleSelection(IComponent component)
        {
            // The chart counts as selected either through one of its parts or through its own
            // component, and these two flags decide which adorners stay.
            bool isPartOfChart = IsPartOfChart(component);
            bool isChartElement = ReferenceEquals(component, Component);

            switch (isPartOfChart || isChartElement)
            {
                // The selection left the chart: clear the selected part, the glyph highlights and
                // both adorners.
                case false:
                    SelectedItem = null;
                    ResetAreaSelection();
                    RemoveDataAdorner();
                    RemoveAreaAdorner();
                    return;
                default:
                    AddAreaAdorner();
                    // When selection moves from one of the chart's parts back to the chart itself,
                    // the data adorner is removed. This check reads the previous SelectedItem
                    // before the next line overwrites it.
                    if (IsPartOfChart(SelectedItem) && isChartElement)
                        RemoveDataAdorner();
                    SelectedItem = component;
                    // A selected part gets the data adorner and a highlighted area glyph; the
                    // chart itself gets no highlighted area.
                    if (isPartOfChart)
                    {
                        AddDataAdorner();
                        UpdateAreaSelection(component);
                    }
                    else
                        ResetAreaSelection();
                    break;
            }
        }

        private void HandleMultipleSelection()
        {
            // The last component in the collection returned by the selection service is the one
            // that wins.
            var selectedComponents = SelectionService.GetSelectedComponents().OfType<IComponent>().ToList();
            IComponent component = selectedComponents.LastOrDefault();

            // When every selected item belongs to this chart, the selection collapses to that last
            // component, so selecting a plot and then an axis leaves only the axis selected. An
            // empty selection passes All and reaches HandleSingleSelection with null, which clears
            // the chart's state.
            if (selectedComponents.All(item => IsPartOfChart(item) || item == Component))
            {
                HandleSingleSelection(component);
                SelectionService.SetSelectedComponents((new IComponent[] { component } as ICollection)!, SelectionTypes.Replace);
            }
            else
            {
                // A mix that includes outside components keeps those and trims the chart's parts.
                UpdateMixedSelection(selectedComponents, component);
            }
        }
       
        private void UpdateMixedSelection(List<IComponent> selectedComponents, IComponent component)
        {
            // The last component becomes SelectedItem, with both adorners and its area
            // highlighted, only when it is a chart part.
            if (IsPartOfChart(component))
            {
                AddDataAdorner();
                AddAreaAdorner();

                SelectedItem = component;
                UpdateAreaSelection(component);
            }

            // Keeps outside components, including the chart component itself because IsPartOfChart
            // is false for it, and keeps only SelectedItem among the chart's parts. For example, a
            // textbox, Plot1 and Plot2, with Plot2 last, become the textbox and Plot2.
            var chartComponents = selectedComponents.Where(item => !IsPartOfChart(item) || item == SelectedItem).ToList();

            SelectionService.SetSelectedComponents((chartComponents as ICollection)!, SelectionTypes.Replace);
        }

        internal void UpdateAreaSelection(IComponent component)
        {
            if (AreaAdorner != null)
            {
                // Marks exactly the glyph whose component equals the given one and unmarks all
                // others. The loop casts every glyph to AreaGlyph.
                foreach (AreaGlyph glyph in AreaAdorner.Adorner.Glyphs)
                {
                    glyph.IsSelected = glyph.AreaComponent.Equals(component);
                }
            }
        }
     
        internal void ResetAreaSelection()
        {
            if (AreaAdorner?.Adorner?.Glyphs != null)
            {
                // OfType skips glyphs of other types, and only glyphs that are currently selected
                // are written.
                foreach (AreaGlyph glyph in AreaAdorner.Adorner.Glyphs.OfType<AreaGlyph>())
                {
                    if (glyph.IsSelected)
                        glyph.IsSelected = false;
                }
            }
        }
        
        internal bool GetSelectionStatus(out bool chartSelected)
        {
            chartSelected = false;
            // Without a selection service, both results are false.
            if (SelectionService == null)
                return false;
            chartSelected = SelectionService.LogicalSelection == Component;
            // Returns true when the chart or its selected part is among the selected components.
            // The out value says whether the chart is the logical selection.
            return SelectionService.GetComponentSelected(Component) || SelectionService.GetComponentSelected(SelectedItem);
        }

        private void ResetSelection()
        {
            // Makes the chart itself both the surface selection and SelectedItem. The removal
            // helpers call this after deleting a part.
            SelectionService.SetSelectedComponents(new IComponent[] { Component });
            SelectedItem = Component;
            BehaviorService.Invalidate(ControlGlyph.Bounds);
        }

        static DvChartDesigner() {
            // Runs once for the type and registers the culture service's default width and height
            // as the preferred size for new charts. Nothing is registered when that service is
            // absent.
            var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            cultureService?.AddPreferableComponentSize(typeof(DvChartDesigner), new DesignSize(cultureService.DvChartDefaultWidth, cultureService.DvChartDefaultHeight));
        }

        protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // With data adorners shown, the whole surface is repainted. Otherwise only the chart
            // glyph is repainted, and only when the primary selection is the selected part.
            if (DataAdornersVisible)
                BehaviorService.Invalidate();
            else if (SelectionService.PrimarySelection == SelectedItem)
                BehaviorService.Invalidate(ControlGlyph.Bounds);

            base.OnComponentChanged(sender, e);

            // Only members declared on StyleDesigner trigger DeleteRenderingObjects; other
            // property changes skip it.
            if (e.Member is PropertyDescriptor pd && pd.ComponentType == typeof(StyleDesigner))
                DeleteRenderingObjects();

            // A new Plots value for an axis is normalized into a Collection<string>. A list
            // holding one empty string becomes an empty collection: [""] gives no plots, while
            // ["Plot1"] gives one.
            if (e.Component is AxisDesigner && e.NewValue is List<string> strList)
            {
                AxisDesigner? axisDesigner = e.Component as AxisDesigner;
                if (strList.Count == 1 && string.IsNullOrEmpty(strList[0]))
                    axisDesigner.Component.Plots = new Collection<string>();
                else
                    axisDesigner.Component.Plots = new Collection<string>(strList);
            }
            else if (e.Component is AxisDesigner && e.NewValue is Collection<string> axisPlots)
            {
                // A value that is already a Collection<string> is assigned as it is.
                AxisDesigner? axisDesigner = e.Component as AxisDesigner;
                axisDesigner.Component.Plots = axisPlots;
            }
        }

        public override void InitializeComponentDefaults()
        {
            // Base defaults run first, then the chart template.
            base.InitializeComponentDefaults();
            SetDefault();
        }

        internal void SetDefault()
        {
            using (new ComponentUpdate(Component))
            {
                var chart = (Chart)Component;
                // A template is applied only to a chart with no plots and no axes, so a chart that
                // already has either keeps its content unchanged.
                if (chart.Plots.Count == 0 && chart.PlotArea.Axes.Count == 0)
                    SetTemplate(DvChartTemplateType.Column);
            }
        }

        public void SetTemplate(DvChartTemplateType type)
        {
            // The X and Y axes bound to the selected plot are handed to the template. With no
            // selected plot, axes are matched against a null name.
            var plot = SelectedPlot?.Component;
            Axis? axisX = ReportItem.PlotArea?.Axes?.FirstOrDefault(axis => axis.Type == AxisType.X && axis.Plots.Contains(plot?.Name));
            Axis? axisY = ReportItem.PlotArea?.Axes?.FirstOrDefault(axis => axis.Type == AxisType.Y && axis.Plots.Contains(plot?.Name));

            // The lambda runs inside the private SetTemplate, which works out beforehand which of
            // the plot and axes are missing.
            SetTemplate(() => TemplateManager.ApplyTemplate(ReportItem, plot, axisX, axisY, type, this));
        }

        public void SetDefaultTemplate(PlotType type)
        {
            // Uses the same lookup as SetTemplate(type) but applies the default template for a
            // plot type.
            var plot = SelectedPlot?.Component;
            Axis? axisX = ReportItem.PlotArea?.Axes?.FirstOrDefault(axis => axis.Type == AxisType.X && axis.Plots.Contains(plot?.Name));
            Axis? axisY = ReportItem.PlotArea?.Axes?.FirstOrDefault(axis => axis.Type == AxisType.Y && axis.Plots.Contains(plot?.Name));

            SetTemplate(() => TemplateManager.ApplyDefaultTemplate(ReportItem, plot, axisX, axisY, type, this));
        }

        /// <summary>
        /// The shared verb list, which holds the smart panel verb added in Initialize.
        /// </summary>
        public override DesignerVerbCollection Verbs => _chartVerbs;

        protected override void OpenSmartPanel()
        {
            // Without a DesignerActionUIService, nothing is shown and focus stays where it is.
            DesignerActionUIService? svc = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
            if (svc != null)
            {
                // Shows the UI for the chart component, then moves focus to this designer.
                svc.ShowUI(Component);
                Focus();
            }
        }

        public void OpenSelectedComponentSmartPanel()
        {
            // Public entry point to the protected OpenSmartPanel.
            OpenSmartPanel();
        }

        protected override void Dispose(bool disposing)
        {
            // The host is fetched first. The item designer and glyph are disposed even when no
            // host is available.
            var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
            _designer.Dispose();
            _controlGlyph?.Dispose();

            if (host != null)
            {
                // Destroys every sub-component through the host: first the axes, then for each
                // plot its series, groupings, three legends and the plot, and finally the header
                // and footer.
                PlotArea.Axes.ForEach(axis => host.DestroyComponent(axis));

                Plots.ForEach(plot =>
                {
                    plot.DataSeries.ForEach(series => host.DestroyComponent(series));
                    plot.CategoryGroupings.ForEach(grouping => host.DestroyComponent(grouping));
                    plot.SeriesGroupings.ForEach(grouping => host.DestroyComponent(grouping));
                    host.DestroyComponent(plot.ColorLegendDesigner);
                    host.DestroyComponent(plot.ShapeLegendDesigner);
                    host.DestroyComponent(plot.SizeLegendDesigner);
                    host.DestroyComponent(plot);
                });
                
                host.DestroyComponent(Header);
                host.DestroyComponent(Footer);
            }

            // Events are detached and adorners removed before base.Dispose. The null checks cover
            // a designer whose adorners were never created.
            DetachEvents();
            if (DataAdorner?.Adorner != null) RemoveDataAdorner();
            if (AreaAdorner?.Adorner != null) RemoveAreaAdorner();
            base.Dispose(disposing);
        }

        protected internal override void OnRename(string oldName, string newName)
        {
            DefaultServiceProvider? dataVisDesigner = DesignerHost as DefaultServiceProvider;
            // Localized values of the chart move from the old name to the new one in the report
            // owned by the root PageReport.
            DesignerHelpers.MoveLocalizedValues(((dataVisDesigner!.RootComponent as PageReport)!).Report, oldName, newName, DesignerHelpers.GetLocalizedPropertyNames(ReportItem));
            // Each sub-component's site is re-keyed under the new chart name. The key is its site
            // name with dots replaced by underscores; see RenameItem.
            RenameItem(dataVisDesigner, Header.Site.Name.Replace(".", "_"), oldName, newName);
            RenameItem(dataVisDesigner, Footer.Site.Name.Replace(".", "_"), oldName, newName);

            foreach (AxisDesigner axisDesigner in PlotArea.Axes)
            {
                RenameItem(dataVisDesigner, axisDesigner.Site.Name.Replace(".", "_"), oldName, newName);
            }

            // Per plot, re-keys its three legends, the plot itself, and all its series and
            // groupings.
            foreach (PlotDesigner designerPlot in Plots)
            {
                RenameItem(dataVisDesigner, designerPlot.ColorLegendDesigner.Site.Name.Replace(".", "_"), oldName, newName);
                RenameItem(dataVisDesigner, designerPlot.ShapeLegendDesigner.Site.Name.Replace(".", "_"), oldName, newName);
                RenameItem(dataVisDesigner, designerPlot.SizeLegendDesigner.Site.Name.Replace(".", "_"), oldName, newName);
                RenameItem(dataVisDesigner, designerPlot.Site.Name.Replace(".", "_"), oldName, newName);

                foreach (DataSeriesDesigner seriesDesigner in designerPlot.DataSeries)
                {
                    RenameItem(dataVisDesigner, seriesDesigner.Site.Name.Replace(".", "_"), oldName, newName);
                }

                foreach (CategoryGroupingDesigner categoryDesigner in designerPlot.CategoryGroupings)
                {
                    RenameItem(dataVisDesigner, categoryDesigner.Site.Name.Replace(".", "_"), oldName, newName);
                }

                foreach (SeriesGroupingDesigner seriesGroupingDesigner in designerPlot.SeriesGroupings)
                {
                    RenameItem(dataVisDesigner, seriesGroupingDesigner.Site.Name.Replace(".", "_"), oldName, newName);
                }
            }

            // The chart's own rename runs after all its parts have been re-keyed.
            base.OnRename(oldName, newName);
        }

        protected internal override bool CanBeReportPart()
        {
            if (!base.CanBeReportPart())
                return false;

            // The chart can be a report part only when no part inside it is selected, or when the
            // definition itself is the selected item.
            if (SelectedItem == null || SelectedItem == ReportItem)
                return true;

            return false;
        }

        protected override bool IsApplicable(string propertyName)
        {
            // Outside a grid parent, location and size apply regardless of the base rules.
            if (!IsParentGrid && (propertyName == "ComponentLocation"
                || propertyName == "ComponentSize"))
                return true;

            return base.IsApplicable(propertyName);
        }

        static void RenameItem(DefaultServiceProvider dataVisDesigner, string oldName, string namePart, string replacement)
        {
            // Looks up the site by key; an unknown key returns without changes.
            object designerSite = dataVisDesigner.Sites[oldName];

            if (designerSite == null)
                return;

            dataVisDesigner.Sites.Remove(oldName);
            // Swaps the old chart-name prefix for the new one and keeps the rest: key
            // Chart1_Plot1, namePart Chart1 and replacement Chart2 give Chart2_Plot1. Only
            // namePart's length is used, so the key's first namePart.Length characters are
            // replaced whatever they are.
            string? newName = replacement + oldName.Substring(namePart.Length);
            // The site is stored under the new key and given the new name.
            dataVisDesigner.Sites[newName] = designerSite;
            ((ISite)designerSite).Name = newName;
        }

        private void SetTemplate(Func<ChartTemplateContext> func)
        {
            ChartTemplateContext context = default;

            using (new ComponentUpdate(Component))
            {
                // The current axes and plot are checked before the template runs, so afterwards
                // only components the template created get new designers.
                var plot = SelectedPlot?.Component;
                Axis? axisX = ReportItem.PlotArea?.Axes?.FirstOrDefault(axis => axis.Type == AxisType.X && axis.Plots.Contains(plot?.Name));
                Axis? axisY = ReportItem.PlotArea?.Axes?.FirstOrDefault(axis => axis.Type == AxisType.Y && axis.Plots.Contains(plot?.Name));

                var needAxisX = axisX == null;
                var needAxisY = axisY == null;
                var needPlot = plot == null;

                // When the axes or plot were missing, the template's context must supply them, as
                // the null-forgiving accesses below require.
                context = func();

                if (needAxisX)
                    AddAxis(context.AxisX!);

                if (needAxisY)
                    AddAxis(context.AxisY!);

                if (needPlot)
                    AddPlot(context.Plot!);
            }

            // After the template, the data adorner is updated for the possibly new plot type, the
            // chart is repainted and PlotTemplateChanged is raised.
            if (SelectedPlot != null)
                DataAdorner.SetVisibility(SelectedPlot.Component.Type);

            BehaviorService.Invalidate(ControlGlyph.Bounds);
            PlotTemplateChanged?.Invoke(this, EventArgs.Empty);
        }

        internal string GetPlotColorValueLabel()
        {
            // Returns an empty string when there is no plot or the color field is empty; otherwise
            // returns the field's display name.
            if (SelectedPlot == null || SelectedPlot.ColorLegendDesigner.Field.IsNullOrEmpty())
                return string.Empty;
            return SelectedPlot.ColorLegendDesigner.Field?.GetDisplayName().ToString();
        }

        internal string GetPlotShapeValueLabel()
        {
            // Follows the same rule as the color label, using the shape legend's field.
            if (SelectedPlot == null || SelectedPlot.ShapeLegendDesigner.Field.IsNullOrEmpty())
                return string.Empty;
            return SelectedPlot.ShapeLegendDesigner.Field?.GetDisplayName().ToString();
        }

        internal string GetPlotSizeValueLabel()
        {
            // Follows the same rule as the color label, using the size legend's field.
            if (SelectedPlot == null || SelectedPlot.SizeLegendDesigner.Field.IsNullOrEmpty())
                return string.Empty;
            return SelectedPlot.SizeLegendDesigner.Field?.GetDisplayName().ToString();
        }

        internal DataSeriesDesigner? GetPlotSeriesDesigner(int index)
        {
            // Indexes the selected plot's series directly, so the index must be inside that
            // collection. The getters below work the same way.
            return SelectedPlot.DataSeries[index];
        }

        internal CategoryGroupingDesigner GetPlotCategoryDesigner(int index)
        {
            return SelectedPlot.CategoryGroupings[index];
        }

        internal PointerDesigner GetPlotPointerValue(int index)
        {
            return SelectedPlot.Config.Pointers[index];
        }

        internal CustomLabelDesigner GetPlotCustomLabelValue(int index)
        {
            return SelectedPlot.Config.CustomLabels[index];
        }

        internal SeriesGroupingDesigner GetPlotSeriesGroupDesigner(int index)
        {
            return SelectedPlot.SeriesGroupings[index];
        }

        internal LegendSeriesDesigner GetPlotColorValue()
        {
            return SelectedPlot.ColorLegendDesigner;
        }
        
        internal LegendSeriesDesigner GetPlotShapeValue()
        {
            return SelectedPlot.ShapeLegendDesigner;
        }

        internal LegendSeriesDesigner GetPlotSizeValue()
        {
            return SelectedPlot.SizeLegendDesigner;
        }

        internal List<string> GetSeriesLabels(out int selectedIndex)
        {
            // selectedIndex stays -1 when SelectedItem is not one of the series. Names are
            // returned in collection order.
            selectedIndex = -1;
            List<string> iL = new List<string>();
            if (SelectedPlot == null) return iL;
            for (int i = 0; i < SelectedPlot.DataSeries.Count; i++)
            {
                // Series are compared with Equals; the other label lists below compare with ==.
                if (SelectedPlot.DataSeries[i].Equals(SelectedItem))
                {
                    selectedIndex = i;
                }
                iL.Add(SelectedPlot.DataSeries[i].Component.Name);
            }
            return iL;
        }

        internal List<string> GetPlotCategoryValueLabel(out int selectedIndex)
        {
            selectedIndex = -1;
            List<string> iL = new List<string>();
            if (SelectedPlot == null) return iL;
            for (int i = 0; i < SelectedPlot.CategoryGroupings.Count; i++)
            {
                if (SelectedPlot.CategoryGroupings[i] == SelectedItem)
                {
                    selectedIndex = i;
                }
                // Labels are grouping names. For example, two groupings with the second one
                // selected give [name1, name2] and index 1.
                iL.Add(SelectedPlot.CategoryGroupings[i].Component.Grouping.Name);
            }
            return iL;
        }

        internal List<string> GetPlotPointerLabel(out int selectedIndex)
        {
            selectedIndex = -1;
            List<string> iL = new List<string>();
            if (SelectedPlot == null) return iL;
            for (int i = 0; i < SelectedPlot.Config.Pointers.Count; i++)
            {
                if (SelectedPlot.Config.Pointers[i] == SelectedItem)
                {
                    selectedIndex = i;
                }
                // Pointer labels come from the ToString of each pointer designer; custom labels
                // below are built the same way.
                iL.Add(SelectedPlot.Config.Pointers[i].ToString());
            }
            return iL;
        }
        internal List<string> GetPlotCustomLabel(out int selectedIndex)
        {
            selectedIndex = -1;
            List<string> iL = new List<string>();
            if (SelectedPlot == null) return iL;
            for (int i = 0; i < SelectedPlot.Config.CustomLabels.Count; i++)
            {
                if (SelectedPlot.Config.CustomLabels[i] == SelectedItem)
                {
                    selectedIndex = i;
                }
                iL.Add(SelectedPlot.Config.CustomLabels[i].ToString());
            }
            return iL;
        }
        internal List<string> GetPlotSeriesGroupLabel(out int selectedIndex)
        {
            selectedIndex = -1;
            List<string> iL = new List<string>();
            if (SelectedPlot == null) return iL;
            for (int i = 0; i < SelectedPlot.SeriesGroupings.Count; i++)
            {
                if (SelectedPlot.SeriesGroupings[i] == SelectedItem)
                {
                    selectedIndex = i;
                }
                iL.Add(SelectedPlot.SeriesGroupings[i].Component.Grouping.Name);
            }
            return iL;
        }

        internal void AddDataToPlotSeries(DataObjectNavigator navigator)
        {
            using (new ComponentUpdate(Component))
            {
                // GetFieldValue turns the dragged field into an expression and reports its data
                // set name. The data set is bound before the series is added, so an unbound chart
                // picks up the field's data set.
                var expressionInfo = DesignerHelpers.GetFieldValue(ReportItem, navigator, true, true, out ExpressionInfo secondValue, out string datasetName, out string dataSourceName);

                SetDataSetName(datasetName);
                AddSeriesToPlot(expressionInfo);
            }
        }

        internal void AddDataToPlotCategory(DataObjectNavigator navigator)
        {
            using (new ComponentUpdate(Component))
            {
                // Follows the same flow with the first flag false, then adds a category grouping.
                var expressionInfo = DesignerHelpers.GetFieldValue(ReportItem, navigator, false, true, out ExpressionInfo secondValue, out string datasetName, out string dataSourceName);
                SetDataSetName(datasetName);
                AddCategoryGroupToPlot(expressionInfo);
            }
        }

        internal void AddDataToPlotSeriesGroup(DataObjectNavigator navigator)
        {
            using (new ComponentUpdate(Component))
            {
                var expressionInfo = DesignerHelpers.GetFieldValue(ReportItem, navigator, false, true, out ExpressionInfo secondValue, out string datasetName, out string dataSourceName);
                SetDataSetName(datasetName);
                AddSeriesGroupToPlot(expressionInfo);
            }
        }

        internal void AddDataToPlotColor(DataObjectNavigator navigator)
        {
            using (new ComponentUpdate(Component))
            {
                // Color, shape and size follow the same flow, each setting the matching legend's
                // field on the working plot.
                var expressionInfo = DesignerHelpers.GetFieldValue(ReportItem, navigator, false, true, out ExpressionInfo secondValue, out string datasetName, out string dataSourceName);
                SetDataSetName(datasetName);
                AddColorValueToPlot(expressionInfo);
            }
        }

        internal void AddDataToPlotShape(DataObjectNavigator navigator)
        {
            using (new ComponentUpdate(Component))
            {
                var expressionInfo = DesignerHelpers.GetFieldValue(ReportItem, navigator, false, true, out ExpressionInfo secondValue, out string datasetName, out string dataSourceName);
                SetDataSetName(datasetName);
                AddShapeValueToPlot(expressionInfo);
            }
        }

        internal void AddDataToPlotSize(DataObjectNavigator navigator)
        {
            using (new ComponentUpdate(Component))
            {
                var expressionInfo = DesignerHelpers.GetFieldValue(ReportItem, navigator, false, true, out ExpressionInfo secondValue, out string datasetName, out string dataSourceName);
                SetDataSetName(datasetName);
                AddSizeValueToPlot(expressionInfo);
            }
        }

        internal void AddDataToPlotPointer(DataObjectNavigator navigator)
        {
            using (new ComponentUpdate(Component))
            {
                // Pointers and custom labels follow the same flow. Their value is wrapped in Sum
                // when it is not constant.
                var expressionInfo = DesignerHelpers.GetFieldValue(ReportItem, navigator, false, true, out ExpressionInfo secondValue, out string datasetName, out string dataSourceName);
                SetDataSetName(datasetName);
                AddPointerToPlot(expressionInfo);
            }
        }

        internal void AddDataToPlotCustomLabel(DataObjectNavigator navigator)
        {
            using (new ComponentUpdate(Component))
            {
                var expressionInfo = DesignerHelpers.GetFieldValue(ReportItem, navigator, false, true, out ExpressionInfo secondValue, out string datasetName, out string dataSourceName);
                SetDataSetName(datasetName);
                AddCustomLabelToPlot(expressionInfo);
            }
        }

        internal void AddSeriesToPlot(ExpressionInfo value)
        {
            using (new ComponentUpdate(Component))
            {
                // The series name is made unique from the field's display name among the plot's
                // series, and the current series count is passed in, so a plot with two series
                // passes 2.
                var designer = new DataSeriesDesigner(
                    PlotDesigner.CreateDefaultDataSeries(
                        SelectedPlot.Component, 
                        SelectedPlot.DataSeries.GetNewItemName(value.GetDisplayName()), 
                        value, 
                        SelectedPlot.DataSeries.Count()),
                    ReportItem, SelectedPlot.Component, Verbs);
                SelectedPlot.DataSeries.AddWithNotify(designer);
            }
        }

        internal void AddPlot(Plot plot)
        {
            // Wraps the plot definition in a new PlotDesigner and adds it with notification. The
            // private SetTemplate uses this for plots a template created.
            using (new ComponentUpdate(Component))
                _designer.Plots.AddWithNotify(new PlotDesigner(plot, ReportItem, this));
        }

        internal void AddAxis(Axis axis)
        {
            // Wraps the axis definition in a new AxisDesigner that shares this chart's verb list.
            using (new ComponentUpdate(Component))
                _designer.PlotArea.Axes.AddWithNotify(new AxisDesigner(axis, ReportItem, Verbs));
        }

        internal void RemoveAxis(Axis axis)
        {
            // Axes are matched by definition object. An axis with no designer is ignored.
            var axisDesigner = _designer.PlotArea.Axes.FirstOrDefault(item => item.Component == axis);
            if (axisDesigner != null)
            {
                // Localized axis titles are keyed by position, so removing an axis deletes its
                // Axis{index}.Title and shifts the later ones down by one. Removing axis 1 of 3
                // drops Axis1.Title and moves Axis2's title to Axis1.
                int index = _designer.PlotArea.Axes.IndexOf(axisDesigner);
                var report = ((DesignerHost.RootComponent as PageReport)?.Report);

                DesignerHelpers.RemoveLocalizedValues(
                    report, ReportItem.Name, new string[] { "Axis" + index + ".Title" });
                // Runs before the removal, while Count still includes the axis being removed.
                for (int i = index + 1; i < PlotArea.Axes.Count; i++)
                {
                    DesignerHelpers.MoveLocalizedValues(
                        report,
                        ReportItem.Name + ".Axis" + i,
                        ReportItem.Name + ".Axis" + (i - 1),
                        new string[] { "Title" });
                }
                // The designer is dropped from the list and destroyed through the host.
                _designer.PlotArea.Axes.Remove(axisDesigner);
                DesignerHost.DestroyComponent(axisDesigner);
            }
        }

        internal void RemovePlot(Plot plot)
        {
            var plotDesigner = _designer.Plots.FirstOrDefault(item => item.Component == plot);
            // Plot titles are keyed by plot name, so no shifting is needed. The title is removed
            // even when no designer matches.
            DesignerHelpers.RemoveLocalizedValues(((DesignerHost.RootComponent as PageReport)?.Report), ReportItem.Name, new string[] { plot.Name + ".Title" });
            // Clears the working plot so that SelectedPlot falls back to the first remaining plot.
            if (ReferenceEquals(_selectedPlot, plotDesigner))
                _selectedPlot = null;
            if (plotDesigner != null)
            {
                _designer.Plots.Remove(plotDesigner);
                DesignerHost.DestroyComponent(plotDesigner);
            }
        }

        internal void RemoveAllAxis()
        {
            var report = ((DesignerHost.RootComponent as PageReport)?.Report);

            // Every axis title index is cleared before the axes are destroyed and the list is
            // emptied.
            for (int i = 0; i < PlotArea.Axes.Count; i++)
            {
                DesignerHelpers.RemoveLocalizedValues(
                    report, ReportItem.Name, new string[] {"Axis"+i.ToString()+".Title"  } );
            }

            _designer.PlotArea.Axes.ForEach(axis => DesignerHost.DestroyComponent(axis));
            _designer.PlotArea.Axes.Clear();
        }

        internal void AddCategoryGroupToPlot(ExpressionInfo value)
        {
            using (new ComponentUpdate(Component))
            {
                // The grouping gets a unique name built from the field name and uses the field as
                // its only group expression. Series groupings below are built the same way.
                var designer = new CategoryGroupingDesigner(new CategoryGrouping()
                {
                    Grouping =
                    {
                        Name = SelectedPlot.CategoryGroupings.GetNewGroupingName(value.GetFieldName()),
                        GroupExpressions = { value }
                    }
                }, ReportItem, SelectedPlot.Component, Verbs);
                SelectedPlot.CategoryGroupings.AddWithNotify(designer);
            }
        }

        internal void AddSeriesGroupToPlot(ExpressionInfo value)
        {
            using (new ComponentUpdate(Component))
            {
                var designer = new SeriesGroupingDesigner(new SeriesGrouping()
                {
                    Grouping =
                {
                    Name = SelectedPlot.SeriesGroupings.GetNewGroupingName(value.GetFieldName()),
                    GroupExpressions = { value }
                }
                }, ReportItem, SelectedPlot.Component, Verbs);
                SelectedPlot.SeriesGroupings.AddWithNotify(designer);
            }
        }

        internal void AddColorValueToPlot(ExpressionInfo value)
        {
            using (new ComponentUpdate(Component))
            {
                // Mode becomes Custom and the field is stored on the working plot's legend. After
                // the update scope, a change notification without member or values is raised for
                // the chart through the item designer's site.
                SelectedPlot.ColorLegendDesigner.Mode = LegendMode.Custom;
                SelectedPlot.ColorLegendDesigner.Field = value;
            }

            (_designer.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService)?.OnComponentChanged(Component, null, null, null);
        }

        internal void AddShapeValueToPlot(ExpressionInfo value)
        {
            using (new ComponentUpdate(Component))
            {
                SelectedPlot.ShapeLegendDesigner.Mode = LegendMode.Custom;
                SelectedPlot.ShapeLegendDesigner.Field = value;
            }

            (_designer.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService)?.OnComponentChanged(Component, null, null, null);
        }

        internal void AddSizeValueToPlot(ExpressionInfo value)
        {
            using (new ComponentUpdate(Component))
            {
                SelectedPlot.SizeLegendDesigner.Mode = LegendMode.Custom;
                SelectedPlot.SizeLegendDesigner.Field = value;
            }

            (_designer.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService)?.OnComponentChanged(Component, null, null, null);
        }

        internal void AddPointerToPlot(ExpressionInfo value)
        {
            using (new ComponentUpdate(Component))
            {
                var pointer = new Pointer();
                pointer.End = value;
                // The default needle widths are converted to global units.
                pointer.NeedlePinWidth = pointer.NeedlePinWidth.ConvertToGlobalUnits();
                pointer.NeedleWidth = pointer.NeedleWidth.ConvertToGlobalUnits();
                // A non-constant value is aggregated, so an expression X becomes =Sum(X).
                // Constants are used as they are.
                if (!value.IsConstant)
                {
                    pointer.End = ExpressionInfo.FromString("=Sum(" + value.Expression + ")");
                }
                // Pointers are black by default. Each pointer designer is added both to the plot's
                // pointer list and to the host container.
                pointer.Style.BackgroundColor = ExpressionInfo.Parse("Black");
                var pointerDesigner = new PointerDesigner(pointer, SelectedPlot.Parent, SelectedPlot.Component);
                SelectedPlot.Config.Pointers.AddWithNotify(pointerDesigner);
                DesignerHost.Container.Add(pointerDesigner);
            }
        }

        internal void AddCustomLabelToPlot(ExpressionInfo value)
        {
            using (new ComponentUpdate(Component))
            {
                // OffsetY starts at half an inch converted to global units, and the default
                // OffsetX is converted as well.
                var customLabel = new CustomLabel()
                {
                    Text = value,
                    OffsetY = new Length(0.5, Length.Unit.Inches).ConvertToGlobalUnits()
                };
                customLabel.OffsetX = customLabel.OffsetX.ConvertToGlobalUnits();
                // Non-constant text is wrapped in Sum, as for pointers.
                if (!value.IsConstant)
                {
                    customLabel.Text = ExpressionInfo.FromString("=Sum(" + value.Expression + ")");
                }

                // Added to the plot's label list and to the host container, like pointers.
                var labelDesigner = new CustomLabelDesigner(customLabel, SelectedPlot.Parent, SelectedPlot.Component);
                SelectedPlot.Config.CustomLabels.AddWithNotify(labelDesigner);
                DesignerHost.Container.Add(labelDesigner);
            }
        }

        internal void RemoveSeriesFromPlot(DataSeriesDesigner designer)
        {
            using (new ComponentUpdate(Component))
            {
                // The series is removed with notification and destroyed inside the update scope.
                // Afterward the chart itself becomes the selection, because the removed item may
                // have been the selected one. The grouping removals below follow the same order.
                SelectedPlot.DataSeries.RemoveWithNotify(designer);
                DesignerHost.DestroyComponent(designer);
            }
            ResetSelection();
        }

        internal void RemoveCategoryGroupFromPlot(CategoryGroupingDesigner designer)
        {
            using (new ComponentUpdate(Component))
            {
                SelectedPlot.CategoryGroupings.RemoveWithNotify(designer);
                DesignerHost.DestroyComponent(designer);
            }
            ResetSelection();
        }

        internal void RemoveSeriesGroupFromPlot(SeriesGroupingDesigner designer)
        {
            using (new ComponentUpdate(Component))
            {
                SelectedPlot.SeriesGroupings.RemoveWithNotify(designer);
                DesignerHost.DestroyComponent(designer);
            }
            ResetSelection();

        }

        internal void RemoveColorValueFromPlot()
        {
            using (new ComponentUpdate(Component))
            {
                // The legend designer is cleared in place rather than removed or destroyed, and
                // then the chart becomes the selection. Shape and size follow the same pattern.
                SelectedPlot.ColorLegendDesigner.Clear();
            }
            ResetSelection();
        }

        internal void RemoveShapeValueFromPlot()
        {
            using (new ComponentUpdate(Component))
            {
                SelectedPlot.ShapeLegendDesigner.Clear();
            }
            ResetSelection();
        }

        internal void RemoveSizeValueFromPlot()
        {
            using (new ComponentUpdate(Component))
            {
                SelectedPlot.SizeLegendDesigner.Clear();
            }
            ResetSelection();
        }

        internal void RemovePointerValueFromPlot(PointerDesigner pointer)
        {
            using (new ComponentUpdate(Component))
            {
                // Pointers and custom labels are removed with a plain Remove and then destroyed.
                SelectedPlot.Config.Pointers.Remove(pointer);
                DesignerHost.DestroyComponent(pointer);
            }

            ResetSelection();
        }

        internal void RemoveCustomLabelValueFromPlot(CustomLabelDesigner label)
        {
            using (new ComponentUpdate(Component))
            {
                SelectedPlot.Config.CustomLabels.Remove(label);
                DesignerHost.DestroyComponent(label);
            }
            ResetSelection();
        }

        internal void RemoveSeriesValuesFromPlot()
        {
            using (new ComponentUpdate(Component))
            {
                // Each series is destroyed before the list is cleared. Unlike the single removals,
                // the selection is not reset afterwards; the category and series-group clears
                // below behave the same way.
                SelectedPlot.DataSeries.ForEach(series => DesignerHost.DestroyComponent(series));
                SelectedPlot.DataSeries.Clear();
            }
        }

        internal void RemoveAllCategoriesFromPlot()
        {
            using (new ComponentUpdate(Component))
            {
                SelectedPlot.CategoryGroupings.ForEach(grouping => DesignerHost.DestroyComponent(grouping));
                SelectedPlot.CategoryGroupings.Clear();
            }
        }

        internal void RemoveAllSeriesGroupsFromPlot()
        {
            using (new ComponentUpdate(Component))
            {
                SelectedPlot.SeriesGroupings.ForEach(grouping => DesignerHost.DestroyComponent(grouping));
                SelectedPlot.SeriesGroupings.Clear();
            }
        }

        public DesignerActionUI.IWizardNavigator CreateWizard()
        {
            // An explicitly targeted page wins. Any other SmartPanelTarget value falls through to
            // the selected-item switch.
            switch (SmartPanelTarget)
            {
                case SmartPanelTargetPage.EncodingActionPage:
                    return DvChartSmartPanelBuilder.BuildEncodingActionPanel(this, EncodingType);
                case SmartPanelTargetPage.ActionPage:
                    return DvChartSmartPanelBuilder.BuildPlotActionPanel(this);
                case SmartPanelTargetPage.FiltersPage:
                    return DvChartSmartPanelBuilder.BuildFiltersPanel(this);
            }

            // Otherwise the panel follows the selected part's type. The chart itself, null and any
            // other part type get the appearance panel.
            switch (SelectedItem)
            {
                case AxisDesigner _:
                    return DvChartSmartPanelBuilder.BuildAxisPanel(this);
                case LegendSeriesDesigner _:
                    return DvChartSmartPanelBuilder.BuildLegendSeriesSmartPanel(this);
                case DataSeriesDesigner _:
                    return DvChartSmartPanelBuilder.BuildDataSeriesSmartPanel(this);
                case CategoryGroupingDesigner _:
                    return DvChartSmartPanelBuilder.BuildCategoryGroupingSmartPanel(this);
                case SeriesGroupingDesigner _:
                    return DvChartSmartPanelBuilder.BuildSeriesGroupingSmartPanel(this);
                case PlotDesigner _:
                    return DvChartSmartPanelBuilder.BuildPlotPanel(this);
                case HeaderFooterDesigner designer:
                    // Header and footer share a designer type and are told apart by IsHeader.
                    return designer.IsHeader ? DvChartSmartPanelBuilder.BuildHeaderPanel(this) : DvChartSmartPanelBuilder.BuildFooterPanel(this);
                default:
                    return DvChartSmartPanelBuilder.BuildAppearancePanel(this);
            }
        }
    }
}
