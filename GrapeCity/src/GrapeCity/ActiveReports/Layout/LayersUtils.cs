/*
 * An item is visible on a render device when their device flags share at least one bit.
 */
using GrapeCity.ActiveReports.PageReportModel;


namespace GrapeCity.ActiveReports.Layout
{
    public static class LayersUtils
    {
        public static bool IsVisible(TargetDeviceKind itemDevice, TargetDeviceKind renderDevice)
        {
            return (itemDevice & renderDevice) != 0 ;
        }
    }
}
