/*
 * Serializes and deserializes arbitrary objects through System.Text.Json by reflecting over their
 * public instance properties. Read collects each JSON member whose name matches a property into a
 * list of PropertyEntry values, then CreateInstance picks a constructor, fills its parameters from
 * that list and assigns every collected value again through setters or backing fields. Write takes
 * the properties of the value's runtime type, keeps only those IsValid accepts, and serializes
 * each under its declared property type. IsValid drops ignored names and types, obsolete members,
 * values equal to a declared or tabled default, empty strings and collections, invalid lengths,
 * and nested objects with nothing of their own to write.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Reflection;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using Border = GrapeCity.ActiveReports.PageReportModel.Border;

	class ReflectiveJsonConverter<T> : System.Text.Json.Serialization.JsonConverter<T>
	{
		public override bool CanConvert(Type typeToConvert)
		{
			return typeof(T).IsAssignableFrom(typeToConvert);
		}

		public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			var properties = new List<PropertyEntry>();
			var type = typeToConvert;
			var members = GetPropertyEntries(type);
			// Read first steps past the opening StartObject; nested values are consumed whole by
			// Deserialize, so the EndObject that stops this loop belongs to this object. Unknown
			// names are skipped with their values.
			while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
			{
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var propertyName = reader.GetString();
					// Name matching is exact and case-sensitive.
					var member = members.Where(m => m.Name == propertyName).FirstOrDefault();
					if (member != null)
					{
						// A failure while reading a non-generic reference type is rethrown; for
						// generic or value types it is swallowed and the entry keeps the null it
						// was created with.
						try
						{
							member.Value = JsonSerializer.Deserialize(ref reader, member.Type, options);
						}
						catch when (!member.Type.IsGenericType && !member.Type.IsValueType)
						{
							throw;
						}
						catch
						{
						}
						// The entry is added even when reading failed. A name repeated in the JSON
						// adds the same entry twice, holding the last value read.
						properties.Add(member);
					}
					else
						reader.Skip();
				}
			}
			return (T)CreateInstance(type, properties);
		}

		/// <summary>
		/// Returns null when MapConstructor finds no usable constructor, so no property is applied.
		/// Each parameter is bound by a case-insensitive name match, otherwise by the first
		/// parameter whose type accepts the value; null values can only bind by name, and a slot
		/// already filled keeps its first value. Unbound parameters are passed as null.
		/// </summary>
		protected object CreateInstance(Type type, List<PropertyEntry> properties)
		{
			var constructor = MapConstructor(type);
			object value = null;
			if (constructor != null)
			{
				var parameters = constructor.GetParameters().ToList();
				if (parameters.Count > 0)
				{
					var args = new object[parameters.Count];
					foreach (var property in properties)
					{
						int param = parameters.FindIndex(t => string.Equals(t.Name, property.Name, StringComparison.CurrentCultureIgnoreCase));
						if (param == -1)
							param = parameters.FindIndex(t => t.ParameterType.IsInstanceOfType(property.Value));
						if (param != -1 && args[param] == null)
							args[param] = property.Value;
					}

					value = constructor.Invoke(args.ToArray());
				}
				else
					value = constructor.Invoke(null);

				// Every collected value is applied after construction, including values already
				// passed to the constructor.
				foreach (var property in properties)
				{
					// For a getter-only property, items are appended when it already holds an
					// ExpressionInfoCollection, and the value is then also written into the field
					// GetField finds.
					if (!property.Property.CanWrite)
					{
						// fill property that has getter only
						var propValue = property.Property.GetValue(value);
						if (propValue != null)
						{
							if (propValue is ExpressionInfoCollection info)
							{
								var input = property.Value as ExpressionInfoCollection;
								info.AddRange(input);
							}
						}

						var field = GetField(type, property.Property.Name, property.Type);
						if (field != null)
						{
							field.SetValue(value, property.Value);
						}
					}
					else
					{
						property.Property.SetValue(value, property.Value);
					}
				}
			}
			return value;
		}

		public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
		{
			// The runtime type is reflected, so members of derived types are included; an object
			// with no accepted properties is written as an empty object.
			var type = value.GetType();
			var properties = GetPropertyEntries(type, value);
			writer.WriteStartObject();
			if (properties.Count > 0)
			{
				foreach (var property in properties)
				{
					writer.WritePropertyName(property.Name);
					// The declared property type selects the converter, not the runtime type of
					// the value.
					JsonSerializer.Serialize(writer, property.Value, property.Type, options);
				}
			}
			writer.WriteEndObject();
		}

		/// <summary>
		/// Pairs a reflected property with the value read from JSON or from the object being
		/// written.
		/// </summary>
		protected class PropertyEntry
		{
			public PropertyEntry(System.Reflection.PropertyInfo property, object value = null)
			{
				Property = property;
				Value = value;
			}

			public object Value;
			public readonly System.Reflection.PropertyInfo Property;
			public string Name => Property.Name;

			public Type Type => Property.PropertyType;
		}

		/// <summary>
		/// Property names that are never written. The set belongs to each converter instance, and
		/// AddIgnoredPropertyNames extends it; Read does not consult it.
		/// </summary>
		private readonly HashSet<string> _ignoredStrings = new HashSet<string>(new[]
		{
			"Parent", "ParentStyle", "Site", "Container", "ScopeName", "ParentScope", "ChildScopes", "ReportItemsInScope"
		});


		/// <summary>
		/// Fallback defaults used when a property has no DefaultValueAttribute. Lookup uses the
		/// exact owner type passed to IsValid, so a subclass does not pick up its base class entry.
		/// Values are compared as invariant strings: Columns = 1 becomes "1", and an enum becomes
		/// its name, such as "Auto".
		/// </summary>
		private static readonly IDictionary<Type, IDictionary<string, object>> IgnoredDefaultValues = new Dictionary<Type, IDictionary<string, object>>()
		{
			{ typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Report), new Dictionary<string, object>()
				{
					{"DataElementStyle", DataElementStyle.AttributeNormal}
				}
			},
			{ typeof(GrapeCity.ActiveReports.Rdl.Json.Design.Page), new Dictionary<string, object>()
				{
					{"Columns", 1},
					{"ColumnSpacing", Length.Zero}
				}
			},
			{ typeof(TextItem), new Dictionary<string, object>()
				{
					{"DataElementStyle", DataElementStyle.Auto},
					{"DataElementOutput", DataElementOutput.Auto}
				}
			},
			{ typeof(ReportItem), new Dictionary<string, object>()
				{
					{"DataElementStyle", DataElementStyle.Auto},
					{"DataElementOutput", DataElementOutput.Auto}
				}
			},
			{ typeof(Visibility), new Dictionary<string, object>()
				{
					{"Hidden", false}
				}
			},
			{ typeof(ToggleImage), new Dictionary<string, object>()
				{
					{"InitialState", false}
				}
			},
		};

		/// <summary>
		/// Properties whose declared type is exactly one of these are never written.
		/// </summary>
		private static readonly HashSet<Type> IgnoredTypes = new HashSet<Type>()
		{
			typeof(IReportComponent),
			typeof(ReportComponentCollection),
			typeof(StyleType)
		};

		/// <summary>
		/// Owner types whose ExpressionInfo properties are written only when set and not inherited,
		/// and whose ImageSource properties only when not Inherited.
		/// </summary>
		private static readonly HashSet<Type> StyleTypes = new HashSet<Type>()
		{
			typeof(Style),typeof(Border),
			typeof(BorderColor), typeof(BorderWidth), typeof(BorderStyle), typeof(BackgroundImage)
		};

		/// <summary>
		/// Fixed constructor choices selected by parameter count; First throws while the type
		/// initializes if a listed type has no such constructor.
		/// </summary>
		private static readonly Dictionary<Type, ConstructorInfo> ConstructorMaps = new Dictionary<Type, ConstructorInfo>
		{
			{typeof(CustomPropertyDefinition), typeof(CustomPropertyDefinition).GetConstructors().First(t=>t.GetParameters().Length==2) },
			{typeof(GrapeCity.ActiveReports.Rdl.Json.Design.ReportItemStub), typeof(GrapeCity.ActiveReports.Rdl.Json.Design.ReportItemStub).GetConstructors().First(t=>t.GetParameters().Length==1) },
			{typeof(GrapeCity.ActiveReports.Rdl.Json.Design.TablixHierarchy), typeof(GrapeCity.ActiveReports.Rdl.Json.Design.TablixHierarchy).GetConstructors().First(t=>t.GetParameters().Length==2) },
			{typeof(GrapeCity.ActiveReports.Rdl.Json.Design.TablixBody), typeof(GrapeCity.ActiveReports.Rdl.Json.Design.TablixBody).GetConstructors().First(t=>t.GetParameters().Length==2) }
		};

		/// <summary>
		/// Falls back to a public parameterless constructor, or null when there is none.
		/// </summary>
		private static ConstructorInfo MapConstructor(Type type)
		{
			if (ConstructorMaps.TryGetValue(type, out var ci))
				return ci;
			return type.GetConstructors().FirstOrDefault(t => t.GetParameters().Length == 0);
		}

		/// <summary>
		/// With no target, as in Read, entries carry null values and are not filtered; with a
		/// target, values are read from it and filtered through IsValid.
		/// </summary>
		protected List<PropertyEntry> GetPropertyEntries(Type type, object target = null)
		{
			PropertyEntry[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
				.Select(property => new PropertyEntry(property, Get(target, property.Name))).ToArray();

			if (target != null)
				properties = properties.Where(t => IsValid(t, type)).ToArray();

			return properties.ToList();
		}

		protected void AddIgnoredPropertyNames(params string[] values)
		{
			_ignoredStrings.AddRange(values);
		}

		/// <summary>
		/// Looks the property up again on the runtime type of src; a null src gives null.
		/// </summary>
		private static object Get(object src, string prop)
			=> src?.GetType().GetProperty(prop, BindingFlags.Public | BindingFlags.Instance)?.GetValue(src);

		/// <summary>
		/// Matches a field of exactly the given type whose name contains the property name,
		/// ignoring case; for example property Items matches a field named _items. The first match
		/// in reflection order wins.
		/// </summary>
		private FieldInfo GetField(Type type, string fieldName, Type fieldType)
			=> type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
					.FirstOrDefault(t => t.Name.ToLower().Contains(fieldName.ToLower()) && t.FieldType == fieldType);

		/// <summary>
		/// Decides whether a property is written. The checks run in order and the first one that
		/// applies returns.
		/// </summary>
		private bool IsValid(PropertyEntry property, Type type)
		{
			if (_ignoredStrings.Contains(property.Name) || IgnoredTypes.Contains(property.Type) || property.Property.GetCustomAttributes(typeof(ObsoleteAttribute), true).Any())
				return false;
			var defaultValue = (System.ComponentModel.DefaultValueAttribute)property.Property.GetCustomAttributes(typeof(System.ComponentModel.DefaultValueAttribute), true).FirstOrDefault();
			string defaultValueString = null;
			if (defaultValue != null)
				defaultValueString = Convert.ToString(defaultValue.Value, System.Globalization.CultureInfo.InvariantCulture);
			else if (IgnoredDefaultValues.TryGetValue(type, out var values) && values.TryGetValue(property.Name, out var value))
			{
				defaultValueString = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			}

			// Inside style types these two property types return here; other property types
			// continue to the general checks.
			if (StyleTypes.Contains(type))
			{
				if (property.Type == typeof(ExpressionInfo))
					return IsSet((ExpressionInfo)property.Value);
				else if (property.Type == typeof(ImageSource))
					return (ImageSource)property.Value != ImageSource.Inherited;
			}

			var isNullable = property.Type.IsGenericType && property.Type.GetGenericTypeDefinition() == typeof(Nullable<>)
								&& IsPrimitive(property.Type.GetGenericArguments()[0]);

			// Enums also take this path, because their type code is that of the underlying integer
			// type. Example: a Page with Columns 1 gives "1", equal to the tabled default, so it
			// is omitted, while 2 is written. A null Nullable value and an empty string are never
			// written.
			if ((IsPrimitive(property.Type) || isNullable))
			{
				var val = property.Value;
				if (isNullable && val == null)
					return false;
				var str = Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture);
				if (property.Type == typeof(string) && string.IsNullOrEmpty(str)) return false;
				return (defaultValueString == null || !string.Equals(str, defaultValueString, StringComparison.InvariantCulture));
			}
			// An empty expression is written only when the property carries OptAttribute. A
			// constant expression is compared with the default ignoring case; other expressions
			// fall through to the checks below.
			if (property.Type == typeof(ExpressionInfo))
			{
				if (property.Type == typeof(CustomPropertyDefinition))
					return true;
				var expr = (ExpressionInfo)property.Value;
				if (expr.IsNullOrEmpty())
				{
					if (property.Type == typeof(TextItem))
						return true;
					if (property.Property.GetCustomAttributes(typeof(OptAttribute), false).Any())
						return true;
					return false;
				}

				if (!string.IsNullOrEmpty(defaultValueString) && expr.IsConstant)
				{
					var value = expr.EvalConstString();
					return (!string.Equals(value, defaultValueString, StringComparison.OrdinalIgnoreCase));
				}
			}


			if (property.Type == typeof(Length))
			{
				var length = (Length)property.Value;
				return length.IsValid;
			}

			// A null Length? is treated as Length.Empty and judged by IsValid.
			if (property.Type == typeof(Length?))
			{
				var length = (Length?)property.Value ?? Length.Empty;
				return length.IsValid;
			}

			// A collection is written if its type carries OptAttribute or it holds at least one
			// item, so a null collection without the attribute is dropped.
			if (typeof(IEnumerable).IsAssignableFrom(property.Type))
			{
				var isModyfied = property.Type.GetCustomAttributes(typeof(OptAttribute), true).Any();
				var coll = (IEnumerable)property.Value;
				return isModyfied || (coll != null && coll.Cast<object>().Any());
			}

			if (property.Value == null)
				return false;

			// A nested object is written when any of its own properties would be written, judged
			// recursively against the nested runtime type; a Style is written even when nothing
			// inside it qualifies.
			var _properties = GetPropertyEntries(property.Type, property.Value);
			if (_properties.Any(t => IsValid(t, property.Value.GetType())))
				return true;

			if (property.Type == typeof(Style))
				return true;

			return false;
		}


		private static bool IsPrimitive(Type type)
		{
			var typeCode = Type.GetTypeCode(type);
			switch (typeCode)
			{
				case TypeCode.Boolean:
				case TypeCode.Char:
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
				case TypeCode.DateTime:
				case TypeCode.String:
					return true;
			}
			return false;
		}

		private static bool IsSet(ExpressionInfo value)
		   => !(value.IsNullOrEmpty() || value.IsInheritedValue());
	}
}

namespace GrapeCity.ActiveReports.Rdl.Json.Converters
{
	/// <summary>
	/// Pairs the types used for reading and writing with optional value converters; the implicit
	/// conversion from Type sets both types to it and leaves the converters null.
	/// </summary>
	public class TypeInfo
	{
		public Type ReadType;
		public Type WriteType;
		public Func<object, object> WriteConverter;
		public Func<object, object> ReadConverter;

		public static implicit operator TypeInfo(Type type)
			=> new TypeInfo { ReadType = type, WriteType = type };
	}
}
