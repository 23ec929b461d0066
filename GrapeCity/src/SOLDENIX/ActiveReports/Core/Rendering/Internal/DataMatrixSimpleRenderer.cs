/*
 * Builds a GS1 DataMatrix encoder from DataMatrixOptions, which the constructor registers for
 * change notification. Unlike DataMatrixRenderer, it uses one encoder class for every ECC mode and
 * passes the mode on as a setting.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>DataMatrix200構成メソッドクラス</summary>
	internal class DataMatrixSimpleRenderer : BarcodeElementBase
	{
		/// <summary>インスタンスの初期化</summary>
		public DataMatrixSimpleRenderer()
		{
            GrapeCity.ActiveReports.BarCodes.DataMatrixOptions instance = new GrapeCity.ActiveReports.BarCodes.DataMatrixOptions();
            instance.SetNotify(this);
            m_Options = instance;
		}

		protected override BarcodeBase CreateEncoder()
		{
			GrapeCity.ActiveReports.BarCodes.DataMatrixOptions op = (GrapeCity.ActiveReports.BarCodes.DataMatrixOptions)Options;
			return new Gs1DataMatrixBarcode() { Ecc200SymbolSize = op.Ecc200SymbolSize, 
											Ecc000_140SymbolSize = op.Ecc000_140SymbolSize, 
											Ecc200EncodingMode = op.Ecc200EncodingMode, 
											EccMode = op.EccMode, 
											FileIdentifier = op.FileIdentifier,
											StructuredAppend = op.StructuredAppend, 
											StructureNumber = op.StructureNumber,
                                            Encoding= op.Encoding};
		}
	}
}
