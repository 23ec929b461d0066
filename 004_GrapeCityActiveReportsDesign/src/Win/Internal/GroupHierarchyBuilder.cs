/*
 * Links a flat sequence of group definitions into a chain by setting each one's InternalGroups to
 * the next, then returns the first one. An empty sequence gives null.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class GroupHierarchyBuilder : IBuilder<GroupDefinition>
	{
		private IEnumerable<GroupDefinition> _groupsWithoutHierarchy;

		public GroupHierarchyBuilder(IEnumerable<GroupDefinition> groupsWithoutHierarchy)
		{
			_groupsWithoutHierarchy = groupsWithoutHierarchy;
		}

		private GroupDefinition BuildGroupsLayout()
		{
			if (_groupsWithoutHierarchy.Count() <= 0)
			{
				return null;
			}

			GroupDefinition firstGroup = null;
			GroupDefinition previousGroup = null;
			for (int i = 0; i < _groupsWithoutHierarchy.Count(); i++)
			{
				var currentGroup = _groupsWithoutHierarchy.ElementAt(i);
				if (i == 0)
				{
					firstGroup = currentGroup;
				}
				else
				{
					// The last definition's InternalGroups is left as it was and is not cleared.
					previousGroup.InternalGroups = currentGroup;
				}
				previousGroup = currentGroup;
			}
			return firstGroup;
		}

		public GroupDefinition Build()
		{
			return BuildGroupsLayout();
		}
	}
}
