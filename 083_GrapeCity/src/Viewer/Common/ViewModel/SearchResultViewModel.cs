/*
 * Pairs a match's display text with its SearchResult. The search panel lists these and hands the
 * chosen one's Result to the document for highlighting.
 */
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.Viewer.Common.ViewModel
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class SearchResultViewModel
	{
		internal SearchResultViewModel(string text, SearchResult result)
		{
			Text = text;
			Result = result;
		}

		public SearchResult Result { get; private set; }

		public string Text { get; private set; }
	}
}
