using System;
using System.Globalization;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Length converter class for lengths, that accepts 'Auto' value.
	/// </summary>
	internal class AutoLengthConverter : LengthConverter
	{
		#region TypeConverter Members

		/// <summary>
		/// Converts the given value from the specified type
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The culture into which will convert.</param>
		/// <param name="value">The <see cref="Value" /> will convert.</param>
		/// <returns>An <see cref="Object" /> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string valueAsString = value as string;
			if (valueAsString != null)
			{
				// "Auto" in any letter case maps to Length.Zero, so zero is how Auto is stored.
				if (valueAsString.Equals("auto", StringComparison.OrdinalIgnoreCase)) //if has Auto value
				{
					return GrapeCity.ActiveReports.PageReportModel.Length.Zero;
				}
			}
			return base.ConvertFrom(context, culture, value); ;
		}

		/// <summary>
		/// Converts the given value to the specified type
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">The culture into which will convert.</param>
		/// <param name="value">The value to convert.</param>
		/// <param name="destinationType">The type to convert the value to.</param>
		/// <returns>An <see cref="Object" /> that represents the converted <see cref="Value" />.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// This reverses the mapping above. Because zero and Auto share one value, typing
				// "0in" reads back as "Auto". A PageDesignSize with zero Height also prints
				// "Auto".
				if ((value is PageDesignSize && ((PageDesignSize)value).Height == GrapeCity.ActiveReports.PageReportModel.Length.Zero)
					|| value is GrapeCity.ActiveReports.PageReportModel.Length && (GrapeCity.ActiveReports.PageReportModel.Length)value == GrapeCity.ActiveReports.PageReportModel.Length.Zero)
				{
					return "Auto";
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		#endregion
	}
}
