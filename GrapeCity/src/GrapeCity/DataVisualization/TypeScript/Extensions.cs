/*
 * Gives any object JavaScript-style helpers for C# code written to mirror TypeScript: a lowercase
 * toString, a conversion from any generic List to a List<T>, and a cast that can wrap a value in a
 * DataValueType instead of casting it.
 */
using System.Collections.Generic;
using System.Reflection;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.TypeScript
{
    public static class Extensions
    {
        public static string toString(this object obj)
        {
            return obj.ToString();
        }


        public static List<T> asArray<T>(this object obj)
        {
            // A List<T> of exactly the requested type is returned as the same instance, not a
            // copy; any other generic List (type name "List`1") is copied into a new List<T>, and
            // every other object throws.
            if (obj is List<T> list)
                return list;
            else if (obj.GetType().Name == "List`1")
            {
                var l = new List<T>();
                if (obj is List<object> objectList)
                {
                    foreach (var t in objectList)
                    {
                        l.Add((T)t);
                    }
                }
                else
                {
                    // For lists of another element type, Count and the indexer "Item" are read by
                    // reflection, and each element is cast to T, so an element that cannot be cast
                    // throws InvalidCastException.
                    var count = (int)obj.GetType().GetProperty("Count").GetValue(obj);
                    var getItem = obj.GetType().GetProperty("Item");
                    for (int i = 0; i < count; i++)
                    {
                        l.Add((T)getItem.GetValue(obj, new object[] { i }));
                    }
                }
                return l;
            }

            throw new System.InvalidOperationException("asArray");
        }

        public static T As<T>(this object obj)
        {
            // A null input yields default(T); asking for DataValueType wraps the object in a new
            // DataValueType rather than casting it.
            if (obj == null)
                return default(T);
            if (typeof(T) == typeof(DataValueType))
            {
                return (T)(object)new DataValueType(obj);
            }
            return (T)obj;
        }
    }
}
