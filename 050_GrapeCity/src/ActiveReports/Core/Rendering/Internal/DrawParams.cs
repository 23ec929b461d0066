/*
 * Immutable pair of an item index and an optional device-to-user transform for shape drawing;
 * Graphics3DBase.DrawShapeItem passes the index with a null transform.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class DrawParams
    {
        public readonly int ItemIndex;
        public readonly IDeviceToUserTransform CoordReverser;

        public DrawParams(int itemIndex, IDeviceToUserTransform coordReverser)
        {
            ItemIndex = itemIndex;
            CoordReverser = coordReverser;
        }
    }
}
