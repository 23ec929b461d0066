/*
 * Node in a designer tree view with a label, image, tag, parent and children, plus flags for
 * dragging, a busy indicator, auto-expand and validity.
 */
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ITreeViewItem
	{
		bool Draggable { get; }

		string Label { get; }

		IEnumerable<ITreeViewItem> Children { get; }

		ITreeViewItem Parent { get; }

		object Tag { get; }

		Image Image { get; }

		bool ShowBusyIndicator { get; }

		bool AutoExpand { get; }

		bool Valid { get; }
	}
}
