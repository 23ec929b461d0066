/*
 * Lists themes and style sheets embedded as manifest resources in this assembly, picking them out
 * by resource name prefix and caching each list on first enumeration. Theme entries are only names
 * and resource names, and GetTheme opens one by its full name. Style sheets are parsed while they
 * are listed, and their parentless styles are parented to a shared "Base" clone of the default
 * style.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class ThemeCatalog : CatalogBase
  {
    private const string ThemeResourcePrefix = "GrapeCity.ActiveReports.Design.Assets.DataBinding.Themes.";
    private const string ThemeExtension = ".rdlx-theme";
    private const string StyleResourcePrefix = "GrapeCity.ActiveReports.Design.Assets.DataBinding.StyleSheets.";
    private const string StyleExtension = ".rdlx-styles";

    private readonly Assembly _resourceAssembly = Assembly.GetExecutingAssembly();
    private Style? _defaultStyle;
    private ThemeDescriptor[]? _themeDescriptors;
    private StyleSheetDescriptor[]? _styleDescriptors;

    public Style DefaultStyle
    {
      get
      {
        // Created once and reused, so every loaded sheet shares one parent instance and the shared
        // Style.DefaultStyle is never renamed.
        if (_defaultStyle == null)
        {
          _defaultStyle = Style.DefaultStyle.Clone();
          _defaultStyle.Name = "Base";
        }

        return _defaultStyle;
      }
    }

    /// <summary>
    /// Expects the full resource name from ThemeDescriptor.Uri; GetManifestResourceStream returns
    /// null when no resource has that name, and the caller owns the returned stream.
    /// </summary>
    public Stream GetTheme(string uri) => _resourceAssembly.GetManifestResourceStream(uri);

    public IEnumerable<ThemeDescriptor> Themes => _themeDescriptors ??= LoadThemes();

    public IEnumerable<StyleSheetDescriptor> StyleSheets => _styleDescriptors ??= LoadStyles();


    /// <summary>
    /// The display name is the resource name minus prefix and extension; for example, the prefix
    /// followed by "Classic.rdlx-theme" gives "Classic". Only the prefix is checked.
    /// </summary>
    private ThemeDescriptor[] LoadThemes() => _resourceAssembly
      .GetManifestResourceNames()
      .Where(resourceName => resourceName.StartsWith(ThemeResourcePrefix))
      .Select(resourceName => new ThemeDescriptor(resourceName, resourceName.Substring(ThemeResourcePrefix.Length, resourceName.Length - ThemeResourcePrefix.Length - ThemeExtension.Length))).ToArray();

    /// <summary>
    /// Each style resource is opened and parsed here, so the first StyleSheets read pays the full
    /// load cost.
    /// </summary>
    private StyleSheetDescriptor[] LoadStyles() => _resourceAssembly
      .GetManifestResourceNames()
      .Where(resourceName => resourceName.StartsWith(StyleResourcePrefix))
      .Select(resourceName => StyleSheetLoader.GetDescriptor(resourceName.Substring(StyleResourcePrefix.Length, resourceName.Length - StyleResourcePrefix.Length - StyleExtension.Length),
        _resourceAssembly.GetManifestResourceStream(resourceName), DefaultStyle)).ToArray();


    private class StyleSheetLoader
    {
      /// <summary>
      /// Any load failure returns null, so the StyleSheets list can contain null entries.
      /// </summary>
      public static StyleSheetDescriptor? GetDescriptor(string styleName, Stream styleSheetStream, Style defaultStyle)
      {
        try
        {
          var styleControl = new StyleSheetDescriptor(styleName) { StyleSheet = StyleSheet.Load(styleSheetStream) };
          // Parentless styles inherit from the shared default, so properties a sheet leaves unset
          // resolve to the base values.
          foreach (var parentlessStyle in styleControl.StyleSheet.Where(style => style.ParentStyle == null))
            parentlessStyle.ParentStyle = defaultStyle;
          return styleControl;
        }
        catch
        {
          return null;
        }
      }
    }
  }
} // namespace GrapeCity.ActiveReports.Design.Win.Internal
