/*
 * Builds Sankey plot data in two variants, radial and XY, which differ only in which flow
 * endpoints they accept. The shared builder first confirms the definition is a Sankey definition,
 * lets the subclass create the matching data model, and then calls _initialize so the returned
 * model already holds its flows. Each variant has one static builder instance that can be reused.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _SankeyPlotDataModelBuilder : IPlotDataBuilder
    {
        protected abstract IPlotDataModel _createData(IPlotDefinition plotDefinition, IDataSlices dataSlices);

        public IPlotDataModel _buildPlotData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            // Any non-Sankey definition gets null rather than a model.
            if (plotDefinition is ISankeyPlotDefinition)
            {
                var vPlot = _createData(plotDefinition, dataSlices);
                // The flows are populated here, before the model is handed out.
                vPlot._initialize();
                return vPlot;
            }
            return null;
        }
    }

    public class _SankeyRadialPlotDataModel : _SankeyPlotDataModel
    {
        public _SankeyRadialPlotDataModel(IDataSlices dataSource,
            IPlotDefinition definition) : base(dataSource, definition)
        {
        }

        /// <summary>
        /// Both endpoints must be present and must not be NaN.
        /// </summary>
        protected override bool _checkNodes(Options.DataValueType source, Options.DataValueType target)
        {
            if (source == null) return false;
            if (target == null) return false;
            if (_DataValueTypeUtility._isNaN(source)) return false;
            if (_DataValueTypeUtility._isNaN(target)) return false;
            return true;
        }
    }

    public class _SankeyRadialPlotDataModelBuilder : _SankeyPlotDataModelBuilder
    {
        public static readonly _SankeyRadialPlotDataModelBuilder _defaultBuilder = new _SankeyRadialPlotDataModelBuilder();

        protected override IPlotDataModel _createData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            return new _SankeyRadialPlotDataModel(dataSlices, plotDefinition);
        }
    }

    public class _SankeyXyPlotDataModel : _SankeyPlotDataModel
    {
        public _SankeyXyPlotDataModel(IDataSlices dataSource,
                    IPlotDefinition definition) : base(dataSource, definition)
        {
        }

        /// <summary>
        /// Only the source is checked; a null or NaN target still passes, unlike in the radial
        /// variant.
        /// </summary>
        protected override bool _checkNodes(Options.DataValueType source, Options.DataValueType target)
        {
            if (source == null) return false;
            if (_DataValueTypeUtility._isNaN(source)) return false;
            return true;
        }
    }

    public class _SankeyXyPlotDataModelBuilder : _SankeyPlotDataModelBuilder
    {
        public static readonly _SankeyXyPlotDataModelBuilder _defaultBuilder =
            new _SankeyXyPlotDataModelBuilder();

        protected override IPlotDataModel _createData(IPlotDefinition plotDefinition, IDataSlices dataSlices)
        {
            return new _SankeyXyPlotDataModel(dataSlices, plotDefinition);
        }
    }
}
