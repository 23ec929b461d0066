using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
#if WINDOWS_FORM || WEB_FORM
    public abstract class _BuildInObjectCollection<T> where T : IQueryInterface
    {
        private readonly List<T> _buildInObjects;
        private readonly string _type;

        public _BuildInObjectCollection(List<T> objects, string type)
        {
            _buildInObjects = objects;
            _type = type;
        }

        protected List<_BuildInObjectInfo<T>> _objects(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            return _buildInObjectsManager_buildInObjects(_buildInObjects, pluginCollection, pluginOptions, _type);
        }

        private List<_BuildInObjectInfo<T>> _buildInObjectsManager_buildInObjects(List<T> objects, PluginCollection pluginCollection, List<IConfigPluginOption> pluginOptions, string type)
        {
            objects = objects.slice();

            List<IConfigPluginOption> nonNonePluginOptions = new List<IConfigPluginOption>();

            if (pluginOptions != null)
            {
                nonNonePluginOptions = pluginOptions.filter((p) => p.type == type);
            }

            List<string> pluginNames = nonNonePluginOptions.map((o) => o.name);

            foreach (var item in _buildInObjects_buildInObjects(pluginCollection, type, pluginNames))
            {
                if (objects.indexOf(item) < 0)
                {
                    objects.push(item);
                }
            }

            foreach (var item in _buildInObjects_buildInObjects(PluginCollection.defaultPluginCollection, type, pluginNames))
            {
                if (objects.indexOf(item) < 0)
                {
                    objects.push(item);
                }
            }

            var resultObjects = new List<_BuildInObjectInfo<T>>();

            for (var index = 0; index < objects.Count; index++)
            {
                var p = objects.get(index);

                if (p is IPlugin)
                {
                    var plugin = p as IPlugin;
                    var priority = plugin.priority;
                    var added = false;

                    if (nonNonePluginOptions.Count > 0)
                    {
                        for (var k = 0; k < nonNonePluginOptions.Count; k++)
                        {
                            var pluginOption = nonNonePluginOptions.get(k).name;
                            if (pluginOption == plugin.PluginName)
                            {
                                resultObjects.push(new _BuildInObjectInfo<T>(p, index, priority, k,
                                    nonNonePluginOptions.get(k)));
                                added = true;
                                break;
                            }
                        }
                    }

                    if (!added)
                    {
                        resultObjects.push(new _BuildInObjectInfo<T>(p, index, priority, -1, null));
                    }
                }
                else
                {
                    resultObjects.push(new _BuildInObjectInfo<T>(p, index, -1, -1, null));
                }
            }

            resultObjects.sort((a, b) =>
            {
                if (a.optionIndex != b.optionIndex)
                    return a.optionIndex - b.optionIndex;

                if (a.priority != b.priority)
                    return b.priority - a.priority;

                return a.index - b.index;
            }
                );

            return resultObjects;
        }

        private List<T> _buildInObjects_buildInObjects(PluginCollection buildInPluginCollection, string type, List<string> pluginNames)
        {
            List<T> objects = new List<T>();

            if (buildInPluginCollection != null)
            {
                foreach (var value in buildInPluginCollection._pluginModelsFromType(type))
                {
                    if (value._withoutOption || pluginNames.indexOf(value._plugin.PluginName) >= 0)
                    {
                        T obj = _convert(value._plugin);

                        if (obj != null)
                        {
                            objects.push(obj);
                        }
                    }
                }
            }

            return objects;
        }


        /// Converts the given plugin..
        /// 
        /// 
        /// 
        ///      The plugin.
        /// 
        /// 
        /// 
        ///      The.
        /// 
        protected abstract T _convert(IPlugin plugin);


    }
#endif
}
