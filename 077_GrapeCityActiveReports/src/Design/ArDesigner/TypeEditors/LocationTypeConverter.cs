/*
 * Converts PointF locations between three forms: the stored value in inches, a display string in
 * the designer's current units, and a constructor call for code serialization. It also exposes X
 * and Y as separately editable child properties. Text input goes through MeasurementUtils, which
 * divides by 2.54 when the text ends in "cm", so a string made by ConvertTo reads back to the same
 * inches. GetProperties and CreateInstance work as a pair: the grid edits X and Y through the
 * returned descriptors, then a new PointF is built from the two values.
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
	/// The LocationTypeConverter provides custom type conversion for the PointF being used by the report elements
	/// to format Location (X, Y) coordinates.
	/// </remarks>
	internal sealed class LocationTypeConverter : TypeConverter
	{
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
			// Text that does not parse into exactly two numbers, such as "1, 2, 3" or "abc", falls
			// through to the base converter, which throws for strings. Text without a known unit
			// suffix is read as inches whatever the design units are.
			if (value is string)
			{
				float x, y;

				if (MeasurementUtils.ParseMeasurement((string)value, out x, out y, culture))
					return new PointF(x, y);
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
				throw new ArgumentNullException(CommonResources.UnitConverterArgumentError);

			// Example with a comma list separator: PointF(1, 0.5) becomes "2.54, 1.27 cm" in
			// Metric units and "1, 0.5 in" otherwise. The separator comes from culture, while the
			// numbers use the current thread culture.
			if (destinationType == typeof(string) && (value is PointF))
			{
				PointF point = (PointF)value;

				if (culture == null)
					culture = CultureInfo.CurrentCulture;

				string sep = culture.TextInfo.ListSeparator + " ";
				float x = point.X;
				float y = point.Y;

				if (DesignSettings.DesignUnits == MeasurementUnits.Metric)
					return string.Format("{0:0.###}{2}{1:0.###} cm", x * 2.54f, y * 2.54f, sep);
				else
					return string.Format("{0:0.###}{2}{1:0.###} in", x, y, sep);
			}

			if (destinationType == typeof(InstanceDescriptor) && (value is PointF))
			{
				PointF point = (PointF)value;

				// The InstanceDescriptor tells code serialization to emit a call to the
				// PointF(float, float) constructor with X and Y as its arguments.
				ConstructorInfo ctor = typeof(PointF).GetConstructor(new Type[] { typeof(float), typeof(float) });

				if (ctor != null)
					return new InstanceDescriptor(ctor, new object[] { point.X, point.Y });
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
			return new PointF((float)propertyValues["X"], (float)propertyValues["Y"]);
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptor[] pdc = new PropertyDescriptor[2];

			pdc[0] = TypeDescriptor.CreateProperty(typeof(PointF), "X", typeof(float),
				new Attribute[]
				  {
					 BrowsableAttribute.Yes,
					 new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
					 new DescriptionAttribute(CommonResources.DesignerXDesc),
					 new TypeConverterAttribute(typeof(FloatTypeConverter)),
					 GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Categories.Design
				  });

			pdc[1] = TypeDescriptor.CreateProperty(typeof(PointF), "Y", typeof(float),
				new Attribute[]
				  {
					 BrowsableAttribute.Yes,
					 new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
					 new DescriptionAttribute(CommonResources.DesignerYDesc),
					 new TypeConverterAttribute(typeof(FloatTypeConverter)),
					 GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Categories.Design
				  });

			// Sorting by the explicit name list keeps X before Y in the grid.
			return new PropertyDescriptorCollection(pdc).Sort(new string[] { "X", "Y" });
		}
	}
}
