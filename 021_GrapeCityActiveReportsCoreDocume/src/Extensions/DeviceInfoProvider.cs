/*
 * Reads the screen resolution and page scale once, from a Graphics over a 1x1 bitmap, and serves
 * them from a cached DeviceInfo. Every property calls GetCapabilities first, so the first read
 * fills the cache and later reads reuse it.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Extensions
{
  internal static class DeviceInfoProvider
  {
    private static DeviceInfo? _deviceInfo;

    public static DeviceInfo ReferenceDeviceInfo
    {
      get
      {
        GetCapabilities();
        return _deviceInfo.Value;
      }
    }

    public static float DotsPerInchX
    {
      get
      {
        GetCapabilities();
        return _deviceInfo.Value.DpiX;
      }
    }

    public static float DotsPerInchY
    {
      get
      {
        GetCapabilities();
        return _deviceInfo.Value.DpiY;
      }
    }

    public static float PageScale
    {
      get
      {
        GetCapabilities();
        return _deviceInfo.Value.PageScale;
      }
    }

    private static void GetCapabilities()
    {
      if (_deviceInfo.HasValue)
        return;

      // The bitmap and Graphics are disposed right after their values are copied, so only the
      // DeviceInfo struct outlives this block.
      using (var bmp = new Bitmap(1,1))
      using (var graphics = Graphics.FromImage(bmp))
      {
        _deviceInfo = new DeviceInfo(graphics.DpiX, graphics.DpiY, graphics.PageScale);
      }
    }
  }
}
