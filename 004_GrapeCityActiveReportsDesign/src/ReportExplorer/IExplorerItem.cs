using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    /// <summary>
    /// A node in the report explorer tree.
    /// </summary>
    internal interface IExplorerItem
    {
        /// <summary>
        /// If Draggable == true Tag contains value that will be inserted by drag and drop.
        /// </summary>
        bool Draggable { get; }

        string Label { get; }
        IEnumerable<IExplorerItem> Children { get; }
        /// <summary>
        /// Null for a root item.
        /// </summary>
        IExplorerItem Parent { get; }
        object Tag { get; }
        Image Image { get; }

        /// <summary>
        /// When true, a busy indicator is shown while the item loads.
        /// </summary>
        bool ShowBusyIndicator { get; }

        /// <summary>
        /// If true item will automatically be expanded when added.
        /// </summary>
        bool AutoExpand { get; }

        /// <summary>
        /// False marks the item as invalid.
        /// </summary>
        bool Valid { get; }
    }
    
}
