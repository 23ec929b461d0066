/*
 * Search and replace state: search options, an options-visible flag, a clear-bookmarks flag and
 * lists of search and replace strings. It can be imported, exported and copied through Assign.
 */
using System.Collections.Generic;
using VelneNo.Syntax;
using VelneNo.Editor.TextSource;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface ISearchReplaceState : IConfigurable, IImport, IExport
	{
		/// <summary>
		/// Overload resolution picks this over the inherited Assign(IConfigurable) when the
		/// argument's static type is ISearchReplaceState, so implementers must supply both.
		/// </summary>
		void Assign(ISearchReplaceState source);
		SearchOptions SearchOptions { get; set; }
		bool OptionsVisible { get; set; }
		bool ClearBookmarks { get; set; }
		IList<string> SearchList { get; }
		IList<string> ReplaceList { get; }
	}
}
