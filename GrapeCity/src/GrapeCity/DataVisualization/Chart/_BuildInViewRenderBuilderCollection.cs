/*
 * Supplies view renderers for chart views. A lazily created, process-wide collection holds the
 * built-in bar cartesian point renderer, and _viewRender asks each configured builder in turn
 * until one returns a renderer.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInViewRenderBuilderCollection : _BuildInObjectCollection<IViewRenderBuilder>
    {
        private static _BuildInViewRenderBuilderCollection defaultBuilders = null;

        public const string _pluginType = "ViewRender";

        public _BuildInViewRenderBuilderCollection(List<IViewRenderBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// Synchronized so that concurrent first calls create one shared instance. Later calls
        /// return that same instance, which is seeded only with
        /// _DefaultBarCartesianPointViewRender.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInViewRenderBuilderCollection _defaultBuildInViewRenderBuilders()
        {
            // init default
            if (_BuildInViewRenderBuilderCollection.defaultBuilders == null)
            {
                _BuildInViewRenderBuilderCollection.defaultBuilders = new _BuildInViewRenderBuilderCollection(new List<IViewRenderBuilder>() { new _DefaultBarCartesianPointViewRender() }, _pluginType);
            }

            return _BuildInViewRenderBuilderCollection.defaultBuilders;
        }

        protected override IViewRenderBuilder _convert(IPlugin plugin)
        {
            // Plugins that are not view render builders become null here.
            return plugin as IViewRenderBuilder;
        }



        public IViewRender _viewRender(string type, IView owner, List<IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            IViewRender result = null;

            // The first builder that returns a non-null renderer wins. If none does, or no pairs
            // come back, null is returned.
            foreach (var i in this._objects(options, pluginCollection))
            {
                result = i.item._buildViewRender(type, owner, i.option);
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

    }
}
