/*
 * Provides a fixed render DPI of 96 and the screen's horizontal DPI. The screen DPI is read once
 * from a Graphics over a 1x1 bitmap and cached in _screenDpi.
 */
using System.Drawing;
using GrapeCity.Viewer.Common;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal static class ScreenInfo
    {
        public const int RenderDpi = 96;

        public static float ScreenDpi
        {
            get
            {
                // A negative value marks the DPI as not yet read, so setting the public field back
                // to -1 forces a new measurement on the next read.
                if (_screenDpi < 0)
                {
                    using ( var bmp = new Bitmap( 1, 1 ) )
                    {
                        using ( var g = Graphics.FromImage( bmp ) )
                        {
                            _screenDpi = g.DpiX;
                        }
                    }
                }

                return _screenDpi;
            }
        }

#pragma warning disable 1591
        public static float _screenDpi = -1;
#pragma warning restore 1591
    }
}
