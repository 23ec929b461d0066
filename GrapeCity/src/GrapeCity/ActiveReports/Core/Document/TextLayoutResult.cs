/*
 * Returns a text layout's outcome: the laid-out lines, their measured size, and optionally the
 * lines in logical order, which stay null when the caller omits them.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Document
{
    public struct TextLayoutResult
    {
        public string[] Strings { get; private set; }
        public string[] LogicalStrings { get; private set; }
        public SizeF Size { get; private set; }

        public TextLayoutResult(string[] strings, SizeF size, string[] logicalStrings = null)
        {
            Strings = strings;
            Size = size;
            LogicalStrings = logicalStrings;
        }
    }
}
