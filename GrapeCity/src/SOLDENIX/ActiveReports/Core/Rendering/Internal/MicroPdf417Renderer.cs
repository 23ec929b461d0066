/*
 * Builds Micro PDF417 encoders from MicroPDF417Options, which the constructor registers so that
 * option edits trigger re-encoding; compaction mode, file ID, segment settings and version are
 * copied onto each new encoder.
 */
using System;
using System.Text;
using  GrapeCity.ActiveReports.Core.Rendering.Internal;
using  GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>MicroPDF417構成メソッドクラス</summary>
    internal class MicroPdf417Renderer : BarcodeElementBase
    {
        /// <summary>インスタンスの初期化</summary>
        public MicroPdf417Renderer()
        {
            GrapeCity.ActiveReports.BarCodes.MicroPDF417Options instance = new GrapeCity.ActiveReports.BarCodes.MicroPDF417Options();
            instance.SetNotify(this);
            m_Options = instance;
        }

		protected override BarcodeBase CreateEncoder()
		{
			var pdf = new MicroPdf417Barcode();
			GrapeCity.ActiveReports.BarCodes.MicroPDF417Options options = (GrapeCity.ActiveReports.BarCodes.MicroPDF417Options)Options;
			pdf.CompactionMode = options.CompactionMode;
			pdf.FileID = options.FileID;
			pdf.SegmentCount = options.SegmentCount;
			pdf.SegmentIndex = options.SegmentIndex;
			pdf.SymbolVersion = options.Version;
            // The encoding is rebuilt from the code page number at each rebuild; a code page the
            // platform does not know makes Encoding.GetEncoding throw while encoding.
            pdf.Encoding = System.Text.Encoding.GetEncoding(options.EncodingCodePage);
			return pdf;
		}
	}
}
