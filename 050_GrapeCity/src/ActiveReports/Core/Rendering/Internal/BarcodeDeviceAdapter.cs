/*
 * Wraps a drawing device so that a barcode can be laid out and measured without drawing anything:
 * text measurement goes to the wrapped device, while every drawing call does nothing. With
 * withoutCaption set, every string measures as empty, so captions take up no space in the layout.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class BarcodeDeviceAdapter : IDrawingDevice, ITextMeasurer
    {
        private readonly IDrawingDevice _device;
        private readonly bool _withoutCaption;

        public BarcodeDeviceAdapter(IDrawingDevice device, bool withoutCaption=false)
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            _device = device;
            _withoutCaption = withoutCaption;
        }

        public SizeF MeasureString(string text)
        {
            return _withoutCaption ? SizeF.Empty : _device.MeasureString(text);
        }

        #region Not supported
        public void FillRectangle(RectangleF bounds) { }

        public void FillPolygon(PointF[] bounds) { }

        public void DrawEllipse(PointF center, float rx, float ry, float width) { }

        public void DrawString(string text, RectangleF bounds) { }
        #endregion

        /// <summary>
        /// Does not dispose the wrapped device, which stays the caller's to manage.
        /// </summary>
        public void Dispose() { }
    }
}
