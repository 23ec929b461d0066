using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.Documents.Text;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using GcFontFallbackScope = GrapeCity.Documents.Text.FontFallbackScope;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
	/// <summary>
	/// Supplies font collections for text measurement; GetFonts takes the requested font so its
	/// fallback can differ per font.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDocumentFontsFactory
	{
		/// <summary>
		/// For AR 2017 image compatibility.
		/// Change scope according to Font.QuirksMode
		/// </summary>
		GcFontFallbackScope Scope { get; }

		/// <summary>
		/// Get default document fonts with custom fallback.
		/// </summary>
		FontCollection GetFonts(Font font);
	}
}
