/*
 * Caches the DPI and page scale of a Graphics created over a 1x1 bitmap. The values are measured
 * on first access and reused afterwards. Each getter calls EnsureReferenceDeviceInfo first, so
 * _deviceInfo is set before .Value is read.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
    internal static class DeviceInfoCache
    {
        private static DeviceInfo? _deviceInfo;

        public static DeviceInfo ReferenceDeviceInfo
        {
            get
            {
                EnsureReferenceDeviceInfo();
                return _deviceInfo.Value;
            }
        }

        public static float DotsPerInchX
        {
            get
            {
                EnsureReferenceDeviceInfo();
                return _deviceInfo.Value.DpiX;
            }
        }

        public static float DotsPerInchY
        {
            get
            {
                EnsureReferenceDeviceInfo();
                return _deviceInfo.Value.DpiY;
            }
        }

        public static float PageScale
        {
            get
            {
                EnsureReferenceDeviceInfo();
                return _deviceInfo.Value.PageScale;
            }
        }

        private static void EnsureReferenceDeviceInfo()
        {
            if (_deviceInfo != null)
                return;

            // The bitmap and Graphics exist only for this measurement and are disposed when the
            // method ends; only the three numbers are kept.
            using var bitmap = new Bitmap(1, 1);
            using var graph = Graphics.FromImage(bitmap);
            _deviceInfo = new DeviceInfo(graph.DpiX, graph.DpiY, graph.PageScale);
        }
    }
}
