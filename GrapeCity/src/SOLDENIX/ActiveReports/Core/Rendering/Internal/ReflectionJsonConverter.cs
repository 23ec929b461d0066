using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.Enterprise.Data.DataEngine.Collections;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class JsonMember
	{
		public readonly string Name;
		public readonly Type Type;
		public object Value;

		public JsonMember(string name, Type type, object value = null)
		{
			Name = name;
			Type = type;
			Value = value;
		}
	}

	/// <summary>
	/// Reads and writes objects of T through their public instance properties and fields; with
	/// writeJsonType a "$type" name is written so that Read can rebuild the derived type.
	/// </summary>
	internal class ReflectionJsonConverter<T> : JsonConverter<T>
	{
		private readonly bool _writeJsonType;

		public ReflectionJsonConverter(bool writeJsonType = false)
		{
			_writeJsonType = writeJsonType;
		}

		public override bool CanConvert(Type typeToConvert)
		{
			return typeof(T).IsAssignableFrom(typeToConvert);
		}

		public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			var members = new List<JsonMember>();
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
				// "$type" must come before the other members, since each member is looked up on
				// the type known at the time its name is read.
				if (propertyName == "$type")
				{
					type = ReflectionTypeRegistry.GetTypeFromName(reader.GetString());
				}
				else
				{
					var member = ReflectionTypeRegistry.GetMember(type, propertyName);
					// Members of the library's read-only list type are deserialized as an array of
					// the element type, for example a list of int becomes int[].
					member.Value = JsonSerializer.Deserialize(ref reader, ImReadOnlyListConverter(member.Type), options);
					members.Add(member);
				}
			}
			return Create(type, members);
		}

		private Type ImReadOnlyListConverter(Type memberType)
		{
			if (memberType.IsGenericType && typeof(GrapeCity.Enterprise.Data.DataEngine.Collections.IReadOnlyList<>).IsAssignableFrom(memberType.GetGenericTypeDefinition()))
			{
				return memberType.GetGenericArguments()[0].MakeArrayType();
			}

			return memberType;
		}

		private T Create(Type type, List<JsonMember> members)
		{
			// The constructor is chosen by the number of members present in the JSON, so members
			// left out when empty on write change which constructor is found.
			var ctor = ReflectionTypeRegistry.GetConstructor(type, members.Count);
			// If no matching constructor is found, default(T) is returned.
			var result = default(T);
			if (ctor != null)
			{
				//get all params from constructor and try to set it from members
				var ctorParams = ctor.GetParameters().ToList();
				var args = new object[ctorParams.Count];
				foreach (var v in members)
				{
					// Members are matched to parameters by name ignoring case; failing that, the
					// first parameter whose type accepts the value gets it, which may overwrite an
					// earlier match.
					var paramIndex = ctorParams.FindIndex(p => string.Equals(p.Name, v.Name, StringComparison.OrdinalIgnoreCase));
					if (paramIndex == -1)
					{
						paramIndex = ctorParams.FindIndex(p => p.ParameterType.IsInstanceOfType(v.Value));
					}

					if (paramIndex != -1)
					{
						args[paramIndex] = v.Value;
					}
				}

				// Parameters with no matching member are passed as null.
				result = (T) ctor.Invoke(args.ToArray());
			}

			return result;
		}

		public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
		{
			if (value == null)
				throw new ArgumentNullException(nameof(value));

			var type = value.GetType();
			var members = GetMemberInfos(type, value);
			writer.WriteStartObject();
			if (_writeJsonType)
			{
				writer.WriteString("$type", ReflectionTypeRegistry.GetTypeName(type));
			}

			if (members.Length > 0)
			{
				foreach (var memberInfo in members)
				{
					// Null members, empty arrays and empty read-only lists are not written; on
					// Read those parameters end up null.
					if (memberInfo.Value == null) continue;
					if (memberInfo.Type.IsArray && (int) GetPropertyValue(memberInfo.Value, "Length") == 0) continue;
					if (memberInfo.Type.IsGenericType &&
						typeof(GrapeCity.Enterprise.Data.DataEngine.Collections.IReadOnlyList<>).IsAssignableFrom(memberInfo.Type.GetGenericTypeDefinition()) &&
						(int) GetPropertyValue(memberInfo.Value, "Count") == 0) continue;
					writer.WritePropertyName(memberInfo.Name);
					// Serialized with the declared member type, not the runtime type of the value.
					JsonSerializer.Serialize(writer, memberInfo.Value, memberInfo.Type, options);
				}
			}
			writer.WriteEndObject();
		}

        private static JsonMember[] GetMemberInfos(Type type, object target = null)
        {
            var bfi = System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public;
		
            var members = new List<JsonMember>();
            
            // Members marked IgnoreDataMember are left out of both properties and fields.
            members.AddRange(type
                .GetProperties(bfi)
                .Where(m => !m.GetCustomAttributes().Any(attr => attr is System.Runtime.Serialization.IgnoreDataMemberAttribute))
                .Select(p => new JsonMember(p.Name, p.PropertyType, GetPropertyValue(target, p.Name))));

            members.AddRange(type
                .GetFields(bfi)
                .Where(m => !m.GetCustomAttributes().Any(attr => attr is System.Runtime.Serialization.IgnoreDataMemberAttribute))
                .Select(f => new JsonMember(f.Name, f.FieldType, GetFieldValue(target, f.Name))));

            return members.ToArray();
        }

        private static object GetPropertyValue(object target, string name)
        {
            try
            {
                return target?.GetType()
                        .GetProperty(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)?
                        .GetValue(target);
            }
            catch (Exception e)
            {
                // Wraps getter failures with the type and member name so the failing member can be
                // identified.
                throw new Exception($"Cannot get value of {target?.GetType().Name ?? "null"}.{name}", e);
            }
        }

        private static object GetFieldValue(object target, string name)
        {
            return target?.GetType()
                    .GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)?
                    .GetValue(target);
        }
    }
}
