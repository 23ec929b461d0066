namespace GrapeCity.ActiveReports.Chart.Internal
{
    /// <summary>
    /// ElementFont - represents base type for elements that must own Font property
    /// </summary>
    internal abstract class TextElement : RenderableElement
    {
        /// <summary>
        /// Each text element gets its own LabelFont, so changing one element's font leaves the
        /// others unchanged.
        /// </summary>
        protected TextElement() : base()
        {
            Font = new LabelFont();
        }

        public LabelFont Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }

        private LabelFont font;
    }
}
