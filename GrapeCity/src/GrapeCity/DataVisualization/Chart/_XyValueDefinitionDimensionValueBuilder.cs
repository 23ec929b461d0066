using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using System.Linq;
using Math = GrapeCity.DataVisualization.TypeScript.Math;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// XY值定义的维度值构建类。<br />
    /// Dimension value builder class for XY value definition.
    /// </summary>
    public class _XyValueDefinitionDimensionValueBuilder : IDimensionValueBuilder, IQueryInterface
    {
        /// <summary>
        /// 构建维度构建器。<br />
        /// Build dimension builder.
        /// </summary>
        /// <param name="valueEncodingDefinition">值编码定义。<br />Value encoding definition.</param>
        public IDimensionValueBuilder _buildDimensionBuilder(IValueEncodingDefinition valueEncodingDefinition)
        {
            // Returns itself only for XY definitions, so the collection lookup can pass over it
            // for other kinds.
            if (valueEncodingDefinition is IXyValueEncodingDefinition)
            {
                return this;
            }
            return null;
        }

        /// <summary>
        /// 构建维度值列表。<br />
        /// Build dimension value list.
        /// </summary>
        /// <param name="dataSlices">数据切片。<br />Data slices.</param>
        /// <param name="valueEncodingDefinition">值编码定义。<br />Value encoding definition.</param>
        public List<IDimensionValue> _buildDimensionValues(IDataSlices dataSlices, IValueEncodingDefinition valueEncodingDefinition)
        {
            if (!(valueEncodingDefinition is IXyValueEncodingDefinition))
            {
                return null;
            }
            var def = valueEncodingDefinition as IXyValueEncodingDefinition;
            var dimensionValues = new List<IDimensionValue>();
            // Filters out slices whose key for the data field is excluded by the null filter
            // before aggregating, so nulls do not reach the aggregate.
            var f = new _DataSlicesKeysFilter(def._getExcludeNullsFilter(), new List<string> { def._getDataFieldDefinition()._dataField._name });
            dataSlices = f._filter(dataSlices);
            // When no slices remain, an empty list is returned instead of null; null is returned
            // only for a non-XY definition.
            if (!(dataSlices._length <= 0))
            {
                // All remaining slices collapse into one aggregated value, so the list holds at
                // most one dimension value.
                var dimVal = new _DimensionValue(_DataSlicesAggregate._defaultAggregate._aggregate(dataSlices, def._getDataFieldDefinition()._dataField, def._getAggregate()));
                dimensionValues.push(dimVal);
            }

            return dimensionValues;
        }

        /// <summary>
        /// 方法用于查询接口功能。<br />
        /// method for query interface functionality.
        /// </summary>
        /// <param name="name">接口名称。<br />Interface name.</param>
        public IQueryInterface? queryInterface(string name)
        {
            // This builder exposes no extra interfaces.
            return null;
        }
    }


    /// <summary>
    /// 内置维度值构建器集合。
    /// </summary>
    public class _BuildInDimensionValueBuilderCollection : _BuildInObjectCollection<IDimensionValueBuilder>
    {
        static _BuildInDimensionValueBuilderCollection? _instance;

        /// <summary>
        /// 插件类型。
        /// </summary>
        public const string _pluginType = "DimensionValueBuilder";

        /// <summary>
        /// 同步创建内置维度值构建器集合。
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _BuildInDimensionValueBuilderCollection _buildInDimensionValueBuilders()
        {
            if (_instance == null)
            {
                // The instance is created once and shared. The Synchronized attribute locks the
                // method, so concurrent first calls cannot build two collections.
                _instance = new _BuildInDimensionValueBuilderCollection
                    (
                        new List<IDimensionValueBuilder>
                        {
                            new _AggregateValueDefinitionDimensionValueBuilder(),
                            new _DateRangeValueDefinitionDimensionValueBuilder(),
                            new _NumberRangeValueDefinitionDimensionValueBuilder(),
                            new _XyValueDefinitionDimensionValueBuilder(),
                            new _XFieldDefinitionDimensionValueBuilder()
                        },
                        _pluginType
                    );
            }

            return _instance;
        }

        /// <summary>
        /// 构造函数，初始化内置维度值构建器集合。
        /// </summary>
        /// <param name="objects">内置维度值构建器对象的列表。</param>
        /// <param name="type">集合的类型。</param>
        public _BuildInDimensionValueBuilderCollection(List<IDimensionValueBuilder> objects, string type) : base(objects, type)
        {
        }

        /// <summary>
        /// 将插件转换为IDimensionValueBuilder对象。
        /// </summary>
        /// <param name="plugin">要转换的插件。</param>
        protected override IDimensionValueBuilder? _convert(IPlugin plugin)
        {
            // Plugins that are not dimension value builders give null here.
            if (plugin is IDimensionValueBuilder)
            {
                return plugin as IDimensionValueBuilder;
            }
            return null;
        }

        /// <summary>
        /// 根据插件类型获取插件。
        /// </summary>
        /// <param name="valueDefinition">值定义。</param>
        /// <param name="pluginOptions">插件选项。</param>
        /// <param name="pluginCollection">插件集合。</param>
        public IDimensionValueBuilder? _dimensionValueBuilder(IValueEncodingDefinition valueDefinition, List<IConfigPluginOption>? pluginOptions = null, PluginCollection? pluginCollection = null)
        {
            IDimensionValueBuilder? plugin = null;
            // Builders are asked in order and the first non-null answer wins, so the order of the
            // built-in list decides which builder handles a definition.
            foreach (var f in _objects(pluginOptions, pluginCollection))
            {
                plugin = f.item._buildDimensionBuilder(valueDefinition);

                if (plugin != null)
                {
                    break;
                }
            }

            if (plugin != null)
            {
                return plugin;
            }

            return null;
        }

    }

    /// <summary>
    /// 索引筛选器类。<br />
    /// Index filter class.
    /// </summary>
    /// <typeparam name="T">泛型类型参数。<br />Generic type parameter.</typeparam>
    public class _IndexFilter<T> : IArrayFilter<T>
    {
        /// <summary>
        /// 索引。<br />
        /// Index.
        /// </summary>
        protected readonly double _index;

        /// <summary>
        /// _IndexFilter类的构造函数。<br />
        /// Constructor for _IndexFilter class.
        /// </summary>
        /// <param name="index">索引值。<br />Index value.</param>
        public _IndexFilter(double index)
        {
            _index = index;
        }

        /// <summary>
        /// 使用索引过滤数组。<br />
        /// Filter array using index.
        /// </summary>
        /// <param name="arr">要过滤的数组。<br />Array to be filtered.</param>
        public List<T>? _filter(List<T>? arr)
        {
            if (arr != null)
            {
                // A negative index counts from the end and is clamped to 0, and a large positive
                // index is clamped to the last item. For example, with 5 items, -1 gives 4, -7
                // gives 0 and 10 gives 4.
                var index = _index < 0 ? (int)Math.Max(0, _index + arr.Count) : (int)Math.Min(arr.Count - 1, _index);
                var _arr = new List<T>();

                // For an empty list the clamped index is -1, so this check fails and an empty list
                // is returned rather than an error.
                if (0 <= index && index < arr.Count)
                {
                    _arr.push(arr.get(index));
                }
                // A non-null input always gives a list with at most one item; only a null input
                // returns null.
                return _arr;
            }
            return null;
        }
    }

    /// <summary>Class _SliceFilter.</summary>
    /// <typeparam name="T">Generic type parameter.</typeparam>
    public class _SliceFilter<T> : IArrayFilter<T>
    {
        /// <summary>The start</summary>
        protected readonly double? _start;
        /// <summary>The end</summary>
        protected readonly double? _end;
        /// <summary>The step</summary>
        protected readonly double? _step;

        /// <summary>
        /// Initializes a new instance of the <see cref="_SliceFilter{T}"/> class.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="step">The step.</param>
        public _SliceFilter(double? start, double? end, double? step)
        {
            _start = start;
            _end = end;
            _step = step;
        }

        /// <summary>
        /// Filters the specified arr.
        /// </summary>
        /// <param name="arr">The arr.</param>
        /// <returns>List&lt;T&gt;.</returns>
        public List<T>? _filter(List<T>? arr)
        {
            if (arr != null)
            {
                double i, start, end;
                var length = arr.Count;
                start = _start.HasValue && !Functions.isNaN(_start) ? _start.Value : 0;
                // An end of 0 is treated like a missing end and means the whole length, so a slice
                // can never be made to end at index 0 by passing 0.
                end = _end.HasValue && _end != 0 && !Functions.isNaN(_end) ? _end.Value : length;
                // A step of 0, null or NaN falls back to 1, so the loop always moves.
                var step = _step.HasValue && _step != 0 && !Functions.isNaN(_step) ? _step.Value : 1;
                // Negative bounds count from the end and are clamped into 0..length. For example,
                // with 5 items, start -2 becomes 3 and end null becomes 5, which yields items 3
                // and 4.
                start = start < 0 ? Math.Max(0, start + length) : Math.Min(length, start);
                end = end < 0 ? Math.Max(0, end + length) : Math.Min(length, end);

                var _arr = new List<T>();
                // The loop also stops once i drops below zero, so a negative step walks down from
                // start and ends at index 0. For example, with 5 items, start 4, end 5 and step
                // -1, the loop visits 4, 3, 2, 1, 0.
                for (i = start; i < end && i >= 0; i += step)
                {
                    _arr.push(arr.get(i));
                }
                return _arr;
            }
            return null;
        }
    }
}
