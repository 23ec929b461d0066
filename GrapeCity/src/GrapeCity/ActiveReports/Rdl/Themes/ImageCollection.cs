using System;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.Rdl.Themes
{
	/// <summary>
	/// The images of a theme, found by name.
	/// </summary>
	public sealed class ImageCollection : Collection<Image>
	{
		/// <summary>
		/// The image of that name (names compare without case), or null.
		/// </summary>
		public Image this[string name]
		{
			get
			{
				foreach (var image in this)
				{
					if (string.Equals(image.Name, name, StringComparison.OrdinalIgnoreCase))
						return image;
				}
				return null;
			}
		}
	}
}
