/*
 * Builds a Gs1CompositeLinearSegmentEncoder for a sub-barcode value fixed at construction, with
 * the text read as ASCII; a GS1CompositeOptions instance is registered so that edits to it trigger
 * re-encoding.
 */
using System.Text;
using  GrapeCity.ActiveReports.Core.Rendering.Internal;
using  GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>CompositeQR2構成メソッドクラス</summary>
    internal class Gs1CompositeLinearSegmentRenderer : BarcodeElementBase
    {
        /// <summary>
        /// Passed unchanged to every encoder this renderer creates; it is readonly, so a different
        /// value needs a new renderer.
        /// </summary>
        private readonly int m_subBarcode;

        /// <summary>インスタンスの初期化</summary>
        #region ImplementCode
        public Gs1CompositeLinearSegmentRenderer(int subBarcodeValue)
        {
            m_subBarcode = subBarcodeValue;
            GrapeCity.ActiveReports.BarCodes.GS1CompositeOptions instance = new GrapeCity.ActiveReports.BarCodes.GS1CompositeOptions();
            instance.SetNotify(this);
            m_Options = instance;
        }

        protected override BarcodeBase CreateEncoder()
        {
            return new Gs1CompositeLinearSegmentEncoder(m_subBarcode)
            {
                Encoding = System.Text.Encoding.ASCII
            };
        }

        #endregion
    }
}
