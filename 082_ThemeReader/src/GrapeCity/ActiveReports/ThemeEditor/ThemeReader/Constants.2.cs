/*
 * Holds the element names of the theme XML, grouped as colors, fonts, images and key-value
 * constants, plus the name of the schema they follow. Each member is a const string of an internal
 * static class, so its text is fixed at compile time and visible only inside this assembly.
 */
namespace GrapeCity.ActiveReports.ThemeEditor.ThemeReader
{
	internal static class Constants
	{
		#region Constants for working with themes xml data
		/// <summary>
		/// Names a schema file rather than an element; its text is the namespace above followed by
		/// Themes.xsd.
		/// </summary>
		public const string ThemeSchemaName = "GrapeCity.ActiveReports.ThemeEditor.ThemeReader.Themes.xsd";

		public const string ThemeElementName = "Theme";

		#region Schema colors
		public const string ColorsElementName = "Colors";

		public const string Dark1ElementName = "Dark1";

		public const string Dark2ElementName = "Dark2";

		public const string Light1ElementName = "Light1";

		public const string Light2ElementName = "Light2";

		public const string Accent1ElementName = "Accent1";

		public const string Accent2ElementName = "Accent2";

		public const string Accent3ElementName = "Accent3";

		public const string Accent4ElementName = "Accent4";

		public const string Accent5ElementName = "Accent5";

		public const string Accent6ElementName = "Accent6";

		public const string HyperlinkElementName = "Hyperlink";

		public const string HyperlinkFollowedElementName = "HyperlinkFollowed";
		#endregion
		#region Schema fonts
		public const string FontsElementName = "Fonts";

		public const string MajorFontElementName = "MajorFont";

		public const string MinorFontElementName = "MinorFont";

		/// <summary>
		/// The element text leaves out the Font prefix that the member name adds, as Style, Size
		/// and Weight do too.
		/// </summary>
		public const string FontFamilyElementName = "Family";

		public const string FontStyleElementName = "Style";

		public const string FontSizeElementName = "Size";

		public const string FontWeightElementName = "Weight";
		#endregion

		#region Schema images
		public const string ImagesElementName = "Images";

		public const string ImageElementName = "Image";

		public const string ImageNameElementName = "Name";

		/// <summary>
		/// XML names are case-sensitive, so the element must be spelled MIMEType exactly.
		/// </summary>
		public const string ImageMimeTypeElementName = "MIMEType";

		public const string ImageDataElementName = "ImageData";
		#endregion

		#region Schema constants
		public const string ConstantsElementName = "Constants";

		public const string ConstantElementName = "Constant";

		public const string ConstantKeyElementName = "Key";

		public const string ConstantValueElementName = "Value";

		public const string ConstantDescriptionElementName = "Description";
		#endregion
		#endregion
	}
}
