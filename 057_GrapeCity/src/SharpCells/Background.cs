/*
 * Fill background modes; Undefined uses -4142, as UndefinedValues.Undefined does, Transparent is 1
 * and Opaque is 2.
 */
namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum Background
    {
        Undefined = -4142,
        Automatic = 0,
        Opaque = 2,
        Transparent = 1
    }
}
