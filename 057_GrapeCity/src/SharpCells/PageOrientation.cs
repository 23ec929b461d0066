/*
 * Page orientation codes Default 0, Portrait 1 and Landscape 2, in the same order as
 * Excel.Page.PageOrientation.
 */
namespace GrapeCity.SharpCells
{
    using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum PageOrientation
    {
        Default = 0,
        Portrait = 1,
        Landscape = 2,
    }
}
