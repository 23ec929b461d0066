/*
 * Converts SizeF dimensions between three forms: the stored value in inches, a display string in
 * the designer's current units, and a constructor call for code serialization. Width and Height
 * are also exposed as child properties in an expandable grid entry. Text input goes through
 * MeasurementUtils, which divides by 2.54 for a "cm" suffix, so strings made by ConvertTo read
 * back to the same inches. GetProperties and CreateInstance work as a pair: the grid edits Width
 * and Height through the returned descriptors, then builds a new SizeF from the two values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <remarks>
	/// The SizeTypeConverter provides custom type conversion for the SizeF being used by the report elements
	/// to format Size (Width, Height) dimensions.
	/// </remarks>
	internal sealed class SizeTypeConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// These shared names keep the descriptors from GetProperties in step with the keys read in
		/// CreateInstance. Renaming one without the other stops CreateInstance from finding the
		/// value.
		/// </summary>
		private const string WidthProp = "Width";
		private const string HeightProp = "Height";

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;

			return base.CanConvertTo(context, destinationType);
		}

		/// <remarks>
		///  This examines the given value.
		/// </remarks>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				float width, height;

				// Text that does not give exactly two numbers falls through to the base converter,
				// which throws for strings. Text without a unit suffix is read as inches whatever
				// the design units are.
				if (MeasurementUtils.ParseMeasurement((string)value, out width, out height, culture))
					return new SizeF(width, height);
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentNullException(CommonResources.UnitConverterArgumentError);

			// Example with a comma list separator: SizeF(2, 1) becomes "5.08, 2.54 cm" in Metric
			// units and "2, 1 in" otherwise. The separator comes from culture, while the numbers
			// use the current thread culture.
			if (destinationType == typeof(string) && (value is SizeF))
			{
				SizeF size = (SizeF)value;

				if (culture == null)
					culture = CultureInfo.CurrentCulture;

				string sep = culture.TextInfo.ListSeparator + " ";
				float w = size.Width;
				float h = size.Height;

                if (DesignSettings.DesignUnits == MeasurementUnits.Metric)
                    return string.Format("{0:0.###}{2}{1:0.###} cm", w * 2.54f, h * 2.54f, sep);
                else
                    return string.Format("{0:0.###}{2}{1:0.###} in", w, h, sep);
            }

			if (destinationType == typeof(InstanceDescriptor) && (value is SizeF))
			{
				SizeF size = (SizeF)value;

				// The InstanceDescriptor tells code serialization to emit a call to the
				// SizeF(float, float) constructor with Width and Height as its arguments.
				ConstructorInfo ctor = typeof(SizeF).GetConstructor(new Type[] { typeof(float), typeof(float) });

				if (ctor != null)
					return new InstanceDescriptor(ctor, new object[] { size.Width, size.Height });
			}

			return base.ConvertTo(context, culture, value, destinationType);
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
			// Both entries must be boxed floats, because the cast unboxes them directly. A missing
			// key throws NullReferenceException, and another numeric type throws
			// InvalidCastException.
			return new SizeF((float)propertyValues[WidthProp], (float)propertyValues[HeightProp]);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptor[] pdc = new PropertyDescriptor[2];

			pdc[0] = TypeDescriptor.CreateProperty(typeof(SizeF), WidthProp, typeof(float),
				new Attribute[]
				{
					BrowsableAttribute.Yes,
					new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
					new DescriptionAttribute(CommonResources.DesignerWidthDesc),
					new TypeConverterAttribute(typeof(FloatTypeConverter)),
					GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Categories.Design
				});

			pdc[1] = TypeDescriptor.CreateProperty(typeof(SizeF), HeightProp, typeof(float),
				new Attribute[]
				{
					BrowsableAttribute.Yes,
					new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
					new DescriptionAttribute(CommonResources.DesignerHeightDesc),
					new TypeConverterAttribute(typeof(FloatTypeConverter)),
					GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Categories.Design
				});

			// Sorting by the explicit name list shows Width before Height instead of in
			// alphabetical order.
			return new PropertyDescriptorCollection(pdc).Sort(new string[] { WidthProp, HeightProp });
		}
	}
}
