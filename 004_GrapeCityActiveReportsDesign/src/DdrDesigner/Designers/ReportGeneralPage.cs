/*
 * Builds the general page of the report properties panel: a description text box plus nested
 * editors for grid settings, auto-refresh seconds, a generic integer property and ruler units.
 * Each nested editor is a ReportPageBase that also implements ILayoutElement, and GetDesiredSize
 * runs the same DoLayout that OnLayout triggers, so the parent can measure an editor by laying it
 * out. Constructors build controls, then load values from the report, and only then set
 * _isInitialized, so handlers that check the flag ignore changes raised during loading. Edits go
 * back through SetShadowProperty or ComponentProperty.SetValue, and typed numbers must match
 * MatchValidValue, parse as int and fall within the control's Minimum..Maximum.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using System.Drawing;
    using System.Text.RegularExpressions;
    using Controls;
    using DdrDesigner.States.ReportItemDesign;
    using Services.UI.DesignerActionUI.Controls;
    using Reporting;
    using ReportViewerWinForms.Common;
    using ReportViewerWinForms.UI;
    using ReportViewerWinForms.UI.Controls;
    using Messages;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    internal partial class ReportGeneralPage : ReportPageBase
    {
        /// <summary>
        /// Accepts an optional leading minus followed by one or more digits and nothing else, so
        /// "-12" and "0" match while "1.5", "+3" and "" do not; IgnoreCase has no effect on this
        /// pattern.
        /// </summary>
        private static readonly Regex MatchValidValue =
            new Regex("^[-]?[0-9]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Order matters: controls must exist before SetInitalValues fills them, and _isInitialized
        /// is set last.
        /// </summary>
        public ReportGeneralPage(ReportDesigner reportDesigner)
            : base(reportDesigner, false)
        {
            _cachedLayoutSize = Size.Empty;
            InitializeComponent();
            SetInitalValues();
            _isInitialized = true;
        }

        /// <summary>
        /// Only the description box is handled; its whole text is written to the "Description"
        /// shadow property on each change once the page is initialized.
        /// </summary>
        private void OnUIControlChangedCallback(object sender, EventArgs e)
        {
            if (!_isInitialized)
                return;
            if (sender == _textboxDescription)
                this.SetShadowProperty("Description", _textboxDescription.Text);
        }

        private void SetInitalValues()
        {
            // A null value leaves the text box at whatever text InitializeComponent gave it.
            object val = this.Properties["Description"];
            if (val != null)
                _textboxDescription.Text = val.ToString();
        }

        /// <summary>
        /// Get current User Context
        /// </summary>
        public override Guid UserContext { get { return SmartPanelContexts.ReportPropertiesSPGeneralContext; } }

        private sealed partial class GridEditor :
            ReportPageBase, ReportViewerWinForms.UI.ILayoutElement
        {
            /// <summary>
            /// Unlike the other editors, no values are loaded here; the TypedValueEditors are
            /// handed Report and their property names at creation.
            /// </summary>
            public GridEditor(ReportDesigner reportDesigner)
                : base(reportDesigner, false)
            {
                _cachedLayoutSize = Size.Empty;
                InitializeComponent();
                _isInitialized = true;
            }

            /// <summary>
            /// Designer generated code
            /// </summary>
            private void InitializeComponent()
            {
                _editorLabel = new ControlGroupHeadingLabel(ServiceProvider);
                _typedValueDrawGrid =
                    new TypedValueEditor(
                        ServiceProvider,
                        LayoutStyle.NoLabel,
                        GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.DrawGrid,
                        Report,
                        "DrawGrid");
                _typedValueSnapToGrid =
                    new TypedValueEditor(
                        ServiceProvider,
                        LayoutStyle.NoLabel,
                        GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.SnapToGrid,
                        Report,
                        "SnapToGrid");
                _typedValueGridSpacing =
                    new TypedValueEditor(
                        ServiceProvider,
                        LayoutStyle.LabelAbove,
                        GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.GridSpacing,
                        Report,
                        "GridSpacing");

                using (SuspendLayoutTransaction.Create(this))
                {
                    _editorLabel.Dock = DockStyle.Top;
                    _editorLabel.Text = GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.Grid;

                    _typedValueDrawGrid.Indentions = 1;
                    _typedValueSnapToGrid.Indentions = 1;

                    Controls.Add(_editorLabel);
                    Controls.Add(_typedValueDrawGrid);
                    Controls.Add(_typedValueSnapToGrid);
                    Controls.Add(_typedValueGridSpacing);
                }
            }

            /// <summary>
            /// Clearing the cache forces DoLayout to recompute instead of returning the previous
            /// size.
            /// </summary>
            protected override void OnLayout(LayoutEventArgs e)
            {
                base.OnLayout(e);

                _cachedLayoutSize = Size.Empty;

                DoLayout();
            }

            /// <summary>
            /// Lays out a heading, then DrawGrid below it, then SnapToGrid below that, with
            /// GridSpacing in a second column beside SnapToGrid; the size is cached until the next
            /// OnLayout. Before initialization it returns the Size.Empty set in the constructor.
            /// </summary>
            private Size DoLayout()
            {
                if (_isInitialized)
                {
                    if (_cachedLayoutSize.IsEmpty)
                    {
                        using (new SuspendLayoutTransaction(this, true))
                        {
                            //start doing layout...
                            int previousGap = LayoutUtils.GetGap(ControlRendering, null, _editorLabel);
                            int previousDown = _editorLabel.Bottom + previousGap;

                            int indention = LayoutUtils.GetIndention(ControlRendering, _typedValueDrawGrid);
                            int gutter = LayoutUtils.GetGutter(ControlRendering, _typedValueDrawGrid, _typedValueGridSpacing);
                            // Splits the width left after indention into two columns separated by
                            // the gutter; for a client width of 300, indention 10 and gutter 8
                            // this gives 290 / 2 - 4 = 141.
                            int width = ((ClientSize.Width - indention) / 2) - (gutter / 2);

                            // Height 0 is ignored because only Location and Width are specified,
                            // so each editor keeps its own height.
                            _typedValueDrawGrid.SetBounds(
                                left: indention,
                                top: previousDown,
                                width: width,
                                height: 0,
                                specified: BoundsSpecified.Location | BoundsSpecified.Width);

                            previousGap = LayoutUtils.GetGap(ControlRendering, _typedValueDrawGrid, _typedValueSnapToGrid);
                            previousDown = _typedValueDrawGrid.Bottom + previousGap;

                            indention = LayoutUtils.GetIndention(ControlRendering, _typedValueSnapToGrid);
                            gutter = LayoutUtils.GetGutter(ControlRendering, _typedValueSnapToGrid, _typedValueGridSpacing);
                            width = ((ClientSize.Width - indention) / 2) - (gutter / 2);

                            _typedValueSnapToGrid.SetBounds(
                                left: indention,
                                top: previousDown,
                                width: width,
                                height: 0,
                                specified: BoundsSpecified.Location | BoundsSpecified.Width);

                            // Places GridSpacing so its bottom lines up with SnapToGrid's: if
                            // SnapToGrid ends at 80 and GridSpacing wants a height of 40, its top
                            // is 40; the gutter used beside it comes from the SnapToGrid pass.
                            previousDown = _typedValueSnapToGrid.Bottom -
                                        _typedValueGridSpacing.GetDesiredSize(this.Size).Height;

                            _typedValueGridSpacing.SetBounds(_typedValueSnapToGrid.Right + gutter,
                                previousDown,
                                width,
                                0,
                                BoundsSpecified.Location | BoundsSpecified.Width);

                            // The taller of the two columns' bottoms becomes the editor's height.
                            previousDown = Math.Max(_typedValueSnapToGrid.Bottom,
                                                _typedValueGridSpacing.Bottom);

                            _cachedLayoutSize = new Size(Width, previousDown);
                        }
                    }
                }

                return _cachedLayoutSize;
            }

            /// <summary>
            /// availableSize is ignored; the width comes from the editor's current client size.
            /// </summary>
            Size ReportViewerWinForms.UI.ILayoutElement.GetDesiredSize(Size availableSize)
            {
                return DoLayout();
            }
        }

        private sealed partial class AutoRefreshEditor :
            ReportPageBase, ReportViewerWinForms.UI.ILayoutElement
        {
            /// <summary>
            /// Initial values are loaded after the controls exist and before _isInitialized is set,
            /// so the seconds write below is skipped while loading.
            /// </summary>
            public AutoRefreshEditor(ReportDesigner reportDesigner) : base(reportDesigner, true)
            {
                _cachedLayoutSize = Size.Empty;
                InitializeComponent();
                SetInitialValues();
                _isInitialized = true;
            }

            /// <summary>
            /// The checkbox branch runs even before initialization: it enables or disables the
            /// seconds controls and resets the seconds to 0, which in turn can raise the seconds
            /// callback.
            /// </summary>
            private void OnUIControlChangedCallback(object sender, EventArgs e)
            {
                if (sender == this._checkboxAutoRefresh)
                {
                    bool bValue = this._checkboxAutoRefresh.Checked;
                    this._numericSeconds.Enabled = bValue;
                    this._labelSeconds.Enabled = bValue;
                    this._numericSeconds.Value = 0;
                    return;
                }

                if(!_isInitialized)
                    return;

                // The seconds are clamped into the control's range before being stored as
                // "AutoRefresh".
                if (sender == _numericSeconds)
                    this.SetShadowProperty("AutoRefresh", GetSafeSeconds(_numericSeconds.Value));
            }

            private void SetInitialValues()
            {
                // A stored value turns the checkbox on only when its clamped seconds are above
                // zero; with no stored value the checkbox is forced off.
                object val = this.Properties["AutoRefresh"];
                if (val != null)
                {
                    int nSeconds = GetSafeSeconds((int)val);
                    // Checked is set before Value so that, if the checkbox callback fires, its
                    // reset to 0 is overwritten by the loaded seconds on the next line.
                    if (nSeconds > 0)
                        this._checkboxAutoRefresh.Checked = true;
                    this._numericSeconds.Value = nSeconds;
                    return;
                }

                this._checkboxAutoRefresh.Checked = false;
            }

            /// <summary>
            /// Clamps to the seconds control's range; for a range of 0..100, 250 returns 100, -5
            /// returns 0 and 40 returns 40.
            /// </summary>
            private int GetSafeSeconds(int val)
            {
                if (val > this._numericSeconds.Maximum)
                    return this._numericSeconds.Maximum;
                if (val < this._numericSeconds.Minimum)
                    return this._numericSeconds.Minimum;

                return val;
            }

            protected override void OnLayout(LayoutEventArgs e)
            {
                base.OnLayout(e);

                _cachedLayoutSize = Size.Empty;

                DoLayout();
            }

            /// <summary>
            /// Places the label and up-down group in the left column and the seconds label in the
            /// right column, bottom-aligned with the group; the result is cached like the grid
            /// editor's.
            /// </summary>
            private Size DoLayout()
            {
                if (_isInitialized)
                {
                    if (_cachedLayoutSize.IsEmpty)
                    {
                        using (new SuspendLayoutTransaction(this, true))
                        {
                            //start doing layout...
                            int previousDown = 0;

                            int indention = LayoutUtils.GetIndention(ControlRendering, _controlGroup);
                            int gutter = LayoutUtils.GetGutter(ControlRendering, _controlGroup, _labelSeconds);
                            int width = ((ClientSize.Width - indention) / 2) - (gutter / 2);

                            _controlGroup.SetBounds(
                                left: indention,
                                top: previousDown,
                                width: width,
                                height: 0,
                                specified: BoundsSpecified.Location | BoundsSpecified.Width);

                            // Starts the seconds label one label height above the group's bottom
                            // so both end at the same line.
                            previousDown = _controlGroup.Bottom -
                                        _labelSeconds.Height;

                            _labelSeconds.SetBounds(_controlGroup.Right + gutter,
                                previousDown,
                                width,
                                0,
                                BoundsSpecified.Location | BoundsSpecified.Width);

                            previousDown = Math.Max(_controlGroup.Bottom,
                                                _labelSeconds.Bottom);

                            _cachedLayoutSize = new Size(Width, previousDown);
                        }
                    }
                }

                return _cachedLayoutSize;
            }

            Size ReportViewerWinForms.UI.ILayoutElement.GetDesiredSize(Size availableSize)
            {
                return DoLayout();
            }

            /// <summary>
            /// Checks the typed text rather than Value: it must match MatchValidValue, parse as int
            /// and lie within Minimum..Maximum; a failure sets e.Cancel, which keeps focus in the
            /// control. This handler stores nothing; storing happens in OnUIControlChangedCallback.
            /// </summary>
            private void NumericSecondsValidating(object sender, CancelEventArgs e)
            {
                if (!_isInitialized)
                    return;

                bool isValidationSuccess = Designers.ReportGeneralPage.MatchValidValue.IsMatch(_numericSeconds.Text);
                if (isValidationSuccess)
                {
                    int value;
                    isValidationSuccess = int.TryParse(_numericSeconds.Text, out value)
                        && (value >= _numericSeconds.Minimum) && (value <= _numericSeconds.Maximum);
                }

                e.Cancel = !isValidationSuccess;

                // The message provider may be absent, in which case only e.Cancel reports the
                // result; on success a MessageKind.None message with empty text replaces any
                // earlier error.
                if (_userMessageProvider == null)
                    return;

                if (isValidationSuccess)
                    _userMessageProvider.SetMessage(new UserMessage(MessageKind.None, string.Empty, this));
                else
                    _userMessageProvider.SetMessage(
                        new UserMessage(
                            MessageKind.Error, 
                            string.Format(
                                GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.NumericUpDownOutOfRangeMessageFormat, 
                                _numericSeconds.Minimum, 
                                _numericSeconds.Maximum), 
                            this));
            }
        }

        private sealed partial class NumericUpDownEditor :
            ReportPageBase, ReportViewerWinForms.UI.ILayoutElement
        {
            /// <summary>
            /// A labelled up-down bound to the integer report property named storedProperty,
            /// limited to min..max.
            /// </summary>
            public NumericUpDownEditor(ReportDesigner reportDesigner, string label, string storedProperty, int min, int max)
                : base(reportDesigner, false)
            {
                _cachedLayoutSize = Size.Empty;
                InitializeComponent(label, storedProperty, min, max);
                SetInitialValues();
                _isInitialized = true;
            }

            /// <summary>
            /// The message provider is looked up from ServiceProvider and may be null;
            /// ComponentProperty ties reads and writes to the named property on Report.
            /// </summary>
            private void InitializeComponent(string label, string storedProperty, int min, int max)
            {
                _label = new LabelEx(ServiceProvider, null);
                _upDown = new NumericUpDownEx(ServiceProvider, null);

                _userMessageProvider = ServiceProvider.GetService((typeof(IUserMessageProvider))) as IUserMessageProvider;
                _componentProperty = ComponentProperty.Create(Report, storedProperty);

                using (SuspendLayoutTransaction.Create(this))
                {
                    _label.Text = label;
                    _label.TextAlign = ContentAlignment.MiddleLeft;

                    _upDown.Increment = 1;
                    _upDown.Maximum = max;
                    _upDown.Minimum = min;

                    _upDown.Validating +=
                        OnValueValidating;

                    _controlGroup = new AssociatedControlGroup(_label, _upDown, ServiceProvider);
                    Controls.Add(_controlGroup);
                }
            }

            private void SetInitialValues()
            {
                // The stored value is unboxed as int, so it must be an int; out-of-range values
                // are clamped before display.
                _upDown.Value = GetSafeValue((int)_componentProperty.GetValue());
            }

            /// <summary>
            /// Clamps to the up-down's range; for min 1 and max 10, 0 becomes 1, 12 becomes 10 and
            /// 5 stays 5.
            /// </summary>
            private int GetSafeValue(int val)
            {
                int safeValue = val;
                if (safeValue > _upDown.Maximum)
                    safeValue = _upDown.Maximum;
                else if (safeValue < _upDown.Minimum)
                    safeValue = _upDown.Minimum;
                return safeValue;
            }

            protected override void OnLayout(LayoutEventArgs e)
            {
                base.OnLayout(e);

                _cachedLayoutSize = Size.Empty;

                DoLayout();
            }

            /// <summary>
            /// Gives the group half the client width less 6 at the top-left corner, so a width of
            /// 300 yields 144; the height is the group's own, and the size is cached until the next
            /// OnLayout.
            /// </summary>
            private Size DoLayout()
            {
                if (_isInitialized)
                {
                    if (_cachedLayoutSize.IsEmpty)
                    {
                        using (new SuspendLayoutTransaction(this, true))
                        {
                            //start doing layout...
                            int width = (ClientSize.Width / 2) - 6;

                            _controlGroup.SetBounds(
                                left: 0,
                                top: 0,
                                width: width,
                                height: 0,
                                specified: BoundsSpecified.Location | BoundsSpecified.Width);

                            _cachedLayoutSize = new Size(Width, _controlGroup.Bottom);
                        }
                    }
                }

                return _cachedLayoutSize;
            }

            Size ReportViewerWinForms.UI.ILayoutElement.GetDesiredSize(Size availableSize)
            {
                return DoLayout();
            }

            /// <summary>
            /// Unlike AutoRefreshEditor, this handler also commits the value to the report when the
            /// text is valid.
            /// </summary>
            private void OnValueValidating(object sender, CancelEventArgs e)
            {
                if (!_isInitialized)
                    return;

                var outOfRangeMessageTemplateFormat = GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.NumericUpDownOutOfRangeMessageFormat;
                var outOfRangeMessage = String.Format(outOfRangeMessageTemplateFormat, _upDown.Minimum, _upDown.Maximum);

                bool isValidationSuccess =
                    Designers.ReportGeneralPage.MatchValidValue.IsMatch(_upDown.Text);

                int value = 0;
                // The parse result replaces the regex result, and the range is checked only if
                // parsing succeeded; "99999999999" matches the pattern but overflows int, so it is
                // rejected.
                if (isValidationSuccess && (isValidationSuccess = int.TryParse(_upDown.Text, out value)))
                {
                    isValidationSuccess =
                        ((value >= _upDown.Minimum) && (value <= _upDown.Maximum));
                }

                e.Cancel = !isValidationSuccess;

                // Returning here when there is no message provider also skips the SetValue call
                // further down, so nothing is written in that case.
                if (_userMessageProvider == null)
                    return;

                if (isValidationSuccess)
                {
                    _userMessageProvider.SetMessage(new UserMessage(MessageKind.None, string.Empty, this));
                    // The value is clamped again before writing, so only an in-range integer
                    // reaches the report property.
                    _componentProperty.SetValue(GetSafeValue(_upDown.Value));
                }
                else
                    _userMessageProvider.SetMessage(new UserMessage(MessageKind.Error, outOfRangeMessage, this));
            }
        }

        private sealed partial class RulerUnitsEditor : ReportPageBase, ReportViewerWinForms.UI.ILayoutElement
        {
            /// <summary>
            /// This editor keeps no cached size; every layout pass recomputes.
            /// </summary>
            public RulerUnitsEditor(ReportDesigner reportDesigner) : base(reportDesigner, true)
            {
                InitializeComponent();
                SetInitialValues();
                _isInitialized = true;
            }

            /// <summary>
            /// Index 0 maps to Inch and every other index to Metric.
            /// </summary>
            private void OnUIControlChangedCallback(object sender, EventArgs e)
            {
                if (_isInitialized)
                {
                    this.SetShadowProperty(
                        "RulerUnits",
                        (_comboRulerUnits.SelectedIndex == 0) ?
                            MeasurementUnits.Inch : MeasurementUnits.Metric);
                }
            }

            private void SetInitialValues()
            {
                // Metric selects index 1; any other unit selects index 0, the Inch entry.
                MeasurementUnits rulerMeasurementUnits = (MeasurementUnits)_componentProperty.GetValue();
                _comboRulerUnits.SelectedIndex =
                    ((rulerMeasurementUnits == MeasurementUnits.Metric) ?
                        /* MeasurementUnits.Metric */ 1 :
                        /* MeasurementUnits.Inch */ 0);
            }

            /// <summary>
            /// base.OnLayout is not called here, and the layout is recomputed on each pass.
            /// </summary>
            protected override void OnLayout(LayoutEventArgs e)
            {
                DoLayout();
            }

            /// <summary>
            /// Before initialization the current Size is returned unchanged; afterwards the group
            /// gets half the width less 6 and the height it asks for at that width, and both are
            /// applied because Size is specified.
            /// </summary>
            private Size DoLayout()
            {
                if (!_isInitialized)
                    return this.Size;

                using (new SuspendLayoutTransaction(this, true))
                {
                    //start doing layout...
                    int width = (ClientSize.Width / 2) - 6;
                    Size labelSize = this._controlGroup.GetDesiredSize(new Size(width, 0));
                    int height = labelSize.Height;

                    this._controlGroup.SetBounds(
                        left: 0,
                        top: 0,
                        width: width,
                        height: height,
                        specified: BoundsSpecified.Location | BoundsSpecified.Size);

                    return new Size(Width, this._controlGroup.Bottom);
                }
            }

            /// <summary>
            /// Measuring also lays the editor out, since it goes through the same DoLayout as
            /// OnLayout.
            /// </summary>
            Size ReportViewerWinForms.UI.ILayoutElement.GetDesiredSize(Size availableSize)
            {
                return DoLayout();
            }
        }
    }
}
