/*
 * Holds tick-mark and gridline settings as plain mutable properties and works out from them
 * whether ticks are drawn. A new instance starts with a default pen, gridlines shown, and zero
 * step and tick length, so it reports invisible until Step, TickLength and TickStyle are given
 * positive or nonzero values.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class AxisTickSettings
	{
		public Pen2 Line
		{
			get
			{
				return _line;
			}
			set
			{
				_line = value;
			}
		}

		/// <summary>Gets or sets a value indicating the distance between consecutive gridlines. It is measured in the same units as along the axis.</summary>
		/// <value>The distance.</value>
		public double Step
		{
			get
			{
				return _step;
			}
			set
			{
				_step = value;
			}
		}

		public float TickLength
		{
			get
			{
				return _tickLength;
			}
			set
			{
				_tickLength = value;
			}
		}

		public TickStyle TickStyle
		{
			get
			{
				return _tickStyle;
			}
			set
			{
				_tickStyle = value;
			}
		}

		public bool ShowGridlines
		{
			get
			{
				return _showGridlines;
			}
			set
			{
				_showGridlines = value;
			}
		}

		public bool IsVisible
		{
			get
			{
				// Ticks count as visible only when every setting allows it: Step 10 with
				// TickLength 0 still gives false. A null Line stops the check before Line.Style is
				// read.
				if (TickStyle != 0 && Step > 0.0 && Line != null && Line.Style != LineStyle.None)
				{
					return TickLength > 0f;
				}
				return false;
			}
		}

		private Pen2 _line = new Pen2();
		private double _step;
		private float _tickLength;
		private TickStyle _tickStyle;
		private bool _showGridlines = true;
	}
}
