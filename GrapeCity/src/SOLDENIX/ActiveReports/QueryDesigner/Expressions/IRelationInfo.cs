/*
 * Exposes a single read-only RelationType value taken from the implementation namespace.
 */
using GrapeCity.ActiveReports.QueryDesigner.Implementation;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal interface IRelationInfo
    {
        RelationType RelationType { get; }
    }
}
