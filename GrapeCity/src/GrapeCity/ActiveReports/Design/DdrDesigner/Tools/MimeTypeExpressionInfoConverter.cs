using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// The converter of an image's and a map marker image's MIMEType expression (declared nowhere;
	/// named by the property registry and the map marker designer): a string expression whose
	/// drop-down lists the image types the designer reads (as the report resources page and
	/// MimeTypeResolver name them); any other text or expression is still accepted.
	/// </summary>
	internal sealed class MimeTypeExpressionInfoConverter : StringExpressionInfoConverter
	{
		private static readonly string[] MimeTypes =
		{
			"image/bmp", "image/jpeg", "image/gif", "image/png", "image/tiff",
			"image/emf", "image/wmf", "image/x-emf", "image/x-wmf", "image/svg+xml",
		};

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) => false;

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) => new StandardValuesCollection(MimeTypes);
	}
}
