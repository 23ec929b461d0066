/*
 * Provides two chart plugins. The first, when a matching plugin option is present, gives circular
 * reference lines a label layouter that runs the standard circle layout and then shifts top- or
 * bottom-centered labels by a configurable "x,y" offset. The second supplies the point views
 * behind a legend by collecting them from the plot views related to the legend data model. Each
 * plugin sets its name, type and priority once in its constructor and never changes them. Its
 * queryInterface returns the plugin itself for the interface names it supports and null for any
 * other name.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class KrewRadarReferenceLineLabelLayoutPlugin : IReferenceLineLabelLayoutInjector, IQueryInterface, IPlugin
    {
        /// <summary>
        /// Shared instance, created once by the static constructor.
        /// </summary>
        public static readonly KrewRadarReferenceLineLabelLayoutPlugin defaultPlugin;
        private string _name;
        private string _type;
        private double _priority;
        /// <summary>
        /// Fixes the identity that inject compares against the option name and type; priority is
        /// 10.
        /// </summary>
        public KrewRadarReferenceLineLabelLayoutPlugin()
        {
            this.name = "KrewRadarReferenceLineLabelLayoutPlugin";
            this.type = "ReferenceLineLabelLayout";
            this.priority = 10.0;
        }
        /// <summary>
        /// Injects only when options are non-null and non-empty, at least one option matches both
        /// this type and this name, and the owner is a circle reference line view. Otherwise the
        /// owner is left untouched. Several matching options still inject once.
        /// </summary>
        public void inject(IReferenceLineCartesianOverlayItemView owner, List<Options.IConfigPluginOption> pluginOptions)
        {
            if ((pluginOptions != null) && (pluginOptions.Count > 0))
            {
                if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.filter<GrapeCity.DataVisualization.Options.IConfigPluginOption>(pluginOptions, ((a) =>
                        {
                            return (a.type == this.type) && (a.name == this.name);
                        })).Count > 0)
                {
                    if (owner is ICircleReferenceLineCartesianOverlayItemView)
                    {
                        IReferenceLineLabelLayout lk;
                        lk = new _KrewRadarReferenceLineLabelLayout(owner as ICircleReferenceLineCartesianOverlayItemView);
                        owner._injectLabelLayouter(lk);
                    }
                }
            }
        }
        public string name
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }
        public string type
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }
        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }
        /// <summary>
        /// Matches names by exact, case-sensitive comparison; any other name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if ((name == "IPlugin") || (name == "IReferenceLineLabelLayoutInjector"))
            {
                return this;
            }
            else
            {
                return null;
            }
        }


        static KrewRadarReferenceLineLabelLayoutPlugin()
        {
            defaultPlugin = new KrewRadarReferenceLineLabelLayoutPlugin();
        }
    }
    /// <summary>
    /// Label layouter for circular reference lines; it reads the label option from the overlay
    /// definition once, at construction.
    /// </summary>
    public class _KrewRadarReferenceLineLabelLayout : IReferenceLineLabelLayout
    {
        private readonly Options.IOverlayLabelOption _labelOption;
        private readonly ICircleReferenceLineCartesianOverlayItemView _referenceLine;
        public _KrewRadarReferenceLineLabelLayout(ICircleReferenceLineCartesianOverlayItemView referenceLine)
        {
            this._labelOption = referenceLine._cartesianReferenceLineOverlayView()._referenceLineOverlayDefinition()._option.label;
            this._referenceLine = referenceLine;
        }
        /// <summary>
        /// Runs the standard circle layouter first so the label view has a rectangle and text
        /// location, then adjusts only TopCenter and BottomCenter labels. Example: width 40 and
        /// offset "5,3" give moveX = 5 + 20 = 25 and moveY = -3.
        /// </summary>
        public void layout(IRender render, IRenderContext context)
        {
            var position = default(Options.OverlayLabelPosition);
            Options.IKrewRadarReferenceLineLabelOffsetOption labelWithOffsetOption;
            // A label option without offset support is wrapped so that reading offset works the
            // same way for both kinds.
            if (!(this._labelOption is Options.IKrewRadarReferenceLineLabelOffsetOption))
            {
                labelWithOffsetOption = new Options._KrewRadarReferenceLineLabelOffsetOption(this._labelOption.option(), false);
            }
            else
            {
                labelWithOffsetOption = (this._labelOption as Options.IKrewRadarReferenceLineLabelOffsetOption);
            }
            var labelLayouter = new _CircleReferencelineLabelLayouter(this._referenceLine);
            labelLayouter.layout(render, context);
            position = this._labelOption.position;
            // Labels at other positions keep the result of the standard layout.
            if ((position == Options.OverlayLabelPosition.TopCenter) || (position == Options.OverlayLabelPosition.BottomCenter))
            {
                _ReferenceLineLabelView labelView;
                labelView = this._referenceLine._labelView();
                var rect = labelView._getRectangle();
                var originPt = labelView._getTextLocation();
                var offset = this.ParseOffset(labelWithOffsetOption.offset);
                var dx = 0d;
                var dy = 0d;
                // A missing or unparseable offset leaves dx and dy at 0, yet the label still
                // shifts by half its width.
                if (offset != null)
                {
                    dx = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(offset, 0);
                    dy = GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<double>(offset, 1);
                }
                ISize size = rect.size;
                var moveX = dx + 0.5 * size.width;
                // A positive y offset decreases y, so dy is applied with the opposite sign.
                var moveY = -dy;
                originPt.x = originPt.x + moveX;
                originPt.y = originPt.y + moveY;
                // The text location and the rectangle are moved by the same amounts so they stay
                // aligned.
                labelView._setTextLocation(originPt);
                labelView._layout(render, new Rect(rect.left + moveX, rect.top + moveY, (double)size.width, (double)size.height), context);
            }
        }
        /// <summary>
        /// Returns [x, y] only when the string has exactly two comma-separated parts that both
        /// parse as numbers. "5,3" gives [5, 3]; null, "5" or "a,3" give null. Any exception thrown
        /// while parsing becomes an Error with the message "Wrong format of offset."
        /// </summary>
        private List<double> ParseOffset(string offset)
        {
            double x;
            double y;
            try
            {
                if (offset == null)
                {
                    return null;
                }
                var parts = GrapeCity.DataVisualization.TypeScript.StringExtension.split(offset, ",");
                if (parts.Count != 2)
                {
                    return null;
                }
                x = GrapeCity.DataVisualization.TypeScript.Functions.parseFloat(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<string>(parts, 0));
                if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(x))
                {
                    return null;
                }
                y = GrapeCity.DataVisualization.TypeScript.Functions.parseFloat(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<string>(parts, 1));
                if (GrapeCity.DataVisualization.TypeScript.Functions.isNaN(y))
                {
                    return null;
                }
            }
            catch {
                throw new GrapeCity.DataVisualization.TypeScript.Error("Wrong format of offset.");
            }
            return new List<double>() { x, y };
        }
    }
    /// <summary>
    /// Serves as both the builder and the policy, so the builder hands back this same instance.
    /// </summary>
    public class CompatibleLegendDataPointsPolicyPlugin : ILegendDataPointsPolicy, IQueryInterface, ILegendDataPointsPolicyBuilder, IPlugin
    {
        private string _name;
        private string _type;
        private double _priority;
        public CompatibleLegendDataPointsPolicyPlugin()
        {
            this.name = "LegendDataPoint";
            this.type = "Compatible";
            this.priority = 0.0;
        }
        /// <summary>
        /// Returns this policy only for merged or single legend data models; for any other model it
        /// returns null.
        /// </summary>
        public ILegendDataPointsPolicy _buildDataPointsPolicy(ILegendDataModel legendDataModel)
        {
            if ((legendDataModel is IMergedLegendDataModel) || (legendDataModel is ISingleLegendDataModel))
            {
                return this;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Keeps the order of the plot views returned by _findRelatedPlotViews. A hierarchical plot
        /// contributes only the direct children of its root point view, and nothing when it has no
        /// root. Every other plot contributes all of its point views.
        /// </summary>
        public List<IPointView> _getPointViews(IPlotAreaView plotArea, ILegendDataModel legendDataModel)
        {
            var pointViews = new List<IPointView>();
            foreach (var plotView in legendDataModel._findRelatedPlotViews(plotArea))
            {
                if ((plotView is IHierarchicalPlotView))
                {
                    var rootPointView = (plotView as IHierarchicalPlotView)._getRootPointView();
                    if (rootPointView != null)
                    {
                        foreach (var pointView in rootPointView._children)
                        {
                            GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPointView>(pointViews, new IPointView[] { pointView });
                        }
                    }
                }
                else
                {
                    GrapeCity.DataVisualization.TypeScript.ArrayExtension.push<IPointView>(pointViews, GrapeCity.DataVisualization.TypeScript.ArrayExtension.toArray<IPointView>(plotView._getPointViews()));
                }
            }
            return pointViews;
        }
        public string name
        {
            get
            {
                return this._name;
            }
            private set
            {
                this._name = value;
            }
        }
        public string type
        {
            get
            {
                return this._type;
            }
            private set
            {
                this._type = value;
            }
        }
        public double priority
        {
            get
            {
                return this._priority;
            }
            private set
            {
                this._priority = value;
            }
        }
        /// <summary>
        /// Answers for exactly three interface names; any other name returns null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (((name == "ILegendDataPointsPolicy") || (name == "IPlugin")) || (name == "ILegendDataPointsPolicyBuilder"))
            {
                return this;
            }
            else
            {
                return null;
            }
        }
    }
}
