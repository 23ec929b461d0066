/*
 * Converts between Color values and text for property editing and offers every named Color as a
 * standard value. ColorConverter does the work. Its protected constructor flag decides whether
 * Color.Transparent appears among the standard values: the public constructor leaves it out, and
 * TransparentColorConverter turns it on. Text is parsed by trying the ToColor string extension and
 * the framework Color converter in turn, with and without a leading '#'. Output uses the color's
 * name for known colors and an RGB string otherwise. Standard values are sorted by hue, then
 * saturation, then brightness.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class TransparentColorConverter : ColorConverter
    {
        public TransparentColorConverter()
            : base(true /* supports transparent */) {}
    }

    internal class ColorConverter :
        TypeConverter
    {
        /// <summary>
        /// Read only by GetStandardValues; parsing and formatting ignore it.
        /// </summary>
        private bool _supportsTransparent = false;

        protected ColorConverter(bool supportsTransparent)
        {
            _supportsTransparent = supportsTransparent;
        }

        public ColorConverter()
            : this(false /* supports transparent */) {}

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(GetColors(_supportsTransparent));
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof (Color))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Blank text needs a context with a property descriptor and yields that property's
        /// DefaultValue when it is a Color. Any other blank case, and any non-string, goes to the
        /// base converter.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string strValue = (string)value;
                if (strValue.Trim().Length > 0)
                {
                    Color color = Color.Empty;
                    // Text that parses as an int is given a leading '#', so "123456" becomes
                    // "#123456" before any parsing.
                    if (int.TryParse(strValue, out _))
                        strValue = '#' + strValue;
                    bool tryNext = false;
                    try
                    {
                        color = strValue.ToColor();
                    }
                    catch (Exception)
                    {
                        tryNext = true;
                    }
                    // Second attempt: if ToColor threw or returned Color.Empty, the framework
                    // Color converter parses the text with the invariant culture, which accepts
                    // names such as Red.
                    if ((tryNext || (color == Color.Empty)) && !string.IsNullOrEmpty(strValue))
                    {
                        try
                        {
                            color = (Color) TypeDescriptor.GetConverter(typeof (Color)).ConvertFrom(null,
                                    System.Globalization.CultureInfo.InvariantCulture, strValue);
                            tryNext = false;
                        }
                        catch (Exception exc)
                        {
                            _ = exc;
                            tryNext = true;
                        }
                    }
                    // The remaining attempts use the text with a leading '#', so "FF0000" is
                    // retried as "#FF0000".
                    if (strValue[0] != '#')
                        strValue = '#' + strValue;
                    if (tryNext)
                    {
                        try
                        {
                            color = strValue.ToColor();
                            tryNext = false;
                        }
                        catch (Exception exc)
                        {
                            _ = exc;
                            tryNext = true;
                        }
                    }
                    // Last attempt; an exception from the framework converter here is not caught
                    // and reaches the caller.
                    if (tryNext)
                        color = (Color) TypeDescriptor.GetConverter(typeof (Color)).ConvertFrom(null,
                                System.Globalization.CultureInfo.InvariantCulture, strValue);
                    return color;
                }
                else if (context.PropertyDescriptor.Attributes[typeof(DefaultValueAttribute)] != null)
                {
                    if (((DefaultValueAttribute)context.PropertyDescriptor.Attributes[typeof(DefaultValueAttribute)]).Value is Color)
                        return ((DefaultValueAttribute)context.PropertyDescriptor.Attributes[typeof(DefaultValueAttribute)]).Value;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object val, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (val is Color)
                    return ToHtml((Color)val);
            }
            return base.ConvertTo(context, culture, val, destinationType);
        }

        /// <summary>
        /// Empty gives an empty string, LightGray is always written as an RGB string, other known
        /// colors are written by name, and everything else as an RGB string.
        /// </summary>
        private static string ToHtml(Color color)
        {
            string strValue = "";
            if (color.IsEmpty)
                strValue = string.Empty;
            else if (color == Color.LightGray)
                strValue = color.ToRgbString();
            else if (ColorExtension.IsKnownColor(color))
                strValue = color.Name;
            else
                strValue = color.ToRgbString();
            return strValue;
        }

        private static ICollection GetColors(bool supportsTransparent)
        {
            // Every public static Color property of System.Drawing.Color counts, which yields the
            // named colors such as Red and AliceBlue.
            PropertyInfo[] props = typeof(Color).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty);
            List<Color> colors = new List<Color>(props.Length);
            foreach (PropertyInfo p in props)
            {
                MethodInfo g = p.GetGetMethod();
                if (g != null && g.ReturnType == typeof(Color))
                {
                    Color c = (Color)p.GetValue(null, null);
                    // Transparent is kept only for the transparent-capable converter.
                    if (supportsTransparent || c != Color.Transparent)
                        colors.Add(c);
                }
            }

            colors.Sort(HueComparer.Singleton);
            return colors;
        }

        private sealed class HueComparer : IComparer<Color>
        {
            private HueComparer()
            {}

            public int Compare(Color x, Color y)
            {
                // Hue, saturation and brightness are scaled by ten million before truncation, so
                // small differences still decide the order. Red (hue 0) sorts before blue (hue
                // 240), and equal hues fall back to saturation, then to brightness.
                int cmp = ((long) (x.GetHue()*10000000)).CompareTo((long) (y.GetHue()*10000000));
                if (cmp == 0)
                    cmp = (int) (x.GetSaturation()*10000000) - (int) (y.GetSaturation()*10000000);
                if (cmp == 0)
                    cmp = (int) (x.GetBrightness()*10000000) - (int) (y.GetBrightness()*10000000);
                return cmp;
            }

            /// <summary>
            /// One shared instance; the private constructor stops any others from being created.
            /// </summary>
            public static readonly HueComparer Singleton = new HueComparer();
        }
    }
}
