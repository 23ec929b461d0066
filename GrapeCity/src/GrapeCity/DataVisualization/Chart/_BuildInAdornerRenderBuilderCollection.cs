/*
 * Registry of adorner-render builder plugins for the "AdornerRender" plugin type. `_adornerRender`
 * asks the configured builders in order for a renderer. It falls back to the built-in dot renderer
 * when none supplies one. A single shared default instance, starting with no builders, is created
 * lazily.
 */
#pragma warning disable 1591
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInAdornerRenderBuilderCollection : _BuildInObjectCollection<IAdornerRenderBuilder>
    {
        public const string _pluginType = "AdornerRender";
        /// <summary>
        /// Holds the shared default collection returned by `_defaultBuildInAdornerRenderBuilders`.
        /// </summary>
        private static _BuildInAdornerRenderBuilderCollection _elementModelType;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInAdornerRenderBuilderCollection _defaultBuildInAdornerRenderBuilders()
        {
            if (_BuildInAdornerRenderBuilderCollection._elementModelType == null)
            {
                _BuildInAdornerRenderBuilderCollection._elementModelType = new _BuildInAdornerRenderBuilderCollection(new List<IAdornerRenderBuilder>(), _BuildInAdornerRenderBuilderCollection._pluginType);
            }
            return _BuildInAdornerRenderBuilderCollection._elementModelType;
        }

        public _BuildInAdornerRenderBuilderCollection(
            List<IAdornerRenderBuilder> objects,
            string type)
            : base(objects, type)
        {
        }

        /// <summary>
        /// Plugins that do not implement the builder interface yield null.
        /// </summary>
        protected override IAdornerRenderBuilder _convert(IPlugin plugin)
        {
            if (plugin is IAdornerRenderBuilder)
            {
                return plugin as IAdornerRenderBuilder;
            }
            return null;
        }

        /// <summary>
        /// The check at the top of the loop stops at the first builder that returns a renderer. For
        /// example, if builder A returns null and B returns a renderer, B's renderer is used and C
        /// is never asked. If every builder returns null, or there are none, the built-in renderer
        /// is returned, so the result is never null.
        /// </summary>
        public IAdornerRender _adornerRender(string type, List<Options.IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            IAdornerRender result = null;
            foreach (var item in this._objects(options, pluginCollection))
            {
                if (result != null)
                {
                    break;
                }
                result = item.item.buildAdornerRender(type);
            }
            if (result == null)
            {
                return _BuildInAdornerRender._buildInAdornerRender;
            }
            return result;
        }
    }
}
#pragma warning restore 1591
