#if !GRIDDESIGNER
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed class CalendarExpressionInfoConverter : ExtendedEnumExpressionInfoConverter
	{
		protected override string[] GetPseudoEnums()
		{
			return _pseudoEnumValues;
		}

		protected override ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context)
		{
			return DesignerDefaults.Calendar;
		}

		#region Private Fields

		private static string[] _pseudoEnumValues = new string[] { "Gregorian", "Gregorian Arabic", "Gregorian Middle East French", "Gregorian Transliterated English", "Gregorian Transliterated French", "Gregorian US English", "Hebrew", "Hijri", "Japanese", "Korea", "Taiwan", "Thai Buddhist" };
		#endregion

	}

	internal sealed class WritingModeExpressionInfoConverter : ExtendedEnumExpressionInfoConverter
	{
		protected override string[] GetPseudoEnums()
		{
			return _pseudoEnumValues;
		}

		protected override ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context)
		{
			return DesignerDefaults.WritingMode;
		}

		#region Private Fields

		private static string[] _pseudoEnumValues = new string[] { "lr-tb", "tb-rl" };

		#endregion
	}
}
#endif
