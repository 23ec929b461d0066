/*
 * Holds a nullable number together with its display text and keeps the text in step with the
 * number. The constructor and the number setter both recompute the text. They use the supplied
 * string formatter with the format string when one is given, and a plain number-to-string
 * conversion otherwise.
 */
using System;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextNumbericContent : ITextNumberContent, ITextContent
    {
        Nullable<double> _number;

        readonly string _formatString;

        readonly IStringFormatting _stringFormat;

        string _text;

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }

        public Nullable<double> number
        {
            get { return _number; }
            set
            {
                _number = value;

                _update();
            }
        }

        public string _format()
        {
            return _formatString;
        }

        public IStringFormatting _stringFormatting()
        {
            return _stringFormat;
        }

        public ITextContent _clone()
        {
            // The clone is rebuilt from the number, format and formatter, so its text is
            // recomputed; a text assigned directly to this instance is not carried over.
            return new _TextNumbericContent(number, _format(), _stringFormat);
        }

        public _TextNumbericContent(Nullable<double> number, string format, IStringFormatting stringFormatting)
        {
            _number = number;

            _formatString = format;

            _stringFormat = stringFormatting;

            _update();
        }

        void _update()
        {
            if (_stringFormat != null)
            {
                text = _stringFormat.format(_formatString, (GrapeCity.DataVisualization.Options.DataValueType)number, null);
            }
            else
            {
                text = NumberExtension.toString(number);
            }
        }
    }
}
