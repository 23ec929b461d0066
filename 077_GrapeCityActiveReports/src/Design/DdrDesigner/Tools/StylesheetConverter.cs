using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.Enterprise.Data.Expressions;

	internal sealed class StyleSheetConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">A formatter context. </param>
		/// <param name="culture">The culture to which to convert. </param>
		/// <param name="value">The object to convert. </param>
		/// <param name="destinationType"></param>
		/// <returns>
		/// An <see cref="T:System.Object"></see> that represents the converted value.
		/// </returns>
		/// <exception cref="T:System.NotSupportedException">The conversion cannot be performed. </exception>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="*AllFiles*" PathDiscovery="*AllFiles*"/>
		/// </PermissionSet>
		public override object ConvertTo(
			ITypeDescriptorContext context,
			CultureInfo culture,
			object value,
			System.Type destinationType)
		{
			// A style sheet designer shows its expression as text in the grid, and an empty
			// expression shows as an empty string rather than the expression's default text. Other
			// values and destination types fall through to the expandable-object behaviour.
			if ((destinationType == typeof(string) && value is StyleSheetDesigner))
			{
				ExpressionInfo exp = (value as StyleSheetDesigner).Value;
				if (DesignerHelpers.IsEmptyExpression(exp))
				{
					return string.Empty;
				}
				else
				{
					return exp.ToString();
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
