/*
 * Keeps one shared collection of coordinate-system layout policy builders under the
 * "CoordinateSystemLayout" plugin type, and asks those builders for a layout policy for a view.
 * The base collection supplies builder and option pairs through _objects, and _convert casts each
 * plugin to the builder interface, yielding null if it does not implement it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection : _BuildInObjectCollection<ICoordinateSystemViewLayoutPolicyBuilder>
    {
        static _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection _instance = null;

        public const string _pluginType = "CoordinateSystemLayout";

        /// <summary>
        /// Synchronized serializes calls to this static method, so two threads asking at once
        /// cannot both create an instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection _defaultBuildInCoordinateSystemLayoutBuilderCollection()
        {
            if (_instance == null)
            {
                _instance = new _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection(new List<ICoordinateSystemViewLayoutPolicyBuilder>(), _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection._pluginType);
            }
            return _instance;
        }

        public _BuildInCoordinateSystemViewLayoutPolicyBuilderCollection(List<ICoordinateSystemViewLayoutPolicyBuilder> objects, string type) : base(objects, type)
        {
        }

        protected override ICoordinateSystemViewLayoutPolicyBuilder _convert(IPlugin plugin)
        {
            if (plugin is ICoordinateSystemViewLayoutPolicyBuilder)
            {
                return plugin as ICoordinateSystemViewLayoutPolicyBuilder;
            }
            else
            {
                return null;
            }
        }

        public ICoordinateSystemViewLayoutPolicy _coordinateSystemLayoutPolicy(ICoordinateSystemView view, List<Options.IConfigPluginOption> options, PluginCollection pluginCollection = null)
        {
            ICoordinateSystemViewLayoutPolicy p = null;
            // Builders are tried in the order _objects yields them; the first non-null policy
            // wins, and null comes back when none answers or the sequence is empty.
            foreach (var obj in _objects(options, pluginCollection))
            {
                p = obj.item._buildCoordinateSystemViewLayoutPolicy(view, obj.option);
                if (p != null)
                {
                    break;
                }
            }
            return p;
        }
    }
}
