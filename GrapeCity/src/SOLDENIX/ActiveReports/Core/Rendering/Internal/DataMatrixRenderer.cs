/*
 * Builds DataMatrix encoders from DataMatrixOptions, which the constructor registers for change
 * notification; the ECC mode decides which encoder class is used.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>DataMatrix2000構成メソッドクラス</summary>
	internal class DataMatrixRenderer : BarcodeElementBase
	{
		/// <summary>インスタンスの初期化</summary>
		public DataMatrixRenderer()
		{
            GrapeCity.ActiveReports.BarCodes.DataMatrixOptions instance = new GrapeCity.ActiveReports.BarCodes.DataMatrixOptions();
            instance.SetNotify(this);
            m_Options = instance;
		}

		protected override BarcodeBase CreateEncoder()
		{
			GrapeCity.ActiveReports.BarCodes.DataMatrixOptions op = (GrapeCity.ActiveReports.BarCodes.DataMatrixOptions)Options;
			DataMatrixBase dm;
			// Any mode other than ECC200 gets DataMatrixEccEncoder. Both classes receive the same
			// full set of options below, including the symbol size meant for the other mode.
			if (op.EccMode != GrapeCity.ActiveReports.BarCodes.DataMatrixEccMode.ECC200)
			{
				dm = new DataMatrixEccEncoder();
			}
			else
			{
				dm = new DataMatrixEncoder();
			}
			dm.Ecc200SymbolSize = op.Ecc200SymbolSize;
			dm.Ecc000_140SymbolSize = op.Ecc000_140SymbolSize;
			dm.Ecc200EncodingMode = op.Ecc200EncodingMode;
			dm.EccMode = op.EccMode;
			dm.FileIdentifier = op.FileIdentifier;
			dm.StructuredAppend = op.StructuredAppend;
			dm.StructureNumber = op.StructureNumber;
			dm.Encoding = op.Encoding;
			return dm;
		}
	}
}
