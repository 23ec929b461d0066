using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Groups;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Generators.TablixGenerator.Builders
{
	/// <summary>
	///   Creates groups for the tablix with structure that defines the relationship on these groups
	///   (in the condition, when the user clicks on some group, its subordinates are hidden).
	/// </summary>
	internal class HierarchicalGroupBuilder : ITablixBuilder<GroupValue>
	{
		private readonly IEnumerable<GroupValue> _groupsWithoutHierarchy;

		public HierarchicalGroupBuilder(IEnumerable<GroupValue> groupsWithoutHierarchy)
		{
			_groupsWithoutHierarchy = groupsWithoutHierarchy;
		}

		/// <summary>
		///   Adds interior structure for groups, which mean that when the user
		///   clicks on certain group, its subordinates are hidden.
		/// </summary>
		/// <returns> Prepared group. </returns>
		private GroupValue BuildGroupsLayout()
		{
			// With no groups there is no chain, and the caller receives null instead of a group.
			if (_groupsWithoutHierarchy.Count() <= 0)
				return null;

			GroupValue firstGroup = null;
			GroupValue previousGroup = null;

			// Count and ElementAt can walk the sequence again on each call, so a lazily computed
			// sequence is re-evaluated per step.
			for (int i = 0; i < _groupsWithoutHierarchy.Count(); ++i)
			{
				var currentGroup = _groupsWithoutHierarchy.ElementAt(i);

				if (i == 0)
				{
					firstGroup = currentGroup;
				}
				else
				{
					// Each group becomes the single inner group of the one before it, turning a
					// flat list A, B, C into the chain A > B > C with A returned.
					previousGroup.InternalGroups = currentGroup;
				}

				previousGroup = currentGroup;
			}

			return firstGroup;
		}

		/// <summary>
		///  Generates a collection of groups for the tablix.
		/// </summary>
		/// <returns>
		///  The collection the ready groups.
		/// </returns>
		public GroupValue Build()
		{
			return BuildGroupsLayout();
		}
	}
}
