/*
 * Holds the built-in view-layout builders and picks one for a given view model. Plugins become
 * builders by a type test, and _viewLayout asks the builders from _objects in turn.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInViewLayoutBuilderCollection
        : _BuildInObjectCollection<IViewLayoutBuilder>
    {
        public const string _pluginType = "ViewLayout";

        public _BuildInViewLayoutBuilderCollection(
            List<IViewLayoutBuilder> objects,
            string type
        ) : base(objects, type) { }

        protected override IViewLayoutBuilder _convert(IPlugin plugin)
        {
            // Any plugin that is not an IViewLayoutBuilder maps to null.
            if (plugin is IViewLayoutBuilder) return (plugin as IViewLayoutBuilder);
            return null;
        }

        public IQueryInterface _viewLayout(
            IViewModel owner,
            List<IConfigPluginOption> options,
            PluginCollection pluginCollection = null
        )
        {
            IQueryInterface ret = null;
            foreach (var item in _objects(options, pluginCollection))
            {
                // The first builder that returns a non-null layout wins, so the order of _objects
                // sets precedence. Null comes back when every builder declines or none are listed.
                ret = item.item.buildViewLayout(owner);
                if (ret != null)
                {
                    return ret;
                }
            }
            return null;
        }
    }
}
