/*
 * Sealed barcode drawing device with no members of its own; it passes direction and rectangle to
 * DrawingDeviceBase.
 */
using GrapeCity.ActiveReports.BarCodes;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class BarcodeDrawingDevice : DrawingDeviceBase
	{
		public BarcodeDrawingDevice(Direction dir, RectangleF rect)
			: base(dir, rect)
		{
		}
	}
}
