/*
 * Converts between CornersRadius values and the text and designer-serialization forms used in
 * property editing. The text holds five list-separated numbers: a default radius, then top-left,
 * top-right, bottom-left and bottom-right overrides, optionally ending in a unit symbol.
 * ConvertFrom parses that layout and ConvertTo writes it back, so the two round-trip. The two
 * sealed subclasses only choose the unit symbol and the value used when the default slot is empty
 * or unparseable. Reading goes through a nested reflection wrapper that looks properties up by
 * name on whatever object is passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using GrapeCity.ActiveReports.Controls;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Percent flavour: text ends in "%", and a missing or unparseable default radius becomes 10.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class CornersRadiusConverter : UnitConverter2
    {
        protected override string GetUnitSymbol()
        {
            return "%";
        }

        protected override float GetDefaultValue()
        {
            return 10;
        }
    }

    /// <summary>
    /// Point flavour: text ends in "pt", and a missing or unparseable default radius becomes 0.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class CornersRadiusConverter2 : UnitConverter2
    {
        protected override string GetUnitSymbol()
        {
            return "pt";
        }

        protected override float GetDefaultValue()
        {
            return 0;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class UnitConverter2 : TypeConverter
    {
        /// <summary>
        /// Empty in the base class, which turns off unit stripping in ConvertFrom and appends
        /// nothing in ConvertTo.
        /// </summary>
        protected virtual string GetUnitSymbol()
        {
            return string.Empty;
        }

        protected virtual float GetDefaultValue()
        {
            return 0;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Parses text into a CornersRadius. Non-strings go to the base converter, and blank text,
        /// or text that is only the unit symbol, yields null.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string valueStr))
                return base.ConvertFrom(context, culture, value);

            valueStr = valueStr.Trim();
            if (valueStr.Length == 0)
                return null;

            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            string unit = GetUnitSymbol();
            if (!string.IsNullOrEmpty(unit))
            {
                // Everything from the first occurrence of the symbol onward is dropped, so the
                // symbol belongs only at the end: "10, 2, , , 4%" becomes "10, 2, , , 4", while
                // "10%, 2, , , 4" shrinks to "10" and then fails the count check.
                var unitIndex = valueStr.IndexOf(unit, StringComparison.Ordinal);
                if (unitIndex != -1)
                {
                    valueStr = valueStr.Substring(0, unitIndex);
                    if (valueStr == string.Empty)
                        return null;
                }
            }
            else if (unit.Length > 0)
            {
                valueStr = valueStr.Replace(unit, "");
            }

            // Only the first character of the culture's list separator is used for splitting. With
            // a comma, "10, 2, , , 4" gives the parts "10", "2", "", "", "4".
            var separator = culture.TextInfo.ListSeparator[0];
            var strings = valueStr.Split(separator).Select(substr => substr.Trim()).ToArray();

            var floats = new float?[strings.Length];
            var converter = TypeDescriptor.GetConverter(typeof(float));
            for (var i = 0; i < floats.Length; i++)
            {
                try
                {
                    // Empty parts become null, meaning that corner has no override of its own; the
                    // example above yields 10, 2, null, null, 4.
                    floats[i] = !string.IsNullOrEmpty(strings[i])
                        ? (float?) converter.ConvertFromString(context, culture, strings[i])
                        : null;
                }
                catch (Exception exc)
                {
                    _ = exc;
                    // A part that fails to parse becomes the subclass default in the first slot
                    // and null in any other slot, so the parse error is not reported.
                    floats[i] = (i == 0) ? GetDefaultValue() : default(float?);
                }
            }

            // Exactly five parts are required, even when some are empty; the message quotes the
            // text after the unit was stripped.
            if (floats.Length != 5)
                throw new ArgumentException("Cannot convert from " + valueStr + " to CornersRadius", nameof(value));

            var radius = new CornersRadius
            {
                Default = floats[0] ?? GetDefaultValue(),
                TopLeft = floats[1],
                TopRight = floats[2],
                BottomLeft = floats[3],
                BottomRight = floats[4]
            };
            return radius;
        }

        /// <summary>
        /// Null values go to the base converter. Otherwise property values are read by name through
        /// the wrapper, so a missing or null property comes out as null.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object val, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException();
            if (val == null)
                return base.ConvertTo(context, culture, val, destinationType);

            var wrapper = new CornersRadiusWrapper2(val);

            if (destinationType == typeof(string))
            {
                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                // Parts are joined with the list separator plus a space, and the unit symbol
                // follows the last part.
                var sep = culture.TextInfo.ListSeparator + ' ';
                // Format items 1 to 5 are the five radii with up to two decimals, and item 0 is
                // the separator. Null radii print as empty, so Default 10 and TopLeft 2.5 with a
                // comma separator give "10, 2.5, , , %", which ConvertFrom reads back as the same
                // five values.
                return string.Format(culture, $"{{1:0.##}}{{0}}{{2:0.##}}{{0}}{{3:0.##}}{{0}}{{4:0.##}}{{0}}{{5:0.##}}{GetUnitSymbol()}",
                    sep, wrapper.Default, wrapper.TopLeft, wrapper.TopRight, wrapper.BottomLeft, wrapper.BottomRight);
            }
            if (destinationType == typeof(InstanceDescriptor))
            {
                // Designer serialization calls the constructor that takes a float default and four
                // nullable corners; if no such constructor exists, the base converter handles the
                // request.
                var constructorInfo = typeof(CornersRadius).GetConstructor(new[]
                {
                    typeof (float), typeof (float?), typeof (float?), typeof (float?), typeof (float?)
                });
                if (constructorInfo != null)
                {
                    object[] args =
                    {
                        wrapper.Default, wrapper.TopLeft, wrapper.TopRight, wrapper.BottomLeft, wrapper.BottomRight
                    };
                    return new InstanceDescriptor(constructorInfo, args);
                }
            }

            return base.ConvertTo(context, culture, val, destinationType);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext aContext)
        {
            return true;
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Rebuilds a CornersRadius from the values the property grid collected under each property
        /// name; a missing key reads as null.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new CornersRadius
            {
                Default = (float?) propertyValues["Default"],
                TopLeft = (float?) propertyValues["TopLeft"],
                TopRight = (float?) propertyValues["TopRight"],
                BottomRight = (float?) propertyValues["BottomRight"],
                BottomLeft = (float?) propertyValues["BottomLeft"],
            };
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] array)
        {
            // Sorts the sub-properties into a fixed order that matches the text layout.
            return TypeDescriptor.GetProperties(value).Sort(new[] { "Default", "TopLeft", "TopRight", "BottomLeft", "BottomRight" });
        }

        /// <summary>
        /// Reads CornersRadius-named properties from an untyped object by reflection, looking each
        /// one up by name on the object's runtime type.
        /// </summary>
        private class CornersRadiusWrapper2
        {
            private readonly object _wrapper;

            public CornersRadiusWrapper2(object wrapper)
            {
                _wrapper = wrapper;
            }

            public float? Default => GetPropertyValue<CornersRadius, float?>(_wrapper, @_ => @_.Default);

            public float? TopLeft => GetPropertyValue<CornersRadius, float?>(_wrapper, @_ => @_.TopLeft);

            public float? TopRight => GetPropertyValue<CornersRadius, float?>(_wrapper, @_ => @_.TopRight);

            public float? BottomRight => GetPropertyValue<CornersRadius, float?>(_wrapper, @_ => @_.BottomRight);

            public float? BottomLeft => GetPropertyValue<CornersRadius, float?>(_wrapper, @_ => @_.BottomLeft);

            /// <summary>
            /// Returns the default of TProperty, which is null here, when the object is null or has
            /// no property with that name.
            /// </summary>
            private static TProperty GetPropertyValue<TSource, TProperty>(
                object component,
                Expression<Func<TSource, TProperty>> propertyLambda)
            {
                if (component == null)
                {
                    return default(TProperty);
                }

                var propInfo = GetPropertyInfo(component, propertyLambda);
                return propInfo != null ? (TProperty)propInfo.GetValue(component) : default(TProperty);
            }

            private static PropertyInfo GetPropertyInfo<TSource, TProperty>(
                object component,
                Expression<Func<TSource, TProperty>> propertyLambda)
            {
                // Only a plain member access such as x => x.TopLeft yields a name; any other
                // lambda body gives null.
                MemberExpression expression = propertyLambda.Body as MemberExpression;
                if (expression == null)
                {
                    return null;
                }

                var propertyInfo = expression.Member as PropertyInfo;
                if (propertyInfo == null)
                {
                    return null;
                }

                // The name is resolved against the passed object's own type rather than against
                // CornersRadius.
                return component.GetType().GetProperty(propertyInfo.Name);
            }
        }
    }
}
