/*
 * Event data carrying a single integer position, such as a section index.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class IndexEventArgs : EventArgs
	{
		public IndexEventArgs(int a)
		{
			Index = a;
		}

		public int Index { get; private set; }
	}
}
