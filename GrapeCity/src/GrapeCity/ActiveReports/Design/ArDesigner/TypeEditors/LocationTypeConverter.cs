using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// Converts a PointF held in inches to and from text such as "1.5, 2 in" or "3.81, 5.08 cm",
	/// and exposes X and Y as separate child rows in the property grid.
	/// </summary>
	internal sealed class LocationTypeConverter : TypeConverter
	{
		// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		// Gets a value indicating whether this converter can convert an object to the given destination type using the context.
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		// Converts the given object to the type of this converter, using the specified context and culture information.
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				float x;
				float y;
				// The parser turns a cm, pt or inch suffix into inches, so "2.54; 5.08cm" under a
				// ";" list separator yields (1, 2). Text that does not split into exactly two
				// numbers falls through to the base converter.
				if (MeasurementUtils.ParseMeasurement((string)value, out x, out y, culture))
				{
					return new PointF(x, y);
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		// Converts the given value object to the specified type, using the specified context and culture information.
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException(CommonResources.UnitConverterArgumentError);
			}
			if (destinationType == typeof(string) && value is PointF)
			{
				PointF pointF = (PointF)value;
				if (culture == null)
				{
					culture = CultureInfo.CurrentCulture;
				}
				// The separator comes from the same culture's list separator as the parser uses,
				// so the text shown here parses back to the same value.
				string separator = culture.TextInfo.ListSeparator + " ";
				float x = pointF.X;
				float y = pointF.Y;
				// Values are stored in inches. In metric design units they are shown in
				// centimetres, for example 1.5 in becomes "3.81 cm", and the unit suffix lets
				// ParseMeasurement convert them back.
				if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
				{
					return string.Format("{0:0.###}{2}{1:0.###} cm", x * 2.54f, y * 2.54f, separator);
				}
				return string.Format("{0:0.###}{2}{1:0.###} in", x, y, separator);
			}
			if (destinationType == typeof(InstanceDescriptor) && value is PointF)
			{
				PointF point = (PointF)value;
				// The InstanceDescriptor lets designer serialization emit new PointF(x, y).
				ConstructorInfo constructor = typeof(PointF).GetConstructor(new Type[]
				{
					typeof(float),
					typeof(float)
				});
				if (constructor != null)
				{
					object[] arguments = new object[]
					{
						point.X,
						point.Y
					};
					return new InstanceDescriptor(constructor, arguments);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		// Returns whether this object supports properties, using the specified context.
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		// Returns a flag indicating whether a new value can be created using the CreateInstance method.
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		// Creates an instance using the given context and a dictionary holding the new values for its properties.
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// This throws if the grid supplies entries other than boxed floats under "X" and "Y".
			return new PointF((float)propertyValues["X"], (float)propertyValues["Y"]);
		}

		// Returns the set of properties for this type.
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// X and Y use FloatTypeConverter, so the child rows show raw inch values and are not
			// converted to design units.
			PropertyDescriptor[] properties = new PropertyDescriptor[2];
			properties[0] = TypeDescriptor.CreateProperty(typeof(PointF), "X", typeof(float), new Attribute[]
			{
				BrowsableAttribute.Yes,
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
				new DescriptionAttribute(CommonResources.DesignerXDesc),
				new TypeConverterAttribute(typeof(FloatTypeConverter)),
				DdrDesigner.Designers.Categories.Design
			});
			properties[1] = TypeDescriptor.CreateProperty(typeof(PointF), "Y", typeof(float), new Attribute[]
			{
				BrowsableAttribute.Yes,
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
				new DescriptionAttribute(CommonResources.DesignerYDesc),
				new TypeConverterAttribute(typeof(FloatTypeConverter)),
				DdrDesigner.Designers.Categories.Design
			});
			// Sorting by name list keeps X before Y instead of the grid's alphabetical default.
			return new PropertyDescriptorCollection(properties).Sort(new string[]
			{
				"X",
				"Y"
			});
		}
	}
}
