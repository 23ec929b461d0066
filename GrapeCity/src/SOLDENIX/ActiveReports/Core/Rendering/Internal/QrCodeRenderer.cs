/*
 * Builds QR encoders from QRCodeOptions, which the constructor registers so that option edits
 * trigger re-encoding. Model1 selects QrModel1Encoder, and every other model uses
 * BarCodeEncoderBase. The last encoder built is kept so that GetQrBinary can return its bitmap
 * data.
 */
using System;
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>QRCode構成メソッドクラス</summary>
	internal class QrCodeRenderer : BarcodeElementBase
	{
		/// <summary>
		/// Holds the encoder from the most recent CreateEncoder call; it is replaced at each
		/// rebuild.
		/// </summary>
		private IQrCodeEncoder m_QrCode;

		/// <summary>インスタンスの初期化</summary>
		public QrCodeRenderer()
		{
			GrapeCity.ActiveReports.BarCodes.QRCodeOptions instance = new GrapeCity.ActiveReports.BarCodes.QRCodeOptions();
            instance.SetNotify(this);
            m_Options = instance;
		}

		protected void ApplyQrOptions(IQrCodeEncoder qr, GrapeCity.ActiveReports.BarCodes.QRCodeOptions op)
		{
			if (qr == null)
			{
				return;
			}
			if (op == null)
			{
				return;
			}
			qr.ErrorLevel = op.ErrorLevel;
			qr.Version = op.Version;
			qr.Mask = op.Mask;
			qr.Connection = op.Connection;
			qr.ConnectionNo = op.ConnectionNumber;
            qr.Encoding = op.Encoding;
			// Binary data forces binary mode in the QR encoder; EnsureEncoded also reads this flag
			// when it splits connected data.
			qr.ForceBinaryMode = Mode == GrapeCity.ActiveReports.BarCodes.BarEngine.EncodingMode.Binary;
		}

		protected override BarcodeBase CreateEncoder()
		{
			GrapeCity.ActiveReports.BarCodes.QRCodeOptions op = (GrapeCity.ActiveReports.BarCodes.QRCodeOptions)Options;
			if (op.Model == GrapeCity.ActiveReports.BarCodes.QRCodeModel.Model1)
			{
				m_QrCode = new QrModel1Encoder();
			}
			else
			{
				m_QrCode = new BarCodeEncoderBase();
			}

			ApplyQrOptions(m_QrCode, op);
			return m_QrCode;
		}

		//バーコード画像を返します。
		internal byte[] GetQrBinary()
		{
			// If no encoder has been built yet, one is made from the current options alone; it is
			// not given a value or converted here.
			if (m_QrCode == null)
			{
				m_QrCode = (IQrCodeEncoder)CreateEncoder();
			}
			return m_QrCode.GetBitmapData();
		}
	}
}
