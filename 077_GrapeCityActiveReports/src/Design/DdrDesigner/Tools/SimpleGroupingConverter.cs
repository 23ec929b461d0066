namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Globalization;
	using PageReportModel;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.Win.Internal;

	/// <summary>
	/// Edits a grouping as one group expression string. Extra group expressions are neither shown
	/// nor kept when a string is converted back.
	/// </summary>
	internal sealed class SimpleGroupingConverter : ExpressionInfoConverterBase
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">A formatter context. </param>
		/// <param name="culture">The culture to which to convert. </param>
		/// <param name="value">The object to convert. </param>
		/// <returns>
		/// An <see cref="T:System.Object"></see> that represents the converted value.
		/// </returns>
		/// <exception cref="T:System.NotSupportedException">The conversion cannot be performed. </exception>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="*AllFiles*" PathDiscovery="*AllFiles*"/>
		/// </PermissionSet>
		public override object ConvertFrom(
			ITypeDescriptorContext context,
			CultureInfo culture,
			object value
		)
		{
			if (!(value is string))
			{
				return base.ConvertFrom(context, culture, value);
			}
			// Each string conversion builds a new grouping with exactly one expression. Any name
			// or other settings on the previous grouping are not carried over.
			var grouping = new Grouping();
			grouping.GroupExpressions.Add((ExpressionInfo)base.ConvertFrom(context, culture, value));

			return grouping;
		}

		public override object ConvertTo(
			ITypeDescriptorContext context,
			CultureInfo culture,
			object value,
			Type destType
		)
		{
			if (destType != typeof(string))
			{
				return base.ConvertTo(context, culture, value, destType);
			}
			if (!(value is Grouping))
			{
				return value != null ? value.ToString() : string.Empty;
			}
			Grouping grouping = (Grouping)value;
			// An empty grouping shows as an empty string. Otherwise only the first expression is
			// displayed.
			if (grouping.GroupExpressions.Count == 0)
			{
				return string.Empty;
			}
			return base.ConvertTo(context, culture, grouping.GroupExpressions[0], destType);
		}
	}
}
