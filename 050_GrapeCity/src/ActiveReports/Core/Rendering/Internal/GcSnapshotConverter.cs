/*
 * Serializes objects of `T` by reflecting over their public instance properties and fields that
 * lack `IgnoreDataMember`, and rebuilds them through a constructor. `Write` can add a `"$type"`
 * name from `TypeCache`, and it skips null and empty-collection members. `Read` gathers each JSON
 * property into a `MemberValue`, resolving members on the requested type or on the type named by
 * `"$type"`. `CreateObject` then asks `TypeCache` for a constructor by member count and fills its
 * arguments. `MemberValue` carries a name, declared type and value between these steps.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

internal class PolymorphicJsonConverter<T> : JsonConverter<T>
{
    private const string TypePropertyName = "$type";

    /// <summary>
    /// When true, `Write` records the runtime type name so that `Read` can rebuild the subtype
    /// instead of the requested type.
    /// </summary>
    private readonly bool _saveType;

    public PolymorphicJsonConverter(bool saveType = false)
    {
        _saveType = saveType;
    }

    public override bool CanConvert(Type typeToConvert)
    {
        return typeof(T).IsAssignableFrom(typeToConvert);
    }

    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var members = new List<MemberValue>();
        // Starts as the requested type; a `"$type"` property switches it, and only members read
        // after that point are looked up on the new type.
        var type = typeToConvert;
        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                break;
            }

            if (reader.TokenType != JsonTokenType.PropertyName)
            {
                continue;
            }

            var propertyName = reader.GetString();
            reader.Read();

            switch (propertyName)
            {
                case TypePropertyName:
                    var typeName = reader.GetString();
                    var resolvedType = TypeCache.GetTypeFromName(typeName);
                    // A resolved type must be assignable to `T`, otherwise a `JsonException` stops
                    // the read.
                    if (resolvedType != null && !typeof(T).IsAssignableFrom(resolvedType))
                    {
                        throw new JsonException($"Type '{typeName}' is not compatible with {typeof(T).Name}.");
                    }
                    type = resolvedType;
                    break;
                default:
                    var member = TypeCache.GetMember(type, propertyName);
                    // List-typed members are read as arrays; see `GetMemberType`.
                    member.Value = JsonSerializer.Deserialize(ref reader, GetMemberType(member.Type), options);
                    members.Add(member);
                    break;
            }
        }
        return CreateObject(type, members);
    }

    /// <summary>
    /// A member whose generic definition is `IReadOnlyList&lt;&gt;`, for example
    /// `IReadOnlyList&lt;int&gt;`, is read as `int[]`, which that member type accepts. Other types
    /// pass through unchanged.
    /// </summary>
    private Type GetMemberType(Type type)
    {
        if (type.IsGenericType)
        {
            if (typeof(IReadOnlyList<>).IsAssignableFrom(type.GetGenericTypeDefinition()))
            {
                return type.GetGenericArguments()[0].MakeArrayType();
            }
        }
        return type;
    }

    private T CreateObject(Type type, List<MemberValue> members)
    {
        var ctor = TypeCache.GetConstructor(type, members.Count);
        // With no constructor for this member count, the result is `default`, which is null for
        // reference types.
        if (ctor == null)
        {
            return default;
        }
        var parameters = ctor.GetParameters().ToList();
        var args = new object[parameters.Count];
        foreach (var value in members)
        {
            // Matches by parameter name ignoring case, so member `"Items"` fills parameter
            // `"items"`. Failing that, it takes the first parameter whose type accepts the value;
            // a null value never matches by type. Parameters left unmatched stay null.
            var m = parameters.FindIndex(p => string.Equals(p.Name,value.Name,StringComparison.OrdinalIgnoreCase));
            if (m == -1)
            {
                m = parameters.FindIndex(p => p.ParameterType.IsInstanceOfType(value.Value));
            }
            if (m != -1)
            {
                args[m] = value.Value;
            }
        }
        return (T)ctor.Invoke(args.ToArray());
    }

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        if (value == null)
        {
            // A null value throws here instead of being written as JSON null.
            throw new ArgumentNullException(nameof(value));
        }

        var type = value.GetType();
        var members = GetMembers(type, value);

        writer.WriteStartObject();
        if (_saveType)
        {
            writer.WriteString(TypePropertyName, TypeCache.GetTypeName(type));
        }

        if (members.Any())
        {
            foreach (var member in members)
            {
                if (member.Value != null)
                {
                    // Empty arrays and empty `IReadOnlyList` members are left out, read through
                    // `Length` or `Count`. They are then absent in `Read`, so its constructor
                    // lookup counts fewer members.
                    if (member.Type.IsArray &&
                        (int)GetValue(member.Value, "Length") == 0
                        ||
                        member.Type.IsGenericType &&
                        typeof(IReadOnlyList<>).IsAssignableFrom(member.Type.GetGenericTypeDefinition()) &&
                        (int)GetValue(member.Value, member.Value.GetType().IsArray ? "Length" : "Count") == 0)
                    {
                        continue;
                    }

                    writer.WritePropertyName(member.Name);
                    JsonSerializer.Serialize(writer, member.Value, member.Type, options);
                }
            }
        }

        writer.WriteEndObject();
    }

    /// <summary>
    /// Lists properties first and fields after. A null target gives null values, which leaves only
    /// names and types.
    /// </summary>
    private static MemberValue[] GetMembers(Type type, object target = null)
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
        return
            type.GetProperties(flags).Where(p => !p.GetCustomAttributes().Any(a => a is IgnoreDataMemberAttribute))
                .Select(p => new MemberValue(p.Name, p.PropertyType, GetValue(target,p.Name)))
                .Concat(
                    type.GetFields(flags).Where(f => !f.GetCustomAttributes().Any(a => a is IgnoreDataMemberAttribute))
                        .Select(f => new MemberValue(f.Name, f.FieldType, GetValue2(target,f.Name))))
                .ToArray();
    }

    /// <summary>
    /// Wraps a reflection failure with the type and member name; a missing property gives null.
    /// </summary>
    private static object GetValue(object obj, string name)
    {
        try
        {
            return obj?.GetType()
                .GetProperty(name, BindingFlags.Public | BindingFlags.Instance)
                ?
                .GetValue(obj);
        }
        catch (Exception ex)
        {
            throw new Exception($"Cannot get value of {obj?.GetType().Name ?? "null"}.{name}",ex);
        }
    }
    
    /// <summary>
    /// Field counterpart of `GetValue`, without the exception wrapping.
    /// </summary>
    private static object GetValue2(object obj, string name)
    {
        return obj?.GetType()
            .GetField(name, BindingFlags.Public | BindingFlags.Instance)
            ?
            .GetValue(obj);
    }
}

/// <summary>
/// `Value` is mutable because `Read` fills it in after `TypeCache.GetMember` supplies the name and
/// type.
/// </summary>
internal class MemberValue
{
    public readonly string Name;
    public readonly Type Type;
    public object Value;

    public MemberValue(string name, Type type, object value = null)
    {
        Name = name;
        Type = type;
        Value = value;
    }
}
