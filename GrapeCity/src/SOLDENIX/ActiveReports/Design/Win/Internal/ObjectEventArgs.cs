/*
 * Event data that wraps one object reference in a public field the constructor sets.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ObjectEventArgs : EventArgs
	{
		public object Object;
		public ObjectEventArgs(object obj)
		{
			this.Object = obj;
		}
	}
}
