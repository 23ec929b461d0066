/*
 * Shows a labelled slider in a designer action panel that edits one integer property of a
 * component. A caption sits above the slider, and a label beside it shows the value through
 * TrackBarInfo.Format. The constructors build the controls, then load the property into the slider
 * through UpdateUI while _isInitialized is cleared, so the load is not written back. Each later
 * slider move writes the property through SetValue and then notifies IComponentChangeService on
 * the owner's site. Optional convertTo and convertFrom delegates map between stored values and
 * slider positions, and derived classes can override GetValue and SetValue.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal partial class TrackBarEditor : DesignerActionContainer
    {
        public TrackBarEditor(IServiceProvider serviceProvider, IComponent owner, string label, ComponentProperty componentProperty, TrackBarInfo trackBarInfo)
            : base(serviceProvider, false)
        {
            _owner = owner;
            _componentProperty = componentProperty;
            _trackBarInfo = trackBarInfo;

            InitializeComponent(label);

            // Clearing the flag makes OnTrackBarValueChanged ignore the ValueChanged event that
            // UpdateUI triggers, so loading the stored value neither writes it back nor raises a
            // change.
            _isInitialized = false;
            UpdateUI();
            _isInitialized = true;
            // Refreshed here because the guarded handler skipped the label update for the loaded
            // value.
            _valueLabel.Text =
                string.Format(CultureInfo.InvariantCulture, _trackBarInfo.Format, _trackBar.Value);
        }

        //NOTE: A function to convert a value in another unit to pix.
        public TrackBarEditor(
            IServiceProvider serviceProvider, IComponent owner, string label,
            ComponentProperty componentProperty, TrackBarInfo trackBarInfo,
            Func<int, int> convertTo, Func<int, int> convertFrom)
            : base(serviceProvider, false)
        {
            _owner = owner;
            _componentProperty = componentProperty;
            _trackBarInfo = trackBarInfo;
            // convertTo maps a stored value to a slider position and convertFrom maps it back; the
            // other constructor leaves both null, so values pass through unchanged.
            _convertTo = convertTo;
            _convertFrom = convertFrom;

            InitializeComponent(label);

            _isInitialized = false;
            UpdateUI();
            _isInitialized = true;
            _valueLabel.Text =
                string.Format(CultureInfo.InvariantCulture, _trackBarInfo.Format, _trackBar.Value);
        }

        /// <summary>
        /// Creates the caption, slider and value label, with the slider starting at DefaultValue
        /// and taking its range and step from TrackBarInfo; positions are set later by DoLayout.
        /// </summary>
        private void InitializeComponent(string label)
        {
            _isInitialized = false;

            _controlLabel = new LabelEx(ServiceProvider, null);
            _trackBar = new TrackBarEx(ServiceProvider);
            _valueLabel = new LabelEx(ServiceProvider, null);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _controlLabel.Text = label;
                _controlLabel.TabStop = false;

                _trackBar.Minimum = _trackBarInfo.Min;
                _trackBar.Maximum = _trackBarInfo.Max;
                _trackBar.Value = _trackBarInfo.DefaultValue;
                _trackBar.SmallChange = _trackBarInfo.smallChange;
                _trackBar.TabIndex = 0;
                _trackBar.TickFrequency = 10;
                _trackBar.ValueChanged += OnTrackBarValueChanged;

                _valueLabel.Text =
                    string.Format(CultureInfo.InvariantCulture, _trackBarInfo.Format, _trackBarInfo.DefaultValue);
                _valueLabel.Width = 50;

                Controls.Add(_controlLabel);
                Controls.Add(_trackBar);
                Controls.Add(_valueLabel);
            }

            _isInitialized = true;
        }

        private void OnTrackBarValueChanged(object sender, EventArgs e)
        {
            if (!_isInitialized)
            {
                return;
            }

            SetValue();

            _valueLabel.Text =
                string.Format(CultureInfo.InvariantCulture, _trackBarInfo.Format, _trackBar.Value);
            // Raised after every guarded change, including slider moves made by SetToDefaultValue.
            RaiseComponentChanged();
        }

        protected virtual void SetValue()
        {
            if (_convertFrom != null)
            {
                _componentProperty.SetValue(_convertFrom(_trackBar.Value));
            }
            else
            {
                _componentProperty.SetValue(_trackBar.Value);
            }
        }

        private void RaiseComponentChanged()
        {
            // Without a site there is no service to notify, so the property change is kept without
            // a notification.
            if (_owner?.Site == null)
            {
                return;
            }

            if (!(_owner.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService componentChangeService))
            {
                return;
            }

            // Null member and values report a general change of the owner rather than of one named
            // property.
            componentChangeService.OnComponentChanged(_owner, null, null, null);
        }

        protected virtual int? GetValue()
        {
            // A null or non-integer property value yields null, which UpdateUI treats as leaving
            // the slider where it is.
            return _componentProperty.GetValue() as int?;
        }

        protected void UpdateUI()
        {
            var value = GetValue();

            if (!value.HasValue)
            {
                return;
            }

            if (_convertTo != null)
            {
                _trackBar.Value = _convertTo(value.Value);
            }
            else
            {
                _trackBar.Value = value.Value;
            }
        }

        public void SetToDefaultValue()
        {
            // This goes through ValueChanged, so once initialized it also writes DefaultValue to
            // the property and raises a change.
            _trackBar.Value = _trackBarInfo.DefaultValue;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // Dropping the cache forces DoLayout to recompute positions for the new client size.
            _cachedSize = Size.Empty;

            DoLayout();
        }

        private Size DoLayout()
        {
            if (!_isInitialized)
            {
                return _cachedSize;
            }

            if (_cachedSize.IsEmpty)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The caption spans the full width, the slider sits below it after the caption
                    // spacing, and the value label shares the slider's row to its right. For
                    // example, a width of 200 with a 50-pixel value label gives a 150-pixel slider
                    // and a label starting at 150 plus the gutter.
                    int x = 0, y = 0;
                    var totalWidth = ClientSize.Width;
                    var spacing = (TrackBarControlSpacingInfo)_trackBar.ControlInfo.ControlSpacingInfo;

                    _controlLabel.SetBounds(x, y, totalWidth, 0, BoundsSpecified.Location | BoundsSpecified.Width);
                    y = _controlLabel.Bottom + spacing.BetweenCaption;

                    var valueLabelWidth = _valueLabel.Width;
                    var trackBarWidth = totalWidth - valueLabelWidth;

                    _trackBar.SetBounds(x, y, trackBarWidth, 0, BoundsSpecified.Location | BoundsSpecified.Width);
                    x = _trackBar.Right + spacing.ValueLabelGutter;

                    _valueLabel.SetBounds(x, y, valueLabelWidth, 0, BoundsSpecified.Location | BoundsSpecified.Width);

                    y = _trackBar.Bottom;

                    _cachedSize = new Size(totalWidth, y);
                }

                // Height follows the slider's bottom so the container fits its content; the cached
                // size is reused until the next OnLayout clears it.
                Height = _cachedSize.Height;
            }

            return _cachedSize;
        }

        public override Size GetDesiredSize(Size constrainingSize)
        {
            using (new SuspendLayoutTransaction(this))
            {
                // Width is set to the constraint minus the indentation before measuring, so the
                // returned height matches the width actually available.
                Width = constrainingSize.Width - LayoutUtils.GetIndention(ControlRendering, this);
            }
            return DoLayout();
        }

        #region IControlFactory members

        public override Control TopControl => _controlLabel;
        public override Control BottomControl => _trackBar;

        #endregion
    }
}
