using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Aspnetcore.Viewer.Services
{
	/// <summary>
	/// The options for rendering.
	/// </summary>
	public class RenderSettings
	{
		/// <summary>
		/// Gets or sets the parameters to pass.
		/// </summary>
		public Dictionary<string, object[]>? Parameters { get; set; }
		/// <summary>
		/// Gets or sets the settings to pass.
		/// </summary>
		public Dictionary<string, string>? Settings { get; set; }
		/// <summary>
		/// Gets or sets the interactive filters to apply.
		/// </summary>
		public InteractiveFilterPayload[]? InteractiveFilters { get; set; }
		/// <summary>
		/// Gets or sets the interactive actions to apply.
		/// </summary>
		public string[]? InteractiveActions { get; set; }
	}

	/// <summary>
	/// Represents an interactive filter condition sent to the reporting API.
	/// </summary>
	public sealed class InteractiveFilterPayload
	{
		/// <summary>
		/// The control identifier of the targeted data grouping.
		/// </summary>
		public string? ScopeId { get; set; }

		/// <summary>
		/// Defines the interactive filter condition.
		/// </summary>
		public string? Condition { get; set; }

		/// <summary>
		/// The uncompiled expression that was used as the interactive filtering criteria.
		/// </summary>
		/// <example>=Fields!Status.Value</example>
		public string? Expression { get; set; }

		/// <summary>
		/// The value(s) that should be used as the interactive filtering criteria.
		/// </summary>
		public object?[]? Values { get; set; }
	}

	/// <summary>
	/// The options for getting unique values.
	/// </summary>
	public sealed class UniqueValuesQuery
	{
		/// <summary>
		/// The control identifier of the targeted data grouping.
		/// </summary>
		public string? ScopeId { get; set; }
		/// <summary>
		/// The uncompiled Active Reports expression to resolve unique data values for.
		/// </summary>
		/// <example>=Fields!Brand.Value</example>
		public string? Expression { get; set; }
		/// <summary>
		/// The search query for the resulting data values.
		/// </summary>
		public string? Search { get; set; }
		/// <summary>
		/// The maximum amount of resulting data values to return.
		/// </summary>
		public int Limit { get; set; }
		/// <summary>
		/// The number of unique values to skip.
		/// </summary>
		public int Offset { get; set; }
		/// <summary>
		/// Any interactive filter conditions that should be taken into account when resolving unique data values.
		/// </summary>
		public InteractiveFilterPayload[]? Filters { get; set; }
	}
}
