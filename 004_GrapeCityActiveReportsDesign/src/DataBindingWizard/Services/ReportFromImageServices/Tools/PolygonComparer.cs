/*
 * Compares polygons by value over eight coordinates, so a HashSet can merge separate polygon
 * objects that share the same geometry.
 */
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Tools;

internal class PolygonComparer : IEqualityComparer<Polygon>
{
    public bool Equals(Polygon a, Polygon b)
    {
        // A null argument makes the pair unequal, even when both are null.
        if (a == null || b == null) return false;

        return a.Height == b.Height 
               && a.Width == b.Width 
               && a.Right == b.Right 
               && a.Bottom == b.Bottom 
               && a.Top == b.Top 
               && a.Left == b.Left 
               && a.X == b.X 
               && a.Y == b.Y;
    }

    public int GetHashCode(Polygon obj)
    {
        // Combines the same eight fields used by Equals with a multiply-by-23 step, so equal
        // polygons hash equally; unchecked lets the arithmetic wrap on overflow instead of
        // throwing.
        unchecked
        {
            int result = 17;
            result = result * 23 + obj.Height.GetHashCode();
            result = result * 23 + obj.Width.GetHashCode();
            result = result * 23 + obj.Right.GetHashCode();
            result = result * 23 + obj.Bottom.GetHashCode();
            result = result * 23 + obj.Top.GetHashCode();
            result = result * 23 + obj.Left.GetHashCode();
            result = result * 23 + obj.X.GetHashCode();
            result = result * 23 + obj.Y.GetHashCode();
            return result;
        }
    }
}
