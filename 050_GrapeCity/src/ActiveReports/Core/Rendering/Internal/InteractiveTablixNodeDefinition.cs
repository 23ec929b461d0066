/*
 * Extends the interactive node definition for tablix regions with separate row and column member
 * lists alongside the inherited children. HasFilters checks all three lists and the node's own
 * filters. Deconstruct returns nine values for tuple-style deconstruction.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

#nullable disable
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed partial record InteractiveTablixNodeDefinition : InteractiveNodeDefinition
	{
		public IReadOnlyList<InteractiveNodeDefinition> RowMembers { get; init; }
		public IReadOnlyList<InteractiveNodeDefinition> ColumnMembers { get; init; }

		/// <summary>
		/// Children, RowMembers and ColumnMembers must be non-null because Any is called on them
		/// directly. A null Filters makes the comparison false, and filters on a statically hidden
		/// node are ignored.
		/// </summary>
		public override bool HasFilters => Children.Any( a => a.HasFilters ) ||
		                                   ( !IsStaticallyHidden && Filters?.Count > 0 ) ||
		                                   RowMembers.Any( a => a.HasFilters ) ||
		                                   ColumnMembers.Any( a => a.HasFilters );

		/// <summary>
		/// GroupExpression, IsColumnHierarchy, Group, MemberIndex and CreateNode from the base
		/// parameters are not returned here.
		/// </summary>
		public void Deconstruct( out string Name, out ExpressionInfo LabelExpression,
		                         out IList<PageReportModel.InteractiveFilter> Filters, out bool IsStaticallyHidden,
		                         out IReadOnlyList<InteractiveNodeDefinition> RowMembers,
		                         out IReadOnlyList<InteractiveNodeDefinition> ColumnMembers,
		                         out IReadOnlyList<InteractiveNodeDefinition> Children, out string DataSetName,
		                         out InteractiveNodeRegionType RegionType )
		{
			Name = this.Name;
			LabelExpression = this.LabelExpression;
			Filters = this.Filters;
			IsStaticallyHidden = this.IsStaticallyHidden;
			RowMembers = this.RowMembers;
			ColumnMembers = this.ColumnMembers;
			Children = this.Children;
			DataSetName = this.DataSetName;
			RegionType = this.RegionType;
		}
	}
}
