/*
 * Gets an ExpressionInfo by property name given a default value, and sets one by name with a bool
 * result.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using GrapeCity.Enterprise.Data.Expressions;

	internal interface ILocalizable
	{
		ExpressionInfo GetLocalizedValue(string propertyName, ExpressionInfo defaultValue);
		bool SetLocalizedValue(string propertyName, ExpressionInfo value);
	}
}
