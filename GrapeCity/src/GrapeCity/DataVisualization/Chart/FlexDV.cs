/*
 * Turns a chart option object into a drawable chart. The constructor converts each data entry's
 * values into property dictionaries and builds a schema and data source for each. It then passes
 * the built-in transforms over them and creates a definition and view from the result. Data is
 * loaded into the view lazily, once, on first Model access or Layout. Paint runs Layout then
 * Render, each wrapping its view call in beginRender/endRender on one shared render. HitTest and
 * Dispose pass straight through to the view.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.DataVisualization.Chart
{
    [ToolboxItem(false)]
    public class FlexDV:Component
    {
        private Options.IDvOption option;
        private PluginCollection pluginCollection;
        private IDataSourceDictionary dataSources;
        private IDvView view;
        private Size size;
        private IRenderEngine renderEngine;
        /// <summary>
        /// Created on first use by GetRender and reused by every later Layout and Render call.
        /// </summary>
        private IRender render;
        /// <summary>
        /// Set only after the view has loaded data sources and laid out data, so EnsureDataLoaded
        /// does that work once per instance.
        /// </summary>
        private bool dataLoaded;

        /// <summary>
        /// Runs Registry.Register once per process, before any FlexDV is constructed or its static
        /// members are used.
        /// </summary>
        static FlexDV()
        {
            Registry.Register();
        }

        public FlexDV(Options.IDvOption option, Size size, IRenderEngine renderEngine, PluginCollection pluginCollection = null, IImageInfoBuilder imageInfoBuilder=null)
        {
            this.option =option;
            this.size = size;
            this.renderEngine = renderEngine;
            this.pluginCollection = pluginCollection;
            // Data sources are built before the definition because the definition receives them;
            // EnsureDataLoaded later loads this same dictionary into the view.
            this.dataSources = this.BuildDataSources(this.option,pluginCollection);
            
            var definition=this.CreateDefinition(option, this.dataSources, imageInfoBuilder, new List<Options.IConfigPluginOption>(), this.pluginCollection);
            this.view = definition._createView();
        }

        private IDvDefinition CreateDefinition(Options.IDvOption option, IDataSourceDictionary dataSources, IImageInfoBuilder imageInfoBuilder, List<Options.IConfigPluginOption> configPlugins, PluginCollection plugins)
        {
            // Built-in definition builders are tried first; a null result means none applied, so
            // the default definition is used, with a factory creating a _FlexDvView.
            IDvDefinition definition=_BuildInDvDefinitionBuilderCollection._buildInDvDefinitionBuilders()._dvDefinition(option, dataSources, imageInfoBuilder, configPlugins, plugins);
            if (definition != null)
            {
                return definition;
            }
            return new _DefaultDvDefinition(option,dataSources,plugins,imageInfoBuilder,(view=>new _FlexDvView(view,null,null)));
        }

        public IDvModel Model
        {
            get
            {
                // Data is loaded before returning, so the model reflects the data. The result is
                // null when there is no view or the view does not implement IDvModel.
                this.EnsureDataLoaded();
                if(this.view==null)
                {
                    return null;
                }
                return this.view as IDvModel;
            }
        }

        public IRenderEngine RenderEngine
        {
            get
            {
                return this.renderEngine;
            }
        }

        public void Paint()
        {
            // Layout comes first because it loads data and lays out the view; Render does neither.
            this.Layout();
            this.Render();
        }

        public void Layout()
        {
            this.EnsureDataLoaded();
            // Without an engine nothing is drawn, but data has already been loaded above.
            if (this.renderEngine == null)
            {
                return;
            }
            var render = this.GetRender();
            render.beginRender();
            render.setViewportSize(this.size.width, this.size.height);

            if (this.view != null)
            {
                // The view is laid out over the whole viewport, from the origin to the configured
                // width and height.
                this.view._layout(render, new Rect(0, 0, this.size.width, this.size.height), new _RenderContext());
            }
            render.endRender();
        }

        public void Render()
        {
            if (this.renderEngine == null)
            {
                return;
            }
            var render = this.GetRender();
            render.beginRender();
            render.setViewportSize(this.size.width, this.size.height);

            if (this.view != null)
            {
                this.view._render(render, new _RenderContext());
            }
            render.endRender();
        }

        public HitTestResult HitTest(Point point, IPrediction<HitTestResult> prediction = null)
        {
            if (this.view != null)
            {
                return this.view._hitTest(point, 0, prediction);
            }
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // After disposal the view is null, so Model and HitTest return null and Layout and
            // Render skip the view calls.
            base.Dispose(disposing);
            if (disposing && this.view != null)
            {
                this.view.dispose();
                this.view = null;
            }
        }

        private IDataSourceDictionary BuildDataSources(Options.IDvOption option, PluginCollection plugins)
        {
            var result = new _DataSourceDictionary();
            var schemaBuilder = new _DataSchemaBuilder();
            // A null option yields an empty dictionary with no transforms applied.
            if (option != null)
            {
                foreach (var data in option.data)
                {
                    // Values are flattened into dictionaries before the schema is built from them.
                    var values = this.ToDictionaries(data.values);
                    var schema = schemaBuilder._buildDataSchema(values, data, plugins);
                    var dataSource = new _DataSource(values, null, schema);

                    result._add(dataSource);
                }
                var transforms = option.transform;
                var configPlugins = new List<Options.IConfigPluginOption>();
                _BuildInDataSourceTransformCollection._defaultBuildInDataSourceTransforms()._transformDataSources(result, transforms, configPlugins, null);
            }
            return result;
        }

        /// <summary>
        /// Maps each item to a dictionary of property name to value, keeping list order; an item
        /// with x=1 and y=2 becomes {"x":1,"y":2}.
        /// </summary>
        private List<object> ToDictionaries(List<object> items)
        {
            var result = new List<object>();
            foreach (var item in items)
            {
                var dictionary = new Dictionary<string, object>();
                foreach (var property in _NativeExtension.properties(item, true))
                {
                    dictionary[property] = _NativeExtension.getPropertyValue(item, property);
                }
                result.push(dictionary);
            }
            return result;
        }

        private void EnsureDataLoaded()
        {
            // With no view the flag stays false, so loading is retried on each call.
            if (this.view != null)
            {
                if (this.dataLoaded)
                {
                    return;
                }
                // Sources are loaded before data layout, which works on the loaded data.
                this.view._loadDataSources(this.dataSources);
                this.view._layoutData();
                this.dataLoaded = true;
            }
        }

        private IRender GetRender()
        {
            if (this.render == null)
            {
                // The render takes its plugins from the view's definition config, so this needs a
                // non-null view.
                this.render = new _Render(this.renderEngine, null, this.view._getDefinition()._dvConfigOption.plugins,
                this.pluginCollection);
            }
            return this.render;
        }
    }
}
