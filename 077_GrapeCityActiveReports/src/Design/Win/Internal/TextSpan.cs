/*
 * Holds a run of text with its start offset and length as a plain mutable ITextSpan value, and
 * every field can be replaced after construction through its property setter.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class TextSpan : ITextSpan
    {
        private int start = 0;
        private int len = 0;
        private string text = string.Empty;

        /// <summary>
        /// The arguments are stored as given, with no check that len equals text's length or that
        /// start is non-negative.
        /// </summary>
        public TextSpan(int start, int len, string text)
        {
            this.start = start;
            this.len = len;
            this.text = text;
        }

        public int Start
        {
            set
            {
                start = value;
            }

            get
            {
                return start;
            }
        }

        public int Len
        {
            set
            {
                len = value;
            }

            get
            {
                return len;
            }
        }

        public string Text
        {
            set
            {
                text = value;
            }

            get
            {
                return text;
            }
        }
    }
}
