/*
 * Copies the title, category, author and company from the export settings into the Word package's
 * core and extended file properties.
 */
using DocumentFormat.OpenXml.ExtendedProperties;
using DocumentFormat.OpenXml.Packaging;
using GrapeCity.ActiveReports.Core.Export.Word.Settings;

namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	static class PackagePropertiesWriter
	{
		public static void Write(WordprocessingDocument wordDocument, WordExportSettings wordSettings)
		{
			// A blank or whitespace-only title or category leaves the package value untouched,
			// whereas Creator is assigned unconditionally.
			if (!string.IsNullOrWhiteSpace(wordSettings.Title))
			{
				wordDocument.PackageProperties.Title = wordSettings.Title;
			}

			if (!string.IsNullOrWhiteSpace(wordSettings.Categories))
			{
				wordDocument.PackageProperties.Category = wordSettings.Categories;
			}

			wordDocument.PackageProperties.Creator = wordSettings.Author;
			// Company is the only extended property written.
			var extendedPart = wordDocument.AddNewPart<ExtendedFilePropertiesPart>("rIdExtendedFilePropertiesPart");
			extendedPart.Properties = new Properties()
			{
				Company = new Company() { Text = wordSettings.CompanyName },
			};
		}
	}
}
