/*
 * Reads and writes a value deep inside nested objects and arrays by following path segments that a
 * subclass splits from one path string. _getValue passes every segment through _getValueFromPath
 * and hands the final object to the subclass's _convert. _setValue walks all but the last segment,
 * returning quietly as soon as a step cannot be resolved, then assigns the last segment. Segments
 * that property or index lookup cannot handle go to subclass hooks. The segment list is built once
 * in the constructor and used by both directions.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseBinding<T> : IBinding<T>
    {
        protected List<string> _paths;

        public _BaseBinding(string path)
        {
            // _splitPath is an abstract call made from the base constructor, so the subclass
            // override runs before the subclass constructor body and must not depend on anything
            // that body sets.
            this._paths = this._splitPath(path);
        }

        protected abstract List<string> _splitPath(string path);

        protected abstract T _convert(object value);

        protected abstract object _getValueFromUnsupportedPath(object obj, string path);

        /// <summary>
        /// Resolves one segment: null or non-object input goes to the unsupported hook, non-array
        /// objects return the property when hasProperty finds it, and arrays accept "length" or a
        /// numeric index.
        /// </summary>
        protected virtual object _getValueFromPath(object obj, string path)
        {
            if (obj == null)
            {
                return this._getValueFromUnsupportedPath(obj, path);
            }
            if (Functions.TypeOf(obj) != "object")
            {
                return this._getValueFromUnsupportedPath(obj, path);
            }
            if (!Array.isArray(obj))
            {
                if (_NativeExtension.hasProperty(obj, path, true))
                {
                    return _NativeExtension.getPropertyValue(obj, path);
                }
                return this._getValueFromUnsupportedPath(obj, path);
            }
            if (path == "length")
            {
                return _NativeExtension.getPropertyValue(obj, path);
            }
            // Strips brackets so "[3]" becomes "3"; the length check leaves "[]" untouched, which
            // then fails to parse and reaches the hook.
            if (path.Length > 2 && StringExtension.charAt(path, 0) == "[" && StringExtension.charAt(path, path.Length - 1) == "]")
            {
                path = StringExtension.substring(path, 1, path.Length - 1);
            }
            double pointIndex = Functions.parseInt(path, 10);
            if (Functions.isNaN(pointIndex))
            {
                // The hook receives the bracket-stripped segment, not the original.
                return this._getValueFromUnsupportedPath(obj, path);
            }
            List<object> arr = Extensions.asArray<object>(obj);
            // An out-of-range index returns null instead of going to the hook, e.g. index 5 on a
            // three-element array gives null.
            if (0 <= pointIndex && pointIndex < arr.Count)
            {
                return ArrayExtension.get(arr, pointIndex);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Because this returns null, _setValue stops at any intermediate segment that is not an
        /// existing property or a valid array index.
        /// </summary>
        protected object _createUnknownPropertyObject(object obj, string path)
        {
            return null;
        }

        protected void _setUnknownPropertyValue(object obj, string path, T value)
        {
            _NativeExtension.setPropertyValue(obj, path, value);
        }

        /// <summary>
        /// Each segment is applied to the previous result; a null midway is passed on, so later
        /// segments go through the unsupported hook with a null object.
        /// </summary>
        public T _getValue(object obj)
        {
            int i = 0, count = this._paths.Count;
            while (i < count)
            {
                string path = ArrayExtension.get(this._paths, i);
                obj = this._getValueFromPath(obj, path);
                i++;
            }
            return this._convert(obj);
        }

        public void _setValue(object obj, T value)
        {
            // Stops one short because the last segment names the property to assign; with a single
            // segment the loop is skipped and obj itself is the target.
            int i = 0, count = this._paths.Count - 1;
            while (i < count)
            {
                string path = ArrayExtension.get(this._paths, i);
                if (Functions.TypeOf(obj) == "object")
                {
                    if (Array.isArray(obj))
                    {
                        if (path.Length > 2 && StringExtension.charAt(path, 0) == "[" && StringExtension.charAt(path, path.Length - 1) == "]")
                        {
                            path = StringExtension.substring(path, 1, path.Length - 1);
                        }
                        double componentIndex = Functions.parseInt(path, 10);
                        if (!Functions.isNaN(componentIndex))
                        {
                            List<object> arr = Extensions.asArray<object>(obj);
                            // An out-of-range index abandons the whole write rather than growing
                            // the array.
                            if (componentIndex < 0 || componentIndex >= arr.Count)
                            {
                                return;
                            }
                            obj = ArrayExtension.get(arr, componentIndex);
                        }
                        else
                        {
                            obj = this._createUnknownPropertyObject(obj, path);
                            if (obj == null)
                            {
                                return;
                            }
                        }
                    }
                    else if (_NativeExtension.hasProperty(obj, path, true))
                    {
                        obj = this._getValueFromPath(obj, path);
                    }
                    else
                    {
                        obj = this._createUnknownPropertyObject(obj, path);
                        if (obj == null)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    obj = this._createUnknownPropertyObject(obj, path);
                    if (obj == null)
                    {
                        return;
                    }
                }
                i++;
            }
            // A walk that ends on a non-object has nowhere to store a property, so the write is
            // dropped.
            if (Functions.TypeOf(obj) != "object")
            {
                return;
            }
            string lastPath = ArrayExtension.get(this._paths, this._paths.Count - 1);
            if (_NativeExtension.hasProperty(obj, lastPath, true))
            {
                _NativeExtension.setPropertyValue(obj, lastPath, value);
            }
            else
            {
                this._setUnknownPropertyValue(obj, lastPath, value);
            }
        }
    }
}
