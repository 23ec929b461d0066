/*
 * Wraps a visualization option into a view that can be laid out, rendered and hit-tested against a
 * render engine. The constructor turns each data entry's values into property dictionaries and
 * builds a schema for each source. It then applies the option's transforms and builds a definition
 * whose view is kept. Data loading and data layout happen lazily, once, on the first Layout call
 * or Model read. Layout and Render each open and close the same cached render object, and Paint
 * runs them in that order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.Json;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The FlexDV renderer.
    /// </summary>
    [ToolboxItem(false)]
    public class FlexDV : Component
    {
        #region Fields

        private readonly IDvOption _dvOption;

        private PluginCollection _pluginCollection;

        private IDataSourceDictionary _dataSources;

        private IDvView _view;

        private Size _size;

        private IRenderEngine _renderEngine;

        private IRender _render;

        private bool? _layouted;

        /// <summary>
        /// Runs Registry.Register once, before the first instance is created or any static member
        /// is used.
        /// </summary>
        static FlexDV()
        {
            Registry.Register();
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FlexDV"/> class.
        /// </summary>
        /// <param name="option"></param>
        /// <param name="size"></param>
        /// <param name="renderEngine"></param>
        /// <param name="pluginCollection"></param>
        /// <param name="imageInfoBuilder"></param>
        public FlexDV(IDvOption option, Size size, IRenderEngine renderEngine,
            PluginCollection? pluginCollection = null,
            IImageInfoBuilder? imageInfoBuilder = null)
        {
            _dvOption = option;

            _size = size;

            _renderEngine = renderEngine;

            _pluginCollection = pluginCollection;

            // Data sources are built before the definition because the definition receives them.
            _dataSources = this.BuildDataSources(_dvOption, pluginCollection);

            var chart = this.BuildDefinition(option, _dataSources, imageInfoBuilder, new List<IConfigPluginOption>(), _pluginCollection);

            _view = chart._createView();
        }

        private IDvDefinition BuildDefinition(IDvOption option, IDataSourceDictionary dataSources, IImageInfoBuilder? imageInfoBuilder, List<IConfigPluginOption> pluginOptions, PluginCollection? pluginCollection)
        {
            // Asks the built-in definition builders first; a null answer falls back to a default
            // definition whose view factory creates a _FlexDvView.
            IDvDefinition? r = _BuildInDvDefinitionBuilderCollection._buildInDvDefinitionBuilders()._dvDefinition(option, dataSources, imageInfoBuilder, pluginOptions, pluginCollection);

            return r ?? new _DefaultDvDefinition(option, dataSources, pluginCollection, imageInfoBuilder, (definition) => new _FlexDvView(definition, null, null));
        }

        #region Properties

        /// <summary>
        /// Gets the model data.
        /// </summary>
        public IDvModel? Model
        {
            get
            {
                // Reading Model triggers the one-time data load and layout, so it yields data even
                // if Layout was never called; it is null when the view is not an IDvModel or has
                // been disposed.
                this.EnsureDataLayouted();

                return this._view is IDvModel result ? result : null;
            }
        }

        /// <summary>
        /// Gets the render engine.
        /// </summary>
        public IRenderEngine RenderEngine => this._renderEngine;

        #endregion
        #region Methods

        /// <summary>
        /// Paints the data for the current view.
        /// </summary>
        public void Paint()
        {
            // Render does not load or lay out data itself, so Layout runs first.
            this.Layout();

            this.Render();
        }

        /// <summary>
        /// Do the layout of the current view.
        /// </summary>
        public void Layout()
        {
            // Data layout is done before the engine check, so it still happens when no render
            // engine was given.
            this.EnsureDataLayouted();

            if (this._renderEngine == null)
            {
                return;
            }

            var render = this.EnsureRender()!;

            render.beginRender();

            render.setViewportSize(this._size!.width, this._size.height);

            if (this._view != null)
            {
                // The view is laid out over the whole viewport starting at the origin, e.g. a size
                // of 400 by 300 gives the rectangle (0, 0, 400, 300).
                this._view._layout(render, new Rect(0, 0, this._size.width, this._size.height), new _RenderContext());
            }

            render.endRender();
        }

        /// <summary>
        /// Renders the view to rendering engine.
        /// </summary>
        public void Render()
        {
            if (this._renderEngine == null)
            {
                return;
            }

            var render = this.EnsureRender()!;

            render.beginRender();

            render.setViewportSize(this._size.width, this._size.height);

            if (this._view != null)
            {
                this._view._render(render, new _RenderContext());
            }

            render.endRender();
        }

        /// <summary>
        /// Performs a hit test on the current view content.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="prediction"></param>
        /// <returns></returns>
        public HitTestResult? HitTest(Point point, IPrediction<HitTestResult>? prediction = null)
        {
            if (this._view != null)
            {
                return this._view._hitTest(point, 0, prediction);
            }
            return null;
        }

        /// <summary>
        /// Disposes all resources( The data source, the render engine, etc.) associated this flex dv instance.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (this._view != null)
                {
                    this._view.dispose();
                }
                // Clearing the field makes HitTest and Model return null afterwards.
                this._view = null;
            }
        }

        #endregion

        #region Private Methods

        private IDataSourceDictionary? BuildDataSources(IDvOption? dvOption, PluginCollection pluginCollection)
        {
            // With no option, an empty dictionary is returned and no transforms run.
            _DataSourceDictionary result = new _DataSourceDictionary();

            if (dvOption == null)
            {
                return result;
            }

            _DataSchemaBuilder builder = new _DataSchemaBuilder();

            foreach (var d in dvOption.data)
            {
                // Each source gets its own converted row list, which is used both by the schema
                // builder and by the _DataSource.
                List<object> n = this.ConvertTo(d.values);

                var schema = builder._buildDataSchema(n, d, pluginCollection);

                var source = new _DataSource(n, null, schema);

                result._add(source);
            }

            var transforms = dvOption.transform;

            // Transforms are applied once to the full dictionary after every declared source has
            // been added.
            _BuildInDataSourceTransformCollection._defaultBuildInDataSourceTransforms()._transformDataSources(result, transforms, new List<IConfigPluginOption>(), null);

            return result;
        }

        private List<object> ConvertTo(List<object> b)
        {
            Dictionary<string, object?>? g;

            List<object> r = new List<object>();

            foreach (object m in b)
            {
                g = new Dictionary<string, object?>();

                // Each item becomes a dictionary keyed by its property names, read through
                // _NativeExtension, so rows of any object type get a common shape.
                foreach (string l in _NativeExtension.properties(m, true))
                {
                    g[l] = _NativeExtension.getPropertyValue(m, l);
                }
                r.push(g);
            }

            return r;
        }
        private void EnsureDataLayouted()
        {
            // _layouted stays null while there is no view, so the load is retried on the next
            // call; once it is true, later calls do nothing.
            switch (_layouted)
            {
                case null:
                    if (this._view != null)
                    {
                        this._view._loadDataSources(this._dataSources);
                        this._view._layoutData();
                        this._layouted = true;
                    }
                    break;
                case true:
                    break;
            }
        }

        private IRender EnsureRender()
        {
            if (this._render == null)
            {
                // Created on first use and reused by Layout and Render, with the plugin settings
                // from the view's definition and the given plugin collection.
                this._render = new _Render(this._renderEngine, null, this._view._getDefinition()._dvConfigOption.plugins, _pluginCollection);
            }
            return this._render;
        }

        #endregion
    }
}
