/*
 * Contract for recognizing and highlighting hypertext in the editor, with a URL table and a
 * HyperText event.
 */
using System.Collections;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IHyperTextSource
	{
		event HyperTextHandler HyperText;
		bool IsHyperText(string text);
		void ResetHighlightHyperText();
		bool HighlightHyperText { get; set; }
		Hashtable UrlTable { get; }
	}
}
