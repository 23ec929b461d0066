/*
 * Lets a property grid edit System.Drawing.Color values. It lists the framework's named colors
 * sorted by hue, then saturation, then brightness. It turns text into a Color through several
 * parse attempts and writes a Color back as its known name or as an RGB string. The sealed
 * subclass passes true so its list keeps Color.Transparent, which the public parameterless
 * constructor leaves out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.AR.TypeConverters
{
	/// <summary>used to erase meaning of transparent color in report</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ColorWithTransparentTypeConverter : ColorTypeConverter
	{
		public ColorWithTransparentTypeConverter() : base(true)
		{
		}
	}

	/// <summary>
	/// Converts color for property grid
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ColorTypeConverter : TypeConverter
	{
		/// <summary>
		/// Fixed at construction and used only to decide whether GetColors keeps Color.Transparent.
		/// </summary>
		private readonly bool _supportsTransparent;
		protected ColorTypeConverter(bool supportsTransparent)
		{
			_supportsTransparent = supportsTransparent;
		}
		public ColorTypeConverter() : this(false) { }

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(GetColors(_supportsTransparent));
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(Color))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				var s = (string)value;
				// Empty or whitespace-only text skips parsing. It yields the property's
				// DefaultValueAttribute value when that value is a Color; otherwise it falls
				// through to the base conversion.
				if (s.Trim().Length > 0)
				{
					var color = Color.Empty;
					// Set to true when the latest parse attempt threw and back to false when one
					// succeeds; each later block runs only while it is true.
					bool parsed;
					// I don't know how to force old versions of RD to save colors correctly when they are cached from this side
					// so there will be a workaround - when parsing check if it is old format and if it is add an #
					int colorVal;
					// Purely numeric text such as 808080 gets a leading # before any attempt, so
					// both parsers see it in # form.
					if (int.TryParse(s, out colorVal))
						s = "#" + s;
					try
					{
						color = s.ToColor();
						parsed = false;
					}
					catch (Exception)
					{
						parsed = true;
					}
					// The framework Color converter is the second try, used when ToColor threw or
					// returned Color.Empty.
					if (parsed || color == Color.Empty && !string.IsNullOrEmpty(s))
					{
						try
						{
							color = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFrom(null, CultureInfo.InvariantCulture, s);
							parsed = false;
						}
						catch (Exception)
						{
							parsed = true;
						}
					}
					// From here the text starts with #, so the last two attempts parse, for
					// example, FF0000 as #FF0000.
					if (s[0] != '#')
					{
						s = "#" + s;
					}
					if (parsed)
					{
						try
						{
							color = s.ToColor();
							parsed = false;
						}
						catch (Exception)
						{
							parsed = true;
						}
					}
					// This last attempt has no catch, so if it throws the exception leaves
					// ConvertFrom.
					if (parsed)
					{
						color = (Color)TypeDescriptor.GetConverter(typeof(Color)).ConvertFrom(null, CultureInfo.InvariantCulture, s);
					}
					return color;
				}

				if ((context.PropertyDescriptor.Attributes[typeof(DefaultValueAttribute)] != null)
					&& (((DefaultValueAttribute)context.PropertyDescriptor.Attributes[typeof(DefaultValueAttribute)]).Value is Color))
				{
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
				{
					return ToHtml((Color)val);
				}
			}
			return base.ConvertTo(context, culture, val, destinationType);
		}

		private static string ToHtml(Color color)
		{
			string name = "";

			// Empty gives an empty string. LightGray is written as an RGB string although it is a
			// known color. Other known colors keep their name, and all remaining colors are
			// written as RGB strings.
			if (color.IsEmpty)
			{
				name = string.Empty;
			}
			else
				if (color == Color.LightGray)
				name = color.ToRgbString();
			else if (color.IsKnownColor)
				name = color.Name;
			else
				name = color.ToRgbString();

			return name;
		}

		private static ICollection GetColors(bool supportsTransparent)
		{
			// Takes each public static property of Color whose getter returns a Color, which gives
			// the framework's named colors.
			var prop = typeof(Color).GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty);
			var res = new List<Color>(prop.Length);

			foreach (var propColor in prop)
			{
				var method = propColor.GetGetMethod();
				if (method != null && method.ReturnType == typeof(Color))
				{
					var c = (Color)propColor.GetValue(null, null);
					if (supportsTransparent || c != Color.Transparent)
						res.Add(c);
				}
			}
			res.Sort(HsbColorComparer.Singleton);
			return res;
		}

		private sealed class HsbColorComparer : IComparer<Color>
		{
			private HsbColorComparer()
			{
			}

			/// <summary>
			/// Each component is scaled by 10,000,000 and truncated, so values closer than 1e-7
			/// compare equal. Saturation and brightness lie in 0 to 1, so their scaled difference
			/// fits in an int. Hue, up to 360, is compared as long instead.
			/// </summary>
			public int Compare(Color x, Color y)
			{
				// compare the hue
				int compare = ((long)(x.GetHue() * 10000000)).CompareTo((long)(y.GetHue() * 10000000));
				if (compare == 0)
				{
					// hue is the same; compare the saturation
					compare = (int)(x.GetSaturation() * 10000000) - (int)(y.GetSaturation() * 10000000);
					if (compare == 0)
					{
						// saturation is the same; compare the brightness
						compare = (int)(x.GetBrightness() * 10000000) - (int)(y.GetBrightness() * 10000000);
					}
				}

				return compare;
			}

			public static readonly HsbColorComparer Singleton = new HsbColorComparer();
		}
	}
}
