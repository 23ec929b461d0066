/*
 * Extension methods let chart code test and read System.Text.Json elements in one consistent way.
 * The _is predicates compare the element's ValueKind. The typed readers, _getAsArray, _getLength,
 * _getAt, _getProperty and the two enumerators each call the matching predicate first. On the
 * wrong kind they throw RuntimeError with ErrorCode.InvalidArgument, so callers catch one error
 * type. _isNull is the one member that takes a nullable element, and it is not an extension, so it
 * is called as _JsonElementUtility._isNull(x).
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public static class _JsonElementUtility
    {
        public static bool _isBoolean(this System.Text.Json.JsonElement json)
        {
            return json.ValueKind == System.Text.Json.JsonValueKind.True || json.ValueKind == System.Text.Json.JsonValueKind.False;
        }

        public static bool _isNumber(this System.Text.Json.JsonElement json)
        {
            return json.ValueKind == System.Text.Json.JsonValueKind.Number;
        }

        public static bool _isString(this System.Text.Json.JsonElement json)
        {

            return json.ValueKind == System.Text.Json.JsonValueKind.String;
        }

        public static bool _isDate(this System.Text.Json.JsonElement json)
        {

            return false;
        }

        public static bool _isObject(this System.Text.Json.JsonElement json)
        {
            return json.ValueKind == System.Text.Json.JsonValueKind.Object;
        }

        public static bool _isArray(this System.Text.Json.JsonElement json)
        {
            return json.ValueKind == System.Text.Json.JsonValueKind.Array;
        }

        /// <summary>
        /// A missing element (a Nullable with no value) and a JSON null literal both count as null.
        /// The first test short-circuits, so .Value is read only when a value is present.
        /// </summary>
        public static bool _isNull(System.Text.Json.JsonElement? json)
        {
            return json == null || json.Value.ValueKind == System.Text.Json.JsonValueKind.Null;
        }

        public static bool _isEmpty(this System.Text.Json.JsonElement json)
        {
            // 任意のオブジェクト・配列は json == null になることはないので、ドット参照にしている
            // nullの判定は事前に判定しておく
            if (_isObject(json))
            {
                // Only objects can be empty here, so an empty array [] falls through and returns
                // false.
                var props = json.EnumerateObject();

                var count = 0;

                // The loop stops after the first property, so count is only ever 0 or 1. For {} it
                // stays 0 and the method returns true; for {"a":1,"b":2} it becomes 1 after one
                // step and returns false, without walking the rest.
                foreach (var prop in props)
                {
                    count++;
                    break;
                }

                return count == 0;
            }

            return false;
        }

        public static double _getAsDouble(this System.Text.Json.JsonElement json)
        {
            if (!_isNumber(json))
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }

            return json.GetDouble();
        }

        public static int _getAsInt(this System.Text.Json.JsonElement json)
        {
            if (!_isNumber(json))
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }
            // The Number kind does not guarantee the value fits. For 1.5 or 3000000000, GetInt32
            // throws the library's FormatException, not RuntimeError.
            return json.GetInt32();
        }

        public static string _getAsString(this System.Text.Json.JsonElement json)
        {
            if (!_isString(json))
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }
            return json.GetString();
        }

        public static bool _getAsBoolean(this System.Text.Json.JsonElement json)
        {
            if (!_isBoolean(json))
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }
            return json.GetBoolean();
        }

        public static TypeScript.Date _getAsDate(this System.Text.Json.JsonElement json)
        {

            return null;
        }

        public static System.Collections.Generic.List<System.Text.Json.JsonElement> _getAsArray(this System.Text.Json.JsonElement json)
        {
            if (!_isArray(json))
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }

            // The capacity is set to the array length, so a three-item array fills the list
            // without regrowth. The list holds the element handles in array order.
            var ret = new System.Collections.Generic.List<System.Text.Json.JsonElement>(json.GetArrayLength());

            foreach (var i in json.EnumerateArray())
            {
                ret.push(i);
            }
            return ret;
        }

        public static int _getLength(this System.Text.Json.JsonElement json)
        {
            if (!_isArray(json))
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }
            return json.GetArrayLength();
        }

        public static System.Text.Json.JsonElement _getAt(this System.Text.Json.JsonElement json, int index)
        {
            if (!_isArray(json))
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }
            // Only the kind is checked. An index outside 0..length-1 makes the JsonElement indexer
            // throw IndexOutOfRangeException instead of RuntimeError.
            return json[index];
        }

        public static System.Text.Json.JsonElement _getProperty(this System.Text.Json.JsonElement json, string propName)
        {
            // _hasProperty returns false both for non-objects and for absent names, so either case
            // ends in InvalidArgument.
            if (!_hasProperty(json, propName))
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }
            return json.GetProperty(propName);
        }

        public static bool _hasProperty(this System.Text.Json.JsonElement json, string propName)
        {
            if (!_isObject(json))
            {
                return false;
            }
            // TryGetProperty matches names case-sensitively, so "Name" does not find "name".
            return json.TryGetProperty(propName, out _);
        }


        public static void _enumerateArray(this System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.EnumerateArrayCallback<System.Text.Json.JsonElement> callback)
        {
            if (!_isArray(json))
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }

            if (callback == null)
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }

            // The running index passed to the callback starts at 0. For [x, y] the calls are
            // callback(x, 0), then callback(y, 1).
            var i = 0;
            foreach (var item in json.EnumerateArray())
            {
                callback(item, i++);
            }
        }
        public static void _enumerateObject(this System.Text.Json.JsonElement json, EnumerateObjectCallback<System.Text.Json.JsonElement> callback)
        {
            if (!_isObject(json))
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }

            if (callback == null)
            {
                throw new RuntimeError(ErrorCode.InvalidArgument);
            }

            foreach (System.Text.Json.JsonProperty item in json.EnumerateObject())
            {
                // The value is passed before the name, which is the reverse of JsonProperty's own
                // order. Properties arrive in document order, and every occurrence of a repeated
                // name is visited.
                callback(item.Value, item.Name);
            }
        }
    }
}
