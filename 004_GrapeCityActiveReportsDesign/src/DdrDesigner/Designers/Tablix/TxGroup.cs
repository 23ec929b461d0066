using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <summary>Represents the group logic.</summary>
	internal class TxGroup
	{
		#region Properties

		/// <summary>Gets or sets the start.</summary>
		/// <value>The start.</value>
		public int Start { get; set; }

		/// <summary>Gets or sets the end.</summary>
		/// <value>The end.</value>
		public int End { get; set; }

		/// <summary>Gets or sets the level.</summary>
		/// <value>The level.</value>
		public int Level { get; set; }

		/// <summary>Gets or sets the depth.</summary>
		/// <value>The depth.</value>
		public int Depth { get; set; }

		/// <summary>Gets or sets the member.</summary>
		/// <value>The member.</value>
		public TxMemberDesigner Member { get; set; }

		/// <summary>Gets or sets the group.</summary>
		/// <value>The group.</value>
		public GroupDesigner Group { get; set; }

		/// <summary>Subs the groups.</summary>
		/// <param name="groups">The groups.</param>
		/// <returns>the subgroups.</returns>
		public List<TxGroup> SubGroups(IEnumerable<TxGroup> groups)
		{
			// Builds the tree under this member and keeps only descendants that have a Color,
			// leaving out the member itself.
			var root = TablixOperations.Adapt(this.Member.Component);
			var subGroups = new[] { root }.Traverse(i => i.Children, true, node => !node.Equals(root) && node.Color != null).ToList();
			// Filters the given groups to those whose member component matches one of these
			// descendants; the input order is kept.
			return groups.Where(group => subGroups.Any(sg => (TablixMember)sg.Item == group.Member.Component)).ToList();
		}

		#endregion Properties
	}
}
