/*
 * Builds Code128 encoders from Code128Options, which the constructor registers so that option
 * edits trigger re-encoding; the text is read as ASCII and the minimum height is set to -1.
 */
using System.Text;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.BarCodes.GC;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>Code128構成メソッドクラス</summary>
    /// <summary>この形式の変換時に固有のオプションを設定できるようにオーバーライド</summary>
    internal class Code128Renderer : BarcodeElementBase
    {
        /// <summary>インスタンスの初期化</summary>
        public Code128Renderer()
        {
            GrapeCity.ActiveReports.BarCodes.Code128Options instance = new GrapeCity.ActiveReports.BarCodes.Code128Options();
            instance.SetNotify(this);
            m_Options = instance;
        }

        protected override BarcodeBase CreateEncoder()
        {
            GrapeCity.ActiveReports.BarCodes.Code128Options option = (GrapeCity.ActiveReports.BarCodes.Code128Options)Options;
            var c128 = new Code128Barcode();
            // The option values are used only when both Dpi and ModuleSize are nonzero. If either
            // is 0, the encoder falls back to 96 dpi, module size -1 and no bar adjustment; for
            // example, Dpi 300 with ModuleSize 0 still gives 96.
            if (option.Dpi == 0 || option.ModuleSize == 0)
            {
                c128.DpiX = c128.DpiY = 96;
                c128.InnerModuleSize = -1;
                c128.BarAdjustX = 0;
            }
            else
            {
                c128.DpiX = c128.DpiY = option.Dpi;
                c128.InnerModuleSize = option.ModuleSize;
                c128.BarAdjustX = option.BarAdjust;
            }
            c128.MinHeight = -1;
            c128.Encoding = System.Text.Encoding.ASCII;
            return c128;
        }
    }
}
