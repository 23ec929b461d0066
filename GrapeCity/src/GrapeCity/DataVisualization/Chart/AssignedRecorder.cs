/*
 * Records values assigned by path in a tree of nested dictionaries rooted at _values, so a read
 * can tell a recorded value apart from one never assigned. SetValue walks the path segments and
 * creates any missing intermediate dictionary. GetValue walks the same segments and answers null
 * as soon as a step is missing or is not an object.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class AssignedRecorder : IAssignedRecorder
    {
        private readonly Dictionary<string, object> _values;
        public AssignedRecorder()
        {
            this._values = new Dictionary<string, object>();
        }
        /// <summary>
        /// A recorded null still comes back wrapped in a PropertyValueResult, so a null return
        /// means "never recorded" rather than "recorded as null". An empty path skips the loop and
        /// returns null.
        /// </summary>
        public PropertyValueResult GetValue(List<string> path)
        {
            object value = this._values;
            for (int i = 0; i < path.Count; i++)
            {
                if (i == path.Count - 1)
                {
                    // Only the final segment is checked with hasProperty: after
                    // SetValue(["a","b"], null), GetValue(["a","b"]) returns a result whose value
                    // is null.
                    if (!_NativeExtension.hasProperty(value, path[i], false))
                    {
                        return null;
                    }

                    return new PropertyValueResult(_NativeExtension.getPropertyValue(value, path[i]));
                }

                value = _NativeExtension.getPropertyValue(value, path[i]);
                // An intermediate step must be a non-null object to descend into. A number stored
                // at "a" makes a read of ["a","b"] return null.
                if (value == null || TypeScript.Functions.TypeOf(value) != "object")
                {
                    return null;
                }
            }

            return null;
        }
        public void SetValue(List<string> path, object value)
        {
            // An empty path has no final segment to assign, so nothing is recorded.
            if (path.Count == 0)
            {
                return;
            }

            object currentObject = this._values;
            for (int i = 0; i < path.Count - 1; i++)
            {
                var nextObject = _NativeExtension.getPropertyValue(currentObject, path[i]);
                // On an empty recorder, SetValue(["a","b","c"], 1) creates dictionaries for "a"
                // and "b", then stores c = 1 in the one for "b".
                if (nextObject == null)
                {
                    var newValue = new Dictionary<string, object>();
                    _NativeExtension.setPropertyValue(currentObject, path[i], newValue);

                    nextObject = newValue;
                }
                else if (TypeScript.Functions.TypeOf(currentObject) != "object")
                {
                    return;
                }

                currentObject = nextObject;
            }

            // The final segment overwrites whatever was there, including a whole subtree.
            _NativeExtension.setPropertyValue(currentObject, path[path.Count - 1], value);
        }
    }
}
