/*
 * Add operations for tablix groups: parent or child group, adjacent group before or after, inside
 * or outside adjacent and crosswise placements, plain Before and After, and adjacent or crosswise
 * before or after, valued from 0 in declaration order.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations
{
    internal enum TablixAddOperation
    {
        ParentGroup,
        ChildGroup,
        AdjacentGroupBefore,
        AdjacentGroupAfter,
        InsideAdjacentBefore,
        InsideAdjacentAfter,
        OutsideAdjacentBefore,
        OutsideAdjacentAfter,
        InsideCrosswiseBefore,
        InsideCrosswiseAfter,
        OutsideCrosswiseBefore,
        Before,
        After,
        AdjacentBefore,
        AdjacentAfter,
        CrosswiseBefore,
        CrosswiseAfter
    }
}
