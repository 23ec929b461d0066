/*
 * Holds the settings of one legend: plot, legend type, visual type, label, data model builder and
 * an optional format. All are set in the constructor, and only the plot stays publicly settable
 * afterwards. Equality is decided by plot, and interface queries are forwarded to the plot.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _LegendEncodingDefinition : ILegendDefinition
    {
        private IPlotDefinition _plotDefinition_;

        private Options.LegendType _legendType_;

        private string _legendVisualType_;

        private string _label_;

        private ILegendDataModelBuilder _legendDataModelBuilder_;

        public _LegendEncodingDefinition(IPlotDefinition plotDefinition, Options.LegendType legendType, string legendVisualType, string label, ILegendDataModelBuilder legendDataModelBuilder, string format = null)
        {
            _plotDefinition = plotDefinition;
            _legendType = legendType;
            _legendVisualType = legendVisualType;
            _label = label;
            _legendDataModelBuilder = legendDataModelBuilder;
            _format = format;
        }

        public IPlotDefinition _plotDefinition { get => _plotDefinition_; set => _plotDefinition_ = value; }

        public Options.LegendType _legendType { get => _legendType_; private set => _legendType_ = value; }

        public string _legendVisualType { get => _legendVisualType_; private set => _legendVisualType_ = value; }

        public string _label { get => _label_; private set => _label_ = value; }

        /// <summary>
        /// Stays null when the constructor's format argument is left out.
        /// </summary>
        public string _format { get; private set; }

        public ILegendDataModelBuilder _legendDataModelBuilder { get => _legendDataModelBuilder_; private set => _legendDataModelBuilder_ = value; }

        public virtual bool equalsWith(ILegendDefinition definition)
        {
            if (this == definition)
            {
                return true;
            }
            // Two definitions count as equal when they share the same plot and the other one is a
            // _LegendEncodingDefinition, even if their legend type, label or format differ.
            if (_plotDefinition == definition._plotDefinition && definition is _LegendEncodingDefinition)
            {
                return true;
            }
            return false;
        }

        public IQueryInterface queryInterface(string name)
        {
            // Delegates to the plot, so this definition exposes whatever interfaces its plot
            // exposes.
            return _plotDefinition.queryInterface(name);
        }
    }
}
