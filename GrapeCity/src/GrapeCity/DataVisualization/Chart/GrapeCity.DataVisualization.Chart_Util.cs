/*
 * Provides static helpers for walking trees of ITreeNode items, for combining and comparing
 * IDataSlices, which pair a data source with a list of item indexes, and for building date parsers
 * from plugin builders. The tree walks pass each node and its depth to a callback, with top-level
 * nodes at level 0. _BuildInDateParser is what the date parser collection falls back to, and
 * _Dimension keeps its values in a list that subclasses fill.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {

    public class _TreeNodeUtility {
        /// <summary>
        /// Depth-first pre-order: a node is passed to the callback before any of its children, and
        /// the whole subtree is done before its next sibling.
        /// </summary>
        public static void _traverseDFS<T>(List<T> nodes, _TreeNodeTraverseCallback<T> callback, int level = 0) where T : ITreeNode<T> {
            foreach (T name in nodes) {
                callback(name, level);
                _traverseDFS<T>(name.children, callback, level + 1);
            }
        }

        public static void _traverseBFS<T>(List<T> nodes, _TreeNodeTraverseCallback<T> callback) where T : ITreeNode<T> {
            List<T> queue = new List<T>();
            foreach (T name in nodes) {
                ArrayExtension.push(queue, new T[] { name });
            }
            // Each pass of the loop visits one level: traverseLength fixes how many nodes belong
            // to the current level, so children added during the pass are visited in the next pass
            // with level + 1.
            int level = 0;
            while (queue.Count > 0) {
                int traverseLength = queue.Count;
                for (int index = 0; index < traverseLength; index++) {
                    T node = ArrayExtension.shift(queue);
                    callback(node, level);
                    foreach (T child in node.children) {
                        ArrayExtension.push(queue, new T[] { child });
                    }
                }
                level++;
            }
        }

        /// <summary>
        /// Builds a parallel structure: the callback gets the parent value and a group, and its
        /// result becomes the parent passed to that group's children.
        /// </summary>
        public static void _traverseGrouping<N, T>(List<T> groups, N node, int level, _TreeNodeGroupingTraverseCallback<N, T> callback) where T : ITreeNode<T> {
            foreach (T name in groups) {
                N groupNode = callback(node, name, level);
                _traverseGrouping<N, T>(name.children, groupNode, level + 1, callback);
            }
        }

        /// <summary>
        /// Pre-order search that stops at the first match, so a parent wins over its own children;
        /// returns default(T) when nothing matches.
        /// </summary>
        public static T _find<T>(List<T> nodes, _TreeNodePredicateCallback<T> callback, int level = 0) where T : ITreeNode<T> {
            foreach (T name in nodes) {
                if (callback(name, level)) {
                    return name;
                }
                T found = _find<T>(name.children, callback, level + 1);
                if (found != null) {
                    return found;
                }
            }
            return default(T);
        }
    }

    public class _DataSlicesUtility {
        public static IDataSlices _intersection(IDataSlices dataSlicesA, IDataSlices dataSlicesB) {
            IDataSlices _dataSlicesB = dataSlicesB;
            // Slices over different data sources cannot be intersected, so the result is null
            // rather than an empty slice.
            if (!dataSlicesA._dataSource.equalsWith(_dataSlicesB._dataSource)) {
                return null;
            }
            // Keeps A's order and any duplicates in A; for example A [1,3,5] and B [5,1] give
            // [1,5].
            List<int> indexes = ArrayExtension.filter(dataSlicesA._indexes, index => ArrayExtension.indexOf(_dataSlicesB._indexes, index) != -1);
            return new _DataSlices(dataSlicesA._dataSource, indexes);
        }

        public static IDataSlices _merge(List<IDataSlices> dataSlices) {
            List<int> indexes = new List<int>();
            IDataSource dataSource = null;
            foreach (IDataSlices _dataSlices in dataSlices) {
                // The first slice sets the data source, and later slices whose source differs are
                // skipped.
                if (dataSource != null && !_dataSlices._dataSource.equalsWith(dataSource)) {
                    continue;
                }
                dataSource = _dataSlices._dataSource;
                // Indexes are appended as they come without removing duplicates, so [0,1] and
                // [1,2] merge to [0,1,1,2].
                ArrayExtension.push(indexes, ArrayExtension.toArray(_dataSlices._indexes));
            }
            // Only an empty input list leaves the source unset, giving null.
            if (dataSource == null) {
                return null;
            }
            return new _DataSlices(dataSource, indexes);
        }

        public static bool _includes(IDataSlices dataSlicesSource, IDataSlices dataSlicesTarget) {
            IDataSlices _dataSlicesSource = dataSlicesSource;
            // True when every target index also appears in the source; an empty target gives true,
            // and the data sources are not compared.
            return ArrayExtension.filter(dataSlicesTarget._indexes, index => ArrayExtension.indexOf(_dataSlicesSource._indexes, index) == -1).Count == 0;
        }
    }

    public class _BuildInDateParserBuilderCollection : _BuildInObjectCollection<IDateParserBuilder> {
        private static _BuildInDateParserBuilderCollection _defaultBuilders;
        public const string _pluginType = "DateParser";

        /// <summary>
        /// Synchronized so concurrent first calls share one lazily created collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInDateParserBuilderCollection _defaultBuildInDateParserBuilders() {
            if (_defaultBuilders == null) {
                _defaultBuilders = new _BuildInDateParserBuilderCollection(new List<IDateParserBuilder>(), _pluginType);
            }
            return _defaultBuilders;
        }

        public _BuildInDateParserBuilderCollection(List<IDateParserBuilder> objects, string type) : base(objects, type) {
        }

        /// <summary>
        /// Plugins that are not date parser builders map to null.
        /// </summary>
        protected override IDateParserBuilder _convert(IPlugin plugin) {
            if (plugin is IDateParserBuilder) {
                return plugin as IDateParserBuilder;
            }
            else {
                return null;
            }
        }

        /// <summary>
        /// Asks builders in the order _objects returns them and uses the first non-null parser; if
        /// none builds one, the built-in parser is used.
        /// </summary>
        public IDateParser _dateParser(string type, List<IConfigPluginOption> options, PluginCollection pluginCollection = null) {
            foreach (var item in _objects(options, pluginCollection)) {
                IDateParser parser = item.item.buildDateParser(type);
                if (parser != null) {
                    return parser;
                }
            }
            return new _BuildInDateParser();
        }
    }

    public class _BuildInDateParser : IDateParser {
        public Date parse(string value, string format) {
            return _Globalize._parseDate(value, format);
        }
    }

    public abstract class _Dimension : IDimension {
        protected readonly List<IDimensionValue> _values;

        public _Dimension() {
            this._values = new List<IDimensionValue>();
        }

        public virtual IDimensionValue[] _dimensionValues() {
            return ArrayExtension.toArray(this._values);
        }
    }
}
