/*
 * Builds a colour from CSS text by trying the RGBA builder first and then the HSLA builder, and
 * returns null when neither gives a result.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _NativeColorBuilder:INativeColorBuilder {
        public static readonly _NativeColorBuilder _colorBuilder=new _NativeColorBuilder();
        public INativeColor _build(string cssColor) {
            INativeColor l_2;
            // The loop body runs only once: each branch either returns or reaches break. The first
            // non-null builder result wins, so RGBA parsing takes priority.
            for(;;) {
                l_2=_RgbaNativeColorBuilder._rgbaColorBuilder._build(cssColor);
                if(l_2!=null) {
                    return l_2;
                }
                INativeColor d=_HslaNativeColorBuilder._hslaColorBuilder._build(cssColor);
                if(d!=null) {
                    return d;
                }
                break;
            }
            return null;
        }
    }
}
