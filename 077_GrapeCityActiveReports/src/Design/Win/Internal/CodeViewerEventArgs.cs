/*
 * Two EventArgs subclasses hold their data in public fields set by their constructors: one carries
 * a text-update reason and two integer deltas, the other one object.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	class TextUpdateEventArgs : EventArgs
	{
		public VelneNo.Editor.TextSource.UpdateReason Reason;
		public int DeltaX;
		public int DeltaY;

		public TextUpdateEventArgs(VelneNo.Editor.TextSource.UpdateReason reason, int deltaX, int deltaY)
		{
			this.Reason = reason;
			DeltaX = deltaX;
			DeltaY = deltaY;
		}
	}

	class ObjectEventArgs : EventArgs
	{
		/// <summary>
		/// The constructor stores the argument as given, with no null check.
		/// </summary>
		public object Object;

		public ObjectEventArgs(object obj)
		{
			this.Object = obj;
		}
	}
}
