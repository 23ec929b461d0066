/*
 * Builds Micro QR encoders from MicroQRCodeOptions, which the constructor registers so that option
 * edits trigger re-encoding. Error level, version, mask and code page are copied onto a new
 * encoder at each rebuild, with the code page passed as a number rather than an Encoding object.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>MicroQRCode構成メソッドクラス</summary>
	internal class MicroQrCodeRenderer : BarcodeElementBase
	{
		/// <summary>インスタンスの初期化</summary>
		public MicroQrCodeRenderer()
		{
            GrapeCity.ActiveReports.BarCodes.MicroQRCodeOptions instance = new GrapeCity.ActiveReports.BarCodes.MicroQRCodeOptions();
            instance.SetNotify(this);
            m_Options = instance;
		}

		protected override BarcodeBase CreateEncoder()
		{
            GrapeCity.ActiveReports.BarCodes.MicroQRCodeOptions op = (GrapeCity.ActiveReports.BarCodes.MicroQRCodeOptions)Options;
            return new MicroQRBarcode()
            {
                ErrorLevel = op.ErrorLevel,
                Version = op.Version,
                Mask = op.Mask,
                EncodingCodePage = op.EncodingCodePage
            };
		}
	}
}
