/*
 * Tree item that also enumerates its child tree items.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ITreeNode2 : ITreeItem
	{
		IEnumerable<ITreeItem> GetChildren();
	}
}
