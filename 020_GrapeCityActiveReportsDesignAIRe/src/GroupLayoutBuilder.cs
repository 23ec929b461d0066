/*
 * Turns a flat, ordered sequence of groups into a nested chain by linking each group to the next
 * through InternalGroups, and returns the first group as the root.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	/// <summary>
	/// The class is a step where the final structure of the group-model is formed.
	/// </summary>
	internal class GroupLayoutBuilder : IBuilder<TablixGroup>
	{
		private IEnumerable<TablixGroup> _groupsWithoutHierarchy;

		public GroupLayoutBuilder(IEnumerable<TablixGroup> groupsWithoutHierarchy)
		{
			_groupsWithoutHierarchy = groupsWithoutHierarchy;
		}

		private TablixGroup BuildGroupsLayout()
		{
			var groups = _groupsWithoutHierarchy.ToList();

			// An empty sequence yields null instead of a root.
			if(groups.Count <= 0)
				return null;

			TablixGroup rootGroup = null;
			TablixGroup currentGroup = null;

			// Example: [A, B, C] sets A.InternalGroups = B and B.InternalGroups = C and returns A;
			// the groups themselves are modified.
			for (int i = 0; i < groups.Count; i++)
			{
				var nextGroup = groups[i];
				if (i == 0)
				{
					rootGroup = nextGroup;
				}
				else
				{
					currentGroup.InternalGroups = nextGroup;
				}

				currentGroup = nextGroup;
			}

			return rootGroup;
		}

		public TablixGroup Build()
		{
			return BuildGroupsLayout();
		}
	}
}
