/*
 * Carries a find result: whether a match was found and on which page index. The parameterless
 * constructor leaves false and 0.
 */
using System;

namespace GrapeCity.ActiveReports.Viewer.Win
{
	public sealed class FindEventArgs : System.EventArgs
	{
		public FindEventArgs(bool found, int pageIndex)
		{
			this.Found = found;
			this.PageIndex = pageIndex;
		}

		public FindEventArgs()
		{
		}

		public bool Found { get; private set; }

		public int PageIndex { get; private set; }
	}
}
