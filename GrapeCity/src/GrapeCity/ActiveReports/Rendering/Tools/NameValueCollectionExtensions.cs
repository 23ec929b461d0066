/*
 * Copies values in both directions between an options object and a NameValueCollection by
 * reflection, matching each key to a member name. UpdateSettings writes the object's bool, int,
 * enum and string members into the collection as text. ApplyTo reads the collection back into a
 * target's properties and public fields. To do so, SetProperties and SetFields ask ConvertValue
 * for each member's new value, which falls back to a DefaultValueAttribute or the member's current
 * value when the key is absent, and otherwise parses the text into the member's type.
 */
using System;
using System.Collections.Specialized;
using System.Linq;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	/// <summary>
	/// This class is internal only.
	/// </summary>
	public static class NameValueCollectionExtensions
	{
		/// <summary>Applies the options from given object to the NameValueCollection.</summary>
		/// <param name="settings">Collection to be applied.</param>
		/// <param name="data">Options to be applied.</param>
		/// <remarks>Everage the static types inheritance metadata to obtain the convertion rules.</remarks>
		public static void UpdateSettings(this NameValueCollection settings, object data)
		{
		    if (settings == null || data == null)
		        return;
		    // Non-public instance properties are written too, while the field loop below covers
		    // only public fields.
		    foreach (var p in data.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
		    {
		        SetValue(settings, p.PropertyType, p.Name, p.GetValue(data, null));
		    }
		    foreach (var f in data.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
		    {
		        SetValue(settings, f.FieldType, f.Name, f.GetValue(data));
		    }
		}
		/// <summary>
		/// Stores one member as text under its name, and leaves members of any other type out of
		/// the collection; for example a bool true is stored as "True", which ConvertValue parses
		/// back to true.
		/// </summary>
		private static void SetValue(NameValueCollection settings, Type type, string name, object value)
		{
		    if (type == typeof(bool) || type == typeof(int))
		    {
		        // Never return null value because HTML controls will fail to render.
		        settings.Set(name, Convert.ToString(value ?? string.Empty));
		    }
		    else if (type.IsEnum)
		    {
		        // Never return null value because HTML controls will fail to render.
		        settings.Set(name, Enum.GetName(type, value ?? string.Empty));
		    }
		    if (type == typeof(string))
		    {
		        // Never return null value because HTML controls will fail to render.
		        settings.Set(name, (string)value ?? string.Empty);
		    }
		}
		/// <summary>Applies the options from the NameValueCollection to the specified target object.</summary>
		/// <param name="settings">Options from HTML.</param>
		/// <param name="target">Target options object to be updated from the options collection.</param>
		/// <param name="setInnerSetting">Whether to set nested object settings in target.</param>
		/// <param name="suppressExceptions">Whether to suppress exceptions caused by invalid collection values.</param>
		/// <typeparam name="T">Type of the target object.</typeparam>
		/// <returns>Target object with the applied options.</returns>
		/// <remarks>Everage the static types inheritance metadata to obtain the convertion rules.</remarks>
		public static T ApplyTo<T>(this NameValueCollection settings, T target, bool setInnerSetting = false, bool suppressExceptions = true)
		{
		    // Members come from the target's runtime type rather than from T, and properties are
		    // applied before fields.
		    SetProperties(target.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic), settings, target, setInnerSetting, suppressExceptions);
		    SetFields(target.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public), settings, target, setInnerSetting, suppressExceptions);
		    return target;
		}
		private static void SetProperties<T>(System.Reflection.PropertyInfo[] propsInfo, NameValueCollection settings, T target, bool setInnerSetting, bool suppressException)
		{
		    foreach (var property in propsInfo)
		    {
		        // Indexers have a getter with parameters and are skipped, since no single value
		        // can be read for them by name.
		        if (property.GetMethod.GetParameters().Length > 0)
		            continue;
		        try
		        {
		            var value = ConvertValue(settings, property, property.PropertyType, () => property.GetValue(target, null));
		            // With nested settings on, a class value other than string gets the same
		            // collection applied to its own members, one level deep because the nested
		            // call passes false. This happens before the setter check, so an object held
		            // by a read-only property is still updated in place.
		            if (setInnerSetting && value != null && value.GetType().IsClass && !(value is string))
		            {
		                settings.ApplyTo(value, false, suppressException);
		            }
		            // GetSetMethod without arguments finds only a public setter, so a property
		            // without one is not assigned.
		            if (property.GetSetMethod() == null)
		                continue;
		            property.SetValue(target, value, null);
		        }
		        catch (System.Reflection.TargetInvocationException tie)
		        {
		            // A failure inside a getter or setter is rethrown as its inner exception even
		            // when exceptions are suppressed; one with no inner exception is dropped.
		            if (tie.InnerException != null)
		                throw tie.InnerException;
		        }
		        catch (Exception)
		        {
		            // By default, conversion errors such as a malformed number are ignored and
		            // leave the member unchanged.
		            if (!suppressException)
		                throw;
		        }
		    }
		}
		private static void SetFields<T>(System.Reflection.FieldInfo[] fields, NameValueCollection settings, T target, bool setInnerSetting, bool suppressExceptions)
		{
		    foreach (var field in fields)
		    {
		        try
		        {
		            var value = ConvertValue(settings, field, field.FieldType, () => field.GetValue(target));
		            if (setInnerSetting && value != null && value.GetType().IsClass)
		            {
		                // Here the nested apply always suppresses exceptions, whatever the caller
		                // asked for.
		                settings.ApplyTo(value, false, true);
		            }
		            field.SetValue(target, value);
		        }
		        catch (System.Reflection.TargetInvocationException tie)
		        {
		            if (tie.InnerException != null)
		                throw tie.InnerException;
		        }
		        catch (Exception)
		        {
		            if (!suppressExceptions)
		                throw;
		        }
		    }
		}
		private static object ConvertValue(NameValueCollection settings, System.Reflection.MemberInfo property, Type propertyType, Func<object> getDefault)
		{
		    var value = settings.Get(property.Name);
		    // Presence is checked by key rather than by a null value, so a key given with an empty
		    // value stays empty instead of falling back to a default.
		    if (!settings.AllKeys.Contains(property.Name))
		    {
		        var attribute = property.CustomAttributes.FirstOrDefault(a => a.AttributeType == typeof(System.ComponentModel.DefaultValueAttribute));
		        object currentDefaultValue;
		        // A one-argument DefaultValueAttribute gives its value directly; the two-argument
		        // form of a type and a string is only understood for Color, where
		        // ColorExtension.ToColor parses the string.
		        if (attribute != null && attribute.ConstructorArguments.Count == 1)
		            currentDefaultValue = attribute.ConstructorArguments[0].Value;
		        else if (attribute != null && attribute.ConstructorArguments.Count == 2)
		        {
		            var type = attribute.ConstructorArguments[0].Value as Type;
		            var colorString = attribute.ConstructorArguments[1].Value as string;
		            currentDefaultValue = type == typeof(System.Drawing.Color) ? (object)ColorExtension.ToColor(colorString) : null;
		        }
		        else
		            currentDefaultValue = null;
		        if (currentDefaultValue != null)
		        {
		            // A default that already has the member type is returned as it is. Otherwise
		            // it becomes invariant text and is parsed like a collection value, so a
		            // default of 5 on a short member becomes "5" and then 5 as a short.
		            if (propertyType == currentDefaultValue.GetType())
		                return currentDefaultValue;
		            value = Convert.ToString(currentDefaultValue, System.Globalization.CultureInfo.InvariantCulture);
		        }
		        else
		            return getDefault();
		    }
		    if (string.IsNullOrEmpty(value))
		        return value;
		    if (propertyType == typeof(string))
		        return value;
		    // "on" and "off", as an HTML checkbox sends them, are accepted besides anything
		    // Convert.ToBoolean parses, such as "True".
		    if (propertyType == typeof(bool))
		        return value == "on" || (value != "off" && Convert.ToBoolean(value, System.Globalization.CultureInfo.InvariantCulture));
		    if (propertyType == typeof(int))
		        return Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
		    if (propertyType == typeof(short))
		        return Convert.ToInt16(value, System.Globalization.CultureInfo.InvariantCulture);
		    if (propertyType == typeof(char))
		        return Convert.ToChar(value, System.Globalization.CultureInfo.InvariantCulture);
		    if (propertyType == typeof(float))
		        return Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
		    if (propertyType == typeof(double))
		        return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
		    // Numeric text is taken as a code page, as in "65001"; any other text is taken as an
		    // encoding name, as in "utf-8".
		    if (propertyType == typeof(System.Text.Encoding))
		    {
		        int codePage;
		        return !int.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out codePage) ? System.Text.Encoding.GetEncoding(value) : System.Text.Encoding.GetEncoding(codePage);
		    }
		    if (propertyType == typeof(System.Drawing.Color))
		        return ColorExtension.ToColor(value);
		    // Any other type that is not an enum yields null; enum names match regardless of case.
		    if (!propertyType.IsEnum)
		        return null;
		    return Enum.Parse(propertyType, value, true);
		}
	}
}
