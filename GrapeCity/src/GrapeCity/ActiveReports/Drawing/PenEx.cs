/*
 * Abstract pen settings (color, width, dash, alignment, caps, join) that concrete pens implement;
 * Dispose is empty here, so subclasses override it only when they hold something to release.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Drawing
{
	public abstract class PenEx : ICloneable, IDisposable
	{
		public abstract object Clone();

		public abstract Color Color { get; set; }

		public abstract float Width { get; set; }

		public abstract PenStyleEx DashStyle { get; set; }

		public abstract float[] DashPattern { get; set; }

		public abstract PenAlignment Alignment { get; set; }

		public abstract LineCap StartCap { get; set; }

		public abstract LineCap EndCap { get; set; }

		public abstract DashCap DashCap { get; set; }

		public abstract LineJoin LineJoin { get; set; }

		public virtual void Dispose()
		{
		}
	}
}
