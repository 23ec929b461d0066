/*
 * Measures one line of text without wrapping; callers can use the shared static instance.
 */
#pragma warning disable
namespace GrapeCity.DataVisualization.Chart {
    
    
    public class _MeasureSingleLineStringRenderApi : IMeasureSingleLineStringRenderApi, IRenderApi {
        
        public static readonly _MeasureSingleLineStringRenderApi _measureSingleLineStringRenderApi = new _MeasureSingleLineStringRenderApi();
        
        private string _api;
        
        public _MeasureSingleLineStringRenderApi() {
            api = "measureSingleLineString";
        }
        
        public string api {
            get {
                return this._api;
            }
            private set {
                this._api = value;
            }
        }
        
        /// <summary>
        /// Null measures as zero size. Empty text is measured as "A" with its width zeroed, or its
        /// height when vertical, so it keeps a line's thickness.
        /// </summary>
        public ISize measureSingleLineString(IRenderEngine renderEngine, string s) {
            if (s == null) {
                return new Size(0d, 0d);
            }
            if (s.Length > 0) {
                return renderEngine.measureString(s);
            }
            ISize size = renderEngine.measureString("A");
            if (renderEngine.textWritingMode == TextWritingMode.Vertical) {
                size.height = 0d;
            }
            else {
                size.width = 0d;
            }
            return size;
        }
    }
}
