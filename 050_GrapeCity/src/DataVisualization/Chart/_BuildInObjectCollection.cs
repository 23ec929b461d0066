/*
 * Builds an ordered list of built-in objects of one type. It starts from a copy of the base
 * objects, appends plugin-derived objects from a supplied collection and then from the default
 * collection, and pairs each object with its priority and its matching option. _objects is the
 * entry point, _getList merges and orders the objects, and _getNewOptions picks plugins and
 * converts them through the subclass's _convert. Only plugins flagged _withoutOption or named by
 * an option of the same type are pulled in.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BuildInObjectCollection<T> where T : IQueryInterface
    {
        private readonly List<T> _baseObjects;
        private readonly string _type;
        /// <summary>
        /// Subclasses turn a plugin into a T; returning null makes _getNewOptions skip that plugin.
        /// </summary>
        protected abstract T _convert(IPlugin plugin);
        public _BuildInObjectCollection(List<T> objects, string type)
        {
            _baseObjects = objects;
            this._type = type;
        }
        protected List<_BuildInObjectInfo<T>> _objects(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            return this._getList(_baseObjects, pluginCollection, pluginOptions, this._type);
        }
        private List<_BuildInObjectInfo<T>> _getList(List<T> baseObjs, PluginCollection otherPluginCollection, List<IConfigPluginOption> newPluginOptions, string type)
        {
            // Copying the base list keeps the pushes below from changing _baseObjects between
            // calls.
            List<T> objects = baseObjs.slice<T>();
            List<IConfigPluginOption> newOptions = new List<IConfigPluginOption>();
            if (newPluginOptions != null)
            {
                // Options of other types are ignored, and a null options list behaves like an
                // empty one.
                newOptions = newPluginOptions.filter(o => o.type == type);
            }
            List<string> otherPlugins = newOptions.map(a => a.name);
            foreach (T obj in this._getNewOptions(otherPluginCollection, type, otherPlugins))
            {
                // Duplicates are found with indexOf, so an object already present, from the base
                // list or the earlier collection, keeps its first position.
                if (objects.indexOf(obj) < 0)
                {
                    objects.push(obj);
                }
            }
            foreach (T obj in this._getNewOptions(PluginCollection.defaultPluginCollection, type, otherPlugins))
            {
                if (objects.indexOf(obj) < 0)
                {
                    objects.push(obj);
                }
            }
            var descTypes = new List<_BuildInObjectInfo<T>>();
            for (var i = 0;
                 i < objects.Count;
                 i++)
            {
                var baseObject = objects.get(i);
                if (baseObject is IPlugin)
                {
                    var plugin = baseObject as IPlugin;
                    var priority = plugin.priority;
                    var found = false;
                    for (var j = 0;
                         j < newOptions.Count;
                         j++)
                    {
                        // Only the first option with a matching name is used, and its index j
                        // becomes optionIndex.
                        if (newOptions.get(j).name == plugin.PluginName)
                        {
                            descTypes.Add(new _BuildInObjectInfo<T>(baseObject, i, priority, j, newOptions.get(j)));
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        continue;
                    }
                    descTypes.Add(new _BuildInObjectInfo<T>(baseObject, i, priority, -1, null));
                    continue;
                }
                // Objects that are not plugins get priority -1 and optionIndex -1.
                descTypes.Add(new _BuildInObjectInfo<T>(baseObject, i, -1, -1, null));
            }
            // Higher priority sorts first. On equal priority, a lower optionIndex wins, so
            // unmatched objects (-1) come before matched ones; after that, the original position
            // decides. For example, two priority-5 plugins matched to options 1 and 0 sort as
            // option 0, then option 1.
            descTypes.sort((a, b) =>
                           {
                               if (a.priority == b.priority) 
                               {
                                   if (a.optionIndex == b.optionIndex) 
                                   { 
                                       return a.index - b.index; 
                                   } 
                                   return a.optionIndex - b.optionIndex; 
                               } 
                               return b.priority - a.priority; 
                           });
            return descTypes;
        }
        private List<T> _getNewOptions(PluginCollection pluginCollection, string type, List<string> withoutPlugins)
        {
            List<T> tsobjs = new List<T>();
            // A null collection, such as the default other collection in _objects, adds nothing.
            if (pluginCollection == null)
            {
                return (tsobjs);
            }

            foreach(IPluginModel pluginModel in pluginCollection._pluginModelsFromType(type))
            {
                if (pluginModel._withoutOption || withoutPlugins.indexOf(pluginModel._plugin.PluginName) >= 0)
                {
                    T tsobj = _convert(pluginModel._plugin);
                    if (tsobj != null)
                    {
                        tsobjs.push(tsobj);
                    }
                }
            }
            return (tsobjs);
        }
    }
}
