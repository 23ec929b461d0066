/*
 * Model behind a tree view that supplies the roots and the selected item. It raises events for
 * selection and visibility changes, for per-item label, image and children changes, and for update
 * batches and resets. It also accepts clicks, double clicks, context menus and key presses, and
 * GetItemDragnDropValue gives the value to drag for an item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ITreeViewModel
	{
		IEnumerable<ITreeViewItem> Roots { get; }

		ITreeViewItem SelectedItem { get; set; }

		event EventHandler SelectionChanged;

		event EventHandler ContentsVisibleChanged;

		event Action<ITreeViewItem> ItemLabelChanged;

		event Action<ITreeViewItem> ItemImageChanged;

		event Action<ITreeViewItem> ItemChildrenChanged;

		event EventHandler BeginUpdate;

		event EventHandler EndUpdate;

		event EventHandler Reset;

		void ProcessDoubleClick(ITreeViewItem item);

		void ProcessMouseClick(ITreeViewItem item);

		void ProcessContextMenu(ITreeViewItem item, Point location);

		void ProcessKeyDown(Keys keys);

		object GetItemDragnDropValue(ITreeViewItem item);
	}
}
