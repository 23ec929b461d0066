/*
 * A hidden public interface whose single method takes a theme URI and a theme object.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Rendering
{
    /// <exclude />
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IInternalTheme
    {
        void UpdateThemeInCache(string themeUri, GrapeCity.ActiveReports.Rdl.Themes.Theme theme);
    }
}
