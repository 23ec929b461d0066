/*
 * Builds tooltip HTML by appending to one string. _startLine opens a flex-styled div, _append adds
 * text or color-symbol divs inside it, and _endLine closes it. _html returns everything added so
 * far. Callers must pair the start and end calls themselves, and the content is never cleared.
 */
using System;
using System.Net;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ContentHtmlBuilder
    {
        private string _content;
        private const string _colorSymbolStyle = "flex-shrink: 0; align-self: center;";
        private const string _divStyle = "display: flex;";
        private const string _colorSymbolClass = "gcdv-tooltip-color-symbol";

        public _ContentHtmlBuilder()
        {
            _content = "";
        }

        public void _startLine()
        {
            _content += "<div style=\"" + _ContentHtmlBuilder._divStyle + "\">";
        }
        public void _endLine()
        {
            _content += "</div>";
        }

        /// <summary>
        /// Only the types "text" and "color" add markup; any other type leaves the content
        /// unchanged.
        /// </summary>
        public void _append(IStringObject obj)
        {
            if(obj.Type == "text")
            {
                _content = _content + "<div>" + WebUtility.HtmlEncode(obj.value) + "</div>";
            }
            else if(obj.Type == "color")
            {
                _content += _getColorSymbolHtml(obj.value);
            }
        }

        private String _getColorSymbolHtml(String color)
        {
            // The color is HTML-encoded once, then used for both the background and the border.
            color = WebUtility.HtmlEncode(color);
            return "<div class=\"" + _ContentHtmlBuilder._colorSymbolClass + "\"" +
            "style=\"" +
            "background:" + color + ";" +
            "border-color:" + color + ";" +
            _ContentHtmlBuilder._colorSymbolStyle +
            "\"" +
          "></div>";
        }

        public string _html()
        {
            return _content;
        }
    }
}
