/*
 * Builds the general-settings page of the report designer's smart panel as one vertical stack of
 * editors for author, description, grid, page header/footer repeat, auto refresh, ruler units,
 * preview pages, start page number and, outside FPL reports, container whitespace. Each nested
 * editor creates its controls, loads the stored report value, then sets a readonly _isInitialized
 * flag, and its handlers ignore events raised before that flag is set. Edits reach the report
 * through SetShadowProperty or, for the numeric editors, through ComponentProperty.SetValue after
 * validation. Hand-laid editors cache their size in _cachedLayoutSize, which OnLayout clears and
 * DoLayout rebuilds when the parent asks GetDesiredSize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Top-level page; the order of controls in the list built by InitializeComponent is the
    /// top-to-bottom order of the stack, and AutoScroll lets the page scroll when the stack is
    /// taller than the panel.
    /// </summary>
    internal class ReportGeneralPage : ReportPageBase
    {
        private LabelEx _labelDescription;
        private TypedValueEditor _typedValueAuthor;
        private TextBoxEx _textboxDescription;
        private GridEditor _gridEditor;
        private PageHeaderFooterRepeatEditor _pageHeaderFooterRepeatEditor;
        private AutoRefreshEditor _autoRefreshEditor;
        private RulerUnitsEditor _rulerUnitsEditor;
        /// <summary>
        /// Set only as the last constructor step and readonly, so it changes once, from false to
        /// true, and stays true for the life of the page.
        /// </summary>
        private readonly bool _isInitialized;
        private AssociatedControlGroup _descriptionControlGroup;
        private Control _layout;
        private Size _cachedLayoutSize = Size.Empty;

        public ReportGeneralPage(ReportDesigner designer)
            : base(designer, false)
        {
            InitializeComponent();
            // Runs after InitializeComponent because it fills _textboxDescription, and before the
            // flag is set so that this fill is not stored back.
            SetInitalValues();
            _isInitialized = true;
        }

        /// <summary>
        /// The page header/footer repeat editor is left null, and so left out of the stack, for FPL
        /// reports and when the definition designer is in MultiSection or Dashboard mode; a null
        /// definition designer matches neither mode, so the editor is built. The start page number
        /// editor is disabled inside a master report. All children are swapped in inside one
        /// suspended-layout transaction.
        /// </summary>
        private void InitializeComponent()
        {
            _typedValueAuthor = this.Editor(Report, "Author", GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.Author);
            _labelDescription = new LabelEx(ServiceProvider);
            _labelDescription.Text = GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.Description;
            _labelDescription.AutoSize = true;
            _labelDescription.TabIndex = 0;

            _textboxDescription = new TextBoxEx(ServiceProvider);
            _textboxDescription.Multiline = true;
            _textboxDescription.Height = _textboxDescription.Height * 2;
            _textboxDescription.ScrollBars = ScrollBars.Vertical;
            _textboxDescription.WordWrap = true;
            _textboxDescription.TabIndex = 2;
            _textboxDescription.TextChanged += OnUIControlChangedCallback;

            _descriptionControlGroup = new AssociatedControlGroup(_labelDescription, _textboxDescription, ServiceProvider);

            _gridEditor = new GridEditor(ReportDesigner);
            var definitionDesigner = ReportDesignHelpers.GetReportDefinitionDesigner(ReportDesigner.Report);
            _pageHeaderFooterRepeatEditor = ReportDesigner.Report.IsFplReport() || definitionDesigner?.Mode == GrapeCity.ActiveReports.Design.DesignMode.MultiSection || definitionDesigner?.Mode == GrapeCity.ActiveReports.Design.DesignMode.Dashboard ? null
                : new PageHeaderFooterRepeatEditor(ReportDesigner);
            _autoRefreshEditor = new AutoRefreshEditor(ReportDesigner);
            _rulerUnitsEditor = new RulerUnitsEditor(ReportDesigner);

            var previewPagesEditor = new NumericUpDownEditor(ReportDesigner,
                GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.PreviewPages,
                "PreviewPages",
                CommonResources.PropertyPreviewPagesMinValue,
                CommonResources.PropertyPreviewPagesMaxValue);

            var startPageNumberEditor = new NumericUpDownEditor(ReportDesigner,
                GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.StartPageNumber,
                "StartPageNumber",
                int.MinValue,
                int.MaxValue);
            startPageNumberEditor.Enabled = !MasterContentService.IsInMasterReport();

            List<Control> list = new List<Control>
            {
                _typedValueAuthor,
                _descriptionControlGroup,
                _gridEditor
            };
            if (_pageHeaderFooterRepeatEditor != null)
            {
                list.Add(_pageHeaderFooterRepeatEditor);
            }
            list.AddRange(
                new Control[]{
                _autoRefreshEditor,
                _rulerUnitsEditor,
                previewPagesEditor,
                startPageNumberEditor
                });
            if (!Report.IsFplReport())
            {
                var consumeWhiteSpaceEditor = new TypedValueEditor(
                    ServiceProvider,
                    LayoutStyle.NoLabel,
                    ReportSmartPanel.ConsumeWhiteSpace,
                    Report,
                    "ConsumeContainerWhitespace");

                list.Add(consumeWhiteSpaceEditor);
            }
            using (new SuspendLayoutTransaction(this, true))
            {
                AutoScroll = true;
                Controls.Clear();
                Controls.Add(Stack(list.ToArray()));
            }
        }

        /// <summary>
        /// Only the description textbox is wired to this handler on this page, so any other sender
        /// has no effect.
        /// </summary>
        private void OnUIControlChangedCallback(object sender, EventArgs e)
        {
            // Setting the initial description raises TextChanged; the guard keeps that from
            // writing the same value back as a change.
            if (!_isInitialized)
                return;

            if (sender == _textboxDescription)
            {
                // The full text, including an empty string, becomes the Description shadow
                // property on each text change, with no trimming or checks.
                SetShadowProperty("Description", _textboxDescription.Text); return;
            }
        }

        /// <summary>
        /// A null Description leaves the textbox empty; any other value is shown through ToString.
        /// </summary>
        private void SetInitalValues()
        {
            var value = Properties["Description"];
            if (value != null)
                _textboxDescription.Text = value.ToString();
        }

        /// <summary>
        /// Returns a fixed context id from SmartPanelContexts, the same for every instance of this
        /// page.
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                return GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.ReportPropertiesSPGeneralContext;
            }
        }

        #region GridEditor

        /// <summary>
        /// Heading followed by Draw Grid and Snap To Grid stacked in the left column, with Grid
        /// Spacing beside Snap To Grid in the right column; positions are set by hand in DoLayout
        /// rather than by a stack manager.
        /// </summary>
        private sealed class GridEditor : ReportPageBase, ILayoutElement
        {
            private ControlGroupHeadingLabel _editorLabel;
            private TypedValueEditor _typedValueDrawGrid;
            private TypedValueEditor _typedValueSnapToGrid;
            private TypedValueEditor _typedValueGridSpacing;
            private readonly bool _isInitialized;
            private Size _cachedLayoutSize = Size.Empty;

            public GridEditor(ReportDesigner designer)
                : base(designer, false)
            {
                InitializeComponent();
                _isInitialized = true;
            }

            /// <summary>
            /// The heading is docked to the top, so its Bottom is where DoLayout starts the first
            /// row; the other three editors are positioned only by DoLayout.
            /// </summary>
            private void InitializeComponent()
            {
                _editorLabel = new ControlGroupHeadingLabel(ServiceProvider);
                _typedValueDrawGrid = new TypedValueEditor(ServiceProvider,
                    LayoutStyle.NoLabel,
                    GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.DrawGrid,
                    Report,
                    "DrawGrid");

                _typedValueSnapToGrid = new TypedValueEditor(ServiceProvider,
                    LayoutStyle.NoLabel,
                    GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.SnapToGrid,
                    Report,
                    "SnapToGrid");

                _typedValueGridSpacing = new TypedValueEditor(ServiceProvider,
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

            protected override void OnLayout(LayoutEventArgs e)
            {
                base.OnLayout(e);
                // Clearing the cache forces DoLayout to recompute, so a width change re-flows the
                // columns; GetDesiredSize alone reuses the cached size.
                _cachedLayoutSize = Size.Empty;
                DoLayout();
            }

            private Size DoLayout()
            {
                // Layout events raised while controls are added in the constructor would otherwise
                // measure editors that are not yet created.
                if (!_isInitialized)
                    return _cachedLayoutSize;

                // A non-empty cache is returned unchanged; only OnLayout empties it, so repeated
                // GetDesiredSize calls between layouts do no work.
                if (_cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        var gap = Design.Controls.LayoutUtils.GetGap(ControlRendering, null, _editorLabel);

                        int y = _editorLabel.Bottom + gap;
                        int indention = Design.Controls.LayoutUtils.GetIndention(ControlRendering, _typedValueDrawGrid);
                        int gutter = Design.Controls.LayoutUtils.GetGutter(ControlRendering, _typedValueDrawGrid, _typedValueGridSpacing);
                        // Two equal columns share the width after indention, each losing half the
                        // gutter; for example width 300, indention 16 and gutter 8 give (284 / 2)
                        // - 4 = 138.
                        int width = (ClientSize.Width - indention) / 2 - (gutter / 2);

                        _typedValueDrawGrid.SetBounds(indention, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);


                        // Gap, indention and gutter are read again for the Snap To Grid pair
                        // instead of reusing the first row's values, so each row follows the
                        // spacing the rendering gives that pair.
                        gap = Design.Controls.LayoutUtils.GetGap(ControlRendering, _typedValueDrawGrid, _typedValueSnapToGrid);
                        y = _typedValueDrawGrid.Bottom + gap;
                        indention = Design.Controls.LayoutUtils.GetIndention(ControlRendering, _typedValueSnapToGrid);
                        gutter = Design.Controls.LayoutUtils.GetGutter(ControlRendering, _typedValueSnapToGrid, _typedValueGridSpacing);
                        width = (ClientSize.Width - indention) / 2 - (gutter / 2);

                        _typedValueSnapToGrid.SetBounds(indention, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                        //GridSpacing is a labelled item. It's height must be related to that rather than all editors
                        y = _typedValueSnapToGrid.Bottom - _typedValueGridSpacing.GetDesiredSize(Size).Height;
                        // The right-hand column starts one gutter to the right of Snap To Grid and
                        // takes the same width, so the two columns share the client width evenly.
                        _typedValueGridSpacing.SetBounds(_typedValueSnapToGrid.Right + gutter, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                        // The taller column sets the height while the width is the control's full
                        // Width; a Snap To Grid bottom of 80 and a Grid Spacing bottom of 90 give
                        // height 90.
                        y = Math.Max(_typedValueSnapToGrid.Bottom, _typedValueGridSpacing.Bottom);
                        _cachedLayoutSize = new Size(Width, y);
                    }
                }

                return _cachedLayoutSize;
            }
            /// <summary>
            /// The proposed size is ignored; the result depends only on the current ClientSize
            /// width and the cache.
            /// </summary>
            Size ILayoutElement.GetDesiredSize(Size proposedSize)
            {
                return DoLayout();
            }
        }

        #endregion GridEditor

        #region AutoRefresh

        /// <summary>
        /// Accepts an optional leading minus and digits only, so "12", "-3" and "007" pass, while
        /// "1.5", "+4", "" and spaced text fail before any parse is tried.
        /// </summary>
        private static readonly Regex MatchValidValue = new Regex(@"^[-]?[0-9]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// Checkbox paired with a seconds box plus a trailing Seconds label; the box and label are
        /// enabled only while the checkbox is checked, and the clamped seconds are written as the
        /// AutoRefresh shadow property.
        /// </summary>
        private sealed class AutoRefreshEditor : ReportPageBase, ILayoutElement
        {
            private CheckBoxEx _checkboxAutoRefresh;
            private NumericUpDownEx _numericSeconds;
            private LabelEx _labelSeconds;
            private readonly bool _isInitialized;

            private AssociatedControlGroup _controlGroup;

            /// <summary>
            /// Looked up from the service provider and may be null; validation still cancels bad
            /// input without it, but no message is shown.
            /// </summary>
            private IUserMessageProvider _userMessageProvider;

            private Size _cachedLayoutSize = Size.Empty;

            public AutoRefreshEditor(ReportDesigner designer)
                : base(designer, true)
            {
                InitializeComponent();
                SetInitialValues();
                _isInitialized = true;
            }

            /// <summary>
            /// The seconds box starts at 1 and disabled with a range of 0 to int.MaxValue;
            /// SetInitialValues then replaces the value, and NumericSecondsValidating rejects typed
            /// text outside that range.
            /// </summary>
            private void InitializeComponent()
            {
                _checkboxAutoRefresh = new CheckBoxEx(ServiceProvider);

                _numericSeconds = new NumericUpDownEx(ServiceProvider);

                _labelSeconds = new LabelEx(ServiceProvider);

                _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

                using (SuspendLayoutTransaction.Create(this))
                {
                    _checkboxAutoRefresh.CheckedChanged += OnUIControlChangedCallback;
                    _checkboxAutoRefresh.Text = GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.AutoRefresh;

                    _numericSeconds.TextChanged += OnUIControlChangedCallback;
                    _numericSeconds.Value = 1;
                    _numericSeconds.Enabled = false;
                    _numericSeconds.Increment = 1;
                    _numericSeconds.Maximum = int.MaxValue;
                    _numericSeconds.Minimum = 0;
                    _numericSeconds.Validating += NumericSecondsValidating;

                    _labelSeconds.Text = GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.Seconds;
                    _labelSeconds.TextAlign = ContentAlignment.MiddleLeft;
                    _labelSeconds.Height = _numericSeconds.Height;
                    _labelSeconds.Enabled = false;

                    _controlGroup = new AssociatedControlGroup(_checkboxAutoRefresh, _numericSeconds, ServiceProvider);

                    Controls.Add(_controlGroup);
                    Controls.Add(_labelSeconds);
                    ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
                }
            }

            private void OnUIControlChangedCallback(object sender, EventArgs e)
            {
                if (sender == _checkboxAutoRefresh)
                {
                    bool newValue = _checkboxAutoRefresh.Checked;

                    _numericSeconds.Enabled = newValue;

                    _labelSeconds.Enabled = newValue;
                    // Resetting the value raises TextChanged; after initialization that writes
                    // AutoRefresh as 0, so unchecking clears the refresh and checking starts from
                    // 0 until the user types a value.
                    _numericSeconds.Value = 0;

                    // Checkbox toggles are handled even before _isInitialized is set, so
                    // SetInitialValues can enable the seconds box; every later toggle resets the
                    // seconds to 0.
                    return;
                }

                if (!_isInitialized)
                    return;

                if (sender == _numericSeconds)
                {
                    // Clamped through GetSafeSeconds, so the stored value stays within 0 to
                    // int.MaxValue.
                    SetShadowProperty("AutoRefresh", GetSafeSeconds(_numericSeconds.Value));
                    return;
                }
            }

            private void SetInitialValues()
            {
                object initialValue = Properties["AutoRefresh"];

                if (initialValue != null)
                {
                    // The stored value is clamped to 0..int.MaxValue, so a negative AutoRefresh
                    // shows as 0 and the feature as off.
                    int safeValue = GetSafeSeconds((int)initialValue);
                    if (safeValue > 0)
                    {
                        _checkboxAutoRefresh.Checked = true;
                    }
                    // Set after the checkbox because checking it resets the value to 0; in the
                    // other order the stored seconds would be lost. A stored 0 leaves the box
                    // unchecked and the seconds disabled.
                    _numericSeconds.Value = safeValue;
                }
                else
                {
                    // No stored AutoRefresh shows the feature as off.
                    _checkboxAutoRefresh.Checked = false;
                }
            }

            /// <summary>
            /// Clamps to the seconds box's own range: -5 gives the Minimum of 0, 42 stays 42, and
            /// anything above Maximum gives Maximum.
            /// </summary>
            private int GetSafeSeconds(int value)
            {
                if (value > _numericSeconds.Maximum)
                {
                    return _numericSeconds.Maximum;
                }
                if (value < _numericSeconds.Minimum)
                {
                    return _numericSeconds.Minimum;
                }
                return value;
            }

            protected override void OnLayout(LayoutEventArgs e)
            {
                base.OnLayout(e);
                _cachedLayoutSize = Size.Empty;
                DoLayout();
            }

            private Size DoLayout()
            {
                if (!_isInitialized)
                    return _cachedLayoutSize;

                if (_cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        int y = 0;

                        int indention = Design.Controls.LayoutUtils.GetIndention(ControlRendering, _controlGroup);
                        int gutter = Design.Controls.LayoutUtils.GetGutter(ControlRendering, _controlGroup, _labelSeconds);
                        // Same two-column split as GridEditor, with the check group in the left
                        // column and the Seconds label in the right.
                        int width = (ClientSize.Width - indention) / 2 - (gutter / 2);

                        _controlGroup.SetBounds(indention, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                        // Bottom-aligns the seconds label with the numeric box, which sits under
                        // the checkbox inside the group.
                        y = _controlGroup.Bottom - _labelSeconds.Height;

                        _labelSeconds.SetBounds(_controlGroup.Right + gutter, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                        // The taller of the two sets the height; the width is always the control's
                        // full Width.
                        y = Math.Max(_controlGroup.Bottom, _labelSeconds.Bottom);
                        _cachedLayoutSize = new Size(Width, y);
                    }
                }

                return _cachedLayoutSize;
            }

            /// <summary>
            /// Ignores the proposed size, like GridEditor.
            /// </summary>
            Size ILayoutElement.GetDesiredSize(Size proposedSize)
            {
                return DoLayout();
            }

            /// <summary>
            /// Works on the raw Text of the box, so what the user typed is judged by the pattern,
            /// the parse and the range before it is accepted.
            /// </summary>
            private void NumericSecondsValidating(object sender, CancelEventArgs e)
            {
                if (!_isInitialized)
                    return;

                bool newValue = MatchValidValue.IsMatch(_numericSeconds.Text);
                if (newValue)
                {
                    // The pattern admits digit runs longer than int can hold, such as
                    // "99999999999"; TryParse reports those as out of range, as in
                    // NumericUpDownEditor.
                    int intValue;
                    newValue = int.TryParse(_numericSeconds.Text, out intValue) && intValue >= _numericSeconds.Minimum && intValue <= _numericSeconds.Maximum;
                }
                // Cancelling keeps focus in the box until the text is valid; the message reads the
                // range from Minimum and Maximum so it always matches the check.
                e.Cancel = !newValue;

                if (_userMessageProvider != null)
                {
                    if (newValue)
                    {
                        // A None message with empty text replaces any error this editor showed
                        // earlier.
                        _userMessageProvider.SetMessage(new UserMessage(MessageKind.None, "", this));
                    }
                    else
                    {
                        _userMessageProvider.SetMessage(new UserMessage(MessageKind.Error, string.Format(CommonSmartPanel.NumericUpDownOutOfRangeMessageFormat, _numericSeconds.Minimum, _numericSeconds.Maximum), this));
                    }
                }
            }
        }

        #endregion AutoRefresh

        #region NumericUpDownEditor
        /// <summary>
        /// Labelled numeric box bound to one report property, named by name, through
        /// ComponentProperty; min and max set its range, here resource limits for PreviewPages and
        /// the full int range for StartPageNumber, which therefore never clamps.
        /// </summary>
        private sealed class NumericUpDownEditor : ReportPageBase, ILayoutElement
        {
            private LabelEx _label;
            private NumericUpDownEx _upDown;
            private AssociatedControlGroup _controlGroup;
            private readonly bool _isInitialized;
            private IUserMessageProvider _userMessageProvider;
            /// <summary>
            /// Created once from the report and the property name, and used both to load the value
            /// and to store it.
            /// </summary>
            private ComponentProperty _componentProperty;
            private Size _cachedLayoutSize = Size.Empty;

            public NumericUpDownEditor(ReportDesigner designer, string labelText, string name, int min, int max) : base(designer, false)
            {
                InitializeComponent(labelText, name, min, max);
                SetInitialValues();
                _isInitialized = true;
            }

            /// <summary>
            /// The label and box share one AssociatedControlGroup that DoLayout sizes; the box has
            /// no change handler, so edits reach the report only through OnValueValidating.
            /// </summary>
            private void InitializeComponent(string labelText, string name, int min, int max)
            {
                _label = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx(ServiceProvider);
                _upDown = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.NumericUpDownEx(ServiceProvider);
                _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
                _componentProperty = ComponentProperty.Create(Report, name);

                using (SuspendLayoutTransaction.Create(this))
                {
                    _label.Text = labelText;
                    _label.TextAlign = ContentAlignment.MiddleLeft;
                    _upDown.Increment = 1;
                    _upDown.Maximum = max;
                    _upDown.Minimum = min;
                    _upDown.Validating += OnValueValidating;
                    _controlGroup = new AssociatedControlGroup(_label, _upDown, ServiceProvider);
                    Controls.Add(_controlGroup);
                }
            }

            private void SetInitialValues()
            {
                // The stored property is cast straight to int, so it must hold a boxed int; a
                // value outside the editor's range is shown clamped and is not written back.
                _upDown.Value = GetSafeValue((int)_componentProperty.GetValue());
            }

            /// <summary>
            /// Clamps into the box's range; with the PreviewPages limits, a stored value above the
            /// maximum shows as the maximum, and one below the minimum as the minimum.
            /// </summary>
            private int GetSafeValue(int value)
            {
                int safeValue = value;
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

            private Size DoLayout()
            {
                int indention;
                if (!_isInitialized)
                    return _cachedLayoutSize;

                if (_cachedLayoutSize.IsEmpty)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        // The group takes half the width less 6 pixels, leaving the right half
                        // empty; a width of 300 gives 144.
                        indention = ClientSize.Width / 2 - 6;
                        _controlGroup.SetBounds(0, 0, indention, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        _cachedLayoutSize = new Size(Width, _controlGroup.Bottom);
                    }
                }
                return _cachedLayoutSize;
            }

            Size ILayoutElement.GetDesiredSize(Size proposedSize)
            {
                return DoLayout();
            }

            private void OnValueValidating(object sender, CancelEventArgs e)
            {
                if (!_isInitialized)
                    return;

                // The range message is formatted up front from the current Minimum and Maximum,
                // even when the input turns out valid.
                string message = string.Format(CommonSmartPanel.NumericUpDownOutOfRangeMessageFormat, _upDown.Minimum, _upDown.Maximum);

                bool valueisValid = MatchValidValue.IsMatch(_upDown.Text);

                if (valueisValid)
                {
                    int intValue = 0;
                    // TryParse guards against digit runs that overflow int even though the pattern
                    // matched, so "99999999999" is reported as out of range instead of throwing.
                    if (valueisValid = int.TryParse(_upDown.Text, out intValue))
                    {
                        valueisValid = intValue >= _upDown.Minimum && intValue <= _upDown.Maximum;
                    }
                }

                // As in AutoRefreshEditor, cancelling keeps focus in the box until the text is
                // valid.
                e.Cancel = !valueisValid;
                if (_userMessageProvider != null)
                {
                    if (valueisValid)
                    {
                        _userMessageProvider.SetMessage(new UserMessage(MessageKind.None, "", this));
                        // The report property is written only here, on successful validation, and
                        // only when a message provider exists; without the provider a valid entry
                        // is never stored.
                        _componentProperty.SetValue(GetSafeValue(_upDown.Value));
                    }
                    else
                    {
                        _userMessageProvider.SetMessage(new UserMessage(MessageKind.Error, message, this));
                    }
                }
            }
        }
        #endregion NumericUpDownEditor
        #region RulerUnitsEditor

        /// <summary>
        /// Drop-down with an inches entry and a centimetres entry mapped to MeasurementUnits; the
        /// choice is written as the RulerUnits shadow property, and the editor is laid out in half
        /// the width without caching.
        /// </summary>
        private sealed class RulerUnitsEditor : ReportPageBase, ILayoutElement
        {
            private LabelEx _labelRulerUnits;
            private ComboBoxEx _comboRulerUnits;
            private AssociatedControlGroup _controlGroup;
            private readonly bool _isInitialized;

            private ComponentProperty _componentProperty;

            public RulerUnitsEditor(ReportDesigner designer)
                : base(designer, true)
            {
                InitializeComponent();
                SetInitialValues();
                _isInitialized = true;
            }

            private void InitializeComponent()
            {
                _labelRulerUnits = new LabelEx(ServiceProvider);

                _comboRulerUnits = new ComboBoxEx(ServiceProvider);

                _componentProperty = ComponentProperty.Create(Report, "RulerUnits");

                using (SuspendLayoutTransaction.Create(this))
                {
                    _labelRulerUnits.Text = GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.RulerUnits;
                    _labelRulerUnits.TextAlign = ContentAlignment.MiddleLeft;

                    _comboRulerUnits.Items.Add(GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.InchesUnit);
                    _comboRulerUnits.Items.Add(GrapeCity.ActiveReports.Design.Resources.ReportSmartPanel.CentimetersUnit);
                    _comboRulerUnits.DropDownStyle = ComboBoxStyle.DropDownList;
                    _comboRulerUnits.SelectedIndexChanged += OnUIControlChangedCallback;
                    _controlGroup = new AssociatedControlGroup(_labelRulerUnits, _comboRulerUnits, ServiceProvider);

                    Controls.Add(_controlGroup);

                    ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
                }
            }

            private void OnUIControlChangedCallback(object sender, EventArgs e)
            {
                if (!_isInitialized)
                    return;

                // Index 0 is inches and anything else centimetres, matching the order the items
                // are added in InitializeComponent.
                SetShadowProperty("RulerUnits", (MeasurementUnits)(_comboRulerUnits.SelectedIndex == 0 ? MeasurementUnits.Inches : MeasurementUnits.Metric));
            }

            private void SetInitialValues()
            {
                // The stored value must unbox to MeasurementUnits or its underlying type, or the
                // cast throws.
                MeasurementUnits Arg = (MeasurementUnits)_componentProperty.GetValue();
                // Every unit other than Metric selects inches, so the combo always has a selection
                // after construction.
                _comboRulerUnits.SelectedIndex = (Arg == MeasurementUnits.Metric ? 1 : 0);
            }

            protected override void OnLayout(LayoutEventArgs e)
            {
                // The base layout is skipped and nothing is cached, so every layout pass and size
                // query recomputes the bounds.
                DoLayout();
            }

            private Size DoLayout()
            {
                // Before initialization the current size is returned so the parent stack does not
                // measure a half-built editor.
                if (!_isInitialized)
                    return this.Size;

                using (new SuspendLayoutTransaction(this, true))
                {
                    Size clientSize = ClientSize;

                    // Half the client width less 6 pixels, the same split as NumericUpDownEditor;
                    // a width of 300 gives 144.
                    int width = clientSize.Width / 2 - 6;
                    // The group is measured at that width and given exactly its desired height,
                    // which is why BoundsSpecified.All is used to set all four bounds.
                    int height = _controlGroup.GetDesiredSize(new Size(width, 0)).Height;

                    _controlGroup.SetBounds(0, 0, width, height, BoundsSpecified.All);

                    // Reports the full control width and the group's bottom as the desired size.
                    return new Size(Width, _controlGroup.Bottom);
                }
            }

            Size ILayoutElement.GetDesiredSize(Size proposedSize)
            {
                return DoLayout();
            }
        }
        #endregion RulerUnitsEditor
    }
}
