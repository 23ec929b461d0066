/*
 * Keeps a single shared collection of calculation-engine builder plugins under the
 * "CalculationEngine" type and picks the engine for a requested type. _calculationEngine asks each
 * builder that the base _objects method yields, in order, and the first builder to return a
 * non-null engine wins, so the yield order sets precedence between builders.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInCalculationEngineBuilderCollection : _BuildInObjectCollection<ICalculationEngineBuilder>
    {
        #region buildins
        #region  singleton
        private static _BuildInCalculationEngineBuilderCollection _instance;
        #endregion

        public const string _pluginType = "CalculationEngine";

        /// <summary>
        /// Same lock-on-type lazy creation as the other collections, so every caller shares one
        /// instance; the list handed to the constructor starts empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInCalculationEngineBuilderCollection _defaultBuildInCalculationEngineBuilders()
        {
            if (_instance == null)
            {
                _instance = new _BuildInCalculationEngineBuilderCollection(new List<ICalculationEngineBuilder>(), _pluginType);
            }

            return _instance;
        }

        public _BuildInCalculationEngineBuilderCollection(List<ICalculationEngineBuilder> objects, string type)
            :
            base(objects, type)
        { }
        #endregion

        #region  override
        /// <summary>
        /// A plugin of another kind comes back as null.
        /// </summary>
        protected override ICalculationEngineBuilder _convert(IPlugin plugin)
        {
            if (plugin is ICalculationEngineBuilder)
            {
                return plugin as ICalculationEngineBuilder;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region engine
        /// <summary>
        /// The result is null when nothing is yielded or every builder declines. For example, if
        /// builders A, B and C are yielded in that order and A returns null for the type but B
        /// returns an engine, B's engine is returned and C is never asked.
        /// </summary>
        public ICalculationEngine _calculationEngine(string type, ICalculationEngineProxy engineProxy, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection = null)
        {
            ICalculationEngine engine = null;
            foreach (_BuildInObjectInfo<ICalculationEngineBuilder> i in _objects(pluginOptions, pluginCollection))
            {
                engine = i.item.buildCalculationEngine(type, engineProxy);
                if (engine == null)
                {
                    continue;
                }
                else
                {
                    return engine;
                }
            }
            return null;
        }
        #endregion
    }
}
