/*
 * Tree node for tablix operations, with a parent link, the wrapped item, a settable color, value,
 * size and sequence of children, so the tree can be walked either up or down and edited.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations
{
    internal interface INode
    {
        INode Parent { get; }

        object Item { get; }

        object Color { get; set; }

        object Value { get; set; }

        PageReportModel.Length Size { get; set; }

        IEnumerable<INode> Children { get; set; }
    }
}
