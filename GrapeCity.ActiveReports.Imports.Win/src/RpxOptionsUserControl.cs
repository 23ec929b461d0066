/*
 * Shows the reports marked for import in a grid bound to Report objects, with an output folder box
 * and a row of "all" controls: a format combo plus banded list and chart check boxes.
 * UpdateReportList fills the grid and subscribes to each report's PropertyChanged, so every edit
 * recomputes the "all" controls in UpdateAllStateControls. Changing an "all" control writes its
 * value into every imported report. _disableAllItemControlsEvents keeps that recomputation from
 * echoing back as writes. OutputFolder is bound both ways to the folder text box through
 * INotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Imports.Win
{
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
    public partial class RpxOptionsUserControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Grid data source; holds only the reports whose Import was true when UpdateReportList
        /// ran.
        /// </summary>
        private readonly BindingList<Report> _outputReportsBindingList = new BindingList<Report>();
        private string _outputFolder;
        /// <summary>
        /// True only while UpdateAllStateControls assigns the "all" controls, so their change
        /// handlers return instead of pushing the aggregate state back into the reports.
        /// </summary>
        private bool _disableAllItemControlsEvents;

        /// <summary>
        /// Shared by the grid's format column and cbReportType. Select has no entry, so the
        /// aggregate Select state matches no item in the combo.
        /// </summary>
        private readonly BindingList<OutputFormatName> _outputFormatNames = new BindingList<OutputFormatName>
        {
           new OutputFormatName {Format = OutputFormats.Rdl, Name = Resources.RdlReportType},
           new OutputFormatName {Format = OutputFormats.Page, Name = Resources.PageReportType},
           new OutputFormatName {Format = OutputFormats.BothRdlPage, Name = Resources.OutFormatOption_Both}
        };

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Reads the property name from a lambda such as () =&gt; OutputFolder; the cast throws if
        /// the lambda body is not a member access.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> changedProperty)
        {
            var propertyName = ((MemberExpression)changedProperty.Body).Member.Name;
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        public RpxOptionsUserControl()
        {
            InitializeComponent();

            _outReportFormatColumn.DataPropertyName = nameof(Report.OutputFormat);
            _outReportFormatColumn.ValueMember = nameof(OutputFormatName.Format);
            _outReportFormatColumn.DisplayMember = nameof(OutputFormatName.Name);
            _outReportFormatColumn.DataSource = _outputFormatNames;

            cbReportType.ValueMember = nameof(OutputFormatName.Format);
            cbReportType.DisplayMember = nameof(OutputFormatName.Name);
            // Gives the combo its own currency manager for _outputFormatNames instead of the
            // BindingContext inherited from the parent.
            cbReportType.BindingContext = new BindingContext();
            cbReportType.DataSource = _outputFormatNames;

            _outputReports.AutoGenerateColumns = false;
            _outputReports.DataSource = _outputReportsBindingList;
            _outputReportsBindingList.ResetBindings();

            // OnPropertyChanged pushes each keystroke into OutputFolder, and setting OutputFolder
            // (for example from the folder dialog) refreshes the box through PropertyChanged.
            _tbSelectedFolder.DataBindings.Add("Text", this, nameof(OutputFolder), false, DataSourceUpdateMode.OnPropertyChanged);
        }

        public string OutputFolder
        {
            get => _outputFolder;
            set
            {
                // Notifies only on a real change, so a write-back of the same value from the bound
                // text box raises nothing.
                if (_outputFolder != value)
                {
                    _outputFolder = value;
                    RaisePropertyChanged(() => OutputFolder);
                }
            }
        }

        internal void UpdateReportList(IEnumerable<Report> list)
        {

            _outputReportsBindingList.Clear();
            foreach (var report in list.Where(r => r.Import))
            {
                // Only Rdl, Page and BothRdlPage have entries in the format column. Any other
                // value, such as Section or Select, becomes Rdl so the combo cell has a matching
                // item.
                if (report.OutputFormat != OutputFormats.BothRdlPage && report.OutputFormat != OutputFormats.Page && report.OutputFormat != OutputFormats.Rdl)
                {
                    report.OutputFormat = OutputFormats.Rdl;
                }
                _outputReportsBindingList.Add(report);
                // Any change on a listed report, including grid edits committed by
                // CurrentCellDirtyStateChanged, recomputes the "all" controls.
                report.PropertyChanged += (sender, args) => UpdateAllStateControls();
            }

            UpdateAllStateControls();
        }

        private void _btnOpenFile_Click(object sender, EventArgs e)
        {
            var fbd = new FolderBrowserDialog { SelectedPath = OutputFolder };
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                OutputFolder = fbd.SelectedPath;
            }
        }

        /// <summary>
        /// A click on a row header ends the current edit and falls back to keystroke or F2 editing.
        /// Any other click makes a cell enter edit mode as soon as it becomes current.
        /// </summary>
        private void OutputReportsMouseClick(object sender, MouseEventArgs e)
        {
            if (_outputReports.HitTest(e.X, e.Y).Type == DataGridViewHitTestType.RowHeader)
            {
                _outputReports.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
                _outputReports.EndEdit();
                return;
            }
            _outputReports.EditMode = DataGridViewEditMode.EditOnEnter;
        }

        /// <summary>
        /// Runs whenever a cell is formatted, so the banded list cell is enabled and writable only
        /// while its report's UseBandedListModeEnabled is true.
        /// </summary>
        private void _outputReports_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (Equals(_outputReports.Columns[e.ColumnIndex], _outReportUseBandedListModeColumn))
            {
                var report = _outputReports.Rows[e.RowIndex].DataBoundItem as Report;
                if (_outputReports.Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewDisabledCheckBoxCell cell && report != null)
                {
                    cell.Enabled = report.UseBandedListModeEnabled;
                    cell.ReadOnly = !cell.Enabled;
                }
            }
        }

        /// <summary>
        /// All true gives Checked and all false gives Unchecked. A mix gives Indeterminate, and so
        /// does an empty sequence, because it has zero distinct values.
        /// </summary>
        private CheckState ChangeCheckBoxAllState(IEnumerable<bool> list)
        {
            var distinct = list.Distinct().ToArray();
            if (distinct.Length != 1) return CheckState.Indeterminate;
            return distinct[0] ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>
        /// Returns the format shared by all reports, or Select if they differ or there are none:
        /// {Rdl, Rdl} gives Rdl and {Rdl, Page} gives Select.
        /// </summary>
        private OutputFormats ReportTypeAllState(IEnumerable<Report> list)
        {
            var d = list.Select(x => x.OutputFormat).Distinct().ToArray();

            if (d.Length != 1) return OutputFormats.Select;

            return d[0];
        }

        private void UpdateAllStateControls()
        {
            _disableAllItemControlsEvents = true;

            cbReportType.SelectedValue = ReportTypeAllState(_outputReportsBindingList.Where(r => r.Import));
            // Enabled only if some imported report allows banded list mode. Its state then counts
            // only those reports, and it is forced to Unchecked when disabled.
            chbUseBandedListModeAll.Enabled = _outputReportsBindingList.Where(r => r.Import).Any(x => x.UseBandedListModeEnabled);

            chbUseBandedListModeAll.CheckState = chbUseBandedListModeAll.Enabled ? ChangeCheckBoxAllState(_outputReportsBindingList.Where(r => r.Import && r.UseBandedListModeEnabled).Select(x => x.UseBandedListMode)) : CheckState.Unchecked;
            
            chbUseNewChartModeAll.CheckState = ChangeCheckBoxAllState(_outputReportsBindingList.Where(r => r.Import).Select(x => x.UseDvChart));

            _disableAllItemControlsEvents = false;
        }

        private void chbUseBandedListModeAll_CheckStateChanged(object sender, EventArgs e)
        {
            if (_disableAllItemControlsEvents) return;
            // Indeterminate cannot be applied, so it becomes Unchecked. That assignment re-raises
            // this handler, which applies false, and this call then applies false again.
            UpdateCheckBoxState(chbUseBandedListModeAll);
            var state = chbUseBandedListModeAll.CheckState == CheckState.Checked;
            UpdateReportList(_outputReportsBindingList.Where(r => r.Import && r.UseBandedListModeEnabled), r => r.UseBandedListMode = state);
        }

        private void cbReportType_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_disableAllItemControlsEvents) return;
            // SelectedItem is null when no item matches, as after the aggregate Select state, and
            // then nothing is written.
            if (cbReportType.SelectedItem == null) return;

            if (cbReportType.SelectedItem is OutputFormatName output)
            {
                foreach (var item in _outputReportsBindingList.Where(r => r.Import))
                {
                    item.OutputFormat = output.Format;
                }
            }
        }

        /// <summary>
        /// Commits check box and combo edits at once rather than when focus leaves the cell, so the
        /// bound Report and the "all" controls update immediately.
        /// </summary>
        private void _outputReports_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (_outputReports.IsCurrentCellDirty)
            {
                _outputReports.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void chbUseNewChartModeAll_CheckStateChanged(object sender, EventArgs e)
        {
            if (_disableAllItemControlsEvents) return;
            UpdateCheckBoxState(chbUseNewChartModeAll);
            var state = chbUseNewChartModeAll.CheckState == CheckState.Checked;
            UpdateReportList(_outputReportsBindingList.Where(r => r.Import), r => r.UseDvChart = state);
        }

        /// <summary>
        /// Runs updateAction on each report. The callers pass deferred queries over the binding
        /// list, which are evaluated here.
        /// </summary>
        private void UpdateReportList(IEnumerable<Report> reports, Action<Report> updateAction)
        {
            foreach (var item in reports)
            {
                updateAction.Invoke(item);
            }
        }

        private void UpdateCheckBoxState(CheckBox checkBox)
        {
            if(checkBox.CheckState == CheckState.Indeterminate)
            {
                checkBox.CheckState = CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Pairs an OutputFormats value with its display text. Format is the ValueMember and Name
        /// the DisplayMember for both the grid column and the combo.
        /// </summary>
        private sealed class OutputFormatName
        {
            public OutputFormats Format { get; set; }

            public string Name { get; set; }
        }
    }
}
