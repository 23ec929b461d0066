/*
 * Supplies a Code93 encoder that reads the text as ASCII; no options object is created, so Options
 * stays null for this renderer.
 */
using  GrapeCity.ActiveReports.Core.Rendering.Internal;
using  GrapeCity.ActiveReports.BarCodes;
using  System.Text;

namespace  GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>Code93構成メソッドクラス</summary>
    internal class AsciiBarcodeRenderer : BarcodeElementBase
    {
        protected override BarcodeBase CreateEncoder()
        {
            return new Code93Barcode()
            {
                Encoding = System.Text.Encoding.ASCII
            };
        }
    }
}
