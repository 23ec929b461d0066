/*
 * Holds the page and kind of change that page-collection notifications report.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Document
{
	internal sealed class PagesChangedEventArgs : EventArgs
	{
		public PagesChangedEventArgs(Page page, PagesAction action)
		{
			Page = page;
			Action = action;
		}

		public Page Page { get; }

		public PagesAction Action { get; }

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			var that = (PagesChangedEventArgs)obj;

			// Equality and hash code use Action only, so the page is ignored.
			return Action == that.Action;
		}

		public override int GetHashCode()
		{
			return (int)Action;
		}
	}
}
