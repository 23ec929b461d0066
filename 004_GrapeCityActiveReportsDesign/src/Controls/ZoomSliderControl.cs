/*
 * A zoom control that pairs minus and plus buttons with a track bar and shows the zoom as a
 * percentage label. Public values are linear percentages, but the track bar stores them in log
 * units (10 × log10 of the percentage), so each slider step is a constant zoom ratio. Setting
 * Value from code raises the `_settingValue` flag so the track bar's change handler updates the
 * label without raising ValueChanged. Theme colors reach the track bar and label through the
 * elements returned for IColorableControl, and DPI-scaled button icons are loaded once the window
 * handle exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using LayoutEventArgs = System.Windows.Forms.LayoutEventArgs;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal class ZoomSliderControl : UserControl, IColorableControl
    {
        private int _iconSize = 16;

        /// <summary>
        /// Remembers the handle the icons were loaded for, so a repeated OnHandleCreated for the
        /// same handle doesn't add the images again.
        /// </summary>
        private IntPtr _lastHandle = IntPtr.Zero;

        public ZoomSliderControl()
        {
            InitializeComponent();

            minusButton.ImageKey = @"Minus";
            minusButton.ToolTipText = CommonResources.ZoomOut;
            plusButton.ImageKey = @"Plus";
            plusButton.ToolTipText = CommonResources.ZoomIn;
            trackBar.ToolTipText = CommonResources.Zoom;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Suspending layout keeps the label's Top and Padding changes from starting another
            // layout pass; ResumeLayout(false) then skips the pending layout.
            SuspendLayout();
            base.OnLayout(levent);
            CenterValueLabel();
            ResumeLayout(false);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Handle == _lastHandle)
                return;
            _lastHandle = Handle;
            if (DesignMode)
                return;

            // At a scale factor of 1.5, the icon size becomes 24 and the nearest-sized images are
            // requested.
            _iconSize = (int)(16 * DpiScaling.GetScaleFactor(this));
            imageList.Images.Add(@"Minus", DesignerIconSet.Minus.GetNearestImage(_iconSize));
            imageList.Images.Add(@"Plus", DesignerIconSet.Plus.GetNearestImage(_iconSize));
            imageList.ImageSize = DpiScaling.Scale(this, imageList.ImageSize);
        }

        private void CenterValueLabel()
        {
            valueLabel.TextAlign = ContentAlignment.MiddleLeft;

            // Splits the free vertical space between the button and the label into top and bottom
            // padding. For example, with a 24 px button, a 16 px label and no padding, top and
            // bottom are both 4.
            var valueTop = Math.Max(0, (minusButton.Height - valueLabel.Height + valueLabel.Padding.Vertical) / 2);
            var valueBottom = Math.Max(0, minusButton.Height - valueLabel.Height + valueLabel.Padding.Vertical - valueTop);

            valueLabel.Top = minusButton.Top;
            valueLabel.Padding = new Padding(0, valueTop, 0, valueBottom);
        }

        public IEnumerable<ColorableElement> GetElements()
        {
            return new[]
            {
                new ColorableElement
                {
                    // The SplitButton and Panel theme entries are reused here: they drive the
                    // tracker's hover colors and the track line.
                    ControlType = ControlType.TrackBar,
                    ElementType = ElementType.BackgroundColor,
                    ApplyColor = color => trackBar.TrackerColor = trackBar.TrackerGradientColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.TrackBar,
                    ElementType = ElementType.BorderColor,
                    ApplyColor = color => trackBar.TrackerBorderColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.SplitButton,
                    ElementType = ElementType.BackgroundColor,
                    ApplyColor = color => trackBar.TrackerHotColor = trackBar.TrackerHotGradientColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.SplitButton,
                    ElementType = ElementType.BorderColor,
                    ApplyColor = color => trackBar.TrackerBorderHotColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.Panel,
                    ElementType = ElementType.BackgroundColor,
                    ApplyColor = color => trackBar.TrackLineColor = color
                },
                new ColorableElement
                {
                    ControlType = ControlType.Label,
                    ElementType = ElementType.ForegroundColor,
                    ApplyColor = color => valueLabel.ForeColor = color
                },
            };
        }

        public IEnumerable<IColorableControl> GetChildControls()
        {
            // Has no nested colorable controls, because the element list above already colors the
            // child controls directly.
            return Enumerable.Empty<IColorableControl>();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Action<IColorableControl> ReApplyColors { get; set; }

        public event EventHandler ValueChanged;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float Value
        {
            get
            {
                // Reads in log units and converts back to a percentage rounded to a multiple of
                // LinGrain.
                return RoundedLogToLin(trackBar.Value);
            }
            set
            {
                // The flag tells TrackBarValueChanged that this change came from code, so it shows
                // the exact percentage and does not raise ValueChanged.
                _settingValue = true;
                trackBar.Value = LinToLog(value);
                _settingValue = false;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float MinValue
        {
            get
            {
                return RoundedLogToLin(trackBar.Minimum);
            }
            set
            {
                trackBar.Minimum = LinToLog(value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float MaxValue
        {
            get
            {
                return RoundedLogToLin(trackBar.Maximum);
            }
            set
            {
                trackBar.Maximum = LinToLog(value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public float DefaultValue
        {
            get
            {
                return RoundedLogToLin(trackBar.DefaultValue);
            }
            set
            {
                trackBar.DefaultValue = LinToLog(value);
            }
        }

        private void MinusButtonClick(object sender, EventArgs e)
        {
            // Steps by SmallChange in log units, so every click changes the zoom by the same
            // ratio. The result is clamped to Minimum.
            trackBar.Value = Math.Max(trackBar.Value - trackBar.SmallChange, trackBar.Minimum);
        }

        private void PlusButtonClick(object sender, EventArgs e)
        {
            trackBar.Value = Math.Min(trackBar.Value + trackBar.SmallChange, trackBar.Maximum);
        }

        private void TrackBarValueChanged(object sender, float value)
        {
            // Values set from code show the exact percentage; slider and button changes show the
            // grained value. For example, 21 log units gives 10^2.1 ≈ 125.9, which becomes
            // round(12.59) × 10 = 130%.
            valueLabel.Text = _settingValue
                ? $"{Math.Round(LogToLin(value))}%"
                : $"{Math.Round((decimal)RoundedLogToLin(value))}%";

            if (!_settingValue)
                ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A log value is LogScale × log_LogBase(percent). For example, 100% maps to 20, 50% to
        /// about 16.99 and 400% to about 26.02.
        /// </summary>
        private const float LogBase = 10.0f;
        private const float LogScale = 10.0f;

        // Linear values must be a multiple of this value.
        private const int LinGrain = 10;

        private static float LinToLog(float value)
        {
            return (float)(LogScale * Math.Log(value, LogBase));
        }

        private static float LogToLin(float value)
        {
            return (float)Math.Pow(LogBase, (value / LogScale));
        }

        private static int RoundedLogToLin(float value)
        {
            // Divides by LogBase, rounds, then multiplies by LinGrain. For example, 20 gives 100 /
            // 10 = 10, and 10 × 10 = 100.
            return (int)Math.Round(Math.Pow(LogBase, (value / LogScale)) / LogBase) * LinGrain;
        }

        /// <summary>
        /// True only while the Value setter is assigning the track bar.
        /// </summary>
        private bool _settingValue;

        [ToolboxItem(false)]
        private class PermanentlyEnabledLabel : Label
        {
            /// <summary>
            /// When the label is disabled, draws the text in ForeColor instead of the grayed text
            /// the base Label would paint.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                if (Enabled)
                {
                    base.OnPaint(e);
                    return;
                }
                using (Brush brush = new SolidBrush(ForeColor))
                {
                    e.Graphics.DrawString(Text, Font, brush, ClientRectangle);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                // Detaches the handlers wired in InitializeComponent.
                plusButton.Click -= PlusButtonClick;
                minusButton.Click -= MinusButtonClick;
                trackBar.ValueChanged -= TrackBarValueChanged;
            }

            base.Dispose(disposing);
        }

        private IContainer components;
        private CustomTrackBar trackBar;
        private FlatButton minusButton;
        private FlatButton plusButton;
        private PermanentlyEnabledLabel valueLabel;
        private ImageList imageList;

        /// <summary>
        /// The track bar range is 50% to 400%, defaulting to 100%, all set in log units.
        /// ValueChanged is attached after the initial Value is set, so setup doesn't run the
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(ZoomSliderControl));
            valueLabel = new PermanentlyEnabledLabel();
            plusButton = new FlatButton();
            imageList = new ImageList(components);
            minusButton = new FlatButton();
            trackBar = new CustomTrackBar();
            SuspendLayout();
            // 
            // valueLabel
            // 
            resources.ApplyResources(valueLabel, "valueLabel");
            valueLabel.Name = "valueLabel";
            // 
            // plusButton
            // 
            plusButton.BorderColor = SystemColors.ControlDark;
            plusButton.CheckBoxBehavior = false;
            plusButton.Checked = false;
            plusButton.CheckedBorderColor = SystemColors.Highlight;
            plusButton.CheckedEndColor = Color.FromArgb(182, 189, 210);
            plusButton.CheckedStartColor = Color.FromArgb(182, 189, 210);
            resources.ApplyResources(plusButton, "plusButton");
            plusButton.ImageList = imageList;
            plusButton.LongClickInterval = 100;
            plusButton.Name = "plusButton";
            plusButton.NormalEndColor = Color.Silver;
            plusButton.NormalStartColor = SystemColors.Control;
            plusButton.ReApplyColors = null;
            plusButton.RoundStyle = true;
            plusButton.ToolTipText = null;
            plusButton.Click += PlusButtonClick;
            // 
            // imageList
            // 
            imageList.ColorDepth = ColorDepth.Depth8Bit;
            resources.ApplyResources(imageList, "imageList");
            imageList.TransparentColor = Color.Transparent;
            // 
            // minusButton
            // 
            minusButton.BorderColor = SystemColors.ControlDark;
            minusButton.CheckBoxBehavior = false;
            minusButton.Checked = false;
            minusButton.CheckedBorderColor = SystemColors.Highlight;
            minusButton.CheckedEndColor = Color.FromArgb(182, 189, 210);
            minusButton.CheckedStartColor = Color.FromArgb(182, 189, 210);
            resources.ApplyResources(minusButton, "minusButton");
            minusButton.ImageList = imageList;
            minusButton.LongClickInterval = 100;
            minusButton.Name = "minusButton";
            minusButton.NormalEndColor = Color.Silver;
            minusButton.NormalStartColor = SystemColors.Control;
            minusButton.ReApplyColors = null;
            minusButton.RoundStyle = true;
            minusButton.ToolTipText = null;
            minusButton.Click += MinusButtonClick;
            // 
            // trackBar
            // 
            resources.ApplyResources(trackBar, "trackBar");
            trackBar.BackColor = Color.Transparent;
            trackBar.BorderColor = SystemColors.ActiveBorder;
            trackBar.DefaultValue = LinToLog(100f);
            trackBar.FocusRectVisible = false;
            trackBar.ForeColor = Color.Transparent;
            trackBar.IndentHeight = 0;
            trackBar.IndentWidth = 0;
            trackBar.LargeChange = 1;
            trackBar.Maximum = LinToLog(400f);
            trackBar.Minimum = LinToLog(50f);
            trackBar.Name = "trackBar";
            trackBar.TickColor = SystemColors.ControlDark;
            trackBar.TickHeight = 5;
            trackBar.TickStyle = TickStyle.None;
            trackBar.ToolTipText = null;
            trackBar.TrackerBorderColor = SystemColors.ControlDark;
            trackBar.TrackerBorderHotColor = Color.SteelBlue;
            trackBar.TrackerColor = SystemColors.Control;
            trackBar.TrackerGradientColor = Color.Silver;
            trackBar.TrackerHotColor = SystemColors.Control;
            trackBar.TrackerHotGradientColor = SystemColors.GradientActiveCaption;
            trackBar.TrackLineColor = SystemColors.ControlDarkDark;
            trackBar.Value = LinToLog(100f);
            trackBar.ValueChanged += TrackBarValueChanged;
            // 
            // ZoomSliderControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(plusButton);
            Controls.Add(minusButton);
            Controls.Add(valueLabel);
            Controls.Add(trackBar);
            Name = "ZoomSliderControl";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
