/*
 * Edits a matrix's general settings in a smart panel: name, tooltip and dataset, the new-section
 * value, page breaks, column expansion direction and the number of groups before row headers. The
 * constructor builds the controls, loads current matrix values and only then sets _isInitialized,
 * so change and validation handlers ignore events raised during setup. Edits from the user are
 * written through the designer's shadow properties. One layout pass stacks the controls top to
 * bottom using LayoutUtils gaps and indentions, and its result also serves as the desired size.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.PageReportModel;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;

	internal sealed partial class MatrixGeneralPage : MatrixPageBase, ILayoutElement
	{
		public MatrixGeneralPage(MatrixDesigner matrixDesigner)
			: base(matrixDesigner, false, "General_Panel")
		{
			this.InitializeComponent();
		}

		static MatrixGeneralPage()
		{
			// Accepts one or more ASCII digits only, so a sign, spaces, a decimal point or empty
			// text all fail before any parsing is tried.
			MatchValidValue = new Regex("^[0-9]+$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		/// <summary>
		/// The page-breaks editor is created only for reports that are neither FPL nor dashboard
		/// reports; otherwise the field stays null and the layout checks for that.
		/// </summary>
		private void InitializeComponent()
		{
			this._isInitialized = false;

			this._generalInfoEditor = new ReportItemNameTooltipDataSetNameEditor(this.ServiceProvider, this.Matrix);

			this._typedValueNewSection = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.NewSection, this.Matrix, "NewSection");

			if (!DesignerHelper.IsFplReport(this.Matrix) && !DesignerHelper.IsDashboardReport(this.Matrix))
			{
				this._pageBreaksEditor = new PageBreaksEditor(
					this.ServiceProvider,
					this.Matrix,
					MatrixSmartPanel.InsertPageBreakBeforeMatrix,
					MatrixSmartPanel.InsertPageBreakAfterMatrix,
					MatrixSmartPanel.FitMatrixOnSinglePage,
					false);
			}

			this._labelColumnsExpand = new LabelEx(this.ServiceProvider, null);
			this._radioLeftToRight = new RadioButtonEx(this.ServiceProvider);
			this._radioRightToLeft = new RadioButtonEx(this.ServiceProvider);
			this._labelGroupsBeforeRow = new LabelEx(this.ServiceProvider, null);
			this._numericGroupsBeforeRow = new NumericUpDownEx(this.ServiceProvider, null);
			this._userMessageProvider = this.ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();

				this._labelColumnsExpand.AutoSize = true;
				this._labelColumnsExpand.Text = MatrixSmartPanel.MatrixColumnsExpand;
				this._labelColumnsExpand.TabStop = false;

				this._radioLeftToRight.Text = MatrixSmartPanel.LeftToRight;
				this._radioLeftToRight.TabIndex = 0;
				this._radioLeftToRight.CheckedChanged += this.OnUIElementChanged;
				this._radioLeftToRight.Indentions = 1;

				this._radioRightToLeft.Text = MatrixSmartPanel.RightToLeft;
				this._radioRightToLeft.TabIndex = 0;
				this._radioRightToLeft.CheckedChanged += this.OnUIElementChanged;

				this._labelGroupsBeforeRow.Text = MatrixSmartPanel.GroupsBeforeRowHeaders;
				this._labelGroupsBeforeRow.TabStop = false;

				this._numericGroupsBeforeRow.Minimum = 0;
				this._numericGroupsBeforeRow.Maximum = int.MaxValue;
				this._numericGroupsBeforeRow.TabIndex = 0;
				this._numericGroupsBeforeRow.TextChanged += this.OnUIElementChanged;
				this._numericGroupsBeforeRow.Indentions = 1;
				this._numericGroupsBeforeRow.Validating += this.NumericGroupsBeforeRowValidating;

				this.Controls.Add(this._generalInfoEditor);
				this.Controls.Add(this._typedValueNewSection);
				this.Controls.Add(this._pageBreaksEditor);
				this.Controls.Add(this._labelColumnsExpand);
				this.Controls.Add(this._radioLeftToRight);
				this.Controls.Add(this._radioRightToLeft);
				this.Controls.Add(this._labelGroupsBeforeRow);
				this.Controls.Add(this._numericGroupsBeforeRow);
			}

			this.SetInitalValues();
			this._isInitialized = true;
		}

		/// <summary>
		/// Shared handler for both radio buttons' CheckedChanged and the numeric field's
		/// TextChanged.
		/// </summary>
		private void OnUIElementChanged(object sender, EventArgs e)
		{
			if (!this._isInitialized)
			{
				return;
			}

			if (sender == this._numericGroupsBeforeRow)
			{
				// Text that is empty while the user is typing writes nothing, so the matrix keeps
				// its last value.
				if (this._numericGroupsBeforeRow.Text.Length == 0)
				{
					return;
				}
				this.MatrixDesigner.ShadowProperties[nameof(Matrix.GroupsBeforeRowHeaders)].SetValue(this.Matrix, this._numericGroupsBeforeRow.Value);
			}
			else if (sender == this._radioRightToLeft || sender == this._radioLeftToRight)
			{
				// Decides from the buttons' current Checked state, not from the sender, so each
				// event writes the direction of whichever button is checked; if neither is
				// checked, nothing is written.
				if (this._radioRightToLeft.Checked)
				{
					this.MatrixDesigner.ShadowProperties[nameof(Matrix.LayoutDirection)].SetValue(this.Matrix, LayoutDirection.RightToLeft);
				}
				else if (this._radioLeftToRight.Checked)
				{
					this.MatrixDesigner.ShadowProperties[nameof(Matrix.LayoutDirection)].SetValue(
						this.Matrix,
						this._radioLeftToRight.Checked
							? LayoutDirection.LeftToRight
							: LayoutDirection.RightToLeft);
				}
			}
		}

		/// <summary>
		/// Runs while _isInitialized is still false, so these assignments do not write back to the
		/// matrix; a direction other than the two handled leaves both buttons unchecked.
		/// </summary>
		private void SetInitalValues()
		{
			this._radioLeftToRight.Checked = this.Matrix.LayoutDirection == LayoutDirection.LeftToRight;
			this._radioRightToLeft.Checked = this.Matrix.LayoutDirection == LayoutDirection.RightToLeft;
			this._numericGroupsBeforeRow.Value = this.Matrix.GroupsBeforeRowHeaders;
		}

		protected override void OnLayout(LayoutEventArgs a)
		{
			base.OnLayout(a);
			this.DoLayout();
		}

		/// <summary>
		/// Before initialization it returns the current size without moving controls, because
		/// OnLayout and SetBoundsCore can run while the controls are still being created.
		/// </summary>
		private Size DoLayout()
		{
			if (!this._isInitialized)
			{
				return new Size(this.Width, this.Height);
			}

			using (new SuspendLayoutTransaction(this, true))
			{
				// Размещение полей Name, Tip, DataSet
				var specified = BoundsSpecified.All;
				// The gap from null to the first editor serves as the top margin.
				var gap = LayoutUtils.GetGap(this.ControlRendering, null, this._generalInfoEditor);
				var top = gap;
				var indention = LayoutUtils.GetIndention(this.ControlRendering, this._generalInfoEditor);
				var width = this.ClientSize.Width - indention;
				this._generalInfoEditor.SetBounds(indention, top, width, this._generalInfoEditor.GetDesiredSize(this.ClientSize).Height, specified);

				// Размещение секции (Page/Column)
				gap = LayoutUtils.GetGap(this.ControlRendering, this._generalInfoEditor, this._typedValueNewSection);
				top = this._generalInfoEditor.Bottom + gap;
				// Height is omitted from the specified bounds, so the control keeps its own
				// height.
				this._typedValueNewSection.SetBounds(indention, top, width, 0, BoundsSpecified.Width | BoundsSpecified.X | BoundsSpecified.Y);

				// Размещение вкладки PageBreaks
				gap = LayoutUtils.GetGap(this.ControlRendering, this._typedValueNewSection, this._pageBreaksEditor ?? (Control)this._labelColumnsExpand);
				top = this._typedValueNewSection.Bottom + gap;
				if (this._pageBreaksEditor != null)
				{
					indention = LayoutUtils.GetIndention(this.ControlRendering, this._pageBreaksEditor);
					width = this.ClientSize.Width - indention;
					this._pageBreaksEditor.SetBounds(indention, top, width, this._pageBreaksEditor.GetDesiredSize(this.ClientSize).Height, specified);
					gap = LayoutUtils.GetGap(this.ControlRendering, this._pageBreaksEditor, this._labelColumnsExpand);
					top = this._pageBreaksEditor.Bottom + gap;
				}

				// Размещение метки "Matrix Columns Expand"
				specified = BoundsSpecified.Width | BoundsSpecified.X | BoundsSpecified.Y;
				indention = LayoutUtils.GetIndention(this.ControlRendering, this._labelColumnsExpand);
				width = this.ClientSize.Width - indention;
				this._labelColumnsExpand.SetBounds(indention, top, width, 0, specified);

				// Размещение радиокнопок
				gap = LayoutUtils.GetGap(this.ControlRendering, this._labelColumnsExpand, this._radioLeftToRight);
				top = this._labelColumnsExpand.Bottom + gap;
				indention = LayoutUtils.GetIndention(this.ControlRendering, this._radioLeftToRight);
				var gutter = LayoutUtils.GetGutter(this.ControlRendering, this._radioLeftToRight, this._radioRightToLeft);
				var radioWidth = this.ClientSize.Width;
				// Splits the row into two equal halves around the gutter; e.g. width 300,
				// indention 10, gutter 6 gives (290)/2 - 3 = 142, so the second button starts at
				// 158 and ends at 300.
				radioWidth = (radioWidth - indention) / 2 - (gutter / 2);
				this._radioLeftToRight.SetBounds(indention, top, radioWidth, 0, specified);
				this._radioRightToLeft.SetBounds(this._radioLeftToRight.Right + gutter, top, radioWidth, 0, specified);

				// Размещение метки "Groups Before Row Headers"
				gap = LayoutUtils.GetGap(this.ControlRendering, this._radioRightToLeft, this._labelGroupsBeforeRow);
				top = this._radioRightToLeft.Bottom + gap;
				indention = LayoutUtils.GetIndention(this.ControlRendering, this._labelGroupsBeforeRow);
				width = this.ClientSize.Width - indention;
				this._labelGroupsBeforeRow.SetBounds(indention, top, width, 0, specified);

				// Размещение поля ввода "Groups Before Row Headers"
				gap = LayoutUtils.GetGap(this.ControlRendering, this._labelGroupsBeforeRow, this._numericGroupsBeforeRow);
				top = this._labelGroupsBeforeRow.Bottom + gap;
				indention = LayoutUtils.GetIndention(this.ControlRendering, this._numericGroupsBeforeRow);
				this._numericGroupsBeforeRow.SetBounds(indention, top, 100, 0, specified);
				top = this._numericGroupsBeforeRow.Bottom;

				// The returned height is the numeric field's bottom edge, with no trailing gap
				// added.
				return new Size(this.ClientSize.Width, top);
			}
		}

		/// <summary>
		/// The proposed size is ignored; layout runs at the current client width.
		/// </summary>
		public Size GetDesiredSize(Size a)
		{
			return this.DoLayout();
		}

		/// <summary>
		/// Every bounds change triggers a full re-layout, so children follow the new width.
		/// </summary>
		protected override void SetBoundsCore(int a, int b, int c, int d, BoundsSpecified e)
		{
			base.SetBoundsCore(a, b, c, d, e);
			this.DoLayout();
		}

		public override Guid UserContext => SmartPanelContexts.MatrixSPGeneralContext;

		private void NumericGroupsBeforeRowValidating(object sender, CancelEventArgs a)
		{
			if (!this._isInitialized)
			{
				return;
			}

			// For example, "12" passes; "-1" fails the regex; "99999999999" passes the regex but
			// fails TryParse on overflow.
			var isValidValue = MatchValidValue.IsMatch(this._numericGroupsBeforeRow.Text);
			if (isValidValue)
			{
				isValidValue = int.TryParse(this._numericGroupsBeforeRow.Text, out var intValue)
							   && intValue >= this._numericGroupsBeforeRow.Minimum
							   && intValue <= this._numericGroupsBeforeRow.Maximum;
			}

			// Cancelling keeps focus in the numeric field until the text is valid.
			a.Cancel = !isValidValue;
			if (this._userMessageProvider == null)
			{
				return;
			}

			if (isValidValue)
			{
				// A valid value clears the message by posting an empty None message, with the page
				// itself as its source.
				this._userMessageProvider.SetMessage(new UserMessage(MessageKind.None, string.Empty, this));
			}
			else
			{
				this._userMessageProvider.SetMessage(new UserMessage(
					MessageKind.Error,
					string.Format(CommonSmartPanel.NumericUpDownOutOfRangeMessageFormat, this._numericGroupsBeforeRow.Minimum, this._numericGroupsBeforeRow.Maximum),
					this._numericGroupsBeforeRow));
			}
		}
	}
}
