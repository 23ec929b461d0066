/*
 * Holds the state shared by coordinate system definitions. The constructor copies the plugin
 * collection, config option and plot area option from the given layout definition, keeps the type,
 * alignments and view builder it is passed, and starts with empty plot and axis definition lists.
 * Data schema lookups are forwarded to that same layout definition. The layout definition must not
 * be null, because the constructor reads its members.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseCoordinateSystemDefinition : ICoordinateSystemDefinition
    {
        /// <summary>
        /// Kept only so that _findDataSchema can forward lookups to it.
        /// </summary>
        private readonly IPlotListLayoutDefinition _layoutDefinition;

        public _BaseCoordinateSystemDefinition(
            IPlotListLayoutDefinition layoutDefinition,
            string type,
            HAlign? hAlign,
            VAlign? vAlign,
            ICoordinateSystemViewBuilder coordinateSystemViewBuilder
            )
        {
            this._layoutDefinition = layoutDefinition;
            this._type = type;
            this._hAlign = hAlign;
            this._vAlign = vAlign;
            // These are references read once, here; if the layout definition's properties are
            // later set to other objects, this definition keeps the earlier ones.
            this._pluginCollection = layoutDefinition._pluginCollection;
            this._dvConfigOption = layoutDefinition._dvConfigOption;
            this._plotAreaOption = layoutDefinition._plotAreaOption;
            // Both lists start empty. Their setters are private, so each list object stays the
            // same for the definition's lifetime, while its contents can still change through the
            // getter.
            this._plotDefinitions = new List<IPlotDefinition>();
            this._axisDefinitions = new List<IAxisDefinition>();
            this._viewBuilder = coordinateSystemViewBuilder;
        }
        #region ICoordinateSystemDefinition
        public string _type { get; private set; }
        public HAlign? _hAlign { get; private set; }
        public VAlign? _vAlign { get; private set; }
        public IConfigOption _dvConfigOption { get; private set; }
        public IPlotAreaOption _plotAreaOption { get; private set; }
        public PluginCollection _pluginCollection { get; private set; }
        public List<IPlotDefinition> _plotDefinitions { get; private set; }
        public ICoordinateSystemViewBuilder _viewBuilder { get; private set; }
        #endregion
        #region ICoordinateSystemDefinitionViewSettings
        /// <summary>
        /// The result, including what an unknown name yields, is whatever the layout definition's
        /// own lookup returns.
        /// </summary>
        public IDataSchema _findDataSchema(string name)
        {
            return this._layoutDefinition._findDataSchema(name);
        }
        #endregion
        #region IAxisDefinitionCollection
        public List<IAxisDefinition> _axisDefinitions { get; private set; }
        #endregion
    }
}
