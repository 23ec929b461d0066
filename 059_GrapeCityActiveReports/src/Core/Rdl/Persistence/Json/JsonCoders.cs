using GrapeCity.ActiveReports.Core.Rdl.Serializers;
using GrapeCity.ActiveReports.Rdl.Json.Common;
using GrapeCity.ActiveReports.Rdl.Tools;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rdl.Persistence.Json
{
  public static class JsonCoders
  {
    public static JsonCoder<T> Default<T>(this JsonCoder<T> coder, T defValue)
    {
      return new JsonCoder<T>(
        x => !object.Equals(x, defValue) ? coder.Encode(x) : JsonLiteral.Undefined,
        variant => variant is JsonNullVariant ? defValue : coder.Decode(variant));
    }

    public static JsonCoder<T> NullAsUndefined<T>(this JsonCoder<T> coder)
    {
      return new JsonCoder<T>(
        x =>
        {
          var encoded = coder.Encode(x);
          return encoded is JsonNullVariant ? JsonLiteral.Null : encoded;
        },
        variant => variant is JsonNull ? coder.Decode(JsonLiteral.Undefined) : coder.Decode(variant));
    }

    [Obsolete("Use Default method instead.")]
    public static JsonCoder<T> Optional<T>(JsonCoder<T> coder, T defValue)
    {
      return new JsonCoder<T>(
        x => !object.Equals(x, defValue) ? coder.Encode(x) : JsonLiteral.Undefined,
        variant => variant is JsonNullVariant ? defValue : coder.Decode(variant));
    }

    public static JsonCoder<T> Enum<T>() where T : Enum
    {
      return new JsonCoder<T>(
        x => (IJsonVariant)new JsonString(x.ToString()),
        json =>
        {
          if (!(json is JsonString s))
            throw new FormatException("String value expected, but was " + json.GetType().Name);
          return (T)System.Enum.Parse(typeof(T), s.Value);
        }
      );
    }

    public static JsonCoder<TCollection> Collection<T, TCollection>(JsonCoder<T> itemCoder)
      where TCollection : Collection<T>, new()
    {
      return new JsonCoder<TCollection>(
        (TCollection collection) =>
          (IJsonVariant)new JsonArray(collection.Select(itemCoder.Encode).ToArray()),
        variant =>
        {
          if (!(variant is JsonArray a))
            throw new FormatException("Array value expected, but was " + variant.GetType().Name);

          return CreateCollection<TCollection, T>(a.Items.Select(itemCoder.Decode));
        }
      );
    }

    public static JsonCoder<TCollection> CollectionDefEmpty<T, TCollection>(JsonCoder<T> itemCoder)
      where TCollection : Collection<T>, new()
    {
      var coder = Collection<T, TCollection>(itemCoder);
      return new JsonCoder<TCollection>(
        x => x.Count != 0 ? coder.Encode(x) : JsonLiteral.Undefined,
        variant => variant is JsonNullVariant ? new TCollection() : coder.Decode(variant));
    }

    public static JsonCoder<TCollection> CollectionDefNull<T, TCollection>(JsonCoder<T> itemCoder)
      where TCollection : Collection<T>, new()
    {
      return Collection<T, TCollection>(itemCoder)
        .Default(null);
    }

    private static TCollection CreateCollection<TCollection, T>(IEnumerable<T> items) where TCollection : Collection<T>, new()
    {
      var collection = new TCollection();
      collection.AddRange(items);
      return collection;
    }

    public static JsonCoder<IList<T>> List<T>(JsonCoder<T> itemCoder)
    {
      return new JsonCoder<IList<T>>(
        (IList<T> collection) => (IJsonVariant)new JsonArray(collection.Select(itemCoder.Encode).ToArray()),
        variant =>
        {
          if (!(variant is JsonArray a))
            throw new FormatException("Array value expected, but was " + variant.GetType().Name);

          return CreateList(a.Items.Select(itemCoder.Decode));
        }
      );
    }

    public static JsonCoder<IList<T>> ListDefEmpty<T>(JsonCoder<T> itemCoder)
    {
      var coder = List<T>(itemCoder);
      return new JsonCoder<IList<T>>(
        x => x.Count != 0 ? coder.Encode(x) : JsonLiteral.Undefined,
        variant => variant is JsonNullVariant ? new List<T>() : coder.Decode(variant));
    }

    private static IList<T> CreateList<T>(IEnumerable<T> items)
    {
      var collection = new List<T>();
      collection.AddRange(items);
      return collection;
    }

    public static readonly JsonCoder<string> String = new JsonCoder<string>(
      x => JsonLiteral.String(x),
      x =>
      {
        if (!(x is JsonString s))
          throw new FormatException("String value expected, but was " + x.GetType().Name);
        return s.Value;
      });

    public static readonly JsonCoder<string> StringDefNull = String.Default(null);

    public static readonly JsonCoder<string> StringDefEmpty= String.Default(string.Empty);

    public static readonly JsonCoder<int> Int = new JsonCoder<int>(
      i => new JsonNumber(i),
      variant =>
      {
        if (!(variant is JsonNumber n))
          throw new FormatException("Integer value expected.");
        return Convert.ToInt32(n.Value);
      }); 

    public static readonly JsonCoder<int> IntDefZero = Int.Default(0);

    public static readonly JsonCoder<double> Double = new JsonCoder<double>(
      i => new JsonNumber((float) i),
      variant =>
      {
        if (!(variant is JsonNumber))
          throw new FormatException("Double value expected.");
        var n = variant as JsonNumber;
        return Convert.ToDouble(n.Value);
      });

    public static readonly JsonCoder<double?> NullableDouble = new JsonCoder<double?>(
      x => x != null ? Double.Encode(x.Value) : (IJsonVariant)JsonLiteral.Undefined,
      variant => variant is JsonNullVariant ? default(double?) : Double.Decode(variant));

    public static readonly JsonCoder<bool> Bool = new JsonCoder<bool>(
      x => !x ? (IJsonVariant)JsonLiteral.False : JsonLiteral.True,
      x =>
      {
        if (x is JsonFalse)
          return false;
        if (x is JsonTrue)
          return true;
        throw new FormatException("Bool value expected, but was " + x.GetType().Name);
      });

    public static readonly JsonCoder<bool> BoolDefFalse = Bool.Default(false);

    public static JsonCoder<T> Optional<T>(this JsonCoder<T> coder)
    {
      return new JsonCoder<T>(arg =>
      {
        if (arg == null)
          return JsonLiteral.Undefined;

        var obj = coder.Encode(arg);
        if (obj is JsonObject variant && variant.Properties.Count(x => !(x.Value is JsonNullVariant)) == 0)
          return JsonLiteral.Undefined;
        return obj;
      }, variant =>
      {
        return coder.Decode(variant is JsonNullVariant ? null : variant);
      });
    }
  }
}
