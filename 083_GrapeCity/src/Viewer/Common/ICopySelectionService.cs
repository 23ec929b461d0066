/*
 * Copies a document selection, or places the given text on the clipboard.
 */
using System.ComponentModel;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface ICopySelectionService
	{
		void CopySelection(DocumentSelection selection);
		void CopyToClipBoard(string text);
	}
}
