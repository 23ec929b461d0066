/*
 * Binding over values of any type: null paths give no segments, other paths are split by
 * _EscapedCharacterStringUtility.slicePathArray, values pass through unconverted, and unsupported
 * paths yield _NativeExtension.Undefined.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Chart {
    public class _AnyValueBinding : _BaseBinding<object> {
        public _AnyValueBinding(string path)
            : base(path) { }

        protected override List<string> _splitPath(string path) {
            if (path == null) {
                return new List<string>();
            }
            return _EscapedCharacterStringUtility.slicePathArray(path);
        }

        protected override object _convert(object value) { return value; }

        /// <summary>
        /// Returns Undefined rather than null, so a missing value stays distinct from a stored
        /// null.
        /// </summary>
        protected override object _getValueFromUnsupportedPath(object obj, string path) { return _NativeExtension.Undefined; }
    }
}
