/*
 * Carries the page and the action for a PagesChanged notification. Equality compares only the
 * action, so arguments for different pages with the same action are equal; the hash code follows
 * the action to match.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Document
{
	internal sealed class PagesChangedEventArgs : EventArgs
	{
		public Page Page { get; }

		public PagesAction Action { get; }

		public PagesChangedEventArgs(Page page, PagesAction action)
		{
			this.Page = page;
			this.Action = action;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			PagesChangedEventArgs pagesChangedEventArgs = (PagesChangedEventArgs)obj;
			return this.Action == pagesChangedEventArgs.Action;
		}

		public override int GetHashCode()
		{
			return (int)this.Action;
		}
	}
}
