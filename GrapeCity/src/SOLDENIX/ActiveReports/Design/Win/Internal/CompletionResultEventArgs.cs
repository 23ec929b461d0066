/*
 * Carries a member and its name to completion handlers, which can fill in Result and Scope; both
 * start unset.
 */
using VelneNo.Syntax;
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class CompletionResultEventArgs : EventArgs
	{
		public object Member;
		public string Name;
		public object Result;
		public CodeCompletionScope Scope;

		public CompletionResultEventArgs(object member, string name)
		{
			Member = member;
			Name = name;
		}
	}
}
