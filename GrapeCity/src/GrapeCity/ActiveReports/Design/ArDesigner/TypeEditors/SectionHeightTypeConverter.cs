using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using Section = GrapeCity.ActiveReports.SectionReportModel.Section;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors
{
	/// <summary>
	/// This type converter is used for "Height" property editing for a Section in ActiveReports PropertiesGrid.<br/>
	///  It shows the height, stored in inches, in the current design units.<br/>
	/// <para>1. .ConvertFrom() converts the entered design units value to inches</para>
	/// <para>2. .ConvertTo() converts inches to the design units string representation</para>
	/// </summary>
	internal sealed class SectionHeightTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// The value is parsed in design units and stored in inches. In metric, "5.08"
				// becomes 2. A unit suffix is not accepted here.
				float height = float.Parse(value as string, culture);
				if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
				{
					height /= 2.54f;
				}

				return height;
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException(CommonResources.UnitConverterArgumentError);
			}
			if (destinationType == typeof(string))
			{
				if (value is float)
				{
					float height = (float)value;
					if (GridSettings2.DesignUnits == MeasurementUnits.Metric)
					{
						// Without a culture argument, the displayed decimal separator follows the
						// current culture, while parsing uses the culture argument.
						return string.Format("{0:0.###}", height * 2.54f);
					}
					return string.Format("{0:0.###}", height);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
