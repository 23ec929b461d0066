/*
 * Builds the Columns panel for a report: a number-of-columns spinner beside a spacing editor bound
 * to "ColumnSpacing". The constructor lays out the controls and then loads the current "Columns"
 * value, clamped to 1–100. Later edits are clamped the same way and written back as the "Columns"
 * shadow property. Validation rejects typed text that is not a whole number in that range.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using ReportResources = GrapeCity.ActiveReports.Design.Resources.SmartPanels.Report;
using Control = System.Windows.Forms.Control;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class ColumnsEditor : ReportPageBase
	{
		private LabelEx _labelNumberOfColumns;
		private NumericUpDownEx _numericNumberOfColumns;
		private AssociatedControlGroup _numberOfColumnsControlGroup;

		private TypedValueEditor _typedValueSpacing;

		/// <summary>
		/// Accepts only ASCII digits, so text such as "-1", " 5" or "2.0" fails before any parsing.
		/// </summary>
		private static readonly Regex MatchValidValue = new Regex(
			"^[0-9]+$",
			RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);

		/// <summary>
		/// Used to suppress events, such as TextChanged from firing while the control states are being initialized.
		/// </summary>
		private bool _isInitialized;

		private IUserMessageProvider _userMessageProvider;

		private Control _layout;

		public ColumnsEditor(ReportDesigner reportDesigner)
			: base(reportDesigner, false)
		{
			InitializeComponent();
			SetInitialValues();
		}

		/// <summary>
		/// While this runs, _isInitialized is false, so the TextChanged raised by setting Value to
		/// 1 is ignored and nothing is written to the report.
		/// </summary>
		private void InitializeComponent()
		{
			_isInitialized = false;

			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

			_labelNumberOfColumns = new LabelEx(ServiceProvider, null) { Text = ReportResources.NumberOfColumns };
			_numericNumberOfColumns = new NumericUpDownEx(ServiceProvider, null);
			_numericNumberOfColumns.TextChanged += OnUIControlChangedCallback;
			_numericNumberOfColumns.Value = 1;
			_numericNumberOfColumns.Maximum = 100;
			_numericNumberOfColumns.Minimum = 1;
			_numericNumberOfColumns.Increment = 1;
			_numericNumberOfColumns.Validating += NumberOfColumnsValidating;

			_numberOfColumnsControlGroup = new AssociatedControlGroup(_labelNumberOfColumns, _numericNumberOfColumns, ServiceProvider);

			_typedValueSpacing = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ReportResources.Spacing, Report, "ColumnSpacing");

			_layout = Category(ReportResources.Columns, new Control[]
				{
					Grid(new Control[,]
					{
						{ _numberOfColumnsControlGroup, _typedValueSpacing },
					}, true)
				});

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Add(_layout);
			}

			_isInitialized = true;
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			return _layout.GetPreferredSize(proposedSize);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_numericNumberOfColumns != null)
				{
					_numericNumberOfColumns.TextChanged -= OnUIControlChangedCallback;
					_numericNumberOfColumns.Validating -= NumberOfColumnsValidating;
				}
			}

			base.Dispose(disposing);
		}

		private void OnUIControlChangedCallback(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;

			if (sender == _numericNumberOfColumns)
			{
				SetShadowProperty("Columns", GetSafeNumberOfColumns((int)_numericNumberOfColumns.Value));
			}
		}

		private void SetInitialValues()
		{
			// The unboxing cast requires a boxed int, and any other stored type throws
			// InvalidCastException. Because _isInitialized is already true here, the change
			// handler may write the clamped value back as the shadow property.
			object columns = Properties["Columns"];
			if (columns != null)
			{
				_numericNumberOfColumns.Value = GetSafeNumberOfColumns((int)columns);
			}
		}

		/// <summary>
		/// Clamps to the spinner's own bounds: 150 gives 100, 0 gives 1, and 7 stays 7.
		/// </summary>
		private int GetSafeNumberOfColumns(int columns)
		{
			if (columns > _numericNumberOfColumns.Maximum) 
				return (int)_numericNumberOfColumns.Maximum;

			if (columns < _numericNumberOfColumns.Minimum) 
				return (int)_numericNumberOfColumns.Minimum;

			return columns;
		}

		private void NumberOfColumnsValidating(object sender, CancelEventArgs e)
		{
			if (!_isInitialized)
				return;

			// The text must be digits only, must parse as an int, and must lie within the range.
			// "99999999999" passes the pattern but fails TryParse, and "150" parses but exceeds
			// Maximum. Setting Cancel keeps focus on the spinner.
			bool isValid = MatchValidValue.IsMatch(_numericNumberOfColumns.Text);
			if (isValid)
			{
				int value;
				isValid = int.TryParse(_numericNumberOfColumns.Text, out value)
					&& value >= _numericNumberOfColumns.Minimum && value <= _numericNumberOfColumns.Maximum;
			}

			e.Cancel = !isValid;

			// Without a message provider the Cancel result still applies, and only the user-facing
			// message is skipped.
			if (_userMessageProvider == null)
			{
				return;
			}

			if (isValid)
			{
				// A passing value replaces any earlier error with an empty message of kind None.
				_userMessageProvider.SetMessage(new UserMessage(MessageKind.None, String.Empty, this));
			}
			else
			{
				_userMessageProvider.SetMessage(new UserMessage(MessageKind.Error,
					string.Format(GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.NumericUpDownOutOfRangeMessageFormat, _numericNumberOfColumns.Minimum, _numericNumberOfColumns.Maximum),
					this));
			}
		}
	}
}
