/*
 * Holds a number together with its display text and keeps the text in step with the number. The
 * text comes from the supplied string formatter using the stored format, or from
 * NumberExtension.toString when no formatter is given. It is computed at construction and again
 * whenever number is assigned, and assigning text directly does not touch the number.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextNumbericContent: ITextNumberContent, ITextContent
    {
        public _TextNumbericContent(double? number, string format, IStringFormatting stringFormatting)
        {
            this._number = number;
            this.format = format;
            this.stringFormatting = stringFormatting;
            // Runs only after all three fields are assigned, because calcText reads number, format
            // and stringFormatting.
            this.calcText();
        }

        private void calcText()
        {
            if (this.stringFormatting != null)
            {
                // The stored format and the number, cast to DataValueType, go to the formatter,
                // and its result replaces any text assigned earlier.
                this.text = this.stringFormatting.format(this.format, (DataValueType)this.number, null);
                return;
            }
            this.text = NumberExtension.toString(this.number);
        }

        private string _text;

        private readonly string format;

        private readonly IStringFormatting stringFormatting;

        public string text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
            }
        }

        public double? number
        {
            get
            {
                return this._number;
            }
            set
            {
                this._number = value;
                this.calcText();
            }
        }

        private double? _number;

        public IStringFormatting _stringFormatting()
        {
            return this.stringFormatting;
        }

        public ITextContent _clone()
        {
            // The new instance recomputes its text from number, so a text assigned directly on
            // this instance is not carried over to the copy.
            return new _TextNumbericContent(this.number, this._format(), this.stringFormatting);
        }

        public string _format()
        {
            return this.format;
        }
    }
}
