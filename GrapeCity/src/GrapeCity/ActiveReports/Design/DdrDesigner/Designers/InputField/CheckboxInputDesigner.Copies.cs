using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
	/// <summary>
	/// Maps the text typed in the property grid to a maximum length. An empty string means 0, which
	/// means no limit, and that 0 converts back to an empty string. Any other value must be an
	/// integer from 1 to 1,000,000,000, otherwise an ArgumentException is raised. Text such as "0"
	/// or "-5" is rejected, even though 0 is used internally.
	/// </summary>
	public class MaxLengthConverter : TypeConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			if (value is string str)
			{
				if (string.IsNullOrEmpty(str))
				{
					return 0;
				}
				// int.TryParse uses the current culture here, not the culture argument.
				if (int.TryParse(str, out var result) && result >= 1 && result <= 1000000000)
				{
					return result;
				}
				throw new ArgumentException(Resources.CommonResources.InputFieldMaxLengthError);
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is int result)
			{
				if (result == 0)
					return string.Empty;
				// The culture argument may be null, in which case ToString uses the current
				// culture.
				return result.ToString(culture);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}
	}
}
