#if !THIRCLIENT
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Registry;
using GrapeCity.ActiveReports.Imports.Access;
using GrapeCity.ActiveReports.Imports.Crystal;
using GrapeCity.ActiveReports.Imports.Excel;
using GrapeCity.ActiveReports.Imports.Rpx;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Imports.Win
{
	using View = System.Windows.Forms.View;

	[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
	internal class ImportForm : Form
	{
		public void SetFontToControls( System.Windows.Forms.Control.ControlCollection ctrls )
		{
			foreach (System.Windows.Forms.Control ctrl in ctrls)
			{
				if (ctrl.Controls != null)
					SetFontToControls( ctrl.Controls);
				ctrl.Font = new System.Drawing.Font(Resources.DefaultWinFormsFontFamily, float.Parse(Resources.DefaultWinFormsFontSize), System.Drawing.FontStyle.Regular);
			}

		}
		#region Common Fields and Properties

		/// <summary>
		/// Pages collection where key is the page itself and value is navigation/configuration info
		/// </summary>
		private readonly Dictionary<TabPage, PageDescription> _pages = new Dictionary<TabPage, PageDescription>();
		private readonly string _importReportProgressTemplate;
		private readonly string _analyzeReportProgressTemplate;
		private readonly string _importReportProgressPercentTemplate;
		private readonly string _importOverallProgressPercentTemplate;
		private readonly BindingList<OutputFormatName> _outputFormatNames = new BindingList<OutputFormatName>
																				{
																					new OutputFormatName { Format = OutputFormats.Page, Name = Resources.OutFormatOption_Page },
																					new OutputFormatName { Format = OutputFormats.Section, Name = Resources.OutFormatOption_Section },
																					new OutputFormatName { Format = OutputFormats.Both, Name = Resources.OutFormatOption_Both },
																				};
		private readonly BindingList<Report> _outputReportsBindingList = new BindingList<Report>();
		private readonly AutoResetEvent _analyzeStopSignal = new AutoResetEvent(false);
		private readonly AutoResetEvent _importStopSignal = new AutoResetEvent(false);
		private Importer _importer;
		private bool _ignoreItemChecked;
		private readonly string _tempFileName;
		private string _accessImportPath;
		private string _crystalImportPath;
		private string _rpxImportPath;
		private string _rdlImportPath;
		private string _excelImportPath;
		private IEnumerable<Report> _accessSavedReports;
		private IEnumerable<Report> _crystalSavedReports;
		private IEnumerable<Report> _rpxSavedReports;
		private IEnumerable<Report> _rdlSavedReports;

		#endregion

		public ImportForm()
		{
			_tempFileName = Path.GetTempFileName() + ".txt";
			Trace.Listeners.Add(new TextWriterTraceListener(_tempFileName)
			{
				Filter = new ImportTraceFilter()
			});
			InitializeComponent();
			SetFontToControls(this.Controls);
			_outputReports.AutoGenerateColumns = false;
			_outReportFormatColumn.DataPropertyName = "OutputFormat";
			_outReportFormatColumn.ValueMember = "Format";
			_outReportFormatColumn.DisplayMember = "Name";
			_outReportFormatColumn.DataSource = _outputFormatNames;
			_outputReports.DataSource = _outputReportsBindingList;

			_importReportProgressTemplate = _importReportProgressLabel.Text;
			_importReportProgressLabel.Text = string.Empty;
			_analyzeReportProgressTemplate = _analyzingReportProgressLabel.Text;
			_analyzingReportProgressLabel.Text = string.Empty;
			_importReportProgressPercentTemplate = _importReportProgressPercent.Text;
			_importReportProgressPercent.Text = string.Empty;
			_importOverallProgressPercentTemplate = _importOverallProgressPercent.Text;
			_importOverallProgressPercent.Text = string.Empty;

			var version = Assembly.GetExecutingAssembly().GetName().Version.Major;
			Text = string.Format(Resources.ImportWindowText, version );
			_welcomePageHeader.Title = string.Format(Resources.ImportWindowWelcomePageHeader, version);
		}

		#region ImportForm

		private void ImportFormLoad(object sender, EventArgs e)
		{
			_tabControl1.DrawMode = TabDrawMode.OwnerDrawFixed;
			_tabControl1.Appearance = TabAppearance.Buttons;
			_tabControl1.ItemSize = new System.Drawing.Size(0, 1);
			_tabControl1.SizeMode = TabSizeMode.Fixed;
			_tabControl1.TabStop = false;

			_importer = new Importer();

			
			ChartReportItemRegistrar.Register();

			ConfigurePage(_tabPage0_Welcome,       // current page
						  () => null,            // getter for previous page
						  () => _tabPage1_SelectInputFormat,       // getter for next page
						  () => _buttonNext.Select()    // setter invoked perform transition to current page
				);
			ConfigurePage(_tabPage1_SelectInputFormat,
						  () => _tabPage0_Welcome,
						  () =>
						  {
							  if (_importer.InputFormat == InputFormats.Access && Importer.IsAccessInstalled)
								  return _tabPage2_ImportAccess;
							  if (_importer.InputFormat == InputFormats.Crystal && Importer.IsCrystalInstalledAndSupported)
								  return _tabPage2_ImportCrystal;
							  if ( _importer.InputFormat == InputFormats.Excel)
							  	return _tabPage2_ImportExcel;
							  if ( _importer.InputFormat == InputFormats.Rpx )
								  return _tabPage2_ImportRpx;
							  if ( _importer.InputFormat == InputFormats.SSRS )
								  return _tabPage2_ImportSSRS;
							  return null;
						  },
						  UpdateInputFormatOptions);
			ConfigurePage(_tabPage2_ImportAccess,
						  () => _tabPage1_SelectInputFormat,
						  () => _importer.HasSelectedReports ? _tabPage_Analyze : null,
						  SelectAccessImport);
			ConfigurePage(_tabPage2_ImportCrystal,
						  () => _tabPage1_SelectInputFormat,
						  () => _importer.HasSelectedReports ? _tabPage_Analyze : null,
						  SelectCrystallImport);
			ConfigurePage(_tabPage2_ImportRpx,
						  () => _tabPage1_SelectInputFormat,
						  () => _importer.HasSelectedReports ? _tabPage2_RpxOptions : null,
						  SelectRpxImport);
			ConfigurePage(_tabPage2_ImportSSRS,
				  () => _tabPage1_SelectInputFormat,
				  () => _importer.HasSelectedReports ? _tabPage2_RdlOptions : null,
				  SelectRdlImport);
			ConfigurePage(_tabPage2_RpxOptions,
				  () => _tabPage2_ImportRpx,
				  () => IsPathValid( _rpxOptionsControl.OutputFolder ) ? _tabPage4_ImportProgress : null,
				  SelectRpxOptions);
			ConfigurePage(_tabPage2_RdlOptions,
				  () => _tabPage2_ImportSSRS,
				  () => IsPathValid( rdlOptionsUserControl1.OutputFolder ) ? _tabPage4_ImportProgress : null,
				  SelectRdlOptions);
			ConfigurePage(_tabPage2_ImportExcel,
						  () => _tabPage1_SelectInputFormat,
						  () => string.IsNullOrEmpty(_excelFileSelector.SelectedFile) || !_excelFileSelector.CheckedItems.Any() ? null : _tabPage3_ExcelOptions,
						  SelectExcellImport);
			ConfigurePage(_tabPage3_ExcelOptions,
						  () => _tabPage2_ImportExcel,
						  () => IsPathValid(_excelOptionsControl.OutputFolder) ? _tabPage4_ImportProgress : null,
						  () => { });
            ConfigurePage(_tabPage_Analyze,
                          () => null,
                          () => null,
                          StartAnalyze)
                .Cancel = StopAnalyze;
			ConfigurePage(_tabPage3_OutputFormat,
						  () => _importer.InputFormat == InputFormats.Access ? _tabPage2_ImportAccess : _importer.InputFormat == InputFormats.Crystal ? _tabPage2_ImportCrystal : _tabPage2_ImportRpx ,
						  () => _importer.OutputPathIsValid ? _tabPage4_ImportProgress : null,
						  UpdateOutputList);
			ConfigurePage(_tabPage4_ImportProgress,
						  () => null,
						  () => null,
						  StartImport)
                .Cancel = StopImport;
			ConfigurePage(_tabPage5_Finish,
						  null,
						  null,
						  () =>
						  {
							  if (!_importer.ImportSuccessful)
							  {
								  _lblImportSummary.Text = Resources.ImportFinishedWithErrors;
							  }
							  _buttonFinish.Focus();
						  }).IsFinishPage = true;

			_outputReportsBindingList.ResetBindings();
			SetPage(_tabPage0_Welcome);

			_excelOptionsControl.PropertyChanged += ExcelOptionsControlOnPropertyChanged;
			_rpxOptionsControl.PropertyChanged += RpxOptionsControlOnPropertyChanged;
			rdlOptionsUserControl1.PropertyChanged += RdlOptionsControlOnPropertyChanged;
		}

		private static bool IsPathValid(string path)
		{
			try
			{
				Path.GetFullPath(path);
				return Directory.Exists(path);
			}
			catch
			{
				return false;
			}
		}

		private PageDescription ConfigurePage(TabPage tabPage,
			Func<TabPage> prev,
			Func<TabPage> next,
			Action set)
		{
			var desc = new PageDescription { Next = next, Prev = prev, Set = set };
			_pages.Add(tabPage, desc);
			return desc;
		}

		private void SetPage(TabPage page)
		{
			if (InvokeRequired)
				BeginInvoke((Action<TabPage>)SetPage, page);
			else
			{
				if (!_tabControl1.TabPages.Contains(page))
					throw new Exception(Resources.MissedTabExceptionMessage);
				_tabControl1.SelectTab(page);
				var pageDescription = _pages[page];
				if (pageDescription.Set != null)
					pageDescription.Set();
				if (pageDescription.IsFinishPage)
				{
					_buttonNext.Visible = false;
					_buttonBack.Visible = false;
					_buttonCancel.Visible = false;
					_buttonFinish.Visible = true;
				}
				else
					UpdateButtons();
			}
		}

		private TabPage CurrentPage
		{
			get
			{
				var currentPage = _tabControl1.SelectedTab;
				if (!_pages.ContainsKey(currentPage))
					throw new Exception(Resources.MissedTabExceptionMessage);
				return currentPage;
			}
		}

		private void OnButtonCancelClick(object sender, System.EventArgs e)
		{
			Close();
		}

		private void ImportFormFormClosing(object sender, FormClosingEventArgs e)
		{
			var cancel = _pages[CurrentPage].Cancel;
			if (cancel != null)
				cancel();
			_importer.Dispose();
		}

		private void OnButtonNextClick(object sender, EventArgs e)
		{
			SetPage(_pages[CurrentPage].Next());
		}

		private void OnButtonBackClick(object sender, EventArgs e)
		{
			SetPage(_pages[CurrentPage].Prev());
		}

		private void UpdateButtons()
		{
			if (InvokeRequired)
				BeginInvoke((Action)UpdateButtons);
			else
			{
				var currentPage = CurrentPage;
				_buttonBack.Enabled = _pages[currentPage].Prev() != null;
				_buttonNext.Enabled = _pages[currentPage].Next() != null;
			}
		}

		private void OnButtonFinishClick(object sender, EventArgs e)
		{
			Trace.Flush();
			if (_openLogFile.Checked)
				Process.Start(_tempFileName);
			Close();
		}

		#endregion

		#region Input Format Page

		private void UpdateInputFormatOptions()
		{
			ResetInputFormatOptions();
            var hasAccess = Importer.IsAccessInstalled;
            _inputFormatAccessError.Visible = !hasAccess;
            _radioButtonInputFormatAccess.Enabled = hasAccess;
            var hasCrystal = Importer.IsCrystalInstalledAndSupported;
            _inputFormatCrystalError.Visible =  !hasCrystal;
            _radioButtonInputFormatCrystal.Enabled = hasCrystal;
            if (!_groupBoxInputFormats.Controls.OfType<RadioButton>().Any(x => x.Checked))
			{
				if (hasAccess)
					_radioButtonInputFormatAccess.Checked = true;
				else if (hasCrystal)
					_radioButtonInputFormatCrystal.Checked = true;
				else
					_radioButtonFormatExcel.Checked = true;
			}
		}

		private void ResetInputFormatOptions()
		{
			_radioButtonInputFormatAccess.Checked = false;
			_radioButtonInputFormatCrystal.Checked = false;
			_radioButtonFormatExcel.Checked = false;
			_radioButtonInputFormatSection.Checked = false;
			_radioButtonInputFormatSSRS.Checked = false;
		}

		private void OnInputFormatCheckedChanged(object sender, EventArgs e)
		{
			_importer.InputFormat = _radioButtonInputFormatAccess.Checked ? InputFormats.Access : _radioButtonInputFormatCrystal.Checked ? InputFormats.Crystal : _radioButtonInputFormatSection.Checked ? InputFormats.Rpx : _radioButtonInputFormatSSRS.Checked ? InputFormats.SSRS : InputFormats.Excel;
		}

		#endregion

		#region Import Access Page

		private void SelectAccessImport()
		{
			_importer.InputPath = _accessImportPath;
			_importer.UpdateReportsList(_accessSavedReports);
			
		}

		private void OnSelectAccessFileClick(object sender, EventArgs e)
		{
			if (_selectAccessFileDialog.ShowDialog() == DialogResult.OK)
				_textBoxAccessFileName.Text = _selectAccessFileDialog.FileName;
		}

		private void OnAccessFileNameTextChanged(object sender, EventArgs e)
		{
			try
			{
				if (_textBoxAccessFileName.Text != "" && !File.Exists(_textBoxAccessFileName.Text))
					_textBoxAccessFileName.ForeColor = System.Drawing.Color.Red;
				else
					_textBoxAccessFileName.ForeColor = System.Drawing.SystemColors.WindowText;
				_accessImportPath = _textBoxAccessFileName.Text;
				_importer.InputPath = _accessImportPath;
				_accessSavedReports = null;
				UpdateList( _accessReports, ref _accessSavedReports);
			}
            catch (AccessImportException ex)
            {
                MessageBox.Show(this, ex.Message, @Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
			catch (NotSupportedException ex)
			{
				MessageBox.Show(ex.Message);
			}
			UpdateButtons();
		}

		private void OnAccessReportsItemChecked(object sender, ItemCheckedEventArgs e)
		{
			OnItemChecked( _accessReports, e.Item);
		}


		private void UpdateList( ListView listView, ref IEnumerable<Report> savedReports)
		{
			listView.Clear();
			listView.Items.Add(Resources.SelectAllItem).Checked = true;
			_importer.UpdateReportsList(savedReports);
			savedReports = _importer.Reports;
			listView.Items.AddRange(_importer.Reports.Select(report => new ListViewItem(report.Name) { Tag = report, Checked = report.Import }).ToArray());
		}

		private void OnItemChecked(ListView listView, ListViewItem listViewItem)
		{
			if (listViewItem.Tag == null)
			{
				if (!_ignoreItemChecked)
				{
					_ignoreItemChecked = true;
					foreach (ListViewItem item in listView.Items)
						item.Checked = listViewItem.Checked;
					_ignoreItemChecked = false;
				}
			}
			else
			{
				((Report)listViewItem.Tag).Import = listViewItem.Checked;
				// update SelectAll
				if (!_ignoreItemChecked)
				{
					_ignoreItemChecked = true;
					listView.Items[0].Checked = listView.Items.Cast<ListViewItem>().Skip(1).Where(item => item != null).All(item => item.Checked);
					_ignoreItemChecked = false;
				}
			}
			UpdateButtons();
		}

		#endregion

		#region Import Crystal Page

		private void SelectCrystallImport()
		{
			_importer.InputPath = _crystalImportPath;
			_importer.UpdateReportsList(_crystalSavedReports);
		}

		private void OnButtonSelectCrystalPathClick(object sender, EventArgs e)
		{
			if (_selectFolderDialog.ShowDialog() == DialogResult.OK)
				_textBoxCrystalPath.Text = _selectFolderDialog.SelectedPath;
		}

		private void OnTextBoxCrystalPathTextChanged(object sender, EventArgs e)
		{
			try
			{
				if (_textBoxCrystalPath.Text != "" && !Directory.Exists(_textBoxCrystalPath.Text))
					_textBoxCrystalPath.ForeColor = System.Drawing.Color.Red;
				else
					_textBoxCrystalPath.ForeColor = System.Drawing.SystemColors.WindowText;
				_crystalImportPath = _textBoxCrystalPath.Text;
				_importer.InputPath = _crystalImportPath;
				_crystalSavedReports = null;
				UpdateList(_crystalReports, ref _crystalSavedReports);
			}
            catch (CrystalImportException ex)
            {
                MessageBox.Show(this, ex.Message, @Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
			catch (NotSupportedException ex)
			{
				MessageBox.Show(ex.Message);
			}
			UpdateButtons();
		}

        private void OnCrystalReportsItemChecked(object sender, ItemCheckedEventArgs e)
        {
            OnItemChecked(_crystalReports, e.Item);
        }

        #endregion

        #region Analyze Page

        private void StartAnalyze()
        {
            _importer.ContinueAnalysis = true;
            ThreadPool.QueueUserWorkItem(_ => OnAnalyzeBackgroundWorkerDoWork());
        }

		private void StopAnalyze()
		{
			_importer.ContinueAnalysis = false;
			do
			{
			} while (!_analyzeStopSignal.WaitOne(100));
		}

		private void OnAnalyzeBackgroundWorkerDoWork()
		{
		    try
		    {
		        _importer.UpdateReportsOutFormats(AnalyzeProgressUpdateOverall);
		        if (_importer.ContinueAnalysis)
		            SetPage(_tabPage3_OutputFormat);
		    }
		    catch (Exception ex)
		    {
		        BeginInvoke((MethodInvoker) (() => MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Stop)));
		    }
            finally
		    {
		        _analyzeStopSignal.Set();
		    }
		}

		private void AnalyzeProgressUpdateOverall(string name, int current, int total)
		{
			if (InvokeRequired)
				BeginInvoke((Action<string, int, int>)AnalyzeProgressUpdateOverall, name, current, total);
			else
			{
				_analyzingReportProgressLabel.Text = string.Format(_analyzeReportProgressTemplate, name);
				_analyzeProgressBar.Maximum = total;
				_analyzeProgressBar.Value = current;
				_analyzingPercent.Text = string.Format("{0} %", (int)((float)current * 100 / total));
			}
		}

		#endregion

		#region Output Format Page

		private void OnButtonOutputPathClick(object sender, EventArgs e)
		{
			if (_selectFolderDialog.ShowDialog() == DialogResult.OK)
				_textBoxOutputPath.Text = _selectFolderDialog.SelectedPath;
		}

		private void OnTextBoxOutputPathTextChanged(object sender, EventArgs e)
		{
			_importer.OutputPath = _textBoxOutputPath.Text;
			UpdateButtons();
		}

		private void UpdateOutputList()
		{
			_outputReportsBindingList.Clear();
			foreach (var report in _importer.Reports.Where(r => r.Import))
				_outputReportsBindingList.Add(report);
		}

		private void OutputReportsMouseClick(object sender, MouseEventArgs e)
		{
			if (_outputReports.HitTest(e.X, e.Y).Type == DataGridViewHitTestType.RowHeader)
			{
				_outputReports.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
				_outputReports.EndEdit();
			}
			else
				_outputReports.EditMode = DataGridViewEditMode.EditOnEnter;
		}

		private void OnOutputPathButtonClick(object sender, EventArgs e)
		{
			if (_selectFolderDialog.ShowDialog() == DialogResult.OK)
				_outputPathTextBox.Text = _selectFolderDialog.SelectedPath;
		}

		private void OnOutputPathTextBoxTextChanged(object sender, EventArgs e)
		{
			_importer.OutputPath = _outputPathTextBox.Text;
			UpdateButtons();
		}

		private void UpdateOutputPath()
		{
			_outputPathTextBox.Text = _rpxImportPath;
		}

		#endregion

		#region Import Progress Page

		private void StartImport()
		{
		    _importer.ImportContinue = true;
		    ThreadPool.QueueUserWorkItem(_ => OnImportBackgroundWorkerDoWork());
        }

		private void StopImport()
		{
			_importer.ImportContinue = false;
			do
			{
			} while (!_importStopSignal.WaitOne(100));
		}

		private void ImportProgressUpdateReport(int current, int total)
		{
			if (InvokeRequired)
				BeginInvoke((Action<int, int>)ImportProgressUpdateReport, current, total);
			else
			{
				_importReportProgressPercent.Text = string.Format(_importReportProgressPercentTemplate, (int)((float)current * 100 / total));
				_importReportProgressBar.Maximum = total;
				_importReportProgressBar.Value = current;
			}
		}

		private void ImportProgressUpdateOverall(string name, int current, int total)
		{
			if (InvokeRequired)
				BeginInvoke((Action<string, int, int>)ImportProgressUpdateOverall, name, current, total);
			else
			{
				_importReportProgressLabel.Text = string.Format(_importReportProgressTemplate, name);
				_importOverallProgressBar.Maximum = total;
				_importOverallProgressBar.Value = current;
				_importOverallProgressPercent.Text = string.Format(_importOverallProgressPercentTemplate, (int)((float)current * 100 / total));
			}
		}

        private void OnImportBackgroundWorkerDoWork()
        {
            try
            {
                _importer.Import(ImportProgressUpdateOverall, ImportProgressUpdateReport, _excelFileSelector.CheckedItems);
                if (_importer.ImportContinue)
                {
                    if (_importer.InputFormat == InputFormats.Excel)
                    {
                        this.BeginInvoke((MethodInvoker)(() =>
                        {
                            _lblImportSummary.Text = _importer.ImportSuccessful
                                ? Resources.ExcelImportSuccessLabel
                                : Resources.ExcelImportFailLabel;
                        }));
                    }
                    SetPage(_tabPage5_Finish);
                }
            }
            catch (Exception ex)
            {
                BeginInvoke((MethodInvoker)(() =>
                    MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Stop)));
            }
            finally
            {
                _importStopSignal.Set();
            }
        }

        #endregion

        #region Import Excel Page

        private void SelectExcellImport()
        {
            _importer.InputPath = _excelImportPath;
            _importer.UpdateReportsList(null);
        }		

		private void UpdateList()
		{
			try
			{
				_importer.UpdateReportsList(null);
			}
			catch (Exception ex)
			{
				BeginInvoke((MethodInvoker)(() =>
                    MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Stop)));
				_excelImportPath = string.Empty;
			}
			_excelFileSelector.InitList( _importer.Reports );
		}

        private void OnExcelSelectedFileChanged(object sender, EventArgs e)
        {
            try
            {
                _excelImportPath = _excelFileSelector.SelectedFile;
                _importer.InputPath = _excelImportPath;
                try
				{
					_excelOptionsControl.OutputFolder = System.IO.Path.GetDirectoryName(_excelFileSelector.SelectedFile);
					_importer.InputPath = System.IO.Path.GetFullPath(_excelImportPath);
				}
				catch (PathTooLongException) { }
				catch (ArgumentException) { }
				catch (NotSupportedException ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
            catch (ExcelImportException ex)
            {
                MessageBox.Show(this, ex.Message, @Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            UpdateList();
            UpdateButtons();
        }

        private void _excelFileSelector_CheckedItemsChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void UpdateImporter()
        {
            _importer.OutputPath = _excelOptionsControl.OutputFolder;
            _importer.FormulaAsText = _excelOptionsControl.FormulaAsText;
            _importer.MergeSheets = _excelOptionsControl.MergeSheets;
            _importer.IsRdl = _excelOptionsControl.Type == ExcelOptionsUserControl.ReportType.Rdl;
        }

		private void ExcelOptionsControlOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			UpdateImporter();
			UpdateButtons();
		}
        #endregion


        #region Import RPX Page

        private void SelectRpxImport()
        {
            _importer.InputPath = _rpxImportPath;
            _importer.UpdateReportsList(_rpxSavedReports);
        }

        #endregion

        #region Import RPX Options Page

        private void SelectRpxOptions()
        {
            _rpxOptionsControl.UpdateReportList(_rpxSavedReports);
            _importer.InputPath = _rpxImportPath;
            _rpxOptionsControl.OutputFolder = string.IsNullOrEmpty(_importer.OutputPath) ? _importer.InputPath : _importer.OutputPath;
        }

        private void OnButtonSelectRpxPathClick(object sender, EventArgs e)
        {
            _selectFolderDialog.SelectedPath = _textBoxRpxPath.Text;
            if (_selectFolderDialog.ShowDialog() == DialogResult.OK)
                _textBoxRpxPath.Text = _selectFolderDialog.SelectedPath;
        }

        private void OnTextBoxRpxPathTextChanged(object sender, EventArgs e)
        {
            try
            {
                if (_textBoxRpxPath.Text != "" && !Directory.Exists(_textBoxRpxPath.Text))
                    _textBoxRpxPath.ForeColor = System.Drawing.Color.Red;
                else
                    _textBoxRpxPath.ForeColor = System.Drawing.SystemColors.WindowText;
                _rpxImportPath = _textBoxRpxPath.Text;
                _rpxOptionsControl.OutputFolder = _rpxImportPath;
                _importer.InputPath = _rpxImportPath;
                _rpxSavedReports = null;
                UpdateList(_rpxReports, ref _rpxSavedReports); 
            }
            catch (RpxImportException ex)
            {
                MessageBox.Show(this, ex.Message, @Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch (NotSupportedException ex)
            {
                MessageBox.Show(ex.Message);
            }
            UpdateButtons();
        }

        private void OnRpxReportsItemChecked(object sender, ItemCheckedEventArgs e)
        {
            OnItemChecked(_rpxReports, e.Item);
        }

        private void RpxOptionsControlOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            _importer.OutputPath = _rpxOptionsControl.OutputFolder;
            UpdateButtons();
        }
        #endregion

        #region Import RDL Page

        private void SelectRdlImport()
        {
            _importer.InputPath = _rdlImportPath;
            _importer.UpdateReportsList(_rdlSavedReports);
        }

        #endregion

        #region Import RDL Options Page

        private void SelectRdlOptions()
        {
            rdlOptionsUserControl1.UpdateReportList(_rdlSavedReports);
            _importer.InputPath = _rdlImportPath;
            rdlOptionsUserControl1.OutputFolder = string.IsNullOrEmpty(_importer.OutputPath) ? _importer.InputPath : _importer.OutputPath;
        }

        private void _buttonSelectRdlFile_Click(object sender, EventArgs e)
        {
            _selectFolderDialog.SelectedPath = _textBoxRdlPath.Text;
            if (_selectFolderDialog.ShowDialog() == DialogResult.OK)
                _textBoxRdlPath.Text = _selectFolderDialog.SelectedPath;
        }

        private void OnTextBoxRdlPathTextChanged(object sender, EventArgs e)
        {
            try
            {
                if (_textBoxRdlPath.Text != "" && !Directory.Exists(_textBoxRdlPath.Text))
                    _textBoxRdlPath.ForeColor = System.Drawing.Color.Red;
                else
                    _textBoxRdlPath.ForeColor = System.Drawing.SystemColors.WindowText;
                _rdlImportPath = _textBoxRdlPath.Text;
                rdlOptionsUserControl1.OutputFolder = _rdlImportPath;
                _importer.InputPath = _rdlImportPath;
                _rdlSavedReports = null;
                UpdateList(_rdlReports, ref _rdlSavedReports);
            }
            catch (RpxImportException ex)
            {
                MessageBox.Show(this, ex.Message, @Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch (NotSupportedException ex)
            {
                MessageBox.Show(ex.Message);
            }
            UpdateButtons();
        }

        private void OnRdlReportsItemChecked(object sender, ItemCheckedEventArgs e)
        {
            OnItemChecked(_rdlReports, e.Item);
        }

        private void RdlOptionsControlOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            _importer.OutputPath = rdlOptionsUserControl1.OutputFolder;
            UpdateButtons();
        }
		#endregion

		#region Nested Types

		private class ImportTraceFilter : TraceFilter
		{
			public override bool ShouldTrace(TraceEventCache cache, string source, TraceEventType eventType, int id, string formatOrMessage, object[] args, object data1, object[] data)
			{
				return eventType != TraceEventType.Information && source != "ExpressionInfo";
			}
		}

		private sealed class OutputFormatName
		{
			public OutputFormats Format { get; set; }
			public string Name { get; set; }
		}

		private sealed class PageDescription
		{
			public Func<TabPage> Prev;
			public Func<TabPage> Next;
			public Action Set;
			public Action Cancel;
			public bool IsFinishPage;
		}

		#endregion

		#region Designer

		private IContainer components;
		private TabControl _tabControl1;
		private TabPage _tabPage0_Welcome;
		private TabPage _tabPage1_SelectInputFormat;
		private Panel panel1;
		private Button _buttonBack;
		private Button _buttonNext;
		private Button _buttonCancel;
		private TabPage _tabPage2_ImportAccess;
		private TabPage _tabPage2_ImportCrystal;
		private TabPage _tabPage3_OutputFormat;
		private TabPage _tabPage4_ImportProgress;
		private TabPage _tabPage5_Finish;
		private HeadPanel _welcomePageHeader;
		private HeadPanel _inputFormatPageHeader;
		private HeadPanel _importAccessPageHeader;
		private HeadPanel _importCrystalPageHeader;
		private HeadPanel _outputFormatPageHeader;
		private HeadPanel _importProgressPageHeader;
		private HeadPanel _finishPageHeader;
		private Panel _panelLine;
		private Label _welcomeLabelStep1;
		private Label _welcomeCaptionLabel;
		private Label _welcomeLabelStep4;
		private Label _welcomeLabelStep3;
		private Label _welcomeLabelStep2;
		private GroupBox _groupBoxInputFormats;
		private Label _inputFormatCaptionLabel;
		private RadioButton _radioButtonInputFormatCrystal;
		private RadioButton _radioButtonInputFormatAccess;
		private TableLayoutPanel tableLayoutPanel1;
		private TextBox _textBoxAccessFileName;
		private Button _buttonSelectAccessFile;
		private OpenFileDialog _selectAccessFileDialog;
		private TableLayoutPanel tableLayoutPanel2;
		private TextBox _textBoxCrystalPath;
		private Button _buttonSelectCrystalPath;
		private FolderBrowserDialog _selectFolderDialog;
		private TableLayoutPanel tableLayoutPanel3;
		private TextBox _textBoxOutputPath;
		private Button _buttonOutputPath;
		private DataGridView _outputReports;
		private ListView _accessReports;
		private ListView _crystalReports;
		private DataGridViewTextBoxColumn _outReportNameColumn;
		private DataGridViewCheckBoxColumn _outputReportImportColumn;
		private DataGridViewComboBoxColumn _outReportFormatColumn;
		private Panel _importReportProgressPanel;
		private ProgressBar _importReportProgressBar;
		private Panel _importOverallProgresPanel;
		private ProgressBar _importOverallProgressBar;
		private Panel panel2;
		private CheckBox _openLogFile;
		private Label label2;
		private Label _lblImportSummary;
		private Button _buttonFinish;
		private Panel panel3;
		private Label _importReportProgressLabel;
		private Label _importReportProgressPercent;
		private Panel panel4;
		private Label _importOverallLabel;
		private Label _importOverallProgressPercent;
		private TabPage _tabPage_Analyze;
		private Panel panel5;
		private ProgressBar _analyzeProgressBar;
		private Panel panel7;
		private Label _analyzingReportProgressLabel;
		private Label _analyzingPercent;
		private HeadPanel _analyzeHeadPanel;
		private ProgressBar progressBar1;
		private Panel panel6;
		private Label label3;
		private Label label4;
		private Label _welcomeAnalyzingLabel;
		private ToolTip _toolTip;
		private RadioButton _radioButtonFormatExcel;
		private TabPage _tabPage2_ImportExcel;
		private HeadPanel headPanel1;
		private ReportsSelectorControl _excelFileSelector;
		private TabPage _tabPage3_ExcelOptions;
		private HeadPanel headPanel2;
		private ExcelOptionsUserControl _excelOptionsControl;
		private RadioButton _radioButtonInputFormatSection;
		private RadioButton _radioButtonInputFormatSSRS;
		private TabPage _tabPage2_ImportRpx;
		private HeadPanel _importRpxHeadPanel;
		private TableLayoutPanel tableLayoutPanel4;
		private TextBox _textBoxRpxPath;
		private Button _buttonSelectRpxFile;
		private ListView _rpxReports;
		private TabPage _tabPage3_OutputPath;
		private TableLayoutPanel tableLayoutPanel5;
		private TextBox _outputPathTextBox;
		private Button _outputPathSelectButton;
		private HeadPanel _outputPathPageHeader;
		private TabPage _tabPage2_RpxOptions;
		private RpxOptionsUserControl _rpxOptionsControl;
		private HeadPanel headPanel3;
		private PictureBox _inputFormatCrystalError;
		private PictureBox _inputFormatAccessError;
		private TabPage _tabPage2_ImportSSRS;
		private HeadPanel _impotSSRSHeadPanel;
		private TableLayoutPanel tableLayoutPanel6;
		private TextBox _textBoxRdlPath;
		private Button _buttonSelectRdlFile;
		private ListView _rdlReports;
		private TabPage _tabPage2_RdlOptions;
		private HeadPanel headPanel4;
		private RdlOptionsUserControl rdlOptionsUserControl1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportForm));
			this._tabControl1 = new TabControl();
			this._tabPage0_Welcome = new TabPage();
			this._welcomeLabelStep3 = new Label();
			this._welcomeLabelStep4 = new Label();
			this._welcomeAnalyzingLabel = new Label();
			this._welcomeLabelStep2 = new Label();
			this._welcomeLabelStep1 = new Label();
			this._welcomeCaptionLabel = new Label();
			this._welcomePageHeader = new HeadPanel();
			this._tabPage3_OutputPath = new TabPage();
			this.tableLayoutPanel5 = new TableLayoutPanel();
			this._outputPathTextBox = new TextBox();
			this._outputPathSelectButton = new Button();
			this._outputPathPageHeader = new HeadPanel();
			this._tabPage1_SelectInputFormat = new TabPage();
			this._inputFormatCrystalError = new PictureBox();
			this._inputFormatAccessError = new PictureBox();
			this._groupBoxInputFormats = new GroupBox();
			this._radioButtonInputFormatSection = new RadioButton();
			this._radioButtonInputFormatSSRS = new RadioButton();
			this._radioButtonFormatExcel = new RadioButton();
			this._radioButtonInputFormatCrystal = new RadioButton();
			this._radioButtonInputFormatAccess = new RadioButton();
			this._inputFormatCaptionLabel = new Label();
			this._inputFormatPageHeader = new HeadPanel();
			this._tabPage2_ImportRpx = new TabPage();
			this.tableLayoutPanel4 = new TableLayoutPanel();
			this._textBoxRpxPath = new TextBox();
			this._buttonSelectRpxFile = new Button();
			this._rpxReports = new ListView();
			this._importRpxHeadPanel = new HeadPanel();
			this._tabPage2_ImportSSRS = new TabPage();
			this.tableLayoutPanel6 = new TableLayoutPanel();
			this._textBoxRdlPath = new TextBox();
			this._buttonSelectRdlFile = new Button();
			this._rdlReports = new ListView();
			this._impotSSRSHeadPanel = new HeadPanel();
			this._tabPage2_RdlOptions = new TabPage();
			this.headPanel4 = new HeadPanel();
			this._tabPage2_RpxOptions = new TabPage();
			this._rpxOptionsControl = new RpxOptionsUserControl();
			this.headPanel3 = new HeadPanel();
			this._tabPage2_ImportAccess = new TabPage();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this._textBoxAccessFileName = new TextBox();
			this._buttonSelectAccessFile = new Button();
			this._accessReports = new ListView();
			this._importAccessPageHeader = new HeadPanel();
			this._tabPage2_ImportCrystal = new TabPage();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this._textBoxCrystalPath = new TextBox();
			this._buttonSelectCrystalPath = new Button();
			this._crystalReports = new ListView();
			this._importCrystalPageHeader = new HeadPanel();
			this._tabPage3_OutputFormat = new TabPage();
			this.tableLayoutPanel3 = new TableLayoutPanel();
			this._textBoxOutputPath = new TextBox();
			this._buttonOutputPath = new Button();
			this._outputReports = new DataGridView();
			this._outReportNameColumn = new DataGridViewTextBoxColumn();
			this._outputReportImportColumn = new DataGridViewCheckBoxColumn();
			this._outReportFormatColumn = new DataGridViewComboBoxColumn();
			this._outputFormatPageHeader = new HeadPanel();
			this._tabPage4_ImportProgress = new TabPage();
			this._importOverallProgresPanel = new Panel();
			this._importOverallProgressBar = new ProgressBar();
			this.panel4 = new Panel();
			this._importOverallLabel = new Label();
			this._importOverallProgressPercent = new Label();
			this._importReportProgressPanel = new Panel();
			this._importReportProgressBar = new ProgressBar();
			this.panel3 = new Panel();
			this._importReportProgressLabel = new Label();
			this._importReportProgressPercent = new Label();
			this._importProgressPageHeader = new HeadPanel();
			this._tabPage5_Finish = new TabPage();
			this.panel2 = new Panel();
			this._openLogFile = new CheckBox();
			this.label2 = new Label();
			this._lblImportSummary = new Label();
			this._finishPageHeader = new HeadPanel();
			this._tabPage_Analyze = new TabPage();
			this.panel5 = new Panel();
			this._analyzeProgressBar = new ProgressBar();
			this.panel7 = new Panel();
			this._analyzingReportProgressLabel = new Label();
			this._analyzingPercent = new Label();
			this._analyzeHeadPanel = new HeadPanel();
			this._tabPage2_ImportExcel = new TabPage();
			this._excelFileSelector = new ReportsSelectorControl();
			this.headPanel1 = new HeadPanel();
			this._tabPage3_ExcelOptions = new TabPage();
			this._excelOptionsControl = new ExcelOptionsUserControl();
			this.headPanel2 = new HeadPanel();
			this.panel1 = new Panel();
			this._buttonFinish = new Button();
			this._panelLine = new Panel();
			this._buttonBack = new Button();
			this._buttonNext = new Button();
			this._buttonCancel = new Button();
			this._selectAccessFileDialog = new OpenFileDialog();
			this._selectFolderDialog = new FolderBrowserDialog();
			this.progressBar1 = new ProgressBar();
			this.panel6 = new Panel();
			this.label3 = new Label();
			this.label4 = new Label();
			this._toolTip = new ToolTip(this.components);
			this.rdlOptionsUserControl1 = new RdlOptionsUserControl();
			this._tabControl1.SuspendLayout();
			this._tabPage0_Welcome.SuspendLayout();
			this._tabPage3_OutputPath.SuspendLayout();
			this.tableLayoutPanel5.SuspendLayout();
			this._tabPage1_SelectInputFormat.SuspendLayout();
			((ISupportInitialize)(this._inputFormatCrystalError)).BeginInit();
			((ISupportInitialize)(this._inputFormatAccessError)).BeginInit();
			this._groupBoxInputFormats.SuspendLayout();
			this._tabPage2_ImportRpx.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			this._tabPage2_ImportSSRS.SuspendLayout();
			this.tableLayoutPanel6.SuspendLayout();
			this._tabPage2_RdlOptions.SuspendLayout();
			this._tabPage2_RpxOptions.SuspendLayout();
			this._tabPage2_ImportAccess.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this._tabPage2_ImportCrystal.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this._tabPage3_OutputFormat.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			((ISupportInitialize)(this._outputReports)).BeginInit();
			this._tabPage4_ImportProgress.SuspendLayout();
			this._importOverallProgresPanel.SuspendLayout();
			this.panel4.SuspendLayout();
			this._importReportProgressPanel.SuspendLayout();
			this.panel3.SuspendLayout();
			this._tabPage5_Finish.SuspendLayout();
			this.panel2.SuspendLayout();
			this._tabPage_Analyze.SuspendLayout();
			this.panel5.SuspendLayout();
			this.panel7.SuspendLayout();
			this._tabPage2_ImportExcel.SuspendLayout();
			this._tabPage3_ExcelOptions.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel6.SuspendLayout();
			this.SuspendLayout();
			// 
			// _tabControl1
			// 
			this._tabControl1.Controls.Add(this._tabPage0_Welcome);
			this._tabControl1.Controls.Add(this._tabPage3_OutputPath);
			this._tabControl1.Controls.Add(this._tabPage1_SelectInputFormat);
			this._tabControl1.Controls.Add(this._tabPage2_ImportRpx);
			this._tabControl1.Controls.Add(this._tabPage2_ImportSSRS);
			this._tabControl1.Controls.Add(this._tabPage2_RdlOptions);
			this._tabControl1.Controls.Add(this._tabPage2_RpxOptions);
			this._tabControl1.Controls.Add(this._tabPage2_ImportAccess);
			this._tabControl1.Controls.Add(this._tabPage2_ImportCrystal);
			this._tabControl1.Controls.Add(this._tabPage3_OutputFormat);
			this._tabControl1.Controls.Add(this._tabPage4_ImportProgress);
			this._tabControl1.Controls.Add(this._tabPage5_Finish);
			this._tabControl1.Controls.Add(this._tabPage_Analyze);
			this._tabControl1.Controls.Add(this._tabPage2_ImportExcel);
			this._tabControl1.Controls.Add(this._tabPage3_ExcelOptions);
			resources.ApplyResources(this._tabControl1, "_tabControl1");
			this._tabControl1.Name = "_tabControl1";
			this._tabControl1.SelectedIndex = 0;
			// 
			// _tabPage0_Welcome
			// 
			this._tabPage0_Welcome.Controls.Add(this._welcomeLabelStep3);
			this._tabPage0_Welcome.Controls.Add(this._welcomeLabelStep4);
			this._tabPage0_Welcome.Controls.Add(this._welcomeAnalyzingLabel);
			this._tabPage0_Welcome.Controls.Add(this._welcomeLabelStep2);
			this._tabPage0_Welcome.Controls.Add(this._welcomeLabelStep1);
			this._tabPage0_Welcome.Controls.Add(this._welcomeCaptionLabel);
			this._tabPage0_Welcome.Controls.Add(this._welcomePageHeader);
			resources.ApplyResources(this._tabPage0_Welcome, "_tabPage0_Welcome");
			this._tabPage0_Welcome.Name = "_tabPage0_Welcome";
			this._tabPage0_Welcome.UseVisualStyleBackColor = true;
			// 
			// _welcomeLabelStep3
			// 
			resources.ApplyResources(this._welcomeLabelStep3, "_welcomeLabelStep3");
			this._welcomeLabelStep3.Name = "_welcomeLabelStep3";
			// 
			// _welcomeLabelStep4
			// 
			resources.ApplyResources(this._welcomeLabelStep4, "_welcomeLabelStep4");
			this._welcomeLabelStep4.Name = "_welcomeLabelStep4";
			// 
			// _welcomeAnalyzingLabel
			// 
			resources.ApplyResources(this._welcomeAnalyzingLabel, "_welcomeAnalyzingLabel");
			this._welcomeAnalyzingLabel.Name = "_welcomeAnalyzingLabel";
			// 
			// _welcomeLabelStep2
			// 
			resources.ApplyResources(this._welcomeLabelStep2, "_welcomeLabelStep2");
			this._welcomeLabelStep2.Name = "_welcomeLabelStep2";
			// 
			// _welcomeLabelStep1
			// 
			resources.ApplyResources(this._welcomeLabelStep1, "_welcomeLabelStep1");
			this._welcomeLabelStep1.Name = "_welcomeLabelStep1";
			// 
			// _welcomeCaptionLabel
			// 
			resources.ApplyResources(this._welcomeCaptionLabel, "_welcomeCaptionLabel");
			this._welcomeCaptionLabel.Name = "_welcomeCaptionLabel";
			// 
			// _welcomePageHeader
			// 
			this._welcomePageHeader.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._welcomePageHeader, "_welcomePageHeader");
			this._welcomePageHeader.Name = "_welcomePageHeader";
			// 
			// _tabPage3_OutputPath
			// 
			this._tabPage3_OutputPath.Controls.Add(this.tableLayoutPanel5);
			this._tabPage3_OutputPath.Controls.Add(this._outputPathPageHeader);
			resources.ApplyResources(this._tabPage3_OutputPath, "_tabPage3_OutputPath");
			this._tabPage3_OutputPath.Name = "_tabPage3_OutputPath";
			this._tabPage3_OutputPath.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel5
			// 
			resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
			this.tableLayoutPanel5.Controls.Add(this._outputPathTextBox, 0, 1);
			this.tableLayoutPanel5.Controls.Add(this._outputPathSelectButton, 1, 1);
			this.tableLayoutPanel5.Name = "tableLayoutPanel5";
			// 
			// _outputPathTextBox
			// 
			resources.ApplyResources(this._outputPathTextBox, "_outputPathTextBox");
			this._outputPathTextBox.Name = "_outputPathTextBox";
			this._outputPathTextBox.TextChanged += new EventHandler(this.OnOutputPathTextBoxTextChanged);
			// 
			// _outputPathSelectButton
			// 
			resources.ApplyResources(this._outputPathSelectButton, "_outputPathSelectButton");
			this._outputPathSelectButton.Name = "_outputPathSelectButton";
			this._outputPathSelectButton.UseVisualStyleBackColor = true;
			this._outputPathSelectButton.Click += new EventHandler(this.OnOutputPathButtonClick);
			// 
			// _outputPathPageHeader
			// 
			this._outputPathPageHeader.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._outputPathPageHeader, "_outputPathPageHeader");
			this._outputPathPageHeader.Name = "_outputPathPageHeader";
			// 
			// _tabPage1_SelectInputFormat
			// 
			this._tabPage1_SelectInputFormat.Controls.Add(this._inputFormatCrystalError);
			this._tabPage1_SelectInputFormat.Controls.Add(this._inputFormatAccessError);
			this._tabPage1_SelectInputFormat.Controls.Add(this._groupBoxInputFormats);
			this._tabPage1_SelectInputFormat.Controls.Add(this._inputFormatCaptionLabel);
			this._tabPage1_SelectInputFormat.Controls.Add(this._inputFormatPageHeader);
			resources.ApplyResources(this._tabPage1_SelectInputFormat, "_tabPage1_SelectInputFormat");
			this._tabPage1_SelectInputFormat.Name = "_tabPage1_SelectInputFormat";
			this._tabPage1_SelectInputFormat.UseVisualStyleBackColor = true;
			// 
			// _inputFormatCrystalError
			// 
			this._inputFormatCrystalError.Image = Resources.invalid;
			resources.ApplyResources(this._inputFormatCrystalError, "_inputFormatCrystalError");
			this._inputFormatCrystalError.Name = "_inputFormatCrystalError";
			this._inputFormatCrystalError.TabStop = false;
			this._toolTip.SetToolTip(this._inputFormatCrystalError, resources.GetString("_inputFormatCrystalError.ToolTip"));
			// 
			// _inputFormatAccessError
			// 
			this._inputFormatAccessError.Image = Resources.invalid;
			resources.ApplyResources(this._inputFormatAccessError, "_inputFormatAccessError");
			this._inputFormatAccessError.Name = "_inputFormatAccessError";
			this._inputFormatAccessError.TabStop = false;
			this._toolTip.SetToolTip(this._inputFormatAccessError, resources.GetString("_inputFormatAccessError.ToolTip"));
			// 
			// _groupBoxInputFormats
			// 
			this._groupBoxInputFormats.Controls.Add(this._radioButtonInputFormatSection);
			this._groupBoxInputFormats.Controls.Add(this._radioButtonInputFormatSSRS);
			this._groupBoxInputFormats.Controls.Add(this._radioButtonFormatExcel);
			this._groupBoxInputFormats.Controls.Add(this._radioButtonInputFormatCrystal);
			this._groupBoxInputFormats.Controls.Add(this._radioButtonInputFormatAccess);
			resources.ApplyResources(this._groupBoxInputFormats, "_groupBoxInputFormats");
			this._groupBoxInputFormats.Name = "_groupBoxInputFormats";
			this._groupBoxInputFormats.TabStop = false;
			// 
			// _radioButtonInputFormatSection
			// 
			resources.ApplyResources(this._radioButtonInputFormatSection, "_radioButtonInputFormatSection");
			this._radioButtonInputFormatSection.Name = "_radioButtonInputFormatSection";
			this._radioButtonInputFormatSection.TabStop = true;
			this._radioButtonInputFormatSection.UseVisualStyleBackColor = true;
			this._radioButtonInputFormatSection.CheckedChanged += new EventHandler(this.OnInputFormatCheckedChanged);
			// 
			// _radioButtonInputFormatSSRS
			// 
			resources.ApplyResources(this._radioButtonInputFormatSSRS, "_radioButtonInputFormatSSRS");
			this._radioButtonInputFormatSSRS.Name = "_radioButtonInputFormatSSRS";
			this._radioButtonInputFormatSSRS.TabStop = true;
			this._radioButtonInputFormatSSRS.UseVisualStyleBackColor = true;
			this._radioButtonInputFormatSSRS.CheckedChanged += new EventHandler(this.OnInputFormatCheckedChanged);
			// 
			// _radioButtonFormatExcel
			// 
			resources.ApplyResources(this._radioButtonFormatExcel, "_radioButtonFormatExcel");
			this._radioButtonFormatExcel.Name = "_radioButtonFormatExcel";
			this._radioButtonFormatExcel.TabStop = true;
			this._radioButtonFormatExcel.UseVisualStyleBackColor = true;
			this._radioButtonFormatExcel.CheckedChanged += new EventHandler(this.OnInputFormatCheckedChanged);
			// 
			// _radioButtonInputFormatCrystal
			// 
			resources.ApplyResources(this._radioButtonInputFormatCrystal, "_radioButtonInputFormatCrystal");
			this._radioButtonInputFormatCrystal.Name = "_radioButtonInputFormatCrystal";
			this._radioButtonInputFormatCrystal.TabStop = true;
			this._radioButtonInputFormatCrystal.UseVisualStyleBackColor = true;
			this._radioButtonInputFormatCrystal.CheckedChanged += new EventHandler(this.OnInputFormatCheckedChanged);
			// 
			// _radioButtonInputFormatAccess
			// 
			resources.ApplyResources(this._radioButtonInputFormatAccess, "_radioButtonInputFormatAccess");
			this._radioButtonInputFormatAccess.Name = "_radioButtonInputFormatAccess";
			this._radioButtonInputFormatAccess.TabStop = true;
			this._radioButtonInputFormatAccess.UseVisualStyleBackColor = true;
			this._radioButtonInputFormatAccess.CheckedChanged += new EventHandler(this.OnInputFormatCheckedChanged);
			// 
			// _inputFormatCaptionLabel
			// 
			resources.ApplyResources(this._inputFormatCaptionLabel, "_inputFormatCaptionLabel");
			this._inputFormatCaptionLabel.Name = "_inputFormatCaptionLabel";
			// 
			// _inputFormatPageHeader
			// 
			this._inputFormatPageHeader.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._inputFormatPageHeader, "_inputFormatPageHeader");
			this._inputFormatPageHeader.Name = "_inputFormatPageHeader";
			// 
			// _tabPage2_ImportRpx
			// 
			this._tabPage2_ImportRpx.Controls.Add(this.tableLayoutPanel4);
			this._tabPage2_ImportRpx.Controls.Add(this._importRpxHeadPanel);
			resources.ApplyResources(this._tabPage2_ImportRpx, "_tabPage2_ImportRpx");
			this._tabPage2_ImportRpx.Name = "_tabPage2_ImportRpx";
			this._tabPage2_ImportRpx.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel4
			// 
			resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
			this.tableLayoutPanel4.Controls.Add(this._textBoxRpxPath, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this._buttonSelectRpxFile, 1, 0);
			this.tableLayoutPanel4.Controls.Add(this._rpxReports, 0, 1);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			// 
			// _textBoxRpxPath
			// 
			resources.ApplyResources(this._textBoxRpxPath, "_textBoxRpxPath");
			this._textBoxRpxPath.Name = "_textBoxRpxPath";
			this._textBoxRpxPath.TextChanged += new EventHandler(this.OnTextBoxRpxPathTextChanged);
			// 
			// _buttonSelectRpxFile
			// 
			resources.ApplyResources(this._buttonSelectRpxFile, "_buttonSelectRpxFile");
			this._buttonSelectRpxFile.Name = "_buttonSelectRpxFile";
			this._buttonSelectRpxFile.UseVisualStyleBackColor = true;
			this._buttonSelectRpxFile.Click += new EventHandler(this.OnButtonSelectRpxPathClick);
			// 
			// _rpxReports
			// 
			this._rpxReports.CheckBoxes = true;
			this.tableLayoutPanel4.SetColumnSpan(this._rpxReports, 2);
			resources.ApplyResources(this._rpxReports, "_rpxReports");
			this._rpxReports.HideSelection = false;
			this._rpxReports.Name = "_rpxReports";
			this._rpxReports.UseCompatibleStateImageBehavior = false;
			this._rpxReports.View = View.List;
			this._rpxReports.ItemChecked += new ItemCheckedEventHandler(this.OnRpxReportsItemChecked);
			// 
			// _importRpxHeadPanel
			// 
			this._importRpxHeadPanel.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._importRpxHeadPanel, "_importRpxHeadPanel");
			this._importRpxHeadPanel.Name = "_importRpxHeadPanel";
			// 
			// _tabPage2_ImportSSRS
			// 
			this._tabPage2_ImportSSRS.Controls.Add(this.tableLayoutPanel6);
			this._tabPage2_ImportSSRS.Controls.Add(this._impotSSRSHeadPanel);
			resources.ApplyResources(this._tabPage2_ImportSSRS, "_tabPage2_ImportSSRS");
			this._tabPage2_ImportSSRS.Name = "_tabPage2_ImportSSRS";
			this._tabPage2_ImportSSRS.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel6
			// 
			resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
			this.tableLayoutPanel6.Controls.Add(this._textBoxRdlPath, 0, 0);
			this.tableLayoutPanel6.Controls.Add(this._buttonSelectRdlFile, 1, 0);
			this.tableLayoutPanel6.Controls.Add(this._rdlReports, 0, 1);
			this.tableLayoutPanel6.Name = "tableLayoutPanel6";
			// 
			// _textBoxRdlPath
			// 
			resources.ApplyResources(this._textBoxRdlPath, "_textBoxRdlPath");
			this._textBoxRdlPath.Name = "_textBoxRdlPath";
			this._textBoxRdlPath.TextChanged += new EventHandler(this.OnTextBoxRdlPathTextChanged);
			// 
			// _buttonSelectRdlFile
			// 
			resources.ApplyResources(this._buttonSelectRdlFile, "_buttonSelectRdlFile");
			this._buttonSelectRdlFile.Name = "_buttonSelectRdlFile";
			this._buttonSelectRdlFile.UseVisualStyleBackColor = true;
			this._buttonSelectRdlFile.Click += new EventHandler(this._buttonSelectRdlFile_Click);
			// 
			// _rdlReports
			// 
			this._rdlReports.CheckBoxes = true;
			this.tableLayoutPanel6.SetColumnSpan(this._rdlReports, 2);
			resources.ApplyResources(this._rdlReports, "_rdlReports");
			this._rdlReports.HideSelection = false;
			this._rdlReports.Name = "_rdlReports";
			this._rdlReports.UseCompatibleStateImageBehavior = false;
			this._rdlReports.View = View.List;
			this._rdlReports.ItemChecked += new ItemCheckedEventHandler(this.OnRdlReportsItemChecked);
			// 
			// _impotSSRSHeadPanel
			// 
			this._impotSSRSHeadPanel.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._impotSSRSHeadPanel, "_impotSSRSHeadPanel");
			this._impotSSRSHeadPanel.Name = "_impotSSRSHeadPanel";
			// 
			// _tabPage2_RdlOptions
			// 
			this._tabPage2_RdlOptions.Controls.Add(this.rdlOptionsUserControl1);
			this._tabPage2_RdlOptions.Controls.Add(this.headPanel4);
			resources.ApplyResources(this._tabPage2_RdlOptions, "_tabPage2_RdlOptions");
			this._tabPage2_RdlOptions.Name = "_tabPage2_RdlOptions";
			this._tabPage2_RdlOptions.UseVisualStyleBackColor = true;
			// 
			// headPanel4
			// 
			this.headPanel4.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this.headPanel4, "headPanel4");
			this.headPanel4.Name = "headPanel4";
			// 
			// _tabPage2_RpxOptions
			// 
			this._tabPage2_RpxOptions.Controls.Add(this._rpxOptionsControl);
			this._tabPage2_RpxOptions.Controls.Add(this.headPanel3);
			resources.ApplyResources(this._tabPage2_RpxOptions, "_tabPage2_RpxOptions");
			this._tabPage2_RpxOptions.Name = "_tabPage2_RpxOptions";
			this._tabPage2_RpxOptions.UseVisualStyleBackColor = true;
			// 
			// _rpxOptionsControl
			// 
			resources.ApplyResources(this._rpxOptionsControl, "_rpxOptionsControl");
			this._rpxOptionsControl.Name = "_rpxOptionsControl";
			this._rpxOptionsControl.OutputFolder = null;
			// 
			// headPanel3
			// 
			this.headPanel3.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this.headPanel3, "headPanel3");
			this.headPanel3.Name = "headPanel3";
			// 
			// _tabPage2_ImportAccess
			// 
			this._tabPage2_ImportAccess.Controls.Add(this.tableLayoutPanel1);
			this._tabPage2_ImportAccess.Controls.Add(this._importAccessPageHeader);
			resources.ApplyResources(this._tabPage2_ImportAccess, "_tabPage2_ImportAccess");
			this._tabPage2_ImportAccess.Name = "_tabPage2_ImportAccess";
			this._tabPage2_ImportAccess.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this._textBoxAccessFileName, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._buttonSelectAccessFile, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this._accessReports, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// _textBoxAccessFileName
			// 
			resources.ApplyResources(this._textBoxAccessFileName, "_textBoxAccessFileName");
			this._textBoxAccessFileName.Name = "_textBoxAccessFileName";
			this._textBoxAccessFileName.TextChanged += new EventHandler(this.OnAccessFileNameTextChanged);
			// 
			// _buttonSelectAccessFile
			// 
			resources.ApplyResources(this._buttonSelectAccessFile, "_buttonSelectAccessFile");
			this._buttonSelectAccessFile.Name = "_buttonSelectAccessFile";
			this._buttonSelectAccessFile.UseVisualStyleBackColor = true;
			this._buttonSelectAccessFile.Click += new EventHandler(this.OnSelectAccessFileClick);
			// 
			// _accessReports
			// 
			this._accessReports.CheckBoxes = true;
			this.tableLayoutPanel1.SetColumnSpan(this._accessReports, 2);
			resources.ApplyResources(this._accessReports, "_accessReports");
			this._accessReports.HideSelection = false;
			this._accessReports.MultiSelect = false;
			this._accessReports.Name = "_accessReports";
			this._accessReports.UseCompatibleStateImageBehavior = false;
			this._accessReports.View = View.List;
			this._accessReports.ItemChecked += new ItemCheckedEventHandler(this.OnAccessReportsItemChecked);
			// 
			// _importAccessPageHeader
			// 
			this._importAccessPageHeader.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._importAccessPageHeader, "_importAccessPageHeader");
			this._importAccessPageHeader.Name = "_importAccessPageHeader";
			// 
			// _tabPage2_ImportCrystal
			// 
			this._tabPage2_ImportCrystal.Controls.Add(this.tableLayoutPanel2);
			this._tabPage2_ImportCrystal.Controls.Add(this._importCrystalPageHeader);
			resources.ApplyResources(this._tabPage2_ImportCrystal, "_tabPage2_ImportCrystal");
			this._tabPage2_ImportCrystal.Name = "_tabPage2_ImportCrystal";
			this._tabPage2_ImportCrystal.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this._textBoxCrystalPath, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this._buttonSelectCrystalPath, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this._crystalReports, 0, 1);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// _textBoxCrystalPath
			// 
			resources.ApplyResources(this._textBoxCrystalPath, "_textBoxCrystalPath");
			this._textBoxCrystalPath.Name = "_textBoxCrystalPath";
			this._textBoxCrystalPath.TextChanged += new EventHandler(this.OnTextBoxCrystalPathTextChanged);
			// 
			// _buttonSelectCrystalPath
			// 
			resources.ApplyResources(this._buttonSelectCrystalPath, "_buttonSelectCrystalPath");
			this._buttonSelectCrystalPath.Name = "_buttonSelectCrystalPath";
			this._buttonSelectCrystalPath.UseVisualStyleBackColor = true;
			this._buttonSelectCrystalPath.Click += new EventHandler(this.OnButtonSelectCrystalPathClick);
			// 
			// _crystalReports
			// 
			this._crystalReports.CheckBoxes = true;
			this.tableLayoutPanel2.SetColumnSpan(this._crystalReports, 2);
			resources.ApplyResources(this._crystalReports, "_crystalReports");
			this._crystalReports.HideSelection = false;
			this._crystalReports.Name = "_crystalReports";
			this._crystalReports.UseCompatibleStateImageBehavior = false;
			this._crystalReports.View = View.List;
			this._crystalReports.ItemChecked += new ItemCheckedEventHandler(this.OnCrystalReportsItemChecked);
			// 
			// _importCrystalPageHeader
			// 
			this._importCrystalPageHeader.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._importCrystalPageHeader, "_importCrystalPageHeader");
			this._importCrystalPageHeader.Name = "_importCrystalPageHeader";
			// 
			// _tabPage3_OutputFormat
			// 
			this._tabPage3_OutputFormat.Controls.Add(this.tableLayoutPanel3);
			this._tabPage3_OutputFormat.Controls.Add(this._outputFormatPageHeader);
			resources.ApplyResources(this._tabPage3_OutputFormat, "_tabPage3_OutputFormat");
			this._tabPage3_OutputFormat.Name = "_tabPage3_OutputFormat";
			this._tabPage3_OutputFormat.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel3
			// 
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.Controls.Add(this._textBoxOutputPath, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this._buttonOutputPath, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this._outputReports, 0, 1);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// _textBoxOutputPath
			// 
			resources.ApplyResources(this._textBoxOutputPath, "_textBoxOutputPath");
			this._textBoxOutputPath.Name = "_textBoxOutputPath";
			this._textBoxOutputPath.TextChanged += new EventHandler(this.OnTextBoxOutputPathTextChanged);
			// 
			// _buttonOutputPath
			// 
			resources.ApplyResources(this._buttonOutputPath, "_buttonOutputPath");
			this._buttonOutputPath.Name = "_buttonOutputPath";
			this._buttonOutputPath.UseVisualStyleBackColor = true;
			this._buttonOutputPath.Click += new EventHandler(this.OnButtonOutputPathClick);
			// 
			// _outputReports
			// 
			this._outputReports.AllowUserToAddRows = false;
			this._outputReports.AllowUserToDeleteRows = false;
			this._outputReports.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this._outputReports.BackgroundColor = System.Drawing.SystemColors.Control;
			this._outputReports.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this._outputReports.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._outputReports.Columns.AddRange(new DataGridViewColumn[] {
				this._outReportNameColumn,
				this._outputReportImportColumn,
				this._outReportFormatColumn});
			this.tableLayoutPanel3.SetColumnSpan(this._outputReports, 2);
			resources.ApplyResources(this._outputReports, "_outputReports");
			this._outputReports.Name = "_outputReports";
			this._outputReports.RowHeadersVisible = false;
			this._outputReports.MouseClick += new MouseEventHandler(this.OutputReportsMouseClick);
			// 
			// _outReportNameColumn
			// 
			this._outReportNameColumn.DataPropertyName = "Name";
			resources.ApplyResources(this._outReportNameColumn, "_outReportNameColumn");
			this._outReportNameColumn.Name = "_outReportNameColumn";
			this._outReportNameColumn.ReadOnly = true;
			// 
			// _outputReportImportColumn
			// 
			this._outputReportImportColumn.DataPropertyName = "Import";
			resources.ApplyResources(this._outputReportImportColumn, "_outputReportImportColumn");
			this._outputReportImportColumn.Name = "_outputReportImportColumn";
			this._outputReportImportColumn.ReadOnly = true;
			// 
			// _outReportFormatColumn
			// 
			this._outReportFormatColumn.DataPropertyName = "OutputFormat";
			resources.ApplyResources(this._outReportFormatColumn, "_outReportFormatColumn");
			this._outReportFormatColumn.Name = "_outReportFormatColumn";
			// 
			// _outputFormatPageHeader
			// 
			this._outputFormatPageHeader.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._outputFormatPageHeader, "_outputFormatPageHeader");
			this._outputFormatPageHeader.Name = "_outputFormatPageHeader";
			// 
			// _tabPage4_ImportProgress
			// 
			this._tabPage4_ImportProgress.Controls.Add(this._importOverallProgresPanel);
			this._tabPage4_ImportProgress.Controls.Add(this._importReportProgressPanel);
			this._tabPage4_ImportProgress.Controls.Add(this._importProgressPageHeader);
			resources.ApplyResources(this._tabPage4_ImportProgress, "_tabPage4_ImportProgress");
			this._tabPage4_ImportProgress.Name = "_tabPage4_ImportProgress";
			this._tabPage4_ImportProgress.UseVisualStyleBackColor = true;
			// 
			// _importOverallProgresPanel
			// 
			this._importOverallProgresPanel.Controls.Add(this._importOverallProgressBar);
			this._importOverallProgresPanel.Controls.Add(this.panel4);
			resources.ApplyResources(this._importOverallProgresPanel, "_importOverallProgresPanel");
			this._importOverallProgresPanel.Name = "_importOverallProgresPanel";
			// 
			// _importOverallProgressBar
			// 
			resources.ApplyResources(this._importOverallProgressBar, "_importOverallProgressBar");
			this._importOverallProgressBar.Name = "_importOverallProgressBar";
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this._importOverallLabel);
			this.panel4.Controls.Add(this._importOverallProgressPercent);
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Name = "panel4";
			// 
			// _importOverallLabel
			// 
			resources.ApplyResources(this._importOverallLabel, "_importOverallLabel");
			this._importOverallLabel.Name = "_importOverallLabel";
			// 
			// _importOverallProgressPercent
			// 
			resources.ApplyResources(this._importOverallProgressPercent, "_importOverallProgressPercent");
			this._importOverallProgressPercent.Name = "_importOverallProgressPercent";
			// 
			// _importReportProgressPanel
			// 
			this._importReportProgressPanel.Controls.Add(this._importReportProgressBar);
			this._importReportProgressPanel.Controls.Add(this.panel3);
			resources.ApplyResources(this._importReportProgressPanel, "_importReportProgressPanel");
			this._importReportProgressPanel.Name = "_importReportProgressPanel";
			// 
			// _importReportProgressBar
			// 
			resources.ApplyResources(this._importReportProgressBar, "_importReportProgressBar");
			this._importReportProgressBar.Name = "_importReportProgressBar";
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this._importReportProgressLabel);
			this.panel3.Controls.Add(this._importReportProgressPercent);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// _importReportProgressLabel
			// 
			resources.ApplyResources(this._importReportProgressLabel, "_importReportProgressLabel");
			this._importReportProgressLabel.Name = "_importReportProgressLabel";
			// 
			// _importReportProgressPercent
			// 
			resources.ApplyResources(this._importReportProgressPercent, "_importReportProgressPercent");
			this._importReportProgressPercent.Name = "_importReportProgressPercent";
			// 
			// _importProgressPageHeader
			// 
			this._importProgressPageHeader.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._importProgressPageHeader, "_importProgressPageHeader");
			this._importProgressPageHeader.Name = "_importProgressPageHeader";
			// 
			// _tabPage5_Finish
			// 
			this._tabPage5_Finish.Controls.Add(this.panel2);
			this._tabPage5_Finish.Controls.Add(this.label2);
			this._tabPage5_Finish.Controls.Add(this._lblImportSummary);
			this._tabPage5_Finish.Controls.Add(this._finishPageHeader);
			resources.ApplyResources(this._tabPage5_Finish, "_tabPage5_Finish");
			this._tabPage5_Finish.Name = "_tabPage5_Finish";
			this._tabPage5_Finish.UseVisualStyleBackColor = true;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this._openLogFile);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// _openLogFile
			// 
			resources.ApplyResources(this._openLogFile, "_openLogFile");
			this._openLogFile.Checked = true;
			this._openLogFile.CheckState = CheckState.Checked;
			this._openLogFile.Name = "_openLogFile";
			this._openLogFile.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// _lblImportSummary
			// 
			resources.ApplyResources(this._lblImportSummary, "_lblImportSummary");
			this._lblImportSummary.Name = "_lblImportSummary";
			// 
			// _finishPageHeader
			// 
			this._finishPageHeader.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._finishPageHeader, "_finishPageHeader");
			this._finishPageHeader.Name = "_finishPageHeader";
			// 
			// _tabPage_Analyze
			// 
			this._tabPage_Analyze.Controls.Add(this.panel5);
			this._tabPage_Analyze.Controls.Add(this._analyzeHeadPanel);
			resources.ApplyResources(this._tabPage_Analyze, "_tabPage_Analyze");
			this._tabPage_Analyze.Name = "_tabPage_Analyze";
			this._tabPage_Analyze.UseVisualStyleBackColor = true;
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this._analyzeProgressBar);
			this.panel5.Controls.Add(this.panel7);
			resources.ApplyResources(this.panel5, "panel5");
			this.panel5.Name = "panel5";
			// 
			// _analyzeProgressBar
			// 
			resources.ApplyResources(this._analyzeProgressBar, "_analyzeProgressBar");
			this._analyzeProgressBar.Name = "_analyzeProgressBar";
			// 
			// panel7
			// 
			this.panel7.Controls.Add(this._analyzingReportProgressLabel);
			this.panel7.Controls.Add(this._analyzingPercent);
			resources.ApplyResources(this.panel7, "panel7");
			this.panel7.Name = "panel7";
			// 
			// _analyzingReportProgressLabel
			// 
			resources.ApplyResources(this._analyzingReportProgressLabel, "_analyzingReportProgressLabel");
			this._analyzingReportProgressLabel.Name = "_analyzingReportProgressLabel";
			// 
			// _analyzingPercent
			// 
			resources.ApplyResources(this._analyzingPercent, "_analyzingPercent");
			this._analyzingPercent.Name = "_analyzingPercent";
			// 
			// _analyzeHeadPanel
			// 
			this._analyzeHeadPanel.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this._analyzeHeadPanel, "_analyzeHeadPanel");
			this._analyzeHeadPanel.Name = "_analyzeHeadPanel";
			// 
			// _tabPage2_ImportExcel
			// 
			this._tabPage2_ImportExcel.Controls.Add(this._excelFileSelector);
			this._tabPage2_ImportExcel.Controls.Add(this.headPanel1);
			resources.ApplyResources(this._tabPage2_ImportExcel, "_tabPage2_ImportExcel");
			this._tabPage2_ImportExcel.Name = "_tabPage2_ImportExcel";
			this._tabPage2_ImportExcel.UseVisualStyleBackColor = true;
			// 
			// _excelFileSelector
			// 
			resources.ApplyResources(this._excelFileSelector, "_excelFileSelector");
			this._excelFileSelector.Name = "_excelFileSelector";
			this._excelFileSelector.SelectedFileChanged += new EventHandler<EventArgs>(this.OnExcelSelectedFileChanged);
			this._excelFileSelector.CheckedItemsChanged += new EventHandler<EventArgs>(this._excelFileSelector_CheckedItemsChanged);
			// 
			// headPanel1
			// 
			this.headPanel1.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this.headPanel1, "headPanel1");
			this.headPanel1.Name = "headPanel1";
			// 
			// _tabPage3_ExcelOptions
			// 
			this._tabPage3_ExcelOptions.Controls.Add(this._excelOptionsControl);
			this._tabPage3_ExcelOptions.Controls.Add(this.headPanel2);
			resources.ApplyResources(this._tabPage3_ExcelOptions, "_tabPage3_ExcelOptions");
			this._tabPage3_ExcelOptions.Name = "_tabPage3_ExcelOptions";
			this._tabPage3_ExcelOptions.UseVisualStyleBackColor = true;
			// 
			// _excelOptionsControl
			// 
			resources.ApplyResources(this._excelOptionsControl, "_excelOptionsControl");
			this._excelOptionsControl.FormulaAsText = false;
			this._excelOptionsControl.MergeSheets = false;
			this._excelOptionsControl.Name = "_excelOptionsControl";
			this._excelOptionsControl.OutputFolder = null;
			this._excelOptionsControl.Type = ExcelOptionsUserControl.ReportType.Rdl;
			// 
			// headPanel2
			// 
			this.headPanel2.BackColor = System.Drawing.Color.DarkSeaGreen;
			resources.ApplyResources(this.headPanel2, "headPanel2");
			this.headPanel2.Name = "headPanel2";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this._buttonFinish);
			this.panel1.Controls.Add(this._panelLine);
			this.panel1.Controls.Add(this._buttonBack);
			this.panel1.Controls.Add(this._buttonNext);
			this.panel1.Controls.Add(this._buttonCancel);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// _buttonFinish
			// 
			resources.ApplyResources(this._buttonFinish, "_buttonFinish");
			this._buttonFinish.DialogResult = DialogResult.Cancel;
			this._buttonFinish.Name = "_buttonFinish";
			this._buttonFinish.UseVisualStyleBackColor = true;
			this._buttonFinish.Click += new EventHandler(this.OnButtonFinishClick);
			// 
			// _panelLine
			// 
			this._panelLine.BorderStyle = BorderStyle.FixedSingle;
			resources.ApplyResources(this._panelLine, "_panelLine");
			this._panelLine.Name = "_panelLine";
			// 
			// _buttonBack
			// 
			resources.ApplyResources(this._buttonBack, "_buttonBack");
			this._buttonBack.Name = "_buttonBack";
			this._buttonBack.UseVisualStyleBackColor = true;
			this._buttonBack.Click += new EventHandler(this.OnButtonBackClick);
			// 
			// _buttonNext
			// 
			resources.ApplyResources(this._buttonNext, "_buttonNext");
			this._buttonNext.Name = "_buttonNext";
			this._buttonNext.UseVisualStyleBackColor = true;
			this._buttonNext.Click += new EventHandler(this.OnButtonNextClick);
			// 
			// _buttonCancel
			// 
			resources.ApplyResources(this._buttonCancel, "_buttonCancel");
			this._buttonCancel.DialogResult = DialogResult.Cancel;
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.UseVisualStyleBackColor = true;
			this._buttonCancel.Click += new EventHandler(this.OnButtonCancelClick);
			// 
			// _selectAccessFileDialog
			// 
			resources.ApplyResources(this._selectAccessFileDialog, "_selectAccessFileDialog");
			// 
			// progressBar1
			// 
			resources.ApplyResources(this.progressBar1, "progressBar1");
			this.progressBar1.Name = "progressBar1";
			// 
			// panel6
			// 
			this.panel6.Controls.Add(this.label3);
			this.panel6.Controls.Add(this.label4);
			resources.ApplyResources(this.panel6, "panel6");
			this.panel6.Name = "panel6";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// rdlOptionsUserControl1
			// 
			resources.ApplyResources(this.rdlOptionsUserControl1, "rdlOptionsUserControl1");
			this.rdlOptionsUserControl1.Name = "rdlOptionsUserControl1";
			this.rdlOptionsUserControl1.OutputFolder = null;
			// 
			// ImportForm
			// 
			this.AcceptButton = this._buttonFinish;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this._buttonCancel;
			this.Controls.Add(this._tabControl1);
			this.Controls.Add(this.panel1);
			this.Name = "ImportForm";
			this.FormClosing += new FormClosingEventHandler(this.ImportFormFormClosing);
			this.Load += new EventHandler(this.ImportFormLoad);
			this._tabControl1.ResumeLayout(false);
			this._tabPage0_Welcome.ResumeLayout(false);
			this._tabPage3_OutputPath.ResumeLayout(false);
			this.tableLayoutPanel5.ResumeLayout(false);
			this.tableLayoutPanel5.PerformLayout();
			this._tabPage1_SelectInputFormat.ResumeLayout(false);
			((ISupportInitialize)(this._inputFormatCrystalError)).EndInit();
			((ISupportInitialize)(this._inputFormatAccessError)).EndInit();
			this._groupBoxInputFormats.ResumeLayout(false);
			this._groupBoxInputFormats.PerformLayout();
			this._tabPage2_ImportRpx.ResumeLayout(false);
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this._tabPage2_ImportSSRS.ResumeLayout(false);
			this.tableLayoutPanel6.ResumeLayout(false);
			this.tableLayoutPanel6.PerformLayout();
			this._tabPage2_RdlOptions.ResumeLayout(false);
			this._tabPage2_RpxOptions.ResumeLayout(false);
			this._tabPage2_ImportAccess.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this._tabPage2_ImportCrystal.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this._tabPage3_OutputFormat.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			((ISupportInitialize)(this._outputReports)).EndInit();
			this._tabPage4_ImportProgress.ResumeLayout(false);
			this._importOverallProgresPanel.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this._importReportProgressPanel.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this._tabPage5_Finish.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this._tabPage_Analyze.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.panel7.ResumeLayout(false);
			this.panel7.PerformLayout();
			this._tabPage2_ImportExcel.ResumeLayout(false);
			this._tabPage3_ExcelOptions.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel6.ResumeLayout(false);
			this.panel6.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
#endif
