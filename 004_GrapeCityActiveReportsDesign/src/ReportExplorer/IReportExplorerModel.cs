using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    /// <summary>
    /// The data and event source behind the report explorer tree.
    /// </summary>
    internal interface IReportExplorerModel
    {
        /// <summary>
        /// Top-level items; Reset means the whole tree must be built again.
        /// </summary>
        IEnumerable<IExplorerItem> Roots { get; }
        IExplorerItem SelectedItem { get; set; }

        event EventHandler SelectionChanged;
        event EventHandler ContentsVisibleChanged;
        /// <summary>
        /// Event raised when item label changed.
        /// </summary>
        event Action<IExplorerItem> ItemLabelChanged;
        /// <summary>
        /// Event raised when item image changed.
        /// </summary>
        event Action<IExplorerItem> ItemImageChanged;
        /// <summary>
        /// Event raised when children of the item are changed.
        /// </summary>
        event Action<IExplorerItem> ItemChildrenChanged;
        /// <summary>
        /// Raised when model begins to generate new nodes.
        /// </summary>
        event EventHandler BeginUpdate;
        /// <summary>
        /// Raised when model completes generation of new nodes.
        /// </summary>
        event EventHandler EndUpdate;
        /// <summary>
        /// Raised when every explorer item should be added again (BeginUpdate/EndUpdate does not have to be raised in this case).
        /// </summary>
        event EventHandler Reset;

        /// <summary>
        /// Called when item is double clicked.
        /// </summary>
        void ProcessDoubleClick(IExplorerItem item);

        /// <summary>
        /// Called before item is selected on mouse click (before SelectionChanged).
        /// </summary>
        void ProcessMouseClick(IExplorerItem item);

        /// <summary>
        /// Called when right mouse button is clicked.
        /// </summary>
        void ProcessContextMenu(IExplorerItem item, Point screenMouseCoords);

        /// <summary>
        /// Called when key is pressed.
        /// </summary>
        void ProcessKeyDown(Keys key);

        /// <summary>
        /// Called after drag operation is completed
        /// to get a value stored in Designer's clipboard by drag operator.
        /// </summary>
        object GetItemDragnDropValue(IExplorerItem item);
    }

    
}
