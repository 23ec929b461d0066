/*
 * Builds Aztec encoders from an AztecOptions instance that the constructor registers for change
 * notification, so any edit to those options marks the renderer for re-encoding.
 */
using  System.Text;
using  GrapeCity.ActiveReports.Core.Rendering.Internal;
using  GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>Aztec構成メソッドクラス</summary>
    internal class AztecRenderer : BarcodeElementBase
    {
        /// <summary>インスタンスの初期化</summary>
        public AztecRenderer()
        {
            GrapeCity.ActiveReports.BarCodes.AztecOptions instance = new GrapeCity.ActiveReports.BarCodes.AztecOptions();
            instance.SetNotify(this);
            m_Options = instance;
        }

        protected override BarcodeBase CreateEncoder()
        {
            // The options are read again at each rebuild, so the new encoder takes the error
            // correction, layers and encoding current at that moment.
            GrapeCity.ActiveReports.BarCodes.AztecOptions op = (GrapeCity.ActiveReports.BarCodes.AztecOptions)Options;
            return new AztecBarcode()
            {
                ErrorCorrection = op.ErrorCorrection,
                Layers = op.Layers,
                Encoding = op.Encoding
            };
        }

    }
}
