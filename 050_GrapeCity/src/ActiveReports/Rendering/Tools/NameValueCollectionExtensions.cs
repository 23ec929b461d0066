/*
 * Copies values between a NameValueCollection and an object's properties and fields by reflection,
 * matching keys to member names. UpdateSettings writes members out as strings through SetValue,
 * which formats floating-point numbers with the invariant culture and writes enums by name.
 * ApplyTo works the other way. SetProperties and SetFields ask ConvertValue for each member's new
 * value. ConvertValue parses the stored string according to the member's type, or, when the key is
 * absent, falls back to a DefaultValue attribute or the member's current value. Properties are
 * applied before fields, and setInnerSetting also applies the same collection to nested
 * class-typed values.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// Methods for <see cref="NameValueCollection" />
	/// </summary>
	public static class NameValueCollectionExtensions
	{
		/// <summary>
		/// Update the setting collection from <see cref="object" />
		/// </summary>
		/// <param name="settings">Settings match with properties and fields</param>
		/// <param name="data">Contains settings from this</param>
		public static void UpdateSettings(
			this NameValueCollection settings,
			object data)
		{
			// A null collection or a null object makes this call do nothing.
			if (settings == null || data == null)
				return;
			var b = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic;
			// Non-public instance properties are written too, but only public fields are read
			// below.
			foreach (var info in data.GetType().GetProperties(b))
				SetValue(settings, info.PropertyType, info.Name, info.GetValue(data, null));
			foreach (var fieldInfo in data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				SetValue(
					settings,
					fieldInfo.FieldType,
					fieldInfo.Name,
					fieldInfo.GetValue(data));
		}

		private static void SetValue(
			NameValueCollection settings,
			Type type,
			string name,
			object value)
		{
			// Floats and doubles use the invariant culture so that ConvertValue, which parses with
			// the same culture, reads them back unchanged; for example, 1.5 is written as "1.5"
			// and never as "1,5".
			if (type == typeof(float) || type == typeof(double))
				settings.Set(name, Convert.ToString(value ?? string.Empty, System.Globalization.NumberFormatInfo.InvariantInfo));
			else if (type == typeof(bool) || type == typeof(int))
				settings.Set(name, Convert.ToString(value ?? string.Empty));
			else
			{
				// Enums are stored by identifier name, and ConvertValue parses that name back
				// ignoring case.
				if (type.IsEnum)
					settings.Set(name, Enum.GetName(type, value ?? string.Empty));
				else
				{
					// Any other type, such as short, char, Color or Encoding, leaves the
					// collection unchanged for that name.
					if (!(type == typeof(string)))
						return;
					settings.Set(name, (string)value ?? string.Empty);
				}
			}
		}


		/// <summary>
		/// Setup the inner settings by <see cref="NameValueCollection" />
		/// </summary>
		/// <inheritdoc cref="UpdateSettings" />
		/// <param name="setInnerSetting">If inner settings should be set or not</param>
		/// <param name="suppressExceptions">
		/// If exceptions raised while setting values should be suppressed or not
		/// </param>
		public static T ApplyTo<T>(
			this NameValueCollection settings,
			T target,
			bool setInnerSetting = false,
			bool suppressExceptions = true)
		{
			// Properties, including non-public ones, are applied first, then public fields; the
			// same target is returned so calls can be chained.
			SetProperties(
				target.GetType()
					.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic),
				settings,
				target,
				setInnerSetting,
				suppressExceptions);
			SetFields(
				target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance),
				settings,
				target,
				setInnerSetting,
				suppressExceptions);
			return target;
		}

		private static void SetProperties<T>(
			PropertyInfo[] properties,
			NameValueCollection settings,
			T target,
			bool setInnerSetting,
			bool suppressExceptions)
		{
			foreach (var property in properties)
			{
				// Only properties whose getter takes no parameters are handled, so indexers are
				// skipped.
				if (property.GetMethod.GetParameters().Length == 0)
				{
					try
					{
						// The getter is passed as a callback so the current value is read only
						// when ConvertValue needs it as a fallback.
						var converted = ConvertValue(settings, property, property.PropertyType, () => property.GetValue(target, null));
						// Nested objects receive the same settings one level deep, since the inner
						// call passes false; strings are excluded even though they are classes.
						if (setInnerSetting && converted != null && converted.GetType().IsClass && !(converted is string))
							settings.ApplyTo(converted, false, suppressExceptions);
						// A read-only property is still read and may be updated in place as a
						// nested object, but it is never assigned.
						if (property.GetSetMethod() != null)
							property.SetValue(target, converted, null);
					}
					catch (TargetInvocationException ex)
					{
						// An exception thrown inside a getter or setter is rethrown as its inner
						// exception even when suppressExceptions is true; other errors, such as
						// parse failures, are swallowed unless suppressExceptions is false.
						if (ex.InnerException != null)
							throw ex.InnerException;
					}
					catch (Exception)
					{
						if (!suppressExceptions)
							throw;
					}
				}
			}
		}

		private static void SetFields<T>(
			FieldInfo[] fields,
			NameValueCollection settings,
			T target,
			bool setInnerSetting,
			bool suppressExceptions)
		{
			foreach (var field in fields)
			{
				try
				{
					var converted = ConvertValue(settings, field, field.FieldType, () => field.GetValue(target));
					// The nested call uses ApplyTo's defaults, so it does not nest further and
					// suppresses its own exceptions.
					if (setInnerSetting && converted != null && converted.GetType().IsClass)
						settings.ApplyTo(converted);
					// Every field is assigned, including with its own current value when the key
					// is absent and no default applies.
					field.SetValue(target, converted);
				}
				catch (TargetInvocationException ex)
				{
					if (ex.InnerException != null)
						throw ex.InnerException;
				}
				catch (Exception)
				{
					if (!suppressExceptions)
						throw;
				}
			}
		}

		private static object ConvertValue(NameValueCollection settings, MemberInfo member, Type type, Func<object> getCurrentValue)
		{
			// Get returns null for an absent key, so the key list is checked separately to tell a
			// missing key from a present one.
			var value = settings.Get(member.Name);
			if (!settings.AllKeys.Contains(member.Name))
			{
				// The DefaultValue attribute is read from metadata through its constructor
				// arguments, so the attribute itself is never instantiated.
				var def = member.CustomAttributes.FirstOrDefault(ca => ca.AttributeType == typeof(System.ComponentModel.DefaultValueAttribute));
				object defValue;
				// A single argument is the default itself; two arguments are read as a type and a
				// string, and only a Color type has its string passed to ToColor.
				if (def != null && def.ConstructorArguments.Count == 1)
					defValue = def.ConstructorArguments[0].Value;
				else if (def != null && def.ConstructorArguments.Count == 2)
				{
					System.Type argType = def.ConstructorArguments[0].Value as System.Type;
					string argValue = def.ConstructorArguments[1].Value as string;
					defValue = (argType == typeof(System.Drawing.Color)) ? (object)argValue.ToColor() : null;
				}
				else
					defValue = null;
				if (defValue != null)
				{
					// A default of exactly the member type is returned directly; otherwise it
					// becomes an invariant string and is parsed below like a setting, so an int
					// default of 5 on a double member becomes "5" and then 5.0.
					if (type == defValue.GetType())
						return defValue;
					value = Convert.ToString(defValue, System.Globalization.CultureInfo.InvariantCulture);
				}
				else
					return getCurrentValue();
			}
			// A null or empty setting is returned as it is, without any parsing.
			if (string.IsNullOrEmpty(value))
				return value;
			if (type == typeof(string))
				return value;
			// Booleans accept "on" and "off" as well as true/false text; any other text goes to
			// Convert.ToBoolean, which throws for text it cannot parse.
			if (type == typeof(bool))
				return value == "on" || (value != "off" && Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture));
			if (type == typeof(int))
				return Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
			if (type == typeof(short))
				return Convert.ToInt16(value, System.Globalization.CultureInfo.InvariantCulture);
			if (type == typeof(char))
				return Convert.ToChar(value, System.Globalization.CultureInfo.InvariantCulture);
			if (type == typeof(float))
				return Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
			if (type == typeof(double))
				return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
			if (type == typeof(System.Text.Encoding))
			{
				int value1;
				// An encoding can be given as a code page number or a name; for example, "65001"
				// parses as an int and is looked up by number.
				return !int.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value1) ? System.Text.Encoding.GetEncoding(value) : System.Text.Encoding.GetEncoding(value1);
			}
			if (type == typeof(System.Drawing.Color))
				return value.ToColor();
			// Enum names match regardless of case, and any type not handled above yields null.
			return !type.IsEnum ? null : Enum.Parse(type, value, true);
		}
	}

}
