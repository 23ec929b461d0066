/*
 * Builds Gs1Encoder QR encoders from QRCodeOptions, which the constructor registers so that option
 * edits trigger re-encoding.
 */
using System;
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>QRCode構成メソッドクラス</summary>
	internal class QrCodeSimpleRenderer : BarcodeElementBase
	{
		/// <summary>インスタンスの初期化</summary>
		public QrCodeSimpleRenderer()
		{
			GrapeCity.ActiveReports.BarCodes.QRCodeOptions instance = new GrapeCity.ActiveReports.BarCodes.QRCodeOptions();
            instance.SetNotify(this);
            m_Options = instance;
		}

		protected override BarcodeBase CreateEncoder()
		{
			GrapeCity.ActiveReports.BarCodes.QRCodeOptions op = (GrapeCity.ActiveReports.BarCodes.QRCodeOptions)Options;
			// Connection is set off on this encoder whatever the options say; binary mode follows
			// the renderer's Mode, as in QrCodeRenderer.
			return new Gs1Encoder() { ErrorLevel = op.ErrorLevel, 
								   Version = op.Version, 
								   Mask = op.Mask,
                                   Connection = false,
                                   Encoding=op.Encoding,
								   ForceBinaryMode = Mode == GrapeCity.ActiveReports.BarCodes.BarEngine.EncodingMode.Binary };
		}
	}
}
