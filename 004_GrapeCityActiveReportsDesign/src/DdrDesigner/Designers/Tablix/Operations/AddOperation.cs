/*
 * Kinds of add operation for tablix groups: colored parent, child or adjacent, inside or outside
 * adjacent and crosswise placements, and plain adjacent or crosswise ones, mostly in Before and
 * After pairs, numbered from 0 in declaration order.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.Operations
{
    internal enum AddOperation
    {
        ColoredParent,
        ColoredChild,
        ColoredAdjacentBefore,
        ColoredAdjacentAfter,
        InsideAdjacentBefore,
        InsideAdjacentAfter,
        OutsideAdjacentBefore,
        OutsideAdjacentAfter,
        InsideCrosswiseBefore,
        InsideCrosswiseAfter,
        OutsideCrosswiseBefore,
        AdjacentBefore,
        AdjacentAfter,
        CrosswiseBefore,
        CrosswiseAfter
    }
}
