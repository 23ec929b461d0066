using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Rendering
{
	/// <summary>
	/// Class that captures the definition of an interactive node (grouping) for the current page being rendered.
	/// </summary>
	[SuppressMessage( "?", "IDE1006", Justification = "Backward compatibility for public record parameters in partial class" )]
	public record InteractiveNodeDefinition
		(
			string Name,
			ExpressionInfo LabelExpression,
			ExpressionInfo GroupExpression,
			IList<PageReportModel.InteractiveFilter> Filters,
			bool IsStaticallyHidden,
			bool IsColumnHierarchy,
			IReadOnlyList<InteractiveNodeDefinition> Children,
			InteractiveNodeDefinition Group = null,
			string DataSetName = null,
			int? MemberIndex = null,
			bool CreateNode = true,
			InteractiveNodeRegionType RegionType = InteractiveNodeRegionType.Unknown
		)
	{
		/// <summary>
		/// Gets a hint whether this definition node has (or has any children) inherited filters.
		/// </summary>
		public virtual bool HasFilters => ( !IsStaticallyHidden && Filters?.Count > 0 ) || Children.Any( c => c.HasFilters )
			|| Group is { HasFilters: true };
	}
}
