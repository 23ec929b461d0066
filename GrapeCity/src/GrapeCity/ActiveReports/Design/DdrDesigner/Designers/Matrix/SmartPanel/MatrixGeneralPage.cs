/*
 * Builds the matrix smart panel's general page: an editor for name, tooltip and data set, a
 * new-section value editor, a page-breaks editor (only for reports that are neither fixed-page nor
 * dashboard), a radio pair for the direction columns expand in, and a numeric box for groups
 * before row headers. Construction creates and wires the controls, then loads values from the
 * matrix while _isInitialized is false, so the events raised by that load are not written back.
 * After construction, edits go to the matrix through the designer's shadow properties. One layout
 * pass stacks the controls vertically and also reports the height they need.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    /// <summary>
    /// GetDesiredSize runs the full layout pass and returns its resulting size.
    /// </summary>
    internal sealed class MatrixGeneralPage : MatrixPageBase, ILayoutElement
    {
        private ReportItemNameTooltipDataSetNameEditor _generalInfoEditor;
        private TypedValueEditor _typedValueNewSection;
        private PageBreaksEditor _pageBreaksEditor;
        private RadioButtonEx _radioLeftToRight;
        private RadioButtonEx _radioRightToLeft;
        private LabelEx _labelColumnsExpand;
        private LabelEx _labelGroupsBeforeRow;
        private NumericUpDownEx _numericGroupsBeforeRow;
        /// <summary>
        /// Stays false until InitializeComponent finishes; the change handlers, the validator and
        /// DoLayout all return early while it is false.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// May be null if the service provider has no IUserMessageProvider; validation then still
        /// cancels bad input but shows no message.
        /// </summary>
        private IUserMessageProvider _userMessageProvider;

        public MatrixGeneralPage(MatrixDesigner designer) : base(designer, false, "General_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Children are added inside a SuspendLayoutTransaction, and initial values are set before
        /// _isInitialized becomes true.
        /// </summary>
        private void InitializeComponent()
        {
            _isInitialized = false;

            _generalInfoEditor = new ReportItemNameTooltipDataSetNameEditor(ServiceProvider, Matrix);
            _typedValueNewSection = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.NewSection, Matrix, "NewSection");
            if (!ReportDesignHelpers.IsFplReport(Matrix) && !ReportDesignHelpers.IsDashboardReport(Matrix))
                _pageBreaksEditor = new PageBreaksEditor(ServiceProvider, Matrix,
                    MatrixSmartPanel.InsertPageBreakBeforeMatrix, MatrixSmartPanel.InsertPageBreakAfterMatrix,
                    MatrixSmartPanel.FitMatrixOnSinglePage, false);

            _labelColumnsExpand = new LabelEx(ServiceProvider);
            _radioLeftToRight = new RadioButtonEx(ServiceProvider);
            _radioRightToLeft = new RadioButtonEx(ServiceProvider);
            _labelGroupsBeforeRow = new LabelEx(ServiceProvider);
            _numericGroupsBeforeRow = new NumericUpDownEx(ServiceProvider);

            _userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();                

                _labelColumnsExpand.AutoSize = true;
                _labelColumnsExpand.Text = MatrixSmartPanel.MatrixColumnsExpand;
                _labelColumnsExpand.TabStop = false;

                _radioLeftToRight.Text = MatrixSmartPanel.LeftToRight;
                _radioLeftToRight.TabIndex = 0;
                _radioLeftToRight.CheckedChanged += OnUIElementChanged;
                _radioLeftToRight.Indentions = 1;

                _radioRightToLeft.Text = MatrixSmartPanel.RightToLeft;
                _radioRightToLeft.TabIndex = 0;
                _radioRightToLeft.CheckedChanged += OnUIElementChanged;

                _labelGroupsBeforeRow.Text = MatrixSmartPanel.GroupsBeforeRowHeaders;
                _labelGroupsBeforeRow.TabStop = false;

                _numericGroupsBeforeRow.Minimum = 0;
                _numericGroupsBeforeRow.Maximum = int.MaxValue;
                _numericGroupsBeforeRow.TabIndex = 0;
                _numericGroupsBeforeRow.TextChanged += OnUIElementChanged;
                _numericGroupsBeforeRow.Indentions = 1;
                _numericGroupsBeforeRow.Validating += NumericGroupsBeforeRowValidating;

                Controls.Add(_generalInfoEditor);
                Controls.Add(_typedValueNewSection);
                Controls.Add(_pageBreaksEditor);
                Controls.Add(_labelColumnsExpand);
                Controls.Add(_radioLeftToRight);
                Controls.Add(_radioRightToLeft);
                Controls.Add(_labelGroupsBeforeRow);
                Controls.Add(_numericGroupsBeforeRow);
            }

            SetInitalValues();

            _isInitialized = true;
        }

        /// <summary>
        /// Writes go through MatrixDesigner.ShadowProperties rather than assigning properties on
        /// Matrix directly.
        /// </summary>
        private void OnUIElementChanged(object sender, EventArgs e)
        {
            if(!_isInitialized)
                return;

            if (sender == _numericGroupsBeforeRow)
            {
                // A cleared box writes nothing, so the stored value keeps its last number.
                if (_numericGroupsBeforeRow.Text.Length == 0)
                    return;

                MatrixDesigner.ShadowProperties["GroupsBeforeRowHeaders"].SetValue(Matrix, _numericGroupsBeforeRow.Value);
            }
            else if (sender == _radioRightToLeft || sender == _radioLeftToRight)
            {
                // Moving the selection fires CheckedChanged on both radios; testing Checked makes
                // each event write the currently selected direction, and nothing is written if
                // neither is checked.
                if (_radioRightToLeft.Checked)
                    MatrixDesigner.ShadowProperties["LayoutDirection"].SetValue(Matrix, LayoutDirection.Rtl);
                else if (_radioLeftToRight.Checked)
                    MatrixDesigner.ShadowProperties["LayoutDirection"].SetValue(Matrix, LayoutDirection.Ltr);
            }
        }

        private void SetInitalValues()
        {
            // A direction other than Ltr or Rtl leaves both radios unchecked.
            _radioLeftToRight.Checked = Matrix.LayoutDirection == LayoutDirection.Ltr;
            _radioRightToLeft.Checked = Matrix.LayoutDirection == LayoutDirection.Rtl;
            _numericGroupsBeforeRow.Value = Matrix.GroupsBeforeRowHeaders;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            DoLayout();
        }

        /// <summary>
        /// Each control's y is the previous control's Bottom plus the gap LayoutUtils gives for
        /// that pair. Its x is its own indention, and its width fills the rest of the client width.
        /// </summary>
        private Size DoLayout()
        {
            // Child fields can still be null here, so the current size is returned without
            // touching them.
            if (!_isInitialized)
                return new Size(Width, Height);

            using (new SuspendLayoutTransaction(this, true))
            {

                BoundsSpecified bounds = BoundsSpecified.All;
                int gap = LayoutUtils.GetGap(ControlRendering, null, _generalInfoEditor);
                int y = gap;
                int indention = LayoutUtils.GetIndention(ControlRendering, _generalInfoEditor);
                int width = ClientSize.Width - indention;
                _generalInfoEditor.SetBounds(indention, y, width, _generalInfoEditor.GetDesiredSize(ClientSize).Height, bounds);

                gap = LayoutUtils.GetGap(ControlRendering, _generalInfoEditor, _typedValueNewSection);
                y = _generalInfoEditor.Bottom + gap;
                // Only X, Y and Width are set, so the editor keeps its own height.
                _typedValueNewSection.SetBounds(indention, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                // The gap below the new-section editor is measured to the page-breaks editor when
                // it exists, otherwise to the columns label.
                Control lastHeadingLabel = (Control)_pageBreaksEditor ?? _labelColumnsExpand;
                gap = LayoutUtils.GetGap(ControlRendering, _typedValueNewSection, lastHeadingLabel);
                y = _typedValueNewSection.Bottom + gap;

                if (_pageBreaksEditor != null)
                {
                    indention = LayoutUtils.GetIndention(ControlRendering, _pageBreaksEditor);
                    width = ClientSize.Width - indention;
                    _pageBreaksEditor.SetBounds(indention, y, width, _pageBreaksEditor.GetDesiredSize(ClientSize).Height, bounds);

                    gap = LayoutUtils.GetGap(ControlRendering, _pageBreaksEditor, _labelColumnsExpand);
                    y = _pageBreaksEditor.Bottom + gap;
                }

                // From here on, every control keeps the height it chooses itself.
                bounds = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;
                indention = LayoutUtils.GetIndention(ControlRendering, _labelColumnsExpand);
                width = ClientSize.Width - indention;
                _labelColumnsExpand.SetBounds(indention, y, width, 0, bounds);

                gap = LayoutUtils.GetGap(ControlRendering, _labelColumnsExpand, _radioLeftToRight);
                y = _labelColumnsExpand.Bottom + gap;
                indention = LayoutUtils.GetIndention(ControlRendering, _radioLeftToRight);
                int gutter = LayoutUtils.GetGutter(ControlRendering, _radioLeftToRight, _radioRightToLeft);
                // For example, with client width 300, indention 10 and gutter 8, each radio is
                // 290/2 - 4 = 141 wide. The second starts at 10 + 141 + 8 = 159 and ends at 300.
                int radioWidth = (ClientSize.Width - indention) / 2 - gutter / 2;
                _radioLeftToRight.SetBounds(indention, y, radioWidth, 0, bounds);
                _radioRightToLeft.SetBounds(_radioLeftToRight.Right + gutter, y, radioWidth, 0, bounds);

                gap = LayoutUtils.GetGap(ControlRendering, _radioRightToLeft, _labelGroupsBeforeRow);
                y = _radioRightToLeft.Bottom + gap;
                indention = LayoutUtils.GetIndention(ControlRendering, _labelGroupsBeforeRow);
                width = ClientSize.Width - indention;
                _labelGroupsBeforeRow.SetBounds(indention, y, width, 0, bounds);

                gap = LayoutUtils.GetGap(ControlRendering, _labelGroupsBeforeRow, _numericGroupsBeforeRow);
                y = _labelGroupsBeforeRow.Bottom + gap;
                indention = LayoutUtils.GetIndention(ControlRendering, _numericGroupsBeforeRow);
                // The numeric box has a fixed width of 100.
                _numericGroupsBeforeRow.SetBounds(indention, y, 100, 0, bounds);
                // No gap is added after the last control, so the reported height ends at its
                // bottom.
                y = _numericGroupsBeforeRow.Bottom;

                return new Size(ClientSize.Width, y);
            }
        }

        /// <summary>
        /// proposedSize is ignored; the layout uses the current ClientSize.
        /// </summary>
        public Size GetDesiredSize(Size proposedSize)
        {
            return DoLayout();
        }

        /// <summary>
        /// Children reflow after every bounds change, so a new width immediately updates their
        /// widths.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, height, specified);
            DoLayout();
        }

        public override Guid UserContext => SmartPanelContexts.MatrixSPGeneralContext;

        /// <summary>
        /// Only unsigned digit strings match; signs, spaces and decimal points are rejected.
        /// </summary>
        private static readonly Regex MatchValidValue = new Regex("^[0-9]+$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private void NumericGroupsBeforeRowValidating(object sender, CancelEventArgs e)
        {
            if (!_isInitialized)
                return;

            bool isValid = MatchValidValue.IsMatch(_numericGroupsBeforeRow.Text);
            if (isValid)
            {
                // A digit string too long for int fails TryParse, so "99999999999" is invalid
                // rather than clamped.
                isValid = int.TryParse(_numericGroupsBeforeRow.Text, out var val) &&
                          val >= _numericGroupsBeforeRow.Minimum &&
                          val <= _numericGroupsBeforeRow.Maximum;
            }

            // Cancelling keeps focus in the box until the text is valid.
            e.Cancel = !isValid;

            if (_userMessageProvider == null)
                return;

            if (isValid)
            {
                // A None message with empty text clears an earlier error.
                _userMessageProvider.SetMessage(new UserMessage(MessageKind.None, string.Empty, this));
                return;
            }

            // The error is attached to the numeric box, and its text shows the allowed Minimum and
            // Maximum.
            _userMessageProvider.SetMessage(new UserMessage(MessageKind.Error, 
                string.Format(CommonSmartPanel.NumericUpDownOutOfRangeMessageFormat, _numericGroupsBeforeRow.Minimum, _numericGroupsBeforeRow.Maximum), _numericGroupsBeforeRow));
        }

    }
}
