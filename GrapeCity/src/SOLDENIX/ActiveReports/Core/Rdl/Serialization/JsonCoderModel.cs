/*
 * Defines a small JSON-like value model (strings, float numbers, arrays, property bags,
 * true/false/null markers and a separate NullValue) and coders that pair an encode function with a
 * decode function to map .NET values to and from it. Coders holds ready-made string and int coders
 * plus builders that wrap an existing coder and delegate to it. Optional and Default map a chosen
 * default value to ValueFactory.Undefined on encode and map NullValue back to that default on
 * decode. Collection encodes each item through an item coder into a JsonVariantArray. Decoders
 * throw FormatException when the value has the wrong shape.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
readonly record struct JsonVariantString(string Value) : Value2;
readonly record struct PropertyBag2(IReadOnlyList<PropertyItem> Properties) : Value2;
readonly record struct JsonVariantNumber(float Value) : Value2;
readonly record struct JsonVariantArray(Value2[] Items) : Value2;
/// <summary>
/// NullValue is separate from JsonVariantNull, and the wrappers below treat only NullValue as
/// absent, so a JsonVariantNull is handed on to the inner decoder.
/// </summary>
readonly record struct NullValue : Value2;
readonly record struct JsonVariantTrue : Value2;
readonly record struct JsonVariantFalse : Value2;
readonly record struct JsonVariantNull : Value2;
record struct PropertyItem(string Name, Value2 Value);
/// <summary>
/// Fixes the encoded side of Coder to Value2, so coders for different .NET types can be combined
/// into one value tree.
/// </summary>
record Coder2<T0>(Func<T0, Value2> Encode, Func<Value2, T0> Decode) : Coder<T0, Value2>(Encode, Decode);
record Coder<T0, T1>(Func<T0, T1> Encode, Func<T1, T0> Decode)
{
    public Func<T0, T1> Encode { get; } = Encode;
    public Func<T1, T0> Decode { get; } = Decode;
}
static class Coders
{
    public static readonly Coder2<string> String = new Coder2<string>(
        value => ValueFactory.String(value),
        value =>
        {
            return value is JsonVariantString text
                ? text.Value
                : throw new FormatException("String value expected, but was " + value.GetType().Name)
            ;
        }
    );
    /// <summary>
    /// A null string encodes as Undefined, and NullValue decodes to null; StringDefEmpty does the
    /// same with the empty string.
    /// </summary>
    public static readonly Coder2<string> StringDefNull = Optional(String, null);
    public static readonly Coder2<string> StringDefEmpty = Optional(String, string.Empty);
    public static readonly Coder2<int> Int = new Coder2<int>(
        value => new JsonVariantNumber(value),
        value =>
        {
            // Convert.ToInt32 on a float rounds to the nearest integer with ties to even, so 2.5
            // gives 2 and 3.5 gives 4; values outside the int range throw OverflowException rather
            // than FormatException.
            return value is JsonVariantNumber number
                ? Convert.ToInt32(number.Value)
                : throw new FormatException("Integer value expected.")
            ;
        }
    );
    public static readonly Coder2<int> IntDefZero = Optional(Int, 0);

    public static Coder2<T0> Default<T0>(this Coder2<T0> coder, T0 defValue)
    {
        return new Coder2<T0>(
            item =>
            {
                // object.Equals compares by value and accepts a null default, so a coder with
                // default 0 encodes 0 as Undefined and 5 as a number.
                return object.Equals(item, defValue)
                    ? ValueFactory.Undefined
                    : coder.Encode(item);
            },
            item =>
            {
                // Only NullValue yields the default; every other value, including JsonVariantNull,
                // goes to the wrapped decoder.
                return item is NullValue
                    ? defValue
                    : coder.Decode(item);
            }
        );
    }

    public static Coder2<T0> Optional<T0>(Coder2<T0> coder, T0 defValue)
    {
        return new Coder2<T0>(
            item =>
            {
                return object.Equals(item, defValue)
                    ? ValueFactory.Undefined
                    : coder.Encode(item);
            },
            item =>
            {
                return item is NullValue
                    ? defValue
                    : coder.Decode(item)
                ;
            }
        );
    }

    public static Coder2<TCollection> Collection<T0, TCollection>(Coder2<T0> itemCoder) where TCollection : Collection<T0>, new()
    {
        return new Coder2<TCollection>(
            items =>
            {
                return new JsonVariantArray(items.Select(itemCoder.Encode).ToArray());
            },
            item =>
            {
                // Items are decoded in array order, and any item decoder exception propagates out
                // of the whole collection decode.
                return item is JsonVariantArray variantArray
                    ? ToCollection<TCollection, T0>(variantArray.Items.Select(itemCoder.Decode))
                    : throw new FormatException("Array expected")
                ;
            }
        );
    }
    public static Coder2<TCollection> CollectionDefNull<T0, TCollection>(Coder2<T0> itemCoder) where TCollection : Collection<T0>, new()
    {
        // For a reference-type collection, default is null, so a null collection encodes as
        // Undefined and NullValue decodes to null rather than to an empty collection.
        return Optional(Collection<T0, TCollection>(itemCoder), default);
    }

    private static T0 ToCollection<T0, T1>(IEnumerable<T1> items) where T0 : Collection<T1>, new()
    {
        var result = new T0();
        result.AddRange(items);
        return result;
    }
    public static Coder2<T0> Optional<T0>(this Coder2<T0> coder)
    {
        return new Coder2<T0>(
            item =>
            {
                Value2 encoded = coder.Encode(item);
                if (encoded is PropertyBag2 obj)
                {
                    // A bag whose properties are all NullValue, or which has no properties, is
                    // dropped as Undefined; for example {A: NullValue} becomes Undefined, while
                    // {A: NullValue, B: "x"} is kept.
                    return obj.Properties.Count(p => p.Value is not NullValue) > 0
                        ? encoded
                        : ValueFactory.Undefined
                    ;
                }

                // Encodings that are not property bags pass through unchanged.
                return encoded;
            },
            item =>
            {
                // no type check necessary: any type is acceptable for optional types.
                return coder.Decode(item is NullValue ? default(PropertyBag2) : item);
            }
        );
    }

}
}
