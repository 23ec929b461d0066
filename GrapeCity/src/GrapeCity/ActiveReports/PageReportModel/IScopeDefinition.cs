using System.Collections;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A definition that opens a scope for aggregates and names (a data region or a grouping).
	/// </summary>
	public interface IScopeDefinition
	{
		/// <summary>
		/// The name of the scope.
		/// </summary>
		string ScopeName { get; }

		/// <summary>
		/// The enclosing scope, or null.
		/// </summary>
		IScopeDefinition ParentScope { get; }

		/// <summary>
		/// The scopes directly inside this one.
		/// </summary>
		IEnumerable ChildScopes { get; }

		/// <summary>
		/// The report items that belong to this scope.
		/// </summary>
		IEnumerable ReportItemsInScope { get; }
	}
}
