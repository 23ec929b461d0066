using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Core.Rendering
{
	/// <summary>Interface used by internal rendering code to update theme in cache.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IInternalTheme
	{
		/// <summary>Updates theme which is currently used.</summary>
		/// <param name="themeUri">If provided, used as key for theme cache; otherwise, 'theme' is used.</param>
		void UpdateThemeInCache(string themeUri, Theme theme);
	}
}
