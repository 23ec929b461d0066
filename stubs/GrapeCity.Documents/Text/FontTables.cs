// Stand-in for GrapeCity.Documents.Text.FontTables (the maker's document library is not served): the parsed tables
// of a font face, loaded once (by SixLabors.Fonts) so that later measuring does not read the file again.
namespace GrapeCity.Documents.Text
{
    public sealed class FontTables
    {
        public FontTables(Font font)
        {
            Font = font;
            UnitsPerEm = font.UnitsPerEm;
        }

        public Font Font { get; }
        public int UnitsPerEm { get; }
    }
}
