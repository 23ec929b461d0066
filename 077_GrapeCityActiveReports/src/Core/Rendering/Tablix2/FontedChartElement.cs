

/*
 * Chart element carrying a font; each instance starts with a new default font, which callers may
 * replace, null included.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal abstract class FontedChartElement :
        ChartElement
    {
        private ChartFont m_font;
        protected FontedChartElement()
        {
            Font = new ChartFont();
        }

        public ChartFont Font
        {
            get
            {
                return m_font;
            }
            set
            {
                m_font = value;
            }
        }
    }
}
