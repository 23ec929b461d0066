/*
 * Wraps another barcode drawing device and passes only text measurement through to it. The fill,
 * polygon, ellipse, string and dispose calls do nothing, so a barcode rendered through the adapter
 * can be measured while no drawing reaches the wrapped device.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DrawingDeviceAdapter : GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.ITextMeasurer
	{
		private readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice innerDevice;

		/// <summary>
		/// A null device is rejected here, so MeasureString can rely on innerDevice.
		/// </summary>
		public DrawingDeviceAdapter(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode.IDrawingDevice device)
		{
			if (device == null)
			{
				throw new ArgumentNullException("device");
			}
			this.innerDevice = device;
		}

		public System.Drawing.SizeF MeasureString(string str)
		{
			return this.innerDevice.MeasureString(str);
		}

		public void FillRectangle(System.Drawing.RectangleF rectangle)
		{
		}

		public void FillPolygon(System.Drawing.PointF[] points)
		{
		}

		public void DrawEllipse(System.Drawing.PointF center, float width, float height, float penWidth)
		{
		}

		public void DrawString(string str, System.Drawing.RectangleF o)
		{
		}

		public void Dispose()
		{
		}
	}
}
