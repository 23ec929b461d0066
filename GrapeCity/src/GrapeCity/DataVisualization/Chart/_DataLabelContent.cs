/*
 * Pairs the text lines of a data label with the point they label. The text property rebuilds the
 * label text on every read by joining the stored lines with newline characters.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DataLabelContent : IDataLabelContent
    {
        readonly List<string> lines;
        readonly IPointView point;
        public _DataLabelContent(List<string> lines, IPointView point)
        {
            this.lines = lines;
            this.point = point;
        }
        public IPointView _point()
        {
            return this.point;
        }
        public string text
        {
            get
            {
                // For example, lines "A" and "B" give "A\nB". A null list gives null text, not an
                // empty string.
                if (this.lines != null)
                    return this.lines.join("\n");

                return null;
            }
        }
    }
}
