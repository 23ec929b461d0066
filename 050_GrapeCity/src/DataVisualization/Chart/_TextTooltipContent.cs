/*
 * Tooltip content that pairs a text with a style; both are set in the constructor and can only be
 * read afterwards, because their setters are private.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextTooltipContent : ITextTooltipContent, ITooltipContent
    {
        public IStyle style
        {
            get { return _style; }
            private set { _style = value; }
        }

        public string text
        {
            get { return _text; }
            private set { _text = value; }
        }

        public _TextTooltipContent(string text, IStyle style)
        {
            this.text = text;
            this.style = style;
        }

        private IStyle _style;
        private string _text;
    }
}
