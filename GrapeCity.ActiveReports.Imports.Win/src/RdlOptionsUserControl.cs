/*
 * Shows the reports chosen for import in a grid and lets the user pick an output folder and a
 * text-box conversion mode, either per report or for all reports at once. UpdateReportList fills
 * the shared binding list with only the reports marked for import and moves any output format
 * other than Rdl, Page or both to Rdl. It also hooks each report so that any property change
 * re-runs UpdateAllStateControls. That method keeps the combo box in step with the rows: when
 * every imported report has the same conversion type, the combo shows that type. Choosing a value
 * in the combo writes it back to every imported report. OutputFolder is bound both ways to the
 * folder text box through PropertyChanged.
 */
using GrapeCity.ActiveReports.Rdl.Import;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Imports.Win
{
    [Obfuscation(Feature = "renaming",Exclude = true)]
	public partial class RdlOptionsUserControl : UserControl, INotifyPropertyChanged
	{
		private string _outputFolder;

		private readonly BindingList<Report> _outputReportsBindingList = new BindingList<Report>();
		
		/// <summary>
		/// The grid's format column and the combo box both use this one list as their data source,
		/// with Type as the stored value and Name as the shown text.
		/// </summary>
		private readonly BindingList<TextBoxConversionName> _texboxConversionName = new BindingList<TextBoxConversionName>()
		{
			new TextBoxConversionName()
			{
				Type = TextBoxConversionType.ConvertAll,
				Name = Resources.AllConversionType
			},
			new TextBoxConversionName()
			{
				Type = TextBoxConversionType.None,
				Name = Resources.NoneConversionType
			},
			new TextBoxConversionName()
			{
				Type = TextBoxConversionType.SmartConvert,
				Name = Resources.SmartConversionType
			}
		};
		

		public RdlOptionsUserControl()
		{
			InitializeComponent();

			// The designer column is rebound here to TextBoxConversionType, so each cell reads and
			// writes a report's conversion type using the Type values of the list.
			_outReportFormatColumn.DataPropertyName = "TextBoxConversionType";
			_outReportFormatColumn.ValueMember = "Type";
			_outReportFormatColumn.DisplayMember = "Name";
			_outReportFormatColumn.DataSource = _texboxConversionName;

			cmbTextBoxConversion.Dock = DockStyle.Right;
			cmbTextBoxConversion.ValueMember = "Type";
			cmbTextBoxConversion.DisplayMember = "Name";
			// With its own BindingContext, the combo's selection is tracked apart from any other
			// control bound to the same list in the control's context.
			cmbTextBoxConversion.BindingContext = new BindingContext();
			cmbTextBoxConversion.DataSource = _texboxConversionName;
			// Only the designer's columns are shown; without this, the grid would add a column for
			// each public Report property.
			_outputReports.AutoGenerateColumns = false;
			_outputReports.DataSource = _outputReportsBindingList;
			_outputReportsBindingList.ResetBindings();
			// OnPropertyChanged mode writes each keystroke to OutputFolder, and the
			// PropertyChanged event raised by the setter pushes a path chosen in the dialog back
			// into the box.
			_tbSelectedFolder.DataBindings.Add("Text", this, "OutputFolder", false,
				DataSourceUpdateMode.OnPropertyChanged);
		}

		public string OutputFolder
		{
			get { return _outputFolder; }

			set
			{
				// PropertyChanged is raised only on a real change, so setting the same path again
				// notifies nobody.
				if (_outputFolder != value)
				{
					_outputFolder = value;
					RaisePropertyChanged(() => OutputFolder);
				}
			}
		}

		internal void UpdateReportList(System.Collections.Generic.IEnumerable<Report> list)
		{
			_outputReportsBindingList.Clear();

			// Reports not marked for import are left out of the grid.
			foreach (var report in list.Where(r => r.Import))
			{
				if (report.OutputFormat != OutputFormats.BothRdlPage &&
				    report.OutputFormat != OutputFormats.Page &&
				    report.OutputFormat != OutputFormats.Rdl)
				{
					report.OutputFormat = OutputFormats.Rdl;
				}

				_outputReportsBindingList.Add(report);
				// Each added report gets a handler, so a change to any of its properties, in the
				// grid or elsewhere, re-syncs the combo box.
				report.PropertyChanged += (sender, args) => { UpdateAllStateControls(); };
			}

			// This runs once after filling, so the combo matches the new rows even if no report
			// changes afterward.
			UpdateAllStateControls();
		}

		private void _btnOpenFile_Click(object sender, EventArgs e)
		{
			var fbDialog = new FolderBrowserDialog
			{
				SelectedPath = OutputFolder
			};
			if (fbDialog.ShowDialog() == DialogResult.OK)
			{
				OutputFolder = fbDialog.SelectedPath;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChanged?.Invoke(this, e);
		}

		protected void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> changedProperty)
		{
			// The member name is taken from a lambda such as () => OutputFolder, which gives
			// "OutputFolder"; the body must be a plain member access, or the cast throws.
			var propertyName = ((System.Linq.Expressions.MemberExpression) changedProperty.Body).Member.Name;
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		private void OutputReportsMouseClick(object sender, MouseEventArgs e)
		{
			// A click on a row header switches to keystroke-or-F2 editing and ends any edit; any
			// other click returns to edit-on-enter, so a single click opens the cell.
			if (_outputReports.HitTest(e.X, e.Y).Type == DataGridViewHitTestType.RowHeader)
			{
				_outputReports.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
				_outputReports.EndEdit();
			}
			else
			{
				_outputReports.EditMode = DataGridViewEditMode.EditOnEnter;
			}
		}

		private void _outputReports_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			var report = _outputReports.Rows[e.RowIndex].DataBoundItem as Report;
			// Only cells of the disabled check-box type are changed; they are enabled and editable
			// only when the report allows banded list mode.
			var cell = _outputReports.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewDisabledCheckBoxCell;
			if (report != null && cell != null)
			{
				e.FormattingApplied = true;
				cell.Enabled = report.UseBandedListModeEnabled;
				cell.ReadOnly = !cell.Enabled;
			}
		}

		/// <summary>
		/// Maps a set of flags to a tri-state: {true, true} gives Checked, {false} gives Unchecked,
		/// and a mixed set gives Indeterminate; an empty list also gives Indeterminate because it
		/// has zero distinct values.
		/// </summary>
		private CheckState ChangeCheckBoxAllState(System.Collections.Generic.IEnumerable<bool> list)
		{
			var distinctValues = list.Distinct().ToArray();
			if (distinctValues.Length != 1)
			{
				return CheckState.Indeterminate;
			}

			if (!distinctValues[0])
			{
				return CheckState.Unchecked;
			}

			return CheckState.Checked;
		}


		private void UpdateAllStateControls()
		{
			var distinctTypes =
				_outputReportsBindingList.Where(r => r.Import).Select(x => x.TextBoxConversionType)
					.Distinct()
					.ToArray();

			// With mixed types or no imported reports, the combo keeps whatever it showed before.
			if (distinctTypes.Length == 1)
			{
				cmbTextBoxConversion.SelectedValue = distinctTypes[0];
			}
		}

		private sealed class TextBoxConversionName
		{
			public TextBoxConversionType Type { get; set; }

			public string Name { get; set; }
		}
		
		private void cbReportType_SelectedValueChanged(object sender, EventArgs e)
		{
			if (cmbTextBoxConversion.SelectedItem == null)
			{
				return;
			}

			var item = cmbTextBoxConversion.SelectedItem as TextBoxConversionName;
			if (item != null)
			{
				// Any PropertyChanged raised by these writes re-runs UpdateAllStateControls
				// through the handlers attached in UpdateReportList.
				foreach (var report in _outputReportsBindingList.Where(r => r.Import))
				{
					report.TextBoxConversionType = item.Type;
				}
			}
			

			UpdateReportList(_outputReportsBindingList.Where(r => r.Import),
				r => { r.TextBoxConversionType = item.Type; });
		}

		private void _outputReports_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			// The edit is committed as soon as the cell is dirty, so a check-box or combo change
			// reaches the bound Report at once instead of when the cell loses focus.
			if (_outputReports.IsCurrentCellDirty)
			{
				_outputReports.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		/// <summary>
		/// Calls the action on each report in turn; the sequence is read lazily, so a filtered
		/// query is evaluated here.
		/// </summary>
		private void UpdateReportList(System.Collections.Generic.IEnumerable<Report> reports, Action<Report>
			updateAction)
		{
			foreach (var report in reports)
			{
				updateAction.Invoke(report);
			}
		}
	}
}
