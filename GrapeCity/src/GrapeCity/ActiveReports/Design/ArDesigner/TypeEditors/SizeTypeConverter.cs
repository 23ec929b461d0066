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
	/// SizeF counterpart of the location converter: inches stored, design units shown, Width and
	/// Height exposed as child rows.
	/// </summary>
	internal sealed class SizeTypeConverter : ExpandableObjectConverter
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
				float width;
				float height;
				// Accepts exactly two numbers with an optional unit suffix. "1; 2 in" gives 1 by 2
				// inches, and any other count falls to the base converter.
				if (MeasurementUtils.ParseMeasurement((string)value, out width, out height, culture))
				{
					return new SizeF(width, height);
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
			if (destinationType == typeof(string) && value is SizeF)
			{
				SizeF sizeF = (SizeF)value;
				if (culture == null)
				{
					culture = CultureInfo.CurrentCulture;
				}
				string separator = culture.TextInfo.ListSeparator + " ";
				float width = sizeF.Width;
				float height = sizeF.Height;
				if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
				{
					// Metric display multiplies by 2.54, so 2 by 1 inches shows as "5.08, 2.54
					// cm". The suffix makes the round trip unit-safe.
					return string.Format("{0:0.###}{2}{1:0.###} cm", width * 2.54f, height * 2.54f, separator);
				}
				return string.Format("{0:0.###}{2}{1:0.###} in", width, height, separator);
			}
			if (destinationType == typeof(InstanceDescriptor) && value is SizeF)
			{
				SizeF size = (SizeF)value;
				// Lets designer serialization emit new SizeF(width, height).
				ConstructorInfo constructor = typeof(SizeF).GetConstructor(new Type[]
				{
					typeof(float),
					typeof(float)
				});
				if (constructor != null)
				{
					object[] arguments = new object[]
					{
						size.Width,
						size.Height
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

		// Returns a flag indicating whether a new value can be created using CreateInstance method.
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		// Creates an instance using the given context and a dictionary holding the new values for its properties.
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// Keys must match the property names from GetProperties, and values must be boxed
			// floats or the cast throws.
			return new SizeF((float)propertyValues[WidthProp], (float)propertyValues[HeightProp]);
		}

		// Returns the set of properties for this type.
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			PropertyDescriptor[] properties = new PropertyDescriptor[2];
			// The child rows use FloatTypeConverter and show inches regardless of design units.
			properties[0] = TypeDescriptor.CreateProperty(typeof(SizeF), WidthProp, typeof(float), new Attribute[]
			{
				BrowsableAttribute.Yes,
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
				new DescriptionAttribute(CommonResources.DesignerWidthDesc),
				new TypeConverterAttribute(typeof(FloatTypeConverter)),
				DdrDesigner.Designers.Categories.Design
			});
			properties[1] = TypeDescriptor.CreateProperty(typeof(SizeF), HeightProp, typeof(float), new Attribute[]
			{
				BrowsableAttribute.Yes,
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
				new DescriptionAttribute(CommonResources.DesignerHeightDesc),
				new TypeConverterAttribute(typeof(FloatTypeConverter)),
				DdrDesigner.Designers.Categories.Design
			});
			return new PropertyDescriptorCollection(properties).Sort(new string[]
			{
				WidthProp,
				HeightProp
			});
		}

		private const string WidthProp = "Width";

		private const string HeightProp = "Height";
	}
}
