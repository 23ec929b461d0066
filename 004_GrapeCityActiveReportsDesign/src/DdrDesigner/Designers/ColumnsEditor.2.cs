/*
 * Shows a report's column count and column spacing on one smart-panel page. The constructor builds
 * the controls, then loads the stored "Columns" value clamped to the spinner's 1–100 range. Edits
 * to the spinner are written back through SetShadowProperty. Validation rejects non-digit or
 * out-of-range text and, when a message provider exists, reports the error on the form. The
 * _isInitialized flag keeps both handlers inactive while InitializeComponent assigns the spinner's
 * starting values.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System.Text.RegularExpressions;
using PropertyService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor;
using System.ComponentModel;
using ServiceProvider = GrapeCity.ActiveReports.Design.Integration.ServiceProvider;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed partial class ColumnsEditor : ReportPageBase
	{
		public ColumnsEditor(ReportDesigner designer) : base(designer, false)
		{
			InitializeComponent();
			// SetInitialValues runs after _isInitialized becomes true, so loading the stored value
			// can raise TextChanged and write the value back as a shadow property.
			SetInitialValues();
		}

		private void InitializeComponent()
		{
			_isInitialized = false;

			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;

			_labelNumberOfColumns = new LabelEx(ServiceProvider, null)
			{
				Text = ReportSmartPanel.NumberOfColumns
			};
			_numericNumberOfColumns = new NumericUpDownEx(ServiceProvider, null);
			_numericNumberOfColumns.TextChanged += OnUIControlChangedCallback;
			_numericNumberOfColumns.Value = 1;
			_numericNumberOfColumns.Maximum = 100;
			_numericNumberOfColumns.Minimum = 1;
			_numericNumberOfColumns.Increment = 1;
			_numericNumberOfColumns.Validating += NumberOfColumnsValidating;

			_numberOfColumnsControlGroup = new AssociatedControlGroup(_labelNumberOfColumns, _numericNumberOfColumns, ServiceProvider);

			_typedValueSpacing = new PropertyService(ServiceProvider, LayoutStyle.LabelAbove, ReportSmartPanel.Spacing, Report, "ColumnSpacing");

			_layout = Category(
				ReportSmartPanel.Columns,
				this.Grid(
					new Control[,]
					{
						{ _numberOfColumnsControlGroup, _typedValueSpacing },
					},
					true
				)
			);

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

		private void OnUIControlChangedCallback(object sender, System.EventArgs e)
		{
			if (_isInitialized == false)
			{
				return;
			}
			if (sender == _numericNumberOfColumns)
			{
				// The value is clamped before it is stored, so the shadow property stays within
				// 1–100.
				SetShadowProperty("Columns", GetSafeNumberOfColumns(_numericNumberOfColumns.Value));
			}
		}

		private void SetInitialValues()
		{
			var column = Properties["Columns"];
			if (column != null)
			{
				_numericNumberOfColumns.Value = GetSafeNumberOfColumns((int)column);
			}
		}

		/// <summary>
		/// Clamps to the spinner's limits. With the range set in InitializeComponent, 0 becomes 1
		/// and 150 becomes 100.
		/// </summary>
		private int GetSafeNumberOfColumns(int value)
		{
			if (value > _numericNumberOfColumns.Maximum)
			{
				return _numericNumberOfColumns.Maximum;
			}
			if (value < _numericNumberOfColumns.Minimum)
			{
				return _numericNumberOfColumns.Minimum;
			}
			return value;
		}

		private void NumberOfColumnsValidating(object sender, CancelEventArgs e)
		{
			if (_isInitialized == false)
			{
				return;
			}

			// Only digits pass, so "-3", "2.5" or empty text fail before parsing. TryParse then
			// also rejects digit strings too long for an int, such as "99999999999".
			var result = MatchValidValue.IsMatch(_numericNumberOfColumns.Text);

			if (result)
			{
				result = int.TryParse(_numericNumberOfColumns.Text, out int val)
					&& val >= _numericNumberOfColumns.Minimum && val <= _numericNumberOfColumns.Maximum;
			}

			// Cancelling Validating keeps focus in the spinner until its text is valid.
			e.Cancel = !result;

			// Отображение ошибки прямо на форме
			if (_userMessageProvider == null)
			{
				return;
			}

			if (result)
			{
				// A valid value replaces any earlier error with an empty message.
				_userMessageProvider.SetMessage(new UserMessage(MessageKind.None, string.Empty, this));
			}
			else
			{
				_userMessageProvider.SetMessage(new UserMessage(MessageKind.Error,
						string.Format(CommonSmartPanel.NumericUpDownOutOfRangeMessageFormat, _numericNumberOfColumns.Minimum, _numericNumberOfColumns.Maximum),
						this));
			}
		}

		static ColumnsEditor()
		{
			MatchValidValue = new Regex("^[0-9]+$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}
	}
}
