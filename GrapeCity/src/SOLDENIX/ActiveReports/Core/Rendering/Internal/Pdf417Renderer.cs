/*
 * Builds PDF417 encoders from PDF417Options, which the constructor registers so that option edits
 * trigger re-encoding; values of -1 for error level, column and row are passed through unchanged,
 * together with the options' Encoding object.
 */
using System;
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>PDF417構成メソッドクラス</summary>
	internal class Pdf417Renderer : BarcodeElementBase
	{
		/// <summary>インスタンスの初期化</summary>
		public Pdf417Renderer()
		{
            GrapeCity.ActiveReports.BarCodes.PDF417Options instance = new GrapeCity.ActiveReports.BarCodes.PDF417Options();
            instance.SetNotify(this);
            m_Options = instance;
		}

		protected override BarcodeBase CreateEncoder()
		{
			var enc = new Pdf417Symbol();
			GrapeCity.ActiveReports.BarCodes.PDF417Options options = (GrapeCity.ActiveReports.BarCodes.PDF417Options)Options;
			enc.ErrorLevel = options.ErrorLevel;
			enc.Col = options.Column;
			enc.Row = options.Row;
			enc.Type = options.Type;
			enc.Encoding = options.Encoding;
			return enc;
		}
	}
}
