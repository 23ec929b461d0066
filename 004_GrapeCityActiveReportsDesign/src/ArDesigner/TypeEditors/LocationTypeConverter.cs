/*
 * Converts point locations between PointF and text in the property grid, and parses measurement
 * strings with unit suffixes into inch values. ConvertTo writes the two coordinates joined by the
 * culture's list separator, in centimeters when the global design units are metric and in inches
 * otherwise. ConvertFrom reads such text back through MeasurementUtils, which strips a known
 * suffix, splits on the same separator and scales the numbers to inches. The converter also
 * exposes X and Y as sub-properties, rebuilds a PointF from them, and can describe a PointF as a
 * constructor call for code serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;


namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	internal sealed class LocationTypeConverter : TypeConverter
	{
		/// <summary>
		/// There might be a spot where we need to do a custom type conversion (e.g - Upgrade).
		/// We can not do the type conversion automatically since we get the wrong units.
		///
		/// This method ensures that where we type convert we use the correct units as they were
		/// in the original state of the string (e.g. we do not convert 0 in to 0.00 by mistake).
		/// </summary>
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
			// InstanceDescriptor lets the designer serializer emit the value as a PointF
			// constructor call.
			if (destinationType == typeof(InstanceDescriptor))
			{
				return true;
			}

			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Text that fails to parse, or that holds anything other than two values, falls
				// through to the base converter.
				if (MeasurementUtils.ParseMeasurement((string)value, out float x, out float y, culture))
				{
					return new PointF(x, y);
				}
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object val, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentNullException(CommonResources.UnitConverterArgumentError);

			if (destinationType == typeof(string) && val is PointF)
			{
				var size = (PointF)val;
				if (culture == null)
				{
					culture = CultureInfo.CurrentCulture;
				}
				// With en-US (list separator ","), PointF(1, 0.5) gives "1, 0.5 in", or "2.54,
				// 1.27 cm" in metric mode; parsing divides the centimeters back by 2.54.
				var delimiter = culture.TextInfo.ListSeparator + " ";
				float x = size.X;
				float y = size.Y;
				if (CalroRenamics.Globalization.Globals.DesignUnits == MeasurementUnits.Metric)
				{
					return string.Format("{0:0.###}{2}{1:0.###} cm", x * 2.54f, y * 2.54f, delimiter);
				}
				return string.Format("{0:0.###}{2}{1:0.###} in", x, y, delimiter);
			}

			if (destinationType == typeof(InstanceDescriptor) && (val is PointF))
			{
				var size = (PointF)val;
				var constructor = typeof(PointF).GetConstructor(new Type[] { typeof(float), typeof(float) });
				if (constructor != null)
				{
					var values = new object[2];
					values[0] = size.X;
					values[1] = size.Y;
					return new InstanceDescriptor(constructor, values);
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

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The dictionary must hold X and Y as boxed floats, since the unboxing casts accept no
			// other numeric type.
			return new PointF((float)propertyValues["X"], (float)propertyValues["Y"]);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			var props = new PropertyDescriptor[2];
			PropertyDescriptor propX = TypeDescriptor.CreateProperty(typeof(PointF), "X", typeof(float), new Attribute[]
				{
					BrowsableAttribute.Yes,
					new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
					new DescriptionAttribute(CommonResources.DesignerXDesc),
					Categories.Design
				});
			props[0] = new CustomPropertyDescriptor(propX, null, new FloatTypeConverter());
			PropertyDescriptor propY = TypeDescriptor.CreateProperty(typeof(PointF), "Y", typeof(float), new Attribute[]
				{
					BrowsableAttribute.Yes,
					new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
					new DescriptionAttribute(CommonResources.DesignerYDesc),
					new TypeConverterAttribute(typeof(FloatTypeConverter)),
					Categories.Design
				});
			props[1] = new CustomPropertyDescriptor(propY, null, new FloatTypeConverter());
			// Sorting fixes the grid order as X, then Y.
			return new PropertyDescriptorCollection(props).Sort(new string[] { "X", "Y" });
		}
	}

	internal static class MeasurementUtils
	{
		/// <summary>
		/// Parsed numbers are divided by DivFactor to give inches, so "72pt" becomes 1 and "2.54cm"
		/// becomes 1. Array.Find takes the first suffix the text ends with, and "in" does not match
		/// text ending in "inches", so both entries can coexist.
		/// </summary>
		static readonly UnitDescriptor[] KnownUnits = new UnitDescriptor[]
		{
			new UnitDescriptor("cm", 2.54f),
			new UnitDescriptor("pt", 72),
			new UnitDescriptor("in"),
			new UnitDescriptor("inches"),  // returned by toString in english icCulture
			new UnitDescriptor("\""),  // used by expression editor in the SectionReportLinesItem properties
			new UnitDescriptor(""),    // measurement in inches only, should be put to the list last for correct listptr work
		};

		private struct UnitDescriptor
		{
			public readonly string Suffix;
			readonly float _divFactor;

			public float DivFactor => _divFactor;

			/// <summary>
			/// A suffix without a factor means the value is already in inches.
			/// </summary>
			public UnitDescriptor(string suffix) : this(suffix, 1)
			{ }

			public UnitDescriptor(string suffix, float divFactor)
			{
				Suffix = suffix;
				_divFactor = divFactor;
			}
		}

		internal static bool ParseMeasurement(string str, out float x, out float y, CultureInfo culture)
		{
			x = y = 0;
			// The two-value form serves points; any other count fails and leaves x and y at 0.
			if (!ParseMeasurement(str, out var valuesString, culture))
			{
				return false;
			}
			if (valuesString.Length != 2)
			{
				return false;
			}
			x = valuesString[0];
			y = valuesString[1];
			return true;
		}

		internal static bool ParseMeasurement(string str, out float l, out float r, out float t, out float b, CultureInfo culture)
		{
			l = r = t = b = 0;
			if (!ParseMeasurement(str, out var valuesString, culture))
			{
				return false;
			}
			// The four-value form reads its values in left, right, top, bottom order.
			if (valuesString.Length != 4)
			{
				return false;
			}
			l = valuesString[0];
			r = valuesString[1];
			t = valuesString[2];
			b = valuesString[3];
			return true;
		}

		internal static bool ParseMeasurement(string str, out float[] values, CultureInfo culture)
		{
			// A null culture falls back to the current culture, the same default ConvertTo uses
			// for its separator.
			culture = culture ?? CultureInfo.CurrentCulture;
			values = new float[0];
			if (string.IsNullOrEmpty(str)) return false;
			var descriptor = Array.Find(KnownUnits, delegate (UnitDescriptor d)
			{
				return str.EndsWith(d.Suffix);
			});
			if (descriptor.Suffix.Length > 0)
			{
				// Only one trailing suffix is removed: "2.54, 5.08 cm" becomes "2.54, 5.08", which
				// splits on "," into 1 and 2 inches.
				str = str.Substring(0, str.Length - descriptor.Suffix.Length).Trim();
			}
			var parDefs = str.Split(new string[] { culture.TextInfo.ListSeparator }
			, StringSplitOptions.None);
			values = new float[parDefs.Length];
			for (int i = 0; i < parDefs.Length; ++i)
			{
				try
				{
					// Any part that float.Parse rejects, including an empty part left by a
					// trailing separator, makes the whole parse fail.
					values[i] = descriptor.DivFactor == 1 ? float.Parse(parDefs[i], culture) : float.Parse(parDefs[i], culture) / descriptor.DivFactor;
				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}

		internal static bool ParseMeasurement(string str, out float x, out float y)
		{
			// Uses the current culture, so the list separator and the decimal mark follow the
			// user's settings.
			return ParseMeasurement(str, out x, out y, CultureInfo.CurrentCulture);
		}
	}
}
