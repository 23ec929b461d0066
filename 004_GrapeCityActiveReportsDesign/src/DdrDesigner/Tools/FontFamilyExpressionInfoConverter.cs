using System.ComponentModel;
using System.Drawing;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// The font family value of a style (written from its caller, the style font editor of the smart panels):
	/// a string expression whose standard values are the font families installed on the machine.
	/// </summary>
	internal sealed class FontFamilyExpressionInfoConverter : StringExpressionInfoConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(FontFamily.Families
				.Select(family => ExpressionInfo.Parse(family.Name, ExpressionResultType.String))
				.ToArray());
		}
	}
}
