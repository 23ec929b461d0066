/*
 * Provides a zoom control whose minus and plus buttons, track bar and percentage label share one
 * value. The track bar keeps that value in logarithmic units, 10·log10(percent). The public
 * percent properties convert through LinToLog on the way in and RoundedLogToLin on the way out, so
 * reads snap to multiples of 10 percent. Setting Value from code raises the _settingValue flag, so
 * the label shows the exact percent and ValueChanged is not raised; button clicks and direct track
 * bar moves do raise it. Tooltips and image keys are assigned on the first paint, and the theming
 * interface maps theme colours onto track bar and label parts.
 */
namespace GrapeCity.ActiveReports.Design.Controls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.Resources;

	/// <summary>
	/// Represents a zoom slider.
	/// </summary>
	internal class ZoomSlider : UserControl, Viewer.Win.Theming.IColorableControl
	{
		/// <summary>
		/// Track bar positions are LogScale times the base-LogBase logarithm of the percent, so
		/// 100% maps to 20 and 400% to about 26.02.
		/// </summary>
		private const float LogBase = 10f;
		private const float LogScale = 10f;
		/// <summary>
		/// RoundedLogToLin divides by LogBase and multiplies by this constant, so readouts land on
		/// multiples of 10 percent only while both stay 10.
		/// </summary>
		private const int LinGrain = 10;

		#region Fields

		/// <summary>
		/// True only while the Value setter writes the track bar; TrackBarValueChanged reads it to
		/// suppress ValueChanged and to show an unsnapped label.
		/// </summary>
		private bool _settingValue;

		private IContainer components;
		private CustomTrackBar trackBar;
		private FlatButton minusButton;
		private FlatButton plusButton;
		private PermanentlyEnabledLabel valueLabel;
		private ImageList imageList;

		private bool _firstPaint = true;

		/// <summary>
		/// Event used to notify the container that value of this ZoomSlider has changed.
		/// </summary>
		public event EventHandler ValueChanged;
		#endregion

		#region Constructors and default members
		/// <summary>
		/// Constructs ZoomSlider instance.
		/// </summary>
		public ZoomSlider()
		{
			this.InitializeComponent();
			// These keys match the ImageKey names assigned in OnPaint; the list's image size is
			// then scaled for the current DPI.
			imageList.Images.Add("Minus", MapUI.Minus);
			imageList.Images.Add("Plus", MapUI.Plus);
			imageList.ImageSize = DpiScaler.ScaleToCurrentDpi(this.imageList.ImageSize);
		}

		/// <summary>
		/// Centers valueLabel vertically on ZoomSlider.
		/// </summary>
		/// <param name="levent"></param>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			// ResumeLayout(false) afterwards does not run another layout pass for the label's Top
			// and Padding changes.
			this.SuspendLayout();
			base.OnLayout(levent);
			CenterValueLabel();
			this.ResumeLayout(false);
		}

		private void CenterValueLabel()
		{
			this.valueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// Padding splits the height difference with the minus button: for a 22-pixel button
			// and a 15-pixel label with no padding, top is 3 and bottom is 4. Math.Max keeps both
			// at zero when the label is taller.
			int topPadding = Math.Max(0, (minusButton.Height - valueLabel.Height + valueLabel.Padding.Vertical) / 2);
			int bottomPadding = Math.Max(0, minusButton.Height - valueLabel.Height + valueLabel.Padding.Vertical - topPadding);
			valueLabel.Top = minusButton.Top;
			valueLabel.Padding = new Padding(0, topPadding, 0, bottomPadding);
		}

		/// <inheritdoc />
		public IEnumerable<Viewer.Win.Theming.ColorableElement> GetElements() => new[]
		{
			new Viewer.Win.Theming.ColorableElement
			{
				// Background entries set both the base and the gradient colour, so a themed
				// tracker draws in one flat colour.
				ControlType = Viewer.Win.Theming.ControlType.TrackBar,
				ElementType = Viewer.Win.Theming.ElementType.Background,
				ApplyColor = color => this.trackBar.TrackerColor = this.trackBar.TrackerGradientColor = color
			},
			new Viewer.Win.Theming.ColorableElement
			{
				ControlType = Viewer.Win.Theming.ControlType.TrackBar,
				ElementType = Viewer.Win.Theming.ElementType.Border,
				ApplyColor = color => this.trackBar.TrackerBorderColor = color
			},
			new Viewer.Win.Theming.ColorableElement
			{
				ControlType = Viewer.Win.Theming.ControlType.TrackBarHover,
				ElementType = Viewer.Win.Theming.ElementType.Background,
				ApplyColor = color => this.trackBar.TrackerHotColor = this.trackBar.TrackerHotGradientColor = color
			},
			new Viewer.Win.Theming.ColorableElement
			{
				ControlType = Viewer.Win.Theming.ControlType.TrackBarHover,
				ElementType = Viewer.Win.Theming.ElementType.Border,
				ApplyColor = color => this.trackBar.TrackerBorderHotColor = color
			},
			new Viewer.Win.Theming.ColorableElement
			{
				ControlType = Viewer.Win.Theming.ControlType.TrackBarLine,
				ElementType = Viewer.Win.Theming.ElementType.Background,
				ApplyColor = color => this.trackBar.TrackLineColor = color
			},
			new Viewer.Win.Theming.ColorableElement
			{
				ControlType = Viewer.Win.Theming.ControlType.Label,
				ElementType = Viewer.Win.Theming.ElementType.Text,
				ApplyColor = color => this.valueLabel.ForeColor = color
			}
		};

		/// <inheritdoc />
		public IEnumerable<Viewer.Win.Theming.IColorableControl> GetChildControls() => Enumerable.Empty<Viewer.Win.Theming.IColorableControl>();

		/// <inheritdoc />
		public Action<Viewer.Win.Theming.IColorableControl> ReApplyColors
		{
			get;
			set;
		}
		#endregion

		#region Control Events
		/// <summary>
		/// Sets values for tooltips and then caches them.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Image keys and tooltips are assigned only once, because _firstPaint stays false
			// after the first paint.
			if (_firstPaint)
			{
				this._firstPaint = false;
				this.minusButton.ImageKey = "Minus";
				this.minusButton.ToolTipText = CommonResources.ZoomOut;
				this.plusButton.ImageKey = "Plus";
				this.plusButton.ToolTipText = CommonResources.ZoomIn;
				this.trackBar.ToolTipText = CommonResources.Zoom;
			}
			base.OnPaint(pe);
		}

		/// <summary>
		/// Value in percents.
		/// </summary>
		public float Value
		{
			// Reads snap to 10 percent: a track bar position of 20.9 gives 10^2.09 ≈ 123, which is
			// divided by 10 and rounded to 12, then multiplied back to 120.
			get { return RoundedLogToLin(this.trackBar.Value); }
			set
			{
				_settingValue = true;
				// Converts percent to log units, so 50 becomes about 16.99; the flag around this
				// write keeps ValueChanged from firing.
				this.trackBar.Value = LinToLog(value);
				_settingValue = false;
			}
		}

		/// <summary>
		/// MinValue in percents.
		/// </summary>
		public float MinValue
		{
			// Minimum, maximum and default all read back snapped to 10 percent, so a value set
			// here may not read back unchanged.
			get { return RoundedLogToLin(this.trackBar.Minimum); }
			set
			{
				this.trackBar.Minimum = LinToLog(value);
			}
		}

		/// <summary>
		/// MaxValue in percents.
		/// </summary>
		public float MaxValue
		{
			get { return RoundedLogToLin(this.trackBar.Maximum); }
			set
			{
				this.trackBar.Maximum = LinToLog(value);
			}
		}

		/// <summary>
		/// DefaultValue.
		/// </summary>
		public float DefaultValue
		{
			get { return RoundedLogToLin(this.trackBar.DefaultValue); }
			set
			{
				this.trackBar.DefaultValue = LinToLog(value);
			}
		}

		private void MinusButtonClick(object sender, System.EventArgs e)
		{
			// Steps down by SmallChange log units rather than by a fixed percent and clamps at
			// Minimum; _settingValue is false here, so ValueChanged fires.
			this.trackBar.Value = Math.Max(this.trackBar.Value - this.trackBar.SmallChange, this.trackBar.Minimum);
		}

		private void PlusButtonClick(object sender, System.EventArgs e)
		{
			// Mirrors the minus step, clamped at Maximum.
			this.trackBar.Value = Math.Min(this.trackBar.Value + this.trackBar.SmallChange, this.trackBar.Maximum);
		}

		private void TrackBarValueChanged(object sender, float eventArgs)
		{
			// During a Value set the label shows the exact percent rounded to a whole number
			// (123%); otherwise it shows the snapped value (120%).
			this.valueLabel.Text = (_settingValue) ? Math.Round((double)LogToLin(eventArgs)) + "%" : RoundedLogToLin(eventArgs) + "%";
			if (!_settingValue)
			{
				// Only changes made through the buttons or the track bar reach listeners.
				if (ValueChanged != null)
					ValueChanged(this, new System.EventArgs());
			}
		}
		#endregion

		#region Value  helpers
		private static float LinToLog(float value)
		{
			// Zero gives negative infinity and a negative input gives NaN, as Math.Log returns.
			return (float)(LogScale * Math.Log(value, LogBase));
		}

		private static float LogToLin(float value)
		{
			return (float)Math.Pow(LogBase, (value / LogScale));
		}

		private static int RoundedLogToLin(float value)
		{
			// The cast to int happens before the multiplication by LinGrain.
			return (int)Math.Round(Math.Pow(LogBase, (value / LogScale)) / LogBase) * LinGrain;
		}
		#endregion

		#region Dispose & Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// Unhooks the handlers that InitializeComponent attached to the buttons and the track
			// bar.
			if (disposing)
			{
				this.plusButton.Click -= new System.EventHandler(PlusButtonClick);
				this.minusButton.Click -= new System.EventHandler(MinusButtonClick);
				this.trackBar.ValueChanged -= new ValueChangedHandler(TrackBarValueChanged);
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets the track bar range to 50–400 percent, with 100 as both default and initial value.
		/// The ValueChanged handler is attached after Value is set, so TrackBarValueChanged does
		/// not run during construction.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZoomSlider));
			this.valueLabel = new PermanentlyEnabledLabel();
			this.plusButton = new FlatButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.minusButton = new FlatButton();
			this.trackBar = new CustomTrackBar();
			this.SuspendLayout();
			// 
			// valueLabel
			// 
			resources.ApplyResources(this.valueLabel, "valueLabel");
			this.valueLabel.Name = "valueLabel";
			// 
			// plusButton
			// 
			this.plusButton.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.plusButton.CheckBoxBehavior = false;
			this.plusButton.Checked = false;
			this.plusButton.CheckedBorderColor = System.Drawing.SystemColors.Highlight;
			this.plusButton.CheckedEndColor = System.Drawing.Color.FromArgb(182, 189, 210);
			this.plusButton.CheckedStartColor = System.Drawing.Color.FromArgb(182, 189, 210);
			resources.ApplyResources(this.plusButton, "plusButton");
			this.plusButton.ImageList = this.imageList;
			this.plusButton.LongClickInterval = 100;
			this.plusButton.Name = "plusButton";
			this.plusButton.NormalEndColor = System.Drawing.Color.Silver;
			this.plusButton.NormalStartColor = System.Drawing.SystemColors.Control;
			this.plusButton.ReApplyColors = null;
			this.plusButton.RoundStyle = true;
			this.plusButton.ToolTipText = null;
			this.plusButton.Click += new System.EventHandler(this.PlusButtonClick);
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.imageList, "imageList");
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// minusButton
			// 
			this.minusButton.BorderColor = System.Drawing.SystemColors.ControlDark;
			this.minusButton.CheckBoxBehavior = false;
			this.minusButton.Checked = false;
			this.minusButton.CheckedBorderColor = System.Drawing.SystemColors.Highlight;
			this.minusButton.CheckedEndColor = System.Drawing.Color.FromArgb(182, 189, 210);
			this.minusButton.CheckedStartColor = System.Drawing.Color.FromArgb(182, 189, 210);
			resources.ApplyResources(this.minusButton, "minusButton");
			this.minusButton.ImageList = this.imageList;
			this.minusButton.LongClickInterval = 100;
			this.minusButton.Name = "minusButton";
			this.minusButton.NormalEndColor = System.Drawing.Color.Silver;
			this.minusButton.NormalStartColor = System.Drawing.SystemColors.Control;
			this.minusButton.ReApplyColors = null;
			this.minusButton.RoundStyle = true;
			this.minusButton.ToolTipText = null;
			this.minusButton.Click += new System.EventHandler(this.MinusButtonClick);
			// 
			// trackBar
			// 
			this.trackBar.BackColor = System.Drawing.Color.Transparent;
			this.trackBar.BorderColor = System.Drawing.SystemColors.ActiveBorder;
			this.trackBar.DefaultValue = LinToLog(100f);
			this.trackBar.FocusRectVisible = false;
			resources.ApplyResources(this.trackBar, "trackBar");
			this.trackBar.ForeColor = System.Drawing.Color.Transparent;
			this.trackBar.IndentHeight = 0;
			this.trackBar.IndentWidth = 0;
			this.trackBar.LargeChange = 1;
			this.trackBar.Maximum = LinToLog(400f);
			this.trackBar.Minimum = LinToLog(50f);
			this.trackBar.Name = "trackBar";
			this.trackBar.TickColor = System.Drawing.SystemColors.ControlDark;
			this.trackBar.TickHeight = 5;
			this.trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBar.ToolTipText = null;
			this.trackBar.TrackerBorderColor = System.Drawing.SystemColors.ControlDark;
			this.trackBar.TrackerBorderHotColor = System.Drawing.Color.SteelBlue;
			this.trackBar.TrackerColor = System.Drawing.SystemColors.Control;
			this.trackBar.TrackerGradientColor = System.Drawing.Color.Silver;
			this.trackBar.TrackerHotColor = System.Drawing.SystemColors.Control;
			this.trackBar.TrackerHotGradientColor = System.Drawing.SystemColors.GradientActiveCaption;
			this.trackBar.TrackLineColor = System.Drawing.SystemColors.ControlDarkDark;
			this.trackBar.Value = LinToLog(100f);
			this.trackBar.ValueChanged += new ValueChangedHandler(this.TrackBarValueChanged);
			// 
			// ZoomSlider
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.plusButton);
			this.Controls.Add(this.minusButton);
			this.Controls.Add(this.valueLabel);
			this.Controls.Add(this.trackBar);
			this.Name = "ZoomSlider";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		/// <summary>
		/// When disabled, the label draws its text in ForeColor instead of the greyed default, so
		/// the zoom readout keeps its normal colour.
		/// </summary>
		[ToolboxItem(false)]
		private class PermanentlyEnabledLabel : Label
		{
			protected override void OnPaint(PaintEventArgs e)
			{
				if (Enabled)
				{
					base.OnPaint(e);
				}
				else
				{
					using (var brush = new SolidBrush(ForeColor))
					{
						e.Graphics.DrawString(Text, Font, brush, ClientRectangle);
					}
				}
			}
		}
	}
}
