/*
 * Event data holding one index, set only by the constructor.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SectionIndexEventArgs : EventArgs
	{
		public SectionIndexEventArgs(int index)
		{
			Index = index;
		}

		public int Index { get; private set; }
	}
}
