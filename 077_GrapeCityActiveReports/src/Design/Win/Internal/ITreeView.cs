/*
 * Defines a UI-independent tree model. Nodes expose a label, image, children, parent and flags,
 * and the view raises change events and receives user input to process.
 */
#nullable disable
// ITreeViewItem is ITreeNode (the same members) under another name: the name points at it.
global using ITreeViewItem = GrapeCity.ActiveReports.Design.Win.Internal.ITreeNode;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface ITreeNode
  {
    bool Draggable { get; }

    string Label { get; }

    IEnumerable<ITreeNode> Children { get; }

    ITreeNode Parent { get; }

    object Tag { get; }

    Image Image { get; }

    bool ShowBusyIndicator { get; }

    bool AutoExpand { get; }

    bool Valid { get; }
  }

  /// <summary>
  /// Listeners follow per-node changes through the Item events, which carry the affected node,
  /// while user input is pushed in through the Process methods.
  /// </summary>
  internal interface ITreeView
  {
    IEnumerable<ITreeNode> Roots { get; }

    ITreeNode SelectedItem { get; set; }

    event EventHandler SelectionChanged;

    event EventHandler ContentsVisibleChanged;

    event Action<ITreeNode> ItemLabelChanged;

    event Action<ITreeNode> ItemImageChanged;

    event Action<ITreeNode> ItemChildrenChanged;

    event EventHandler BeginUpdate;

    event EventHandler EndUpdate;

    event EventHandler Reset;

    void ProcessDoubleClick(ITreeNode node);

    void ProcessMouseClick(ITreeNode node);

    void ProcessContextMenu(ITreeNode node, Point location);

    void ProcessKeyDown(Keys keys);

    /// <summary>
    /// Returns the value to place in a drag-and-drop operation started from the node.
    /// </summary>
    object GetItemDragnDropValue(ITreeNode node);
  }
}
