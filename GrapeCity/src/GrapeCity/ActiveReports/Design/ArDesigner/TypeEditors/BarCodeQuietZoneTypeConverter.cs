/*
 * Lets the property grid and designer serialization handle a barcode quiet zone. The grid shows it
 * as one text line plus four editable float sides, and the converter can rebuild a zone from
 * either form. A typed string goes to MeasurementUtils for parsing. A zone is shown as four
 * numbers in inches, or in centimetres when the designer uses metric units. For code generation a
 * zone becomes a call to its four-float constructor. The Left, Right, Top, Bottom order is the
 * same in the parsed string, the constructor call, the displayed text and the sub-property list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
    using DesignQuietZone = GrapeCity.ActiveReports.Design.ArDesigner.Designers.BarcodeDesigner.DesignQuietZone;
	internal sealed class BarCodeQuietZoneTypeConverter : ExpandableObjectConverter
	{
		private const float CmPerInch = 2.54f;
		private const string LeftProp = nameof(DesignQuietZone.Left);
		private const string RightProp = nameof(DesignQuietZone.Right);
		private const string TopProp = nameof(DesignQuietZone.Top);
		private const string BottomProp = nameof(DesignQuietZone.Bottom);

		public override bool CanConvertFrom(ITypeDescriptorContext ctx, Type type)
		{
			return type == typeof(string) || base.CanConvertFrom(ctx, type);
		}

		public override bool CanConvertTo(ITypeDescriptorContext ctx, Type type)
		{
			// String output is already supported by the base TypeConverter, so only
			// InstanceDescriptor needs adding here.
			return type == typeof(InstanceDescriptor) || base.CanConvertTo(ctx, type);
		}

		public override object ConvertFrom(ITypeDescriptorContext ctx, CultureInfo culture, object value)
		{
			var text = value as string;
			if (text != null)
			{
				// If parsing fails, or the value is not a string, the base converter handles it.
				if (MeasurementUtils.ParseMeasurement(text, out var left, out var right, out var top,
					    out var bottom, culture))
				{
					return new DesignQuietZone(left, right, top, bottom);
				}
			}

			return base.ConvertFrom(ctx, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext ctx, CultureInfo culture, object value, Type destType)
		{
			if (destType == null)
				throw new ArgumentNullException(CommonResources.UnitConverterArgumentError);

			var qz = value as DesignQuietZone;
			if (destType == typeof(string) && qz != null)
			{
				// A null culture falls back to the current culture, so the list separator below is
				// always available.
				culture = culture ?? CultureInfo.CurrentCulture;

				string separator = culture.TextInfo.ListSeparator + " ";
				float left = qz.Left;
				float right = qz.Right;
				float top = qz.Top;
				float bottom = qz.Bottom;
				string unit = "in";

				// The stored values are treated as inches and scaled for metric display, so 0.5
				// becomes 1.27 with the unit "cm".
				if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
				{
					left *= CmPerInch;
					right *= CmPerInch;
					top *= CmPerInch;
					bottom *= CmPerInch;
					unit = "cm";
				}

				// Format index 0 is the separator and index 1 the unit, which appears once at the
				// end. With a "," separator this gives "1.27, 1.27, 0, 0 cm", rounded to at most
				// three decimals.
				return string.Format("{2:0.###}{0}{3:0.###}{0}{4:0.###}{0}{5:0.###} {1}",
					separator, unit, left, right, top, bottom);
			}

			if (destType == typeof(InstanceDescriptor) && qz != null)
			{
				var constructorInfo = typeof(DesignQuietZone)
					.GetConstructor(new[] {typeof(float), typeof(float), typeof(float), typeof(float)});
				// If no matching constructor is found, the value is passed to the base converter
				// below.
				if (constructorInfo != null)
				{
					object[] argum = {qz.Left, qz.Right, qz.Top, qz.Bottom};
					return new InstanceDescriptor(constructorInfo, argum);
				}
			}

			return base.ConvertTo(ctx, culture, value, destType);
		}


		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The grid passes edited sub-values keyed by property name. Every key must be present
			// and hold a boxed float, or the casts throw.
			return new DesignQuietZone((float)propertyValues[LeftProp], (float)propertyValues[RightProp],
				(float)propertyValues[TopProp], (float)propertyValues[BottomProp]);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,
			Attribute[] attributes)
		{
			var props = new PropertyDescriptorCollection(new[]
			{
				CreatePropertyDescriptor(LeftProp, CommonResources.DesignerLeftQuietZoneDesc,
					DesignQuietZone.Default.Left),
				CreatePropertyDescriptor(RightProp, CommonResources.DesignerRightQuietZoneDesc,
					DesignQuietZone.Default.Right),
				CreatePropertyDescriptor(TopProp, CommonResources.DesignerTopQuietZoneDesc,
					DesignQuietZone.Default.Top),
				CreatePropertyDescriptor(BottomProp, CommonResources.DesignerBottomQuietZoneDesc,
					DesignQuietZone.Default.Bottom),
			});
			// Without this sort the grid would list the sides alphabetically (Bottom, Left, Right,
			// Top).
			return props.Sort(new[] {LeftProp, RightProp, TopProp, BottomProp});
		}

		private static PropertyDescriptor CreatePropertyDescriptor(string name, string desc, float defaultValue)
		{
			// Hidden serialization keeps each side from being written separately, because the
			// whole zone is written through the InstanceDescriptor. DefaultValue gives the grid
			// its reset value for each side.
			return TypeDescriptor.CreateProperty(typeof(DesignQuietZone), name, typeof(float),
				BrowsableAttribute.Yes,
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden),
				new DescriptionAttribute(desc), new DefaultValueAttribute(defaultValue),
				new TypeConverterAttribute(typeof(FloatTypeConverter)), Categories.Design);
		}
	}
}
