/*
 * Builds an HTML fragment by appending markup to a single string. _startLine opens a flex row,
 * _append adds either an encoded text cell or a colored swatch, _endLine closes the row, and _html
 * returns everything accumulated so far. Nothing checks that _startLine and _endLine calls are
 * balanced, so the caller must pair them.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _ContentHtmlBuilder
    {
        private System.String _content;

        private const string _colorSymbolClass = "gcdv-tooltip-color-symbol";

        private const string _colorSymbolStyle = "flex-shrink: 0; align-self: center;";

        private const string _lineStyle = "display: flex;";

        public _ContentHtmlBuilder()
        {
            _content = "";
        }

        public void _startLine()
        {
            _content += "<div style=\"" + _lineStyle + "\">";
        }

        public void _endLine()
        {
            _content += "</div>";
        }

        /// <summary>
        /// Only the types "text" and "color" produce markup; any other type leaves the content
        /// unchanged.
        /// </summary>
        public void _append(GrapeCity.DataVisualization.Chart.IStringObject obj)
        {
            if (obj.type == "text")
            {
                _content = _content + "<div>" + System.Net.WebUtility.HtmlEncode(obj.value) + "</div>";
            }
            else if (obj.type == "color")
            {
                _content += _colorSymbol(obj.value);
            }
        }

        /// <summary>
        /// The encoded color is written into both background and border-color, so the swatch takes
        /// that color on its fill and its border.
        /// </summary>
        private System.String _colorSymbol(System.String color)
        {
            System.String encodedColor = System.Net.WebUtility.HtmlEncode(color);
            return "<div class=\"" + _colorSymbolClass + "\"style=\"background:" + encodedColor + ";border-color:" + encodedColor + ";" + _colorSymbolStyle + "\"></div>";
        }

        public System.String _html()
        {
            return _content;
        }
    }
}
