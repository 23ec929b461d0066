/*
 * Border weights used by IBorders: Undefined, Hairline, Thin and Medium take -4142 to -4139, and
 * Thick takes 4.
 */
namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum BorderWeight
    {
        Undefined = -4142,
        Hairline = -4141,
        Thin = -4140,
        Medium = -4139,
        Thick = 4
    }
}
