/*
 * A concrete snippet literal with no members of its own; all behavior is inherited from
 * SnippetItemBase.
 */
using System;
using VelneNo.Common;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SnippetItem : SnippetItemBase, CodeSnippetObject, ICodeLiteral, ISerializableNode, IComparable
	{
	}
}
