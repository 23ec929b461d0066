/*
 * Static geometry and value helpers for chart code. The geometry helpers test rectangle emptiness
 * and whether a point lies in a polygon, find a polygon centroid and a point-to-segment distance,
 * and sample rectangles, circles and radial-bar sectors into `_Polyline` outlines. The other
 * helpers compare values, turn objects into string hash codes through their properties, and copy
 * dictionary or `JsonElement` trees onto existing objects through `_NativeExtension` property
 * access. The class has no fields, so the methods share no state. The two deep-copy overloads call
 * each other for nested JSON and only fill child objects that already exist on the target.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
  public class _Util
  {
    /// <summary>
    /// A rectangle is nil when its width or its height is zero or negative, so an inverted
    /// rectangle (right &lt; left) is nil too; left 10 and right 10 give width 0 and return true.
    /// </summary>
    public static bool isNil(IRectangle rect)
    {
      if (rect.right - rect.left <= 0f)
      {
        return true;
      }
      return rect.bottom - rect.top <= 0f;

    }

    /// <summary>
    /// Even-odd ray casting: a ray from p toward +x flips `inside` at each edge it crosses.
    /// Precondition: the polygon has at least one vertex, because polygon[0] is read before any
    /// check.
    /// </summary>
    public static bool IsPointInPolygon(IPoint p, List<IPoint> polygon)
    {
      bool inside = false;
      int count = polygon.Count;
      double minx, maxx, miny, maxy;
      minx = maxx = polygon[0].x;
      miny = maxy = polygon[0].y;
      for (int i = 1; i < count; i++)
      {
        var pt = polygon[i];
        minx = System.Math.Min(pt.x, minx);
        maxx = System.Math.Max(pt.x, maxx);
        miny = System.Math.Min(pt.y, miny);
        maxy = System.Math.Max(pt.y, maxy);
      }

      // bounding box only.
      if (p.x < minx || p.x > maxx || p.y < miny || p.y > maxy)
      {
        return false;
      }
      // j trails i and starts at the last vertex, so each pass tests edge (j, i), including the
      // closing edge from last to first; the list need not repeat its first point.
      for (int i = 0, j = count - 1; i < count; j = i++)
      {
        // An edge counts only if its ends lie on opposite sides of p.y, which also skips
        // horizontal edges before their zero y-difference is divided by. Example, square
        // (0,0),(2,0),(2,2),(0,2) with p=(1,1): the left edge meets the ray at x=0 (not right of
        // p), the right edge at x=2, so it flips once and returns true.
        if ((polygon[i].y > p.y) != (polygon[j].y > p.y) &&
          p.x < ((polygon[j].x - polygon[i].x) * (p.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x))
        {
          inside = !inside;
        }
      }
      return inside;
    }

    /// <summary>
    /// The same test as IsPointInPolygon, with the vertices in parallel coordinate lists; the count
    /// comes from xs, so ys must be at least as long.
    /// </summary>
    public static bool IsPointInPolygon2(IPoint p, List<double> xs, List<double> ys)
    {
      bool inside = false;
      int count = xs.Count;
      double minx, maxx, miny, maxy;
      minx = maxx = xs[0];
      miny = maxy = ys[0];
      for (int i = 1; i < count; i++)
      {
        var x = xs[i];
        var y = ys[i];
        minx = System.Math.Min(x, minx);
        maxx = System.Math.Max(x, maxx);
        miny = System.Math.Min(y, miny);
        maxy = System.Math.Max(y, maxy);
      }

      // bounding box only.
      if (p.x < minx || p.x > maxx || p.y < miny || p.y > maxy)
      {
        return false;
      }
      for (int i = 0, j = count - 1; i < count; j = i++)
      {
        if ((ys[i] > p.y) != (ys[j] > p.y) &&
          p.x < ((xs[j] - xs[i]) * (p.y - ys[i]) / (ys[j] - ys[i]) + xs[i]))
        {
          inside = !inside;
        }
      }
      return inside;
    }

    /// <summary>
    /// Shoelace centroid: S is the signed area of the triangle (origin, previous vertex, vertex),
    /// and Sx, Sy add each triangle's area-weighted centroid. Dividing by the total A cancels the
    /// sign, so winding direction doesn't matter. Square (0,0),(2,0),(2,2),(0,2): A=-4, Sx=Sy=-4,
    /// so the result is (1,1).
    /// </summary>
    public static Point CenterOfPolygon(List<double> xs, List<double> ys)
    {
      double A = 0, Sx = 0, Sy = 0;

      int i;
      // i runs to Count inclusive and indexes modulo Count, so the last pass uses the closing edge
      // from the last vertex back to the first.
      for (i = 1; i <= xs.Count; i++)
      {
        double x_i = xs[i % xs.Count],
               y_i = ys[i % ys.Count],
               x_i_1 = xs[(i - 1) % xs.Count],
               y_i_1 = ys[(i - 1) % ys.Count];

        double S = (x_i * y_i_1 - y_i * x_i_1) / 2;

        A += S;
        Sx += S * (x_i + x_i_1) / 3;
        Sy += S * (y_i + y_i_1) / 3;
      }

      // If the points enclose no area, A stays 0 and these divisions give NaN or an infinity.
      Sx /= A;
      Sy /= A;

      return new Point(Sx, Sy);
    }

    /// <summary>
    /// Sorts in place, comparing every (j, i) pair and swapping when compareFn(array[j], array[i])
    /// is true. Example with compareFn(x, y) = x &gt; y on [2, 1]: at i=1, j=0 it compares (2, 1),
    /// swaps, and leaves [1, 2].
    /// </summary>
    public static void sort<T>(List<T> array, CompareCallback<T> compareFn)
    {
      T tmp;
      for (int i = 0; i < array.Count; i++)
      {
        for (int j = 0; j < array.Count; j++)
        {
          if (compareFn.Invoke(array[j], array[i]))
          {
            tmp = array[j];
            array[j] = array[i];
            array[i] = tmp;
          }
        }
      }
    }

    /// <summary>
    /// Distance from (x0,y0) to the segment from (x1,y1) to (x2,y2). When the triangle's angle at
    /// an endpoint is right or obtuse, the perpendicular foot falls outside the segment, so that
    /// endpoint's distance is the answer. Otherwise the height is 2·area/base. Segment (0,0)-(4,0)
    /// and point (2,3): a=4, b=c≈3.606, Heron area≈6, result 3.
    /// </summary>
    public static double pointToLine(double x1, double y1, double x2, double y2, double x0, double y0)
    {
      // 三角形の各辺長三
      double a = distance(x1, y1, x2, y2);   // 点1-点2間の距離
      double b = distance(x1, y1, x0, y0);   // 点1-最近傍点間の距離
      double c = distance(x2, y2, x0, y0);   // 点2-最近傍点間の距離
      // This is an exact floating-point match, so it only catches sums that round to exactly a.
      if (c + b == a) return 0;
      if (a <= 1e-06) return b;           // 点1と点2が同一の場合
      if (c * c >= a * a + b * b) return b; // 鈍角三角形(点1 or 点2)
      if (b * b >= a * a + c * c) return c; // 鈍角三角形(点1 or 点2)
      // 正常時(ヘロンの公式) https://ja.wikipedia.org/wiki/%E3%83%98%E3%83%AD%E3%83%B3%E3%81%AE%E5%85%AC%E5%BC%8F
      double s = (a + b + c) / 2;
      double r = TypeScript.Math.sqrt(s * (s - a) * (s - b) * (s - c));
      return 2 * r / a;
    }

    static double distance(double a, double b, double c, double d) // ２点間の距離
    {
      return TypeScript.Math.sqrt((a - c) * (a - c) + (b - d) * (b - d));
    }

    /// <summary>
    /// Returns "" for null. Strings, booleans and numbers hash their text, with booleans and
    /// numbers given a "boolean" or "number" prefix. Any other object hashes the joined hash codes
    /// of each property name and value, found recursively.
    /// </summary>
    public static string HashCode(object obj)
    {
      if (obj == null)
      {
        return "";
      }
      if (TypeScript.Functions.TypeOf(obj) == "string")
      {
        return HashCodeString(TypeScript.ObjectUtil.ToString(obj));
      }
      if (TypeScript.Functions.TypeOf(obj) == "boolean")
      {
        string str = "boolean";
        bool b = TypeScript.ObjectUtil.ToBoolean(obj);
        return HashCodeString(str + b);
      }
      if (TypeScript.Functions.TypeOf(obj) == "number")
      {
        string str = "number";
        double d = TypeScript.ObjectUtil.ToDouble(obj);
        return HashCodeString(str + d);
      }
      // An object with no properties leaves prop empty, which HashCodeString maps to "0".
      string prop = "";
      foreach (var it in _NativeExtension.properties(obj, true))
      {
        prop += HashCode(it) + HashCode(_NativeExtension.getPropertyValue(obj, it));
      }
      return HashCodeString(prop);
    }




    /// <summary>
    /// Null or empty text gives "0"; any other text gives the decimal text of string.GetHashCode.
    /// </summary>
    public static string HashCodeString(string obj)
    {
      if (obj == null || obj.Length == 0)
      {
        return "0";
      }
      int code = obj.GetHashCode();
      return code.ToString();
    }

    /// <summary>
    /// Walks the four edges clockwise from top-left. The fifth vertex repeats the first so the loop
    /// can close the outline. Each edge gives ceil(size/4) samples, from its start up to but not
    /// including its end. size 8 gives 2 per edge (start and midpoint), 8 in all; size 6 gives
    /// samples at 0 and 2/3 along each edge.
    /// </summary>
    public static IPolyline createPtsFromRect(IRectangle rect, double size)
    {
      var rectPoints = new List<double>();
      var rectY = new List<double>();

      var vertexs = new List<System.ValueTuple<double, double>> {
        new System.ValueTuple<double, double>(rect.left, rect.top),
        new System.ValueTuple<double, double>(rect.right, rect.top),
        new System.ValueTuple<double, double> (rect.right, rect.bottom),
        new System.ValueTuple<double, double>(rect.left, rect.bottom),
        new System.ValueTuple<double, double> (rect.left, rect.top)
      };

      int pointCount = vertexs.Count;

      for (int i = 0; i < pointCount - 1; i++)
      {
        (double x, double y) v1, v2;
        v1 = vertexs[i];
        v2 = vertexs[i + 1];

        // A zero or negative size gives no samples and an empty polyline.
        for (int j = 0; j < size / 4; j++)
        {
          rectPoints.push(v1.x + (v2.x - v1.x) / (size / 4) * j);
          rectY.push(v1.y + (v2.y - v1.y) / (size / 4) * j);
        }
      }

      return new _Polyline(rectPoints, rectY);
    }
    /// <summary>
    /// x uses sin and y uses cos, so the first point is (center.x, center.y + radius). Size 4 gives
    /// points at 0°, 90°, 180° and 270°: (cx, cy+r), (cx+r, cy), (cx, cy−r), (cx−r, cy).
    /// </summary>
    public static IPolyline createPtsFromCircle(double raidius, Point center, double size)
    {
      var proPoints = new List<double>();
      var proY = new List<double>();
      double PI = TypeScript.Math.PI;
      for (int i = 0; i < size; i++)
      {
        double x, y;
        // The angle 360/size·i is in degrees and is converted to radians, so the points are spread
        // evenly around the circle.
        x = TypeScript.Math.sin(360 / size * i * PI / 180) * raidius + center.x;
        y = TypeScript.Math.cos(360 / size * i * PI / 180) * raidius + center.y;
        proPoints.push(x);
        proY.push(y);
      }
      return new _Polyline(proPoints, proY);
    }
    /// <summary>
    /// Outlines an annular sector in radians (x from cos, y from sin): the outer arc from
    /// startAngle, then the inner arc back to its start.
    /// </summary>
    public static IPolyline createPtsFromRadialBar(double startAngleN, double endAngleN, double radiusN, double innerRadiusN, IPoint center, int size)
    {
      double startAngle = startAngleN, endAngle = endAngleN, radius = radiusN, innerRadius = innerRadiusN;
      double robustness = 10d;
      var proPoints = new List<double>();
      var proY = new List<double>();
      var lineInnerPoints = new List<double>();
      var lineInnerY = new List<double>();

      // (size - 2) / 2 is integer division. size 10 gives 4 steps, so unit is a quarter of the
      // span.
      double unit = (endAngle - startAngle) / ((size - 2) / 2);

      // If unit is too small to change startAngle when added, the loop below would never advance,
      // so it grows tenfold until it does.
      if (unit != 0)
      {
        while (startAngle + unit == startAngle)
        {
          unit *= robustness;
        }
      }

      // endAngle itself is excluded, and a span with endAngle <= startAngle yields no samples
      // here.
      for (double radian = startAngle; radian < endAngle; radian += unit)
      {
        double x;
        double y;
        double x1;
        double y1;
        x = System.Math.Cos(radian) * radius + center.x;
        y = System.Math.Sin(radian) * radius + center.y;
        x1 = System.Math.Cos(radian) * innerRadius + center.x;
        y1 = System.Math.Sin(radian) * innerRadius + center.y;
        proPoints.push(x);
        proY.push(y);
        lineInnerPoints.push(x1);
        lineInnerY.push(y1);
      }

      // With no samples, the start point is repeated size-2 times on both radii, so the outline
      // keeps a point count tied to size.
      if (proPoints.Count == 0)
      {
        double x = TypeScript.Math.cos(startAngle) * radius + center.x;
        double y = TypeScript.Math.sin(startAngle) * radius + center.y;
        double xInner = TypeScript.Math.cos(startAngle) * innerRadius + center.x;
        double yInner = TypeScript.Math.sin(startAngle) * innerRadius + center.y;
        for (int i = 0; i < size - 2; i++)
        {
          proPoints.push(x);
          proY.push(y);
          lineInnerPoints.push(xInner);
          lineInnerY.push(yInner);
        }
      }

      // The first inner point goes before the outer arc, and the last outer point goes after the
      // inner arc. Reversing the inner list then joins outer end to inner end, so n samples per
      // arc give 2n+2 points that start and end on the inner start.
      if (proPoints.Count > 0)
      {
        {
          proPoints.unshift(lineInnerPoints[0]);
          proY.unshift(lineInnerY[0]);

          lineInnerPoints.push(proPoints[proPoints.Count - 1]);
          lineInnerY.push(proY[proY.Count - 1]);
        }

        proPoints = proPoints.concat(lineInnerPoints.reverse());
        proY = proY.concat(lineInnerY.reverse());
      }
      return new _Polyline(proPoints, proY);

    }

    public static bool sameValue(DataValueType v1, DataValueType v2)
    {
      return v1 == v2;
    }
    public static bool sameValue(DataValueType v1, object v2)
    {
      return v1 == _DataValueTypeExtension._toDataValueType(v2);
    }
    public static bool sameValue(object v1, DataValueType v2)
    {
      return _DataValueTypeExtension._toDataValueType(v1) == v2;
    }
    /// <summary>
    /// Two DataValueType values or two Date values compare with their own ==. Any other pair uses
    /// object reference equality, so two separately boxed equal doubles compare false.
    /// </summary>
    public static bool sameValue(object v1, object v2)
    {
      if (v1 is DataValueType && v2 is DataValueType)
      {
        return (DataValueType)v1 == (DataValueType)v2;
      }

      if (v1 is Date && v2 is Date)
      {
        return (Date)v1 == (Date)v2;
      }
      return v1 == v2;
    }

    /// <summary>
    /// Only IDictionary objects can have keys; any other object, including null, gives false.
    /// </summary>
    public static bool hasKey<TKey>(object obj, TKey key)
    {
      var dict = obj as IDictionary;
      if (dict != null)
      {
        return dict.Contains(key);
      }
      return false;
    }




    /// <summary>
    /// A null list gives default(T). Both branches return on the loop's first pass.
    /// </summary>
    public static T find<T>(List<T> array, Predicate<T> match)
    {
      while (true)
      {
        switch (array)
        {
          case null:
            return default(T);

          default:
            return TypeScript.ArrayExtension.find(array, match);
        }
      }
    }


    public static bool toBoolean(object value)
    {
      return TypeScript.ObjectUtil.ToBoolean(value);
    }

    public static double rad2Degree(double rad)
    {
      return rad * 180 / TypeScript.Math.PI;
    }

    public static double degree2Rad(double angle)
    {
      return angle * TypeScript.Math.PI / 180;
    }

    /// <summary>
    /// The target is changed in place. A src that is null or not an IDictionary is ignored.
    /// </summary>
    public static void deepAssign(object target, object src)
    {
      if (src == null)
        return;
      var srcD = src as IDictionary;
      if (srcD == null)
        return;
      CreateDeepCopy(target, srcD);
    }

    /// <summary>
    /// Nested dictionaries are merged into the target's existing child object. If that child is
    /// null, the nested values are dropped rather than a new object created.
    /// </summary>
    private static void CreateDeepCopy(object a, IDictionary b)
    {
      foreach (object key in b.Keys)
      {
        object kvar = b[key];
        string skey = key.ToString();
        if (kvar is JsonElement)
        {
          JsonElement element = (JsonElement)kvar;
          CreateDeepCopy(a, element, skey);
        }
        else
        {
          IDictionary dicKvar = kvar as IDictionary;
          if (dicKvar == null)
          {
            _NativeExtension.setPropertyValue(a, skey, kvar);
          }
          else
          {
            object child = _NativeExtension.getPropertyValue(a, skey);
            if (child != null)
            {
              CreateDeepCopy(child, dicKvar);
            }
          }
        }
      }
    }

    /// <summary>
    /// JSON objects descend into the existing property named c and stop if it is null. Every other
    /// kind is converted and set on a under the name c.
    /// </summary>
    private static void CreateDeepCopy(object a, JsonElement b, string c)
    {
      if (b.ValueKind == JsonValueKind.Object)
      {
        a = _NativeExtension.getPropertyValue(a, c);
      }
      else
      {
        _NativeExtension.setPropertyValue(a, c, ConvertJsonElementToPrimitives(b));
        return;
      }
      if (a == null)
      {
        return;
      }
      foreach (var item in b.EnumerateObject())
      {
        CreateDeepCopy(a, item.Value, item.Name);
      }
    }



    /// <summary>
    /// Numbers always become double. Objects are returned as the JsonElement itself.
    /// </summary>
    private static object ConvertJsonElementToPrimitives(JsonElement elem)
    {
      switch (elem.ValueKind)
      {
        case JsonValueKind.Undefined:
          return null;
        case JsonValueKind.Object:
          return elem;
        case JsonValueKind.Array:
          return ConvertJsonElementToGenericList(elem);
        case JsonValueKind.String:
          return elem.GetString();
        case JsonValueKind.Number:
          return elem.GetDouble();
        case JsonValueKind.True:
        case JsonValueKind.False:
          return elem.GetBoolean();
        case JsonValueKind.Null:
          return null;
      }
      return elem;
    }

    /// <summary>
    /// The list type comes from the first element alone. Empty arrays and arrays starting with an
    /// object, array or null give null. Later elements must match the first one's kind, since
    /// GetString, GetBoolean and GetDouble throw InvalidOperationException on other kinds.
    /// </summary>
    private static object ConvertJsonElementToGenericList(JsonElement elem)
    {
      if (elem.ValueKind != JsonValueKind.Array)
        return null;
      var rtn = elem.GetArrayLength() > 0 ? elem[0].ValueKind : JsonValueKind.Undefined;
      switch (rtn)
      {
        case JsonValueKind.String:
          var strs = new List<string>();
          foreach (var item in elem.EnumerateArray()) strs.Add(item.GetString());
          return strs;
        case JsonValueKind.True:
        case JsonValueKind.False:
          var bools = new List<bool>();
          foreach (var item in elem.EnumerateArray()) bools.Add(item.GetBoolean());
          return bools;
        case JsonValueKind.Number:
          var dbls = new List<double>();
          foreach (var item in elem.EnumerateArray()) dbls.Add(item.GetDouble());
          return dbls;
      }
      return null;
    }

    #region Taken from HelperMethods
    /// <summary>
    /// Both lists null still gives false. Elements compare with ==, so a NaN anywhere makes the
    /// lists unequal.
    /// </summary>
    public static bool numberArrayEquals(List<double> a1, List<double> a2)
    {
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
      for (int i = 0; i < a1.Count; i++)
      {
        if (a1[i] != a2[i])
          return false;
      }
      return true;
    }
    #endregion
  }

}
