/*
 * Links a flat sequence of group descriptors into a chain, setting each one as the InternalGroups
 * of the one before it. The descriptors are changed in place, and the first one is returned as the
 * head.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal {
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Links a collection of groups into a chain where each group becomes the internal group of the previous one.
///</summary>
internal class GroupsLayoutBuilder : IBuilder<GroupDescriptor>
{
    private IEnumerable<GroupDescriptor> _source;

    public GroupsLayoutBuilder(IEnumerable<GroupDescriptor> columnGroups)
    {
        _source = columnGroups;
    }

    private GroupDescriptor BuildGroupsLayout()
    {
        // An empty source gives null, meaning there are no groups.
        if (_source.Count() <= 0)
        {
            return null;
        }

        GroupDescriptor retValue = null;
        GroupDescriptor parentGroup = null;

        // For A, B, C this sets A.InternalGroups to B and B.InternalGroups to C, then returns A.
        // The last descriptor's InternalGroups is left as it was.
        for (int index = 0; index < _source.Count(); index++)
        {
            var currentGroup = _source.ElementAt(index);
            if (index == 0)
            {
                retValue = currentGroup;
            }
            else
            {
                parentGroup.InternalGroups = currentGroup;
            }

            parentGroup = currentGroup;
        }

        return retValue;
    }

    public GroupDescriptor Build()
    {
        return BuildGroupsLayout();
    }
}
}
