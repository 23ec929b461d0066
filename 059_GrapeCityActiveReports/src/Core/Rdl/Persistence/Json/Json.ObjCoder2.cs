/*
 * Builds JSON coders for types with a parameterless constructor through a fluent list of property
 * descriptors, each pairing a JSON name with an encode function and an optional decode setter.
 * Prop and Sub append descriptors, and End turns the list into a JsonCoder that writes them in
 * registration order and reads by creating a fresh object and applying setters by name. Sub
 * flattens a nested object's members into "parent.child" descriptors that only decode, plus one
 * parent descriptor that only encodes. JsonConverterBuilder wraps a finished coder as a
 * System.Text.Json converter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.ActiveReports.Rdl.Json.Common;
using JsonObject = GrapeCity.ActiveReports.Core.Rdl.Serializers.JsonObject;
using JsonProperty = GrapeCity.ActiveReports.Core.Rdl.Serializers.JsonProperty;
using static GrapeCity.ActiveReports.Core.Rdl.Serializers.PropertyAccessors;
using static GrapeCity.ActiveReports.Core.Rdl.Serializers.JsonCodec;
using static GrapeCity.ActiveReports.Core.Rdl.Serializers.JsonLiteral;
using static GrapeCity.ActiveReports.Core.Rdl.Serializers.JsonObject;

namespace GrapeCity.ActiveReports.Core.Rdl.Persistence.Json;

public sealed class JsonObjectCoderBuilder<TObject> where TObject : new()
{
    /// <summary>
    /// Registration order is both the write order and the read order. Names are not deduplicated,
    /// so registering one name twice writes it twice.
    /// </summary>
    private readonly List<PropertyDescriptor<TObject>> _properties = new();

    public JsonObjectCoderBuilder<TObject> Prop<TProperty>(
        string name, Expression<Func<TObject, TProperty>> getter,
        JsonCoder<TProperty> coder,
        Func<TProperty, bool>? skipOnWrite = null)
    {
        var get = ConvertToGetter(getter);
        var set = ConvertToSetter(getter);
        return Prop(name, coder, get, set, skipOnWrite);
    }

    public JsonObjectCoderBuilder<TObject> Prop<TProperty>(
        Expression<Func<TObject, TProperty>> getter,
        JsonCoder<TProperty> coder,
        Func<TProperty, bool>? skipOnWrite = null)
    {
        var propName = GetPropertyName(getter);
        var get = ConvertToGetter(getter);
        var set = ConvertToSetter(getter);
        return Prop(propName, coder, get, set, skipOnWrite);
    }

    public JsonObjectCoderBuilder<TObject> Prop<TProperty>(
        string name,
        JsonCoder<TProperty> coder,
        Func<TObject, TProperty> getterFn,
        Action<TObject, TProperty> setterFn,
        Func<TProperty, bool>? skipOnWrite = null)
    {
        // The setter always receives coder.Decode of the found value, or of Undefined when the
        // JSON lacks the name, so the coder decides what a missing property means.
        _properties.Add(
            new PropertyDescriptor<TObject>(
                name,
                Get: o =>
                {
                    // A null owner yields Undefined without calling the getter, which lets an
                    // Optional nested coder encode a null sub-object.
                    if (o is null)
                        return Undefined;

                    var value = getterFn(o);
                    // skipOnWrite only affects encoding; a skipped value still decodes normally
                    // when present.
                    return skipOnWrite is not null && skipOnWrite(value) ? Undefined : coder.Encode(value);
                },
                Set: (o, prop) => { setterFn(o, coder.Decode(prop)); }
            ));
        return this;
    }

    public JsonObjectCoderBuilder<TObject> Sub<TProperty>(
        Expression<Func<TObject, TProperty>> getter,
        Action<JsonObjectCoderBuilder<TProperty>> props,
        Func<TProperty, bool>? skipOnWrite = null
    ) where TProperty : new()
    {
        const string delimeter = ".";

        var name = GetPropertyName(getter);
        var getterFn = ConvertToGetter(getter);
        var ___ = ConvertToSetter(getter);

        var builder = new JsonObjectCoderBuilder<TProperty>();
        props(builder);

        // For example, Sub(x => x.Border, b => b.Prop(y => y.Width, c)) registers "Border.Width".
        // Its setter fetches the existing nested instance through getterFn and calls the child
        // setter on it, and its Get returns Undefined so the value is written only inside the
        // nested object.
        if (builder._properties.Count > 0)
            foreach (var (subName, _, setterFn) in builder._properties)
            {
                _properties.Add(
                    new PropertyDescriptor<TObject>(
                        name + delimeter + subName,
                        Get: _ => Undefined,
                        Set: (o, prop) => { setterFn?.Invoke(getterFn(o), prop); }
                    ));
            }
        // This parent entry is added after the flattened ones and has no setter, which makes
        // Convert route a JSON object under this name to the "name.child" entries.
        var coder = JsonCoders.Optional(builder.End());
        _properties.Add(
            new PropertyDescriptor<TObject>(
                name,
                Get: o =>
                {
                    var value = getterFn(o);
                    return skipOnWrite is not null && skipOnWrite(value) ? Undefined : coder.Encode(value);
                },
                Set: null
            ));
        return this;
    }

    /// <summary>
    /// Encoding includes every descriptor, flattened ones too, each contributing Undefined.
    /// Decoding accepts only a JsonObject variant.
    /// </summary>
    public JsonCoder<TObject> End() => new(
        o => new JsonObject(_properties.Select(x => new JsonProperty(x.Name, x.Get(o))).ToList().AsReadOnly()),
        variant =>
        {
            if (variant is not JsonObject jObj)
                throw new ArgumentException("Object was expected.");
            return Convert(jObj);
        }
    );

    private TObject Convert(JsonObject jObj)
    {
        // Each descriptor is matched by exact name with a linear scan that takes the first JSON
        // property of that name. Null Properties behaves like an empty object.
        var result = new TObject();

        foreach (var prop in _properties)
        {
            IJsonVariant value = Undefined;
            if (jObj.Properties is { })
                foreach (var jProp in jObj.Properties)
                {
                    if (jProp.Name == prop.Name)
                    {
                        value = jProp.Value;
                        break;
                    }
                }
            // Flattened entries have setters, so in this loop they first get the value under a
            // literal dotted key, usually Undefined. Their parent entry comes later in the list
            // and then overwrites them from the nested object.
            if (prop.Set is not null)
            {
                prop.Set(result, value);
            }
            else if (value is JsonObject v)
            {
                // Reading a nested object sets values on the instance that the new TObject already
                // holds and matches the JSON names against the declared sub-property names. So
                // TObject's constructor must create every object declared with Sub.
                var props = _properties.Where(x => x.Name.StartsWith(prop.Name + ".")).ToList();
                foreach (var p in props)
                {
                    foreach (var jProp in v.Properties)
                    {
                        if (p.Name == prop.Name + "." + jProp.Name)
                        {
                            // This uses the flattened "name.sub" descriptor that Sub
                            // registered. JSON properties with no such entry are ignored.
                            p.Set?.Invoke(result, jProp.Value);
                            break;
                        }
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// A null Set marks a Sub parent that only encodes.
    /// </summary>
    private record PropertyDescriptor<TItem>(string Name, Func<TItem, IJsonVariant> Get, Action<TItem, IJsonVariant>? Set) where TItem : new();
}

public static class JsonConverterBuilder
{
    public static JsonObjectCoderBuilder<TItem> Type<TItem>() where TItem : new() => new();

    /// <summary>
    /// Lets a converter be registered for a base type TConverterItem while the coder builds the
    /// concrete TItem.
    /// </summary>
    public static JsonConverter<TConverterItem> BuildConverter<TConverterItem, TItem>(this JsonObjectCoderBuilder<TItem> builder) where TItem : TConverterItem, new()
        => ToConverter<TConverterItem, TItem>(builder.End());

    internal static JsonConverter<TConverterItem> ToConverter<TConverterItem, TItem>(this JsonCoder<TItem> coder) where TItem : TConverterItem, new()
        => new CoderConverter<TConverterItem, TItem>(coder);

    private class CoderConverter<TConverterItem, TItem> : JsonConverter<TConverterItem> where TItem : TConverterItem
    {
        private JsonCoder<TItem> _coder;

        public CoderConverter(JsonCoder<TItem> coder)
        {
            _coder = coder;
        }

        public override TConverterItem Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // ParseValue consumes the whole current JSON value from the reader. The document is
            // disposed once decoding returns.
            using var doc = JsonDocument.ParseValue(ref reader);
            return (TConverterItem)(object)doc.RootElement.Read<TItem>(_coder);
        }

        public override void Write(Utf8JsonWriter writer, TConverterItem value, JsonSerializerOptions options)
            => _coder.Encode((TItem)value).Write(writer);
    }
}
