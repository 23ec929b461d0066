/*
 * Static geometry and data helpers for the chart. The geometry helpers test whether a point lies
 * in a polygon, find a polygon's centroid and measure a point's distance to a segment. Generators
 * trace rectangles, circles and radial-bar sectors as x/y point lists wrapped in _Polyline. Other
 * helpers compare values, build string hashes of nested objects, and merge dictionaries or
 * System.Text.Json elements into existing objects through _NativeExtension property access. The
 * class keeps no fields, so calls share no state; the merge helpers write into the target they are
 * given.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Chart {
    public static class _Util {
        /// <summary>
        /// True when the width or the height is zero or negative, so a rectangle with right == left
        /// counts as empty even if it has height.
        /// </summary>
        public static bool isNil( IRectangle rect) {
            if (!((rect.right - rect.left) <= 0))
            {
                return (rect.bottom - rect.top) <= 0;
            }

            return true;
        }

        /// <summary>
        /// Ray-casting (even-odd) test. A point exactly on an edge may land on either side. An
        /// empty list throws on polygon[0].
        /// </summary>
        public static bool IsPointInPolygon( IPoint p, List<IPoint> polygon) {
            bool inside = false;
            int j = 0;
            int i = polygon.Count - 1;
            // The bounding box lets points clearly outside return early without walking the edges.
            var (minX, maxX, minY, maxY) = (polygon[0].x, polygon[0].x, polygon[0].y, polygon[0].y);
            for (int index = 1; index < polygon.Count; index++)
            {
                var point = polygon[index];
                minX = System.Math.Min(point.x, minX);
                maxX = System.Math.Max(point.x, maxX);
                minY = System.Math.Min(point.y, minY);
                maxY = System.Math.Max(point.y, maxY);
            }

            if (p.x < minX || p.x > maxX || p.y < minY || p.y > maxY)
            {
                return false;
            }

            // j walks every vertex while i trails one behind, starting at the last vertex, so the
            // closing edge (last, 0) is tested first. For the square (0,0),(2,0),(2,2),(0,2) and
            // p=(1,1), only edges (0,2)-(0,0) and (2,0)-(2,2) straddle y=1. Their crossings are at
            // x=0 (p not left of it) and x=2 (p left of it), so inside toggles once and ends true.
            for (; j < polygon.Count; i = j++)
            {
                // Only edges whose ends lie on opposite sides of p.y count; this also keeps the
                // division below from having equal y values.
                if (polygon[j].y > p.y != polygon[i].y > p.y)
                {
                    if (p.x < (polygon[i].x - polygon[j].x) * (p.y - polygon[j].y) / (polygon[i].y - polygon[j].y) + polygon[j].x)
                    {
                        inside = !inside;
                    }
                }
            }

            return inside;
        }

        /// <summary>
        /// Same test as IsPointInPolygon, with x and y held in parallel lists indexed together; ys
        /// must be at least as long as xs.
        /// </summary>
        public static bool IsPointInPolygon2( IPoint p, List<double> xs, List<double> ys) {
            bool inside = false;
            int j = 0;
            int i = xs.Count - 1;
            var (minX, maxX, minY, maxY) = (xs[0], xs[0], ys[0], ys[0]);
            for (int index = 1; index < xs.Count; index++)
            {
                minX = System.Math.Min(xs[index], minX);
                maxX = System.Math.Max(xs[index], maxX);
                minY = System.Math.Min(ys[index], minY);
                maxY = System.Math.Max(ys[index], maxY);
            }

            if (p.x < minX || p.x > maxX || p.y < minY || p.y > maxY)
            {
                return false;
            }

            for (; j < xs.Count; i = j++)
            {
                if (ys[j] > p.y != ys[i] > p.y)
                {
                    if (p.x < (xs[i] - xs[j]) * (p.y - ys[j]) / (ys[i] - ys[j]) + xs[j])
                    {
                        inside = !inside;
                    }
                }
            }

            return inside;
        }

        /// <summary>
        /// Shoelace centroid: each edge adds the triangle (origin, p0, p1), weighted by its signed
        /// area, with that triangle's centroid at (x0+x1)/3, (y0+y1)/3. For the square
        /// (0,0),(2,0),(2,2),(0,2), area sums to -4 and centerX and centerY to -4, giving (1,1).
        /// The sign cancels in the final division, so vertex order does not matter. A zero-area
        /// polygon divides by zero.
        /// </summary>
        public static Point CenterOfPolygon(List<double> xs, List<double> ys) {
            double area = 0;
            double centerX = 0;
            double centerY = 0;

            // Running index up to Count and taking it modulo Count makes the last step the closing
            // edge from the final vertex back to vertex 0.
            for (int index = 1; index <= xs.Count; index++)
            {
                double x1 = xs[index % xs.Count];
                double y1 = ys[index % ys.Count];
                double x0 = xs[(index - 1) % xs.Count];
                double y0 = ys[(index - 1) % ys.Count];
                double cross = (x1 * y0 - y1 * x0) / 2;
                area += cross;
                centerX += cross * (x1 + x0) / 3;
                centerY += cross * (y1 + y0) / 3;
            }

            centerX /= area;
            centerY /= area;
            return new Point(centerX, centerY);
        }

        /// <summary>
        /// In-place O(n²) pass over every (i, j) pair, including j == i, swapping the two items
        /// whenever compareFn(array[j], array[i]) returns true. The resulting order depends wholly
        /// on what compareFn returns.
        /// </summary>
        public static void sort<T>(List<T> array, CompareCallback<T> compareFn) {
            for (int i = 0; i < array.Count; i++)
            {
                for (int j = 0; j < array.Count; j++)
                {
                    if (compareFn(array[j], array[i]))
                    {
                        T temp = array[j];
                        array[j] = array[i];
                        array[i] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Distance from (x0,y0) to the segment (x1,y1)-(x2,y2): c is the segment length, b the
        /// distance from the first end, a the distance from the second.
        /// </summary>
        public static double pointToLine( double x1,  double y1,  double x2,  double y2,  double x0,  double y0) {
            double c = Distance(x1, y1, x2, y2);
            double b = Distance(x1, y1, x0, y0);
            double a = Distance(x2, y2, x0, y0);
            // An exact sum means the point lies on the segment.
            if (a + b == c)
            {
                return 0;
            }

            // A near-zero-length segment is treated as a single point at its first end.
            if (c <= 0.000001)
            {
                return b;
            }

            // The angle at the first end is right or obtuse, so that end is the closest point.
            if (a * a >= c * c + b * b)
            {
                return b;
            }

            if (b * b >= c * c + a * a)
            {
                return a;
            }

            // Otherwise the foot of the perpendicular falls inside the segment, and Heron's area
            // gives the height 2·area/c. For segment (0,0)-(4,0) and point (2,3): a = b ≈ 3.606, s
            // ≈ 5.606, s(s-c)(s-b)(s-a) = 36, area 6, result 3.
            double halfPerimeter = (c + b + a) / 2;
            double area = GrapeCity.DataVisualization.TypeScript.Math.sqrt(halfPerimeter * (halfPerimeter - c) * (halfPerimeter - b) * (halfPerimeter - a));
            return 2 * area / c;
        }

        private static double Distance( double x1,  double y1,  double x2,  double y2) {
            return GrapeCity.DataVisualization.TypeScript.Math.sqrt(((x1 - x2) * (x1 - x2)) + ((y1 - y2) * (y1 - y2)));
        }

        /// <summary>
        /// Builds a string hash. Null gives "". Primitives are hashed from their text, with a type
        /// prefix for numbers and booleans. Any other object recurses over its property names and
        /// values, concatenates those hashes and hashes the result. Because it rests on
        /// string.GetHashCode, equal hashes do not prove equal inputs.
        /// </summary>
        public static string HashCode( object obj) {
            string hash = "";
            if (obj == null)
            {
                return "";
            }

            if (Functions.TypeOf(obj) == "string")
            {
                return HashCodeString(ObjectUtil.ToString(obj));
            }
            else if (Functions.TypeOf(obj) == "number")
            {
                string prefix = "number";
                double value = ObjectUtil.ToDouble(obj);
                return HashCodeString(prefix + value.ToString());
            }
            else if (Functions.TypeOf(obj) == "boolean")
            {
                string prefix = "boolean";
                bool value = ObjectUtil.ToBoolean(obj);
                return HashCodeString(prefix + value.ToString());
            }

            foreach (var name in _NativeExtension.properties(obj, true))
            {
                hash += (HashCode(name) + HashCode(_NativeExtension.getPropertyValue(obj, name)));
            }
            // An object with no properties leaves hash empty, so it hashes to "0".
            return HashCodeString(hash);
        }

        public static string HashCodeString( string obj) {
            if (obj == null || obj.Length == 0)
            {
                return "0";
            }

            var hash = obj.GetHashCode();
            return hash.ToString();
        }

        /// <summary>
        /// Samples the rectangle outline clockwise from the top-left corner, putting size/4 points
        /// on each side. Each side starts at its corner and stops short of the next corner, which
        /// begins the next side. For size 8 each side gets points at 0 and 1/2 of its length. For
        /// size 10, size/4 = 2.5, so the steps 0, 1, 2 fall at 0, 0.4 and 0.8 of each side, giving
        /// 12 points. A size of 4 or less gives one corner per side, and 0 or less gives no points.
        /// </summary>
        public static IPolyline createPtsFromRect( IRectangle rect,  double size) {
            List<double> ptx = new List<double>();
            List<double> pty = new List<double>();
            // The first corner is repeated at the end so the last side runs from bottom-left back
            // to top-left.
            List<(double x, double y)> ptp = new List<(double, double)>{
                (rect.left, rect.top),
                (rect.right, rect.top),
                (rect.right, rect.bottom),
                (rect.left, rect.bottom),
                (rect.left, rect.top)
            };
            int Count = ptp.Count;
            for (int side = 0; side < Count - 1; side++)
            {
                (double x, double y) start = ptp[side];
                (double x, double y) end = ptp[side + 1];
                for (int step = 0; step < size / 4; step++)
                {
                    ptx.push(start.x + ((end.x - start.x) / (size / 4) * step));
                    pty.push(start.y + ((end.y - start.y) / (size / 4) * step));
                }
            }
            return new _Polyline(ptx, pty);
        }

        /// <summary>
        /// Places size points evenly around the circle. Because x uses sin and y uses cos, the
        /// first point is (cx, cy + r) and angles advance from the +y axis toward +x. With size 4,
        /// r 1 and center (0,0), the points are about (0,1), (1,0), (0,-1), (-1,0).
        /// </summary>
        public static IPolyline createPtsFromCircle( double raidius,  Point center,  double size) {
            List<double> ptx = new List<double>(), pty = new List<double>();
            double pi = GrapeCity.DataVisualization.TypeScript.Math.PI;
            for (int index = 0; index < size; index++)
            {
                double angle = 360.0 / size * index * pi / 180;
                double x = GrapeCity.DataVisualization.TypeScript.Math.sin(angle) * raidius + center.x;
                double y = GrapeCity.DataVisualization.TypeScript.Math.cos(angle) * raidius + center.y;
                ptx.push(x);
                pty.push(y);
            }

            return new _Polyline(ptx, pty);
        }

        /// <summary>
        /// Outlines a ring sector between two angles in radians, with x from cos and y from sin.
        /// The outline starts at the first inner point, runs along the outer arc, then returns
        /// along the inner arc in reverse. For start 0, end π/2 and size 6: count 4, step π/4, arc
        /// angles 0 and π/4 (π/2 is not below end), and 6 points in all.
        /// </summary>
        public static IPolyline createPtsFromRadialBar( double startAngleN,  double endAngleN,  double radiusN,  double innerRadiusN,  IPoint center,  int size) {
            List<double> ptx = new List<double>();
            List<double> pty = new List<double>();
            List<double> ptinnx = new List<double>();
            List<double> ptinny = new List<double>();
            double startAngle = startAngleN, endAngle = endAngleN;
            double radius = radiusN;
            double innerRadius = innerRadiusN;
            int count = size - 2;
            // count / 2 is integer division, so an odd count rounds the number of steps down.
            double step = (endAngle - startAngle) / (count / 2);
            if (step != 0)
            {
                // If step is too small to change startAngle in double precision, it grows tenfold
                // until it does, so the loop below always advances.
                while (startAngle + step == startAngle)
                {
                    step *= 10;
                }
            }

            double angle = startAngle;
            // The end angle itself is left out; points stop at the last angle below endAngle.
            while (angle < endAngle)
            {
                double x = System.Math.Cos(angle) * radius + center.x;
                double y = System.Math.Sin(angle) * radius + center.y;
                double innerX = System.Math.Cos(angle) * innerRadius + center.x;
                double innerY = System.Math.Sin(angle) * innerRadius + center.y;
                ptx.push(x);
                pty.push(y);
                ptinnx.push(innerX);
                ptinny.push(innerY);
                angle += step;
            }

            // When no angle was produced (for example end not above start), count copies of the
            // start point stand in for both arcs, so the sector collapses to one radial line.
            if (ptx.Count == 0)
            {
                double cos = GrapeCity.DataVisualization.TypeScript.Math.cos(startAngle);
                double sin = GrapeCity.DataVisualization.TypeScript.Math.sin(startAngle);
                double x = cos * radius + center.x;
                double y = sin * radius + center.y;
                double innerX = cos * innerRadius + center.x;
                double innerY = sin * innerRadius + center.y;
                for (int index = 0; index < count; index++)
                {
                    ptx.push(x);
                    pty.push(y);
                    ptinnx.push(innerX);
                    ptinny.push(innerY);
                }
            }

            if (ptx.Count > 0)
            {
                // Prefixing the first inner point and appending the last outer point to the inner
                // list adds the two radial edges. The reversed inner list then walks back to the
                // starting point.
                ptx.unshift(ptinnx[0]);
                pty.unshift(ptinny[0]);
                ptinnx.push(ptx[ptx.Count - 1]);
                ptinny.push(pty[pty.Count - 1]);
                ptx = ptx.concat(ptinnx.reverse());
                pty = pty.concat(ptinny.reverse());
            }

            return new _Polyline(ptx, pty);
        }

        public static bool sameValue(DataValueType v1, DataValueType v2) {
            return v1 == v2;
        }

        public static bool sameValue(DataValueType v1, object v2) {
            return v1 == _DataValueTypeExtension._toDataValueType(v2);
        }

        public static bool sameValue(object v1, DataValueType v2) {
            return _DataValueTypeExtension._toDataValueType(v1) == v2;
        }

        /// <summary>
        /// Boxed DataValueType and Date pairs are unboxed and compared with their own ==. Anything
        /// else falls back to object ==, which is reference equality.
        /// </summary>
        public static bool sameValue(object v1, object v2) {
            if (v1 is DataValueType && v2 is DataValueType)
            {
                return (DataValueType)v1 == (DataValueType)v2;
            }
            else if (v1 is Date && v2 is Date)
            {
                return (Date)v1 == (Date)v2;
            }

            return v1 == v2;
        }

        /// <summary>
        /// Only objects that implement the non-generic IDictionary are checked; any other object,
        /// or null, gives false.
        /// </summary>
        public static bool hasKey<TKey>( object obj,  TKey key) {
            if (obj is IDictionary dict)
            {
                return dict.Contains(key);
            }

            return false;
        }

        /// <summary>
        /// A null list yields default(T) instead of calling ArrayExtension.find.
        /// </summary>
        public static T find<T>( List<T> array,  Predicate<T> match) {
            if (array != null)
            {
                return ArrayExtension.find(array, match);
            }

            return default(T);
        }

        public static bool toBoolean( object value) {
            return ObjectUtil.ToBoolean(value);
        }

        /// <summary>
        /// For example, π/2 gives 90.
        /// </summary>
        public static double rad2Degree( double rad) {
            return rad * 180 / GrapeCity.DataVisualization.TypeScript.Math.PI;
        }

        /// <summary>
        /// Declared as an extension on double, so it can be called as angle.degree2Rad(); 180 gives
        /// π.
        /// </summary>
        public static double degree2Rad(this double angle) {
            return angle * GrapeCity.DataVisualization.TypeScript.Math.PI / 180;
        }

        /// <summary>
        /// Merges src into target only when src is a dictionary; any other source is ignored.
        /// </summary>
        public static void deepAssign( object target,  object src) {
            IDictionary s = (src as IDictionary);
            if (s != null)
            {
                AssignDictionary(target, s);
            }
        }

        /// <summary>
        /// A plain value overwrites the named property on target. A nested dictionary is merged
        /// into the object already held by that property instead of replacing it, and is dropped
        /// when that property is null.
        /// </summary>
        private static void AssignDictionary(object target, IDictionary source) {
            foreach (var key in source.Keys)
            {
                string name = key.ToString();
                object value = source[key];
                if (value is JsonElement)
                {
                    AssignJsonElement(target, (JsonElement)value, name);
                }
                else
                {
                    IDictionary nested = value as IDictionary;
                    if (nested == null)
                    {
                        _NativeExtension.setPropertyValue(target, name, value);
                    }
                    else
                    {
                        object child = _NativeExtension.getPropertyValue(target, name);
                        if (child != null)
                        {
                            AssignDictionary(child, nested);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scalars and arrays are converted and set on target. A JSON object descends into target's
        /// existing property of that name and recurses per member; when that property is null, the
        /// whole subtree is skipped.
        /// </summary>
        private static void AssignJsonElement(object target, JsonElement value, string name) {
            if (value.ValueKind != JsonValueKind.Object)
            {
                _NativeExtension.setPropertyValue(target, name, ToValue(value));
                return;
            }

            // target is rebound to the child object, so the recursion below writes into the child
            // and not into the original target.
            target = _NativeExtension.getPropertyValue(target, name);
            if (target == null)
            {
                return;
            }

            foreach (var property in value.EnumerateObject())
            {
                AssignJsonElement(target, property.Value, property.Name);
            }
        }

        /// <summary>
        /// Numbers always become double and null or undefined become null. Arrays are turned into
        /// typed lists by ToArrayValue, and objects are returned as the JsonElement itself.
        /// </summary>
        private static object ToValue(JsonElement element) {
            var kind = element.ValueKind;
            switch (kind)
            {
                default:
                    return element;
                case JsonValueKind.Object:
                    return element;
                case JsonValueKind.Array:
                    return ToArrayValue(element);
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return null;
                case JsonValueKind.String:
                    return element.GetString();
            }
        }

        /// <summary>
        /// The list type comes from the first item only. A later item of another kind makes its Get
        /// call throw InvalidOperationException. An empty array, or one whose first item is an
        /// object, array or null, gives null.
        /// </summary>
        private static object ToArrayValue(JsonElement element) {
            List<string> strings;
            List<double> numbers;
            List<bool> booleans;
            if (element.ValueKind != JsonValueKind.Array || element.GetArrayLength() <= 0)
            {
                return null;
            }

            switch (element[0].ValueKind)
            {
                case JsonValueKind.Number:
                    numbers = new List<double>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        numbers.Add(item.GetDouble());
                    }
                    return numbers;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    booleans = new List<bool>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        booleans.Add(item.GetBoolean());
                    }
                    return booleans;
                case JsonValueKind.String:
                    strings = new List<string>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        strings.Add(item.GetString());
                    }
                    return strings;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Compares element by element with exact double equality, so any NaN makes the lists
        /// unequal. A null on either side, even both, gives false.
        /// </summary>
        public static bool numberArrayEquals(List<double> a1, List<double> a2) {
            if (a1 == null)
            {
                return false;
            }

            if (a2 == null)
            {
                return false;
            }

            if (a1.Count != a2.Count)
            {
                return false;
            }

            int i;
            int count;
            for (i = 0, count = a1.Count; i < count; i++)
            {
                if (a1[i] != a2[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
