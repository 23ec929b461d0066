/*
 * Resolves a binding path against an object one segment at a time. Paths are split with the
 * escaped-character utility, values are returned unconverted, and unsupported paths yield
 * Undefined. After an "items" segment is read from an object exposing IPointModel or IPlotModel,
 * the next segment applied to that result is treated as a list index or mapped over every element.
 * _notRootKeywordAtBeginOfPath and _lastSegmentValue carry this state between consecutive
 * _getValueFromPath calls, so segments must be resolved in path order.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /** @ignore */
    public class _ExcelExpressionBinding : _BaseBinding<object>
    {
        public _ExcelExpressionBinding(string path) : base(path)
        {
            _notRootKeywordAtBeginOfPath = false;
        }

        protected override List<string> _splitPath(string path)
        {
            // A null path yields an empty segment list.
            if (path != null)
            {
                return _EscapedCharacterStringUtility.slicePathArray(path);
            }
            return new List<string>();
        }

        protected override dynamic? _convert(object value)
        {
            return value;
        }

        protected override dynamic? _getValueFromUnsupportedPath(object obj, string path)
        {
            return _NativeExtension.Undefined;
        }

        private bool _notRootKeywordAtBeginOfPath;

        private object _lastSegmentValue;

        protected override dynamic? _getValueFromPath(object obj, string path)
        {
            object value;
            // The reference check confirms that obj is the exact value the previous "items"
            // segment returned.
            if (_notRootKeywordAtBeginOfPath && ReferenceEquals(obj, _lastSegmentValue))
            {
                value = _evaluateSeriesChildrenProperty(obj.asArray<object>(), path);
            }
            else
            {
                value = base._getValueFromPath(obj, path);
            }

            // The flag is cleared on every other segment, so the special handling lasts for
            // exactly one following segment.
            if (path == "items" && obj is IQueryInterface queryInterface)
            {
                _notRootKeywordAtBeginOfPath = queryInterface.queryInterface("IPointModel") != null || queryInterface.queryInterface("IPlotModel") != null;
            }
            else
            {
                _notRootKeywordAtBeginOfPath = false;
            }
            _lastSegmentValue = value;
            return value;
        }

        /// <summary>
        /// For example, "2" returns element 2, while "value" returns a list of each item's "value"
        /// property with nulls dropped.
        /// </summary>
        private dynamic? _evaluateSeriesChildrenProperty(List<object> obj, string path)
        {
            var val = _toVal(path);
            if (val != null)
            {
                return obj.get(val);
            }
            else
            {
                var array = new List<object>();
                foreach (var item in obj)
                {
                    var itemValue = _NativeExtension.getPropertyValue(item, path);
                    if (itemValue != null)
                    {
                        array.push(itemValue);
                    }
                }
                return array;
            }
        }

        /// <summary>
        /// Gives a number only for non-negative integer text, such as "3" giving 3; "-1", "1.5" and
        /// "abc" give null.
        /// </summary>
        private double? _toVal(string path)
        {
            if (path == null)
            {
                return null;
            }
            var number = Functions.ToNumber(path);
            if (Functions.isNaN(number))
            {
                return null;
            }
            if (!(number >= 0))
            {
                return null;
            }
            if (!_Utility._isInteger(number))
            {
                return null;
            }
            return number;
        }

    }
}
