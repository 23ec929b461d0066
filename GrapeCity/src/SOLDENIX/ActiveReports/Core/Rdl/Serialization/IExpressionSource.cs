namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using GrapeCity.Enterprise.Data.Expressions;

	/// <summary>
	/// Returns an array of ExpressionInfo and exposes a Name string.
	/// </summary>
	internal interface IExpressionSource
	{
		ExpressionInfo[] GetExpressions();
		string Name { get; }
	}
}
