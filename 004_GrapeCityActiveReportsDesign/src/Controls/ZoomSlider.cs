/*
 * Zoom control that pairs minus and plus buttons with a track bar and a percentage label. The
 * track bar works on a logarithmic scale, 10·log10(percent), and the float properties convert
 * between that scale and percent. When a percentage is read back, it is snapped through
 * RoundedLogToLin. The _settingValue flag tells programmatic assignments apart from user changes,
 * so ValueChanged is raised only for user changes. Colors for the theme reach the track bar and
 * the label through GetElements. Button images and tooltips are assigned once, on the first paint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal partial class ZoomSlider : UserControl, IColorableControl
	{
		public ZoomSlider()
		{
			_firstPaint = true;
			InitializeComponent();

			imageList.Images.Add("Minus", CommonResources.Minus);
			imageList.Images.Add("Plus", CommonResources.Plus);

			imageList.ImageSize = DpiScaler.ScaleToCurrentDpi(imageList.ImageSize);
		}

		protected override void OnLayout(LayoutEventArgs a)
		{
			// Layout is suspended so that moving and padding the label does not start a nested
			// layout pass, and ResumeLayout(false) resumes it without forcing another pass.
			SuspendLayout();
			base.OnLayout(a);
			CenterValueLabel();
			ResumeLayout(false);
		}

		private void CenterValueLabel()
		{
			valueLabel.TextAlign = ContentAlignment.MiddleLeft;
			// Centers the label's text box in the button height. For example, a button 24 high and
			// a label 20 high with vertical padding 4 give top = (24 - 20 + 4) / 2 = 4 and bottom
			// = 8 - 4 = 4. Any odd pixel goes to the bottom, and negative results are clamped to
			// 0.
			int topPadding = Math.Max(0, (minusButton.Height - valueLabel.Height + valueLabel.Padding.Vertical) / 2);
			int bottomPadding = Math.Max(0, minusButton.Height - valueLabel.Height + valueLabel.Padding.Vertical - topPadding);
			valueLabel.Top = minusButton.Top;
			valueLabel.Padding = new Padding(0, topPadding, 0, bottomPadding);
		}

		/// <summary>
		/// Each element links a theme pair (control type and element type) to a setter. For the
		/// track bar entries, the setter writes both the plain color and the gradient color, so the
		/// fill is drawn flat.
		/// </summary>
		public IEnumerable<ColorableElement> GetElements()
		{
			return new[]
			       	{
			       		new ColorableElement
			       			{
			       				ControlType = ControlType.TrackBar,
			       				ElementType = ElementType.Highlight,
			       				ApplyColor = c =>
				       				{
					       				trackBar.TrackerColor = trackBar.TrackerGradientColor = c;
				       				}
			       			},
			       		new ColorableElement
			       			{
			       				ControlType = ControlType.TrackBar,
			       				ElementType = ElementType.Border,
			       				ApplyColor = c =>
				       				{
					       				trackBar.TrackerBorderColor = c;
				       				}
			       			},
			       		new ColorableElement
			       			{
			       				ControlType = ControlType.TrackBarHighlight,
			       				ElementType = ElementType.Highlight,
			       				ApplyColor = c =>
				       				{
					       				trackBar.TrackerHotColor = trackBar.TrackerHotGradientColor = c;
				       				}
			       			},
			       		new ColorableElement
			       			{
			       				ControlType = ControlType.TrackBarHighlight,
			       				ElementType = ElementType.Border,
			       				ApplyColor = c =>
				       				{
					       				trackBar.TrackerBorderHotColor = c;
				       				}
			       			},
			       		new ColorableElement
			       			{
			       				ControlType = ControlType.TrackBarLine,
			       				ElementType = ElementType.Highlight,
			       				ApplyColor = c =>
				       				{
					       				trackBar.TrackLineColor = c;
				       				}
			       			},
			       		new ColorableElement
			       			{
			       				ControlType = ControlType.LabelEx,
			       				ElementType = ElementType.Text,
			       				ApplyColor = c =>
				       				{
					       				valueLabel.ForeColor = c;
				       				}
			       			}
			       	};
		}

		/// <summary>
		/// Has no colorable children, so theming ends at this control.
		/// </summary>
		public IEnumerable<IColorableControl> GetChildControls()
		{
			return Enumerable.Empty<IColorableControl>();
		}

		public Action<IColorableControl> ReApplyColors { get; set; }

		protected override void OnPaint(PaintEventArgs a)
		{
			if (!_firstPaint)
			{
				base.OnPaint(a);
				return;
			}
			// The flag is cleared first, so the button setup below runs on one paint only.
			_firstPaint = false;

			minusButton.ImageKey = "Minus";
			minusButton.ToolTipText = CommonResources.ZoomOut;
			plusButton.ImageKey = "Plus";
			plusButton.ToolTipText = CommonResources.ZoomIn;
			trackBar.ToolTipText = CommonResources.Zoom;

			base.OnPaint(a);
		}

		public event EventHandler ValueChanged;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float Value
		{
			// Reads come back snapped. Setting 123 stores about 20.9, and reading gives round(123
			// / 10) × LinGrain = 12 × LinGrain.
			get { return RoundedLogToLin(trackBar.Value); }
			set
			{
				// Marks the assignment as programmatic, so that TrackBarValueChanged, if raised
				// during it, updates only the label and raises no ValueChanged.
				_settingValue = true;
				trackBar.Value = LinToLog(value);
				_settingValue = false;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float MinValue
		{
			get { return RoundedLogToLin(trackBar.Minimum); }
			set { trackBar.Minimum = LinToLog(value); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float MaxValue
		{
			get { return RoundedLogToLin(trackBar.Maximum); }
			set { trackBar.Maximum = LinToLog(value); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public float DefaultValue
		{
			get { return RoundedLogToLin(trackBar.DefaultValue); }
			set { trackBar.DefaultValue = LinToLog(value); }
		}

		private void MinusButtonClick(object sender, EventArgs e)
		{
			// The step is clamped so it never goes below Minimum. PlusButtonClick clamps against
			// Maximum in the same way.
			trackBar.Value = Math.Max(trackBar.Value - trackBar.SmallChange, trackBar.Minimum);
		}

		private void PlusButtonClick(object sender, EventArgs e)
		{
			trackBar.Value = Math.Min(trackBar.Value + trackBar.SmallChange, trackBar.Maximum);
		}

		private void TrackBarValueChanged(object sender, float e)
		{
			// A programmatic set shows the exact rounded percent, for example 123%. A user change
			// shows the snapped value, for example 12 × LinGrain followed by %.
			valueLabel.Text = _settingValue ? Math.Round(LogToLin(e)) + @"%" : Math.Round((decimal)RoundedLogToLin(e)) + @"%";
			if (!_settingValue)
			{
				if (ValueChanged != null)
				{
					ValueChanged(this, new EventArgs());
				}
			}
		}

		private static float LinToLog(float a)
		{
			// For example, 100% maps to 20 and 200% maps to about 23.01. An input of zero gives
			// negative infinity, and a negative input gives NaN.
			return (float)(10.0 * Math.Log(a, 10.0));
		}

		private static float LogToLin(float a)
		{
			return (float)Math.Pow(10.0, a / 10.0f);
		}

		private static int RoundedLogToLin(float a)
		{
			// Converts back to percent, divides by 10, rounds, and scales by LinGrain. For
			// example, 23.01 gives 200, then 20, then 20 × LinGrain.
			return (int)Math.Round(Math.Pow(10.0, a / 10.0f) / 10.0) * LinGrain;
		}
	}
}
