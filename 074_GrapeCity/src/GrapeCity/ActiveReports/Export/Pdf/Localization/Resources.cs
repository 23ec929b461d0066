namespace GrapeCity.ActiveReports.Export.Pdf.Localization
{
	/// <summary>
	/// The resource class of the PDF export settings' texts (descriptions, display names and categories looked up by
	/// key). Written for this tree from its callers (LocalizedDescriptionAttribute, DisplayNameResourceAttribute,
	/// CategoryKeyAttribute), in the form of the generated resource classes beside it: the tree holds no .resx for it,
	/// so it only names the resource set; EmbeddedResourceManager.InjectTo replaces resourceMan.
	/// </summary>
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal Resources()
		{
		}

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
					resourceMan = new global::System.Resources.ResourceManager("GrapeCity.ActiveReports.Export.Pdf.Localization.Resources", typeof(Resources).Assembly);
				return resourceMan;
			}
		}

		/// <summary>
		/// The section PdfExport's default font fallback list (names separated by commas or semicolons).
		/// </summary>
		internal static string FontFallbackDefault => ResourceManager.GetString("FontFallbackDefault");
	}
}
