/*
 * Measures one line of text through the render engine. It returns a zero size for null, and for an
 * empty string it returns the thickness of "A" with the advance zeroed, so an empty line still
 * takes up a line.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _MeasureSingleLineStringRenderApi : IMeasureSingleLineStringRenderApi, IRenderApi
    {
        /// <summary>
        /// Shared instance; the class holds only its fixed API name, so one instance serves every
        /// caller.
        /// </summary>
        public static readonly _MeasureSingleLineStringRenderApi _measureSingleLineStringRenderApi = new _MeasureSingleLineStringRenderApi();

        /** @ignore **/
        public _MeasureSingleLineStringRenderApi()
        {
            api = "measureSingleLineString";
        }

        /** @ignore **/
        public ISize measureSingleLineString(IRenderEngine renderEngine, string s)
        {
            if (s == null)
            {
                return new Size(0, 0);
            }

            if (s.Length > 0)
            {
                return renderEngine.measureString(s);
            }

            // Vertical text advances along height, so height is the dimension zeroed; horizontal
            // text zeroes width.
            var vertical = renderEngine.textWritingMode == TextWritingMode.Vertical;
            var size = renderEngine.measureString("A");
            if (vertical)
            {
                size.height = 0;
            }
            else
            {
                size.width = 0;
            }
            return size;
        }

        private string _api;
        /** @ignore **/
        public string api
        {
            get { return _api; }
            private set { _api = value; }
        }
    }
}
