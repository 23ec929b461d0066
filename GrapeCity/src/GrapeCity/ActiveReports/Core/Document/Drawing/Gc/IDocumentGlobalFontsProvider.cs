using GrapeCity.Documents.Text;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
	/// <summary>
	/// Supplies one font collection for the document view; unlike the factory it takes no font.
	/// </summary>
	public interface IDocumentGlobalFontsProvider
	{
		/// <summary>
		/// Returns document-view fonts collection
		/// </summary>
		FontCollection GetFonts();
	}
}
