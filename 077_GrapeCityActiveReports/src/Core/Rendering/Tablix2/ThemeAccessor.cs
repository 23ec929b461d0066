using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    /// <summary>
    /// Exposes a Theme's colors, fonts, images and constants, both as properties and by name
    /// through the indexer. Colors are wrapped in a jod once at construction; the other three are
    /// read from the theme on each access.
    /// </summary>
    internal class ThemeAccessor
    {
        private readonly Theme _theme;

        private readonly Colors _colors;

        public ThemeAccessor(Theme theme)
        {
            _theme = theme;
            // A null theme fails here, since its Colors are read immediately.
            _colors = new jod(_theme.Colors);
        }

        public Colors Colors
        {
            get
            {
                return _colors;
            }
        }

        public Fonts Fonts
        {
            get
            {
                return _theme.Fonts;
            }
        }

        public Images Images
        {
            get
            {
                return _theme.Images;
            }
        }

        public ConstantsCollection Constants
        {
            get
            {
                return _theme.Constants;
            }
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively; any other name, including null, returns
        /// null rather than throwing.
        /// </summary>
        public object this[string name]
        {
            get
            {
                switch (name)
                {
                    case "Colors":
                        return Colors;
                }
                switch (name)
                {
                    case "Fonts":
                        return Fonts;
                }
                switch (name)
                {
                    case "Images":
                        return Images;
                }
                switch (name)
                {
                    case "Constants":
                        return Constants;
                }
                return null;
            }
        }
    }
}
