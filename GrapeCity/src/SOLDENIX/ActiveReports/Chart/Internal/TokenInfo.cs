using System.Globalization;

namespace GrapeCity.ActiveReports.Chart.Internal {
    /// <summary>
    /// Lexer token: the grammar name the parser compares against, the source text, and the
    /// position.
    /// </summary>
    internal class TokenInfo
    {
        private string name;
        public string Name { get { return name; } set { name = value;  } }
        private string text;
        public string Text { get { return text; } set { text = value;  } }
        private int position;
        public int Position { get { return position; } set { position = value;  } }
        public TokenInfo() { }

        public override string ToString() {
            // Position is formatted with the current culture, so the digits shown can differ by
            // locale.
            return ResourceStringTable.GetResourceString(2036) + Name + ResourceStringTable.GetResourceString(1924) + ResourceStringTable.GetResourceString(1944) + Text + ResourceStringTable.GetResourceString(1924) + ResourceStringTable.GetResourceString(1960) + Position.ToString(CultureInfo.CurrentCulture) + ResourceStringTable.GetResourceString(1924);
        }
    }
}
