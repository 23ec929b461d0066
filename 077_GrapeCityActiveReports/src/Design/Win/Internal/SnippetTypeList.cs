/*
 * A list of snippet type entries whose factory methods create a SnippetTypeEntry holding the
 * default SnippetType value, add or insert it, and return it so the caller can set the type.
 */
using System.Collections;
using System.Collections.Generic;
using VelneNo.Syntax.CodeCompletion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SnippetTypeList : List<ICodeSnippetType>, ICodeSnippetTypeList, IList<ICodeSnippetType>, ICollection<ICodeSnippetType>, IEnumerable<ICodeSnippetType>, IEnumerable
	{
		public virtual ICodeSnippetType AddSnippetType()
		{
			ICodeSnippetType snippetType = new SnippetTypeEntry();
			Add(snippetType);
			return snippetType;
		}

		public virtual ICodeSnippetType InsertSnippetType(int _index_)
		{
			// The entry is created before Insert runs, so an out-of-range index throws and the new
			// entry is left out of the list.
			ICodeSnippetType snippetType = new SnippetTypeEntry();
			Insert(_index_, snippetType);
			return snippetType;
		}
	}
}
