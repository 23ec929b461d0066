/*
 * Keeps values in a tree of nested dictionaries addressed by a list of path segments. set walks or
 * builds the tree down to the parent of the last segment and stores the value there. get walks the
 * same way and reports what it finds. get returns a PropertyValueResult wrapper, so a stored null
 * is told apart from a missing entry, which gives null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::GrapeCity.DataVisualization.TypeScript;

    public class AssignedRecorder : IAssignedRecorder
    {


        private readonly Dictionary<string, object> _data;

        public AssignedRecorder()
        {

            this._data = new Dictionary<string, object>();

        }

        /// <summary>
        /// Example: for ["a","b"] it reads "a" from the root, gives up if that is null or not an
        /// object, then checks whether "b" exists on it.
        /// </summary>
        public PropertyValueResult get(List<string> path)
        {
            Object current = this._data;

            int i = 0;
            while (i < path.Count)
            {

                if (i == path.Count - 1)
                {
                    if (!_NativeExtension.hasProperty(current, path.@get(i), false))
                    {
                        return null;
                    }

                    return new PropertyValueResult(_NativeExtension.getPropertyValue(current, path.@get(i)));
                }

                current = _NativeExtension.getPropertyValue(current, path.@get(i));

                if (current == null)
                {
                    return null;
                }

                // Values that are not objects, such as strings, cannot hold children, so the
                // lookup ends as not found.
                if (Functions.TypeOf(current) != "object")
                {
                    return null;
                }

                i++;

            }

            // Reached only for an empty path, because for any other path the loop returns at the
            // last index.
            return null;
        }

        public void set(List<string> path, Object value)
        {

            // An empty path has no key to write, so the call does nothing.
            if (path.Count == 0) return;

            Object current = this._data;

            int i = 0;
            while (i < path.Count - 1)
            {

                Object next = _NativeExtension.getPropertyValue(current, path.@get(i));

                // A missing level is created as an empty dictionary and attached to its parent
                // before descending, so later segments have somewhere to go.
                if (next == null)
                {
                    var newValue = new Dictionary<string, Object>();


                    _NativeExtension.setPropertyValue(current, path.@get(i), newValue);
                    next = newValue;

                }
                else if (Functions.TypeOf(current) != "object")
                {
                    return;
                }

                current = next;

                i++;

            }

            // The last segment overwrites whatever was stored there, including a whole subtree.
            _NativeExtension.setPropertyValue(current, path.@get(path.Count - 1), value);
        }

    }
}
