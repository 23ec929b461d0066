/*
 * A snippet text list whose display formatting follows the inherited UseHtmlFormatting setting,
 * and whose ICodeMember sort calls are passed on to the list's own Sort overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class FormattedSnippetText : DescribedListBase, IFormattedSnippetText, CompletionHost, ICodeMember, IList<ISerializableNode>, ICollection<ISerializableNode>, IEnumerable<ISerializableNode>, IEnumerable, IExport, IImport
	{
		public override bool FormatDisplayText
		{
			get
			{
				return UseHtmlFormatting;
			}
		}

    /// <summary>
    /// Explicit interface implementation, so callers holding an ICodeMember can sort this list
    /// without a cast.
    /// </summary>
    void ICodeMember.Sort()
    {
      Sort();
    }

    void ICodeMember.Sort(IComparer<ISerializableNode> c)
    {
      Sort(c);
    }
  }
}
