/*
 * Produces the lazily built child sequence of a banded list for the render tree: an optional
 * header container, then either group nodes or detail band containers, then an optional footer
 * container. GroupNode gives each group that same shape, recursing through subgroups until a level
 * without subgroups lists its detail bands.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.BandedList;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class BandedListChildren
	{
		internal class GroupNode : ITreeNode2, ITreeItem
		{
			private readonly IBandedListGroup group;

			public GroupNode(IBandedListGroup bandedListGroup)
			{
				group = bandedListGroup;
			}

			public object Item => group;

			public IEnumerable<ITreeItem> GetChildren()
			{
				// A non-empty SubGroups list wins over Details, so a group with both shows only
				// its subgroups; a null or empty list falls through to the bands, and null bands
				// give no children.
				IEnumerable<ITreeItem> enumerable = ((group.SubGroups != null && group.SubGroups.Count > 0) ? group.SubGroups.Select((IBandedListGroup subGroup) => new GroupNode(subGroup)) : GatherBands(group.Details));
				return RenderTreeExtensions.WrapContainer(group.GroupHeader).Concat(enumerable).Concat(RenderTreeExtensions.WrapContainer(group.GroupFooter));
			}
		}

		public static IEnumerable<ITreeItem> GatherChildren(IBandedList bandedList)
		{
			IEnumerable<ITreeItem> enumerable = ((bandedList.Groups != null && bandedList.Groups.Count > 0) ? bandedList.Groups.Select((IBandedListGroup group) => new GroupNode(group)) : GatherBands(bandedList.Details));
			return RenderTreeExtensions.WrapContainer(bandedList.Header).Concat(enumerable).Concat(RenderTreeExtensions.WrapContainer(bandedList.Footer));
		}

		private static IEnumerable<ITreeItem> GatherBands(IEnumerable<IBand> bands)
		{
			if (bands != null)
			{
				return bands.Select((IBand band) => new RenderTreeExtensions.ContainerNode(band));
			}
			return Enumerable.Empty<ITreeItem>();
		}
	}
}
