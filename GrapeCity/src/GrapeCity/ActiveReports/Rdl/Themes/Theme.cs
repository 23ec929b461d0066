using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// A report theme: its colours, and the images a report refers to with the "theme" URI scheme.
	/// </summary>
	public sealed class Theme
	{
		/// <summary>
		/// The theme's images.
		/// </summary>
		public ImageCollection Images { get; } = new ImageCollection();

		/// <summary>
		/// True when the theme holds no image and no colour.
		/// </summary>
		public bool IsEmpty => Images.Count == 0 && Enumerable.Range(0, 12).All(i => Colors[i] == null);

		/// <summary>
		/// The theme's base colours.
		/// </summary>
		public Colors Colors { get; } = new Colors();

		/// <summary>
		/// The theme's major and minor fonts.
		/// </summary>
		public Fonts Fonts { get; } = new Fonts();

		/// <summary>
		/// The theme's named constants.
		/// </summary>
		public ConstantsCollection Constants { get; } = new ConstantsCollection();

		/// <summary>
		/// The same constants with their values as expressions and their descriptions, keyed without case: the designer's
		/// expression editors list them and its theme editor edits them.
		/// </summary>
		public Dictionary<string, ThemeConstant> ConstantsDictionary { get; } = new Dictionary<string, ThemeConstant>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Loads the theme file that the URI names, through the report's resource locator; null when
		/// the locator finds no such resource. The file is the Theme element with its Colors (Dark1 ...
		/// HyperlinkFollowed), Fonts (MajorFont, MinorFont: Family, Style, Size, Weight), Images (Image: Name, MIMEType,
		/// ImageData in base64) and Constants (Constant: Key, Value, Description); element names are read
		/// without their namespace.
		/// </summary>
		public static Theme Create(string uri, ResourceLocator resourceLocator)
		{
			var stream = resourceLocator?.GetResource(new ResourceInfo(uri, ResourceType.Theme)).Value;
			if (stream == null)
				return null;
			XElement root;
			using (stream)
				root = XDocument.Load(stream).Root;
			var theme = new Theme();
			var colors = root.Elements().FirstOrDefault(e => e.Name.LocalName == "Colors");
			if (colors != null)
			{
				foreach (var color in colors.Elements())
				{
					if (Enum.TryParse(color.Name.LocalName, out Colors.BaseColor index))
						theme.Colors[(int)index] = color.Value.Trim();
				}
			}
			var fonts = root.Elements().FirstOrDefault(e => e.Name.LocalName == "Fonts");
			if (fonts != null)
			{
				foreach (var font in fonts.Elements())
				{
					var target = theme.Fonts[font.Name.LocalName];
					if (target == null)
						continue;
					string Child(string name) => font.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value.Trim();
					target.Family = Child("Family");
					target.Style = Child("Style");
					target.Size = Child("Size");
					target.Weight = Child("Weight");
				}
			}
			var constants = root.Elements().FirstOrDefault(e => e.Name.LocalName == "Constants");
			if (constants != null)
			{
				foreach (var constant in constants.Elements().Where(e => e.Name.LocalName == "Constant"))
				{
					string Child(string name) => constant.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
					var key = Child("Key");
					if (string.IsNullOrEmpty(key))
						continue;
					theme.Constants[key] = Child("Value");
					theme.ConstantsDictionary[key] = new ThemeConstant(key, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(Child("Value") ?? string.Empty), Child("Description"));
				}
			}
			var images = root.Elements().FirstOrDefault(e => e.Name.LocalName == "Images");
			if (images != null)
			{
				foreach (var image in images.Elements().Where(e => e.Name.LocalName == "Image"))
				{
					string Child(string name) => image.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
					var data = Child("ImageData");
					theme.Images.Add(new Image { Name = Child("Name"), MIMEType = Child("MIMEType"), ImageData = string.IsNullOrEmpty(data) ? null : Convert.FromBase64String(data.Trim()) });
				}
			}
			return theme;
		}
	}
}
