/*
 * Immutable pair of an item index and a device transform for one draw call; the transform may be
 * null.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class DrawParams2
    {
        public readonly int ItemIndex;
        public readonly IDeviceTransform CoordReverser;
        public DrawParams2(int itemIndex, IDeviceTransform coordReverser)
        {
            ItemIndex = itemIndex;
            CoordReverser = coordReverser;
        }
    }
}
