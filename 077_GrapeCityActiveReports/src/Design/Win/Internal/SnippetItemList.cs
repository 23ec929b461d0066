/*
 * A list of snippet objects whose factory methods create a blank SnippetItem, add or insert it,
 * and return it for the caller to populate.
 */
using System.Collections;
using System.Collections.Generic;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SnippetItemList : List<CodeSnippetObject>, ICodeObjectList, IList<CodeSnippetObject>, ICollection<CodeSnippetObject>, IEnumerable<CodeSnippetObject>, IEnumerable
	{
		public virtual CodeSnippetObject AddObject()
		{
			CodeSnippetObject item = new SnippetItem();
			Add(item);
			return item;
		}

		public virtual CodeSnippetObject InsertObject(int _index_)
		{
			// An index outside 0..Count throws before the new item is inserted.
			CodeSnippetObject item = new SnippetItem();
			Insert(_index_, item);
			return item;
		}
	}
}
