using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	/// <summary>
	/// A horizontal track bar over float values, drawn by itself: a track line, optional ticks at the minimum, default and
	/// maximum values, and a gradient tracker that takes its hot colors while the mouse is over it or drags it.
	/// Written from its callers (the zoom slider); declared in no file of the tree.
	/// </summary>
	[ToolboxItem(false)]
	internal class CustomTrackBar : Control
	{
		private const int TrackerWidth = 8;
		private const int TrackerMaxHeight = 16;

		private float _value;
		private float _minimum;
		private float _maximum = 10f;
		private bool _hot;
		private bool _dragging;
		private TickStyle _tickStyle = TickStyle.BottomRight;
		private ToolTip _toolTip;
		private string _toolTipText;

		public CustomTrackBar()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
				| ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.Selectable, true);
		}

		/// <summary>Raised when the value changes, by the user or in code.</summary>
		public event ValueChangedHandler ValueChanged;

		public float Value
		{
			get => _value;
			set
			{
				var v = Math.Max(_minimum, Math.Min(_maximum, value));
				if (v == _value)
					return;
				_value = v;
				Invalidate();
				ValueChanged?.Invoke(this, v);
			}
		}

		public float Minimum
		{
			get => _minimum;
			set
			{
				_minimum = value;
				if (_maximum < value)
					_maximum = value;
				Value = _value;
				Invalidate();
			}
		}

		public float Maximum
		{
			get => _maximum;
			set
			{
				_maximum = value;
				if (_minimum > value)
					_minimum = value;
				Value = _value;
				Invalidate();
			}
		}

		/// <summary>The value a double click returns to; a tick marks it.</summary>
		public float DefaultValue { get; set; }

		public float SmallChange { get; set; } = 1f;

		public float LargeChange { get; set; } = 5f;

		public TickStyle TickStyle
		{
			get => _tickStyle;
			set { _tickStyle = value; Invalidate(); }
		}

		public int TickHeight { get; set; } = 4;

		/// <summary>Space kept free left and right of the track.</summary>
		public int IndentWidth { get; set; }

		/// <summary>Space kept free above and below the tracker.</summary>
		public int IndentHeight { get; set; }

		public bool FocusRectVisible { get; set; } = true;

		public Color BorderColor { get; set; } = SystemColors.ActiveBorder;

		public Color TickColor { get; set; } = SystemColors.ControlDark;

		public Color TrackLineColor { get; set; } = SystemColors.ControlDarkDark;

		public Color TrackerColor { get; set; } = SystemColors.Control;

		public Color TrackerGradientColor { get; set; } = SystemColors.Control;

		public Color TrackerBorderColor { get; set; } = SystemColors.ControlDark;

		public Color TrackerHotColor { get; set; } = SystemColors.Control;

		public Color TrackerHotGradientColor { get; set; } = SystemColors.GradientActiveCaption;

		public Color TrackerBorderHotColor { get; set; } = SystemColors.Highlight;

		public string ToolTipText
		{
			get => _toolTipText;
			set
			{
				_toolTipText = value;
				if (_toolTip == null && !string.IsNullOrEmpty(value))
					_toolTip = new ToolTip();
				_toolTip?.SetToolTip(this, value);
			}
		}

		private int TrackLeft => IndentWidth + TrackerWidth / 2;

		private int TrackRight => Math.Max(TrackLeft, ClientSize.Width - IndentWidth - TrackerWidth / 2 - 1);

		private int PositionOf(float value)
		{
			var range = _maximum - _minimum;
			var ratio = range <= 0 ? 0f : (value - _minimum) / range;
			return TrackLeft + (int)Math.Round(ratio * (TrackRight - TrackLeft));
		}

		private float ValueAt(int x)
		{
			var width = TrackRight - TrackLeft;
			var ratio = width <= 0 ? 0f : (float)(x - TrackLeft) / width;
			return _minimum + Math.Max(0f, Math.Min(1f, ratio)) * (_maximum - _minimum);
		}

		private Rectangle TrackerBounds
		{
			get
			{
				var height = Math.Max(4, Math.Min(TrackerMaxHeight, ClientSize.Height - 2 * IndentHeight));
				return new Rectangle(PositionOf(_value) - TrackerWidth / 2, (ClientSize.Height - height) / 2, TrackerWidth, height);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var g = e.Graphics;
			var middle = ClientSize.Height / 2;
			using (var pen = new Pen(TrackLineColor))
				g.DrawLine(pen, TrackLeft, middle, TrackRight, middle);

			if (_tickStyle != TickStyle.None)
			{
				using (var pen = new Pen(TickColor))
				{
					foreach (var tick in new[] { _minimum, DefaultValue, _maximum })
					{
						if (tick < _minimum || tick > _maximum)
							continue;
						var x = PositionOf(tick);
						if (_tickStyle == TickStyle.TopLeft || _tickStyle == TickStyle.Both)
							g.DrawLine(pen, x, IndentHeight, x, IndentHeight + TickHeight);
						if (_tickStyle == TickStyle.BottomRight || _tickStyle == TickStyle.Both)
							g.DrawLine(pen, x, ClientSize.Height - IndentHeight - TickHeight - 1, x, ClientSize.Height - IndentHeight - 1);
					}
				}
			}

			var tracker = TrackerBounds;
			var hot = _hot || _dragging;
			using (var brush = new LinearGradientBrush(tracker, hot ? TrackerHotColor : TrackerColor,
				hot ? TrackerHotGradientColor : TrackerGradientColor, LinearGradientMode.Vertical))
				g.FillRectangle(brush, tracker);
			using (var pen = new Pen(hot ? TrackerBorderHotColor : TrackerBorderColor))
				g.DrawRectangle(pen, tracker.X, tracker.Y, tracker.Width - 1, tracker.Height - 1);

			if (Focused && FocusRectVisible)
				ControlPaint.DrawFocusRectangle(g, ClientRectangle);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
				return;
			Focus();
			_dragging = true;
			Capture = true;
			Value = ValueAt(e.X);
			Invalidate();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_dragging)
			{
				Value = ValueAt(e.X);
				return;
			}
			var hot = TrackerBounds.Contains(e.Location);
			if (hot != _hot)
			{
				_hot = hot;
				Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!_dragging)
				return;
			_dragging = false;
			Capture = false;
			Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (_hot)
			{
				_hot = false;
				Invalidate();
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			Value = DefaultValue;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			Value += Math.Sign(e.Delta) * SmallChange;
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			switch (e.KeyCode)
			{
				case Keys.Left:
				case Keys.Down:
					Value -= SmallChange;
					break;
				case Keys.Right:
				case Keys.Up:
					Value += SmallChange;
					break;
				case Keys.PageDown:
					Value -= LargeChange;
					break;
				case Keys.PageUp:
					Value += LargeChange;
					break;
				case Keys.Home:
					Value = _minimum;
					break;
				case Keys.End:
					Value = _maximum;
					break;
				default:
					return;
			}
			e.Handled = true;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_toolTip?.Dispose();
			base.Dispose(disposing);
		}
	}
}
