/*
 * Builds a smart panel page that edits a report's column layout. It holds a spinner for the number
 * of columns and a typed editor for Body.ColumnSpacing, laid out in one grid row under a Columns
 * heading. After initialization, each text change in the spinner writes Body.Columns through
 * SetShadowProperty, clamped to 1–100. Its Validating handler rejects text that is not digits or
 * is out of range, and reports the outcome through the user message service when that service
 * exists. The constructor builds the controls first and then loads the current column count.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
	using ReportDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
	using ReportPageBase = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportPageBase;
	internal sealed class ColumnsEditor : ReportPageBase
	{
		private ControlGroupHeadingLabel _editorLabel;

		private LabelEx _labelNumberOfColumns;
		private NumericUpDownEx _numericNumberOfColumns;
		/// <summary>
		/// Accepts digits only, so signs, spaces and decimals such as "1.5" fail before any
		/// parsing.
		/// </summary>
		private static readonly Regex MatchValidValue = new Regex("^[0-9]+$", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
		private AssociatedControlGroup _numberOfColumnsControlGroup;
		private TypedValueEditor _typedValueSpacing;
		/// <summary>
		/// Stays false while InitializeComponent builds the controls, so setup assignments such as
		/// Value = 1 are ignored by the handlers.
		/// </summary>
		private bool _isInitialized;
		private IUserMessageProvider _userMessageProvider;
		private Control _layout;

		public ColumnsEditor(ReportDesigner serviceProvider)
			: base(serviceProvider, false)
		{
			InitializeComponent();

			SetInitialValues();
		}

		private void InitializeComponent()
		{
			_isInitialized = false;

			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

			_labelNumberOfColumns = new LabelEx(ServiceProvider)
			{
				Text = ReportSmartPanel.NumberOfColumns
			};

			_numericNumberOfColumns = new NumericUpDownEx(ServiceProvider);
			_numericNumberOfColumns.TextChanged += OnUIControlChangedCallback;
			_numericNumberOfColumns.Value = 1;
			_numericNumberOfColumns.Maximum = 100;
			_numericNumberOfColumns.Minimum = 1;
			_numericNumberOfColumns.Increment = 1;
			_numericNumberOfColumns.Validating += NumberOfColumnsValidating;
			_numberOfColumnsControlGroup = new AssociatedControlGroup(_labelNumberOfColumns, _numericNumberOfColumns, ServiceProvider);

			_typedValueSpacing = new TypedValueEditor(
				ServiceProvider,
				LayoutStyle.LabelAbove,
				ReportSmartPanel.Spacing,
				Report,
				nameof(PageReportModel.Body.ColumnSpacing));

			_layout = Category(ReportSmartPanel.Columns,
				Grid(new Control[,]
				{
					{_numberOfColumnsControlGroup, _typedValueSpacing }
				}, true)
			);
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Add(_layout);
			}
			_isInitialized = true;
		}

		/// <summary>
		/// The preferred size comes entirely from the single layout control.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize) => _layout.GetPreferredSize(proposedSize);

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
				// Clamps before writing, e.g. 150 is stored as 100.
				SetShadowProperty(nameof(PageReportModel.Body.Columns), GetSafeNumberOfColumns(_numericNumberOfColumns.Value));
			}
		}

		private void SetInitialValues()
		{
			// When the property is absent the spinner keeps 1; a present value must be an int or
			// the cast throws.
			var columnsCount = Properties[nameof(PageReportModel.Body.Columns)];
			if (columnsCount != null)
			{
				_numericNumberOfColumns.Value = GetSafeNumberOfColumns((int)columnsCount);
			}
		}

		/// <summary>
		/// Clamps to the spinner's range, e.g. 0 → 1, 150 → 100, 7 → 7.
		/// </summary>
		private int GetSafeNumberOfColumns(int value)
		{
			if (value > _numericNumberOfColumns.Maximum)
				return _numericNumberOfColumns.Maximum;
			if (value < _numericNumberOfColumns.Minimum)
				return _numericNumberOfColumns.Minimum;
			return value;
		}

		private void NumberOfColumnsValidating(object sender, CancelEventArgs e)
		{
			if (!_isInitialized)
				return;

			bool isValid = MatchValidValue.IsMatch(_numericNumberOfColumns.Text);
			if (isValid)
			{
				// A second check after the regex: "0" matches the pattern but fails the 1–100
				// range, and an overlong digit string fails TryParse.
				isValid = int.TryParse(_numericNumberOfColumns.Text, out int val)
					&& val >= _numericNumberOfColumns.Minimum && val <= _numericNumberOfColumns.Maximum;
			}
			// Cancelling keeps focus on the spinner until the text is valid.
			e.Cancel = isValid == false;

			if (_userMessageProvider == null)
				return;

			if (isValid)
			{
				// A valid value clears any earlier error message.
				_userMessageProvider.SetMessage(new UserMessage(MessageKind.None, String.Empty, this));
			}
			else
			{
				_userMessageProvider.SetMessage(new UserMessage(MessageKind.Error, String.Format(CommonSmartPanel.NumericUpDownOutOfRangeMessageFormat, _numericNumberOfColumns.Minimum, _numericNumberOfColumns.Maximum), this));
			}
		}
	}
}
