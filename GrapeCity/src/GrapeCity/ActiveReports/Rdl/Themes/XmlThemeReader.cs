using System.IO;

namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// Reads a theme file for the designer's theme pages (written from their calls): the file as the report reads it
	/// (<see cref="Theme.Create"/>), located by its full path.
	/// </summary>
	internal static class XmlThemeReader
	{
		public static Theme ReadTheme(FileInfo file) => Theme.Create(file.FullName, new DefaultResourceLocator());
	}
}
