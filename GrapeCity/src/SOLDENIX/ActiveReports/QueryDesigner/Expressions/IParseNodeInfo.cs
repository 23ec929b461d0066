/*
 * Exposes a parse node's position and an untyped enumeration of its child nodes.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal interface IParseNodeInfo
    {
        int Position { get; }
        IEnumerable GetChildNodes();
    }
}
