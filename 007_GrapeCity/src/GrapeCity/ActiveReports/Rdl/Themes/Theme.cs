using System;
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
		/// Loads the theme file that the URI names, through the report's resource locator; null when
		/// the locator finds no such resource. The file is the Theme element with its Colors (Dark1 ...
		/// HyperlinkFollowed) and Images (Image: Name, ImageData in base64); element names are read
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
			var images = root.Elements().FirstOrDefault(e => e.Name.LocalName == "Images");
			if (images != null)
			{
				foreach (var image in images.Elements().Where(e => e.Name.LocalName == "Image"))
				{
					string Child(string name) => image.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value;
					var data = Child("ImageData");
					theme.Images.Add(new Image { Name = Child("Name"), ImageData = string.IsNullOrEmpty(data) ? null : Convert.FromBase64String(data.Trim()) });
				}
			}
			return theme;
		}
	}
}
