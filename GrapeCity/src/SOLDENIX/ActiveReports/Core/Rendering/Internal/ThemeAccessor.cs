/*
 * Wraps a Theme so that its colors, fonts, images and constants can be read either as properties
 * or by a string name through the indexer. Colors go through a shading wrapper that is built once,
 * in the constructor; fonts, images and constants are read from the theme on each access.
 */
using GrapeCity.ActiveReports.Rdl.Themes;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class ThemeAccessor
    {
        private readonly Theme theme;
        private readonly Colors colors;
        /// <summary>
        /// The source must not be null, since its Colors are read here.
        /// </summary>
        public ThemeAccessor(Theme source)
        {
            theme = source;
            // Colors are exposed through a shading wrapper, not the theme's raw colors.
            colors = new ThemeColorShading(theme.Colors);
        }
        /// <summary>
        /// Returns the same shading wrapper instance on every call.
        /// </summary>
        public Colors Colors
        {
            get
            {
                return colors;
            }
        }
        public Fonts Fonts
        {
            get
            {
                return theme.Fonts;
            }
        }
        public ImageCollection Images
        {
            get
            {
                return theme.Images;
            }
        }
        public ConstantsCollection Constants
        {
            get
            {
                return theme.Constants;
            }
        }

        /// <summary>
        /// Only the exact, case-sensitive names Colors, Fonts, Constants and Images are resolved.
        /// Any other name gives null.
        /// </summary>
        public object this[string name]
        {
            get
            {
                switch (name)
                {
                    // The nameof values tie each accepted name to its property name, so renaming a
                    // property also changes the name the indexer accepts.
                    case nameof(Colors): return Colors;
                }
                switch (name)
                {
                    case nameof(Fonts): return Fonts;
                }
                
                switch (name)
                {
                    case nameof(Constants): return Constants;
                }
                
                switch (name)
                {
                    case nameof(Images): return Images;
                }
                
                return default;
            }
        }
    }
}
