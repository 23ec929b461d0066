using System.Collections.Generic;

namespace SOLDENIX.ActiveReports.Core.Rendering.Internal
{
	internal interface ITreeNode2 : ITreeItem
	{
		IEnumerable<ITreeItem> GetChildren();
	}
}
