using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ThemeAccessor
	{
		readonly Theme _theme;
		readonly Colors _colors;

		public ThemeAccessor(Theme theme)
		{
			_theme = theme;
			// Colors are wrapped once here so that theme users can also ask for the lighter and
			// darker variants.
			_colors = new DerivedColors(_theme.Colors);
		}

		public Colors Colors => _colors;
		public Fonts Fonts => _theme.Fonts;
		public Images Images => _theme.Images;
		public ConstantsCollection Constants => _theme.Constants;

		// Maps the well understood names Colors, Fonts, Images and Constants
		// to the parts of the Theme. Any other name gives null.
		public object this[string name]
		{
			get
			{
				switch (name)
				{
					case "Colors":
						return Colors;
					case "Fonts":
						return Fonts;
					case "Images":
						return Images;
					case "Constants":
						return Constants;
					default:
						return null;
				}
			}
		}
	}
}
