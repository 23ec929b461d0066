using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Defines an <see cref="ExtendedEnumExpressionInfoConverter"/> for properties of the <see cref="TextBox.UprightInVerticalText"/> type.
	/// </summary>
	internal sealed class UprightTextModeExpressionInfoConverter : ExtendedEnumExpressionInfoConverter
	{
		/// <summary>
		/// Retrieves an array of the pseudo enumeration values as a string array.
		/// </summary>
		/// <returns>The pseudo enumeration values.</returns>
		protected override string[] GetPseudoEnums() => _pseudoEnumValues;

		/// <summary>
		/// Retrieves the default expression for unordered items.
		/// </summary>
		/// <param name="context">The context of the design object instance.</param>
		/// <returns>The default expression value.</returns>
		protected override ExpressionInfo GetDefaultExpression(ITypeDescriptorContext context) => DesignerDefaults.UprightInVerticalText;

		/// <summary>
		/// Listed in the order the designer shows them. These names are the pseudo values the base
		/// converter offers besides expressions.
		/// </summary>
		private static string[] _pseudoEnumValues = { "None", "Digits", "DigitsAndLatinLetters" };
	}
}
