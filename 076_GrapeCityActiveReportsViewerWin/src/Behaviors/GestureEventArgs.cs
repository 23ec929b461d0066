using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	/// <summary>
	/// A Windows touch gesture (WM_GESTURE) as the behaviors see it: its kind, its place in client coordinates, whether it
	/// begins or ends its sequence, and what the gesture's argument means for it (zoom factor, pan velocity).
	/// </summary>
	internal sealed class GestureEventArgs : EventArgs
	{
		private readonly NativeMethods.GESTUREINFO _info;

		public GestureEventArgs(GestureType gestureType, GestureEventArgs first, GestureEventArgs previous, Func<Point, Point> pointToClient, NativeMethods.GESTUREINFO info)
		{
			_info = info;
			GestureType = gestureType;
			Location = pointToClient(new Point(info.ptsLocation.x, info.ptsLocation.y));
			// A zoom gesture's argument is the distance between the two fingers: the factor is its change since the
			// previous zoom event of the sequence.
			ZoomFactor = gestureType == GestureType.Zoom && !IsBegin && previous != null && previous.GestureType == GestureType.Zoom && previous.Distance != 0
				? (double)Distance / previous.Distance
				: 1;
			Center = Location;
			// With inertia, a pan's argument holds the velocity vector in its upper double word (two signed 16-bit values).
			PanVelocity = gestureType == GestureType.Pan && (info.dwFlags & NativeMethods.GF_INERTIA) != 0
				? new Size((short)((info.ullArguments >> 32) & 0xFFFF), (short)((info.ullArguments >> 48) & 0xFFFF))
				: Size.Empty;
		}

		public GestureType GestureType { get; }

		public Point Location { get; }

		public Point Center { get; }

		public bool IsBegin => (_info.dwFlags & NativeMethods.GF_BEGIN) != 0;

		public bool IsEnd => (_info.dwFlags & NativeMethods.GF_END) != 0;

		public double ZoomFactor { get; }

		public Size PanVelocity { get; }

		/// <summary>Set by a behaviour that has taken the gesture, so the ones after it leave it.</summary>
		public bool Handled { get; set; }

		private uint Distance => (uint)(_info.ullArguments & 0xFFFFFFFF);
	}
}
