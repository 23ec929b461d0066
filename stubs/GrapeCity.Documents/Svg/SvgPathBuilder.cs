// Stand-in for GrapeCity.Documents.Svg.SvgPathBuilder and SvgPathData (the maker's document library is not served):
// builds the "d" attribute of an SVG path from move, line, cubic curve and close commands, as the section
// document's RDF canvas writes a path.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GrapeCity.Documents.Svg
{
    public class SvgPathBuilder
    {
        private readonly List<string> _commands = new List<string>();

        /// <summary>True after a move-to until the figure is closed.</summary>
        public bool ContainsOpenFigures { get; private set; }

        public void AddMoveTo(bool relative, float x, float y)
        {
            Add(relative ? "m" : "M", x, y);
            ContainsOpenFigures = true;
        }

        public void AddLineTo(bool relative, float x, float y) => Add(relative ? "l" : "L", x, y);

        public void AddCurveTo(bool relative, float x1, float y1, float x2, float y2, float x, float y) =>
            Add(relative ? "c" : "C", x1, y1, x2, y2, x, y);

        public void AddClosePath(bool relative)
        {
            _commands.Add(relative ? "z" : "Z");
            ContainsOpenFigures = false;
        }

        public SvgPathData ToPathData() => new SvgPathData(string.Join(" ", _commands));

        private void Add(string command, params float[] values)
        {
            var sb = new StringBuilder(command);
            for (int i = 0; i < values.Length; i++)
                sb.Append(i == 0 ? "" : i % 2 == 1 ? "," : " ").Append(values[i].ToString("0.##", CultureInfo.InvariantCulture));
            _commands.Add(sb.ToString());
        }
    }

    public class SvgPathData
    {
        private readonly string _data;

        internal SvgPathData(string data) { _data = data; }

        public override string ToString() => _data;
    }
}
