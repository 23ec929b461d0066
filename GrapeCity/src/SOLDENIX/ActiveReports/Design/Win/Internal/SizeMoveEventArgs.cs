/*
 * Immutable event data pairing SizeMoveCapabilities with a Point, both fixed in the constructor
 * and exposed read-only.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SizeMoveEventArgs : EventArgs
	{
		private readonly GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SizeMoveCapabilities capabilities;
		private readonly Point point;
		public SizeMoveEventArgs(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SizeMoveCapabilities capabilities, Point point)
		{
			this.capabilities = capabilities;
			this.point = point;
		}

		public GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SizeMoveCapabilities Capabilities
		{
			get
			{
				return capabilities;
			}
		}

		public Point Point
		{
			get
			{
				return point;
			}
		}
	}

}
