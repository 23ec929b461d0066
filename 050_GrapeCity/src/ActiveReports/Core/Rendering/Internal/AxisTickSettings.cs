/*
 * Holds the settings for one axis's tick marks: the pen, the spacing between ticks, the tick
 * length and style, and whether gridlines are drawn. IsVisible combines these settings into one
 * test of whether any tick would actually be drawn.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
	internal sealed class AxisTickSettings
	{
		public Pen2 Line {
			get {
				return this._line;
			}
			set {
				this._line = value;
			}
		}

		public double Step {
			get {
				return this._step;
			}
			set {
				this._step = value;
			}
		}

		public float TickLength {
			get {
				return this._tickLength;
			}
			set {
				this._tickLength = value;
			}
		}

		public TickStyle TickStyle {
			get {
				return this._tickStyle;
			}
			set {
				this._tickStyle = value;
			}
		}

		public bool ShowGridlines {
			get {
				return this._showGridlines;
			}
			set {
				this._showGridlines = value;
			}
		}

		/// <summary>
		/// True only when the style is not None, Step is positive, the pen is non-null with a style
		/// other than None, and TickLength is positive. For example, Step 0 or TickLength 0f hides
		/// the ticks even with a valid pen. ShowGridlines does not affect this test.
		/// </summary>
		public bool IsVisible {
			get {
				return this.TickStyle != TickStyle.None && this.Step > 0.0 && this.Line != null && this.Line.Style != LineStyle.None && this.TickLength > 0f;
			}
		}

		private double _step;

		private float _tickLength;

		private TickStyle _tickStyle;

		private Pen2 _line = new Pen2();

		private bool _showGridlines = true;
	}
}
