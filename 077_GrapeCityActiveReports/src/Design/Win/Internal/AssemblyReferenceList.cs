/*
 * A list of code references whose factory methods create an empty AssemblyReference, place it in
 * the list and hand it back so the caller can fill in its assembly and URL.
 */
using System.Collections;
using System.Collections.Generic;
using VelneNo.Syntax.CodeCompletion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class AssemblyReferenceList : List<ICodeReference>, ICodeReferenceList, IList<ICodeReference>, ICollection<ICodeReference>, IEnumerable<ICodeReference>, IEnumerable
	{
		public virtual ICodeReference AddReference()
		{
			ICodeReference reference = new AssemblyReference();
			Add(reference);
			return reference;
		}

		public virtual ICodeReference InsertReference(int _index_)
		{
			ICodeReference reference = new AssemblyReference();
			// An index below zero or above Count throws before anything is inserted, and an index
			// equal to Count appends.
			Insert(_index_, reference);
			return reference;
		}
	}
}
