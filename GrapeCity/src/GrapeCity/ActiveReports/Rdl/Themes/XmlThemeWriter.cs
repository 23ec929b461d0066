using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// Writes a theme file from the designer's theme pages (written from their calls): the Theme element with the
	/// Colors, Fonts, Images (Name, MIMEType, base64 ImageData) and Constants that <see cref="Theme.Create"/> reads back.
	/// </summary>
	internal static class XmlThemeWriter
	{
		public static void WriteTheme(Theme theme, FileInfo file)
		{
			XElement Font(string name, ThemeFont font) => new XElement(name,
				new XElement("Family", font.Family), new XElement("Style", font.Style),
				new XElement("Size", font.Size), new XElement("Weight", font.Weight));
			var root = new XElement("Theme",
				new XElement("Colors", Enum.GetValues(typeof(Colors.BaseColor)).Cast<Colors.BaseColor>()
					.Where(c => theme.Colors[(int)c] != null)
					.Select(c => new XElement(c.ToString(), theme.Colors[(int)c]))),
				new XElement("Fonts", Font("MajorFont", theme.Fonts.MajorFont), Font("MinorFont", theme.Fonts.MinorFont)),
				new XElement("Images", theme.Images.Select(i => new XElement("Image",
					new XElement("Name", i.Name),
					new XElement("MIMEType", i.MIMEType),
					new XElement("ImageData", i.ImageData == null ? string.Empty : Convert.ToBase64String(i.ImageData))))),
				new XElement("Constants", theme.ConstantsDictionary.Values.Select(c => new XElement("Constant",
					new XElement("Key", c.Key), new XElement("Value", c.Value?.ToString()),
					new XElement("Description", c.Description)))));
			new XDocument(root).Save(file.FullName);
		}
	}
}
