/*
 * Hosts a multi-step wizard in a fixed-size dialog. The top panel shows the page for the manager's
 * current step, and a bottom row of buttons is bound to the manager's commands and visibility
 * flags. The constructor builds the controls, then BindToModel subscribes to the manager. When
 * ActiveViewModel changes, BindToViewModel rebinds the test-connection button and hands parameter
 * and advanced-option callbacks to a ReportViewModel. A CurrentStep change swaps the page built by
 * CreatePage, and any finish state other than None closes the dialog with OK. Every subscription
 * is kept as an IDisposable so it can be released on rebind or dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// A form that hosts the data binding wizard view model/user controls
	/// </summary>
	internal class DataBindingWizardForm : Form
	{
        /// <summary>
        /// Source of every command, step, title and busy flag that the form binds to; the form
        /// never advances the wizard itself.
        /// </summary>
        private WizardManager _manager;
        private ControlFactory _ui;
        /// <summary>
        /// Subscriptions to the manager, created once per BindToModel call and released by
        /// ClearBindings.
        /// </summary>
        private List<IDisposable> _bindings;
        /// <summary>
        /// Subscriptions to the active view model, kept apart from _bindings so they can be
        /// replaced whenever ActiveViewModel changes without touching the manager bindings.
        /// </summary>
        private List<IDisposable> _viewModelBindings;
        private Panel _mainPanel;
        private Button _helpButton;
        private Button _backButton;
        private Button _cancelButton;
        private Button _nextButton;
        private Button _finishButton;
        private Button _testConnectionButton;
        private Button _skipAndCreateButton;
        private TableLayoutPanel _buttonsPanel;
        /// <summary>
        /// Position in _buttonsPanel.ColumnStyles of the column between the skip and back buttons;
        /// the back-visibility binding swaps the style at this index.
        /// </summary>
        private int _backGapColumnStyleIndex;

		/// <summary>
		/// InitializeComponent must run before BindToModel, because the bindings reference the
		/// buttons and panels that it creates.
		/// </summary>
		public DataBindingWizardForm(WizardManager manager, ControlFactory ui) {
            _bindings = new List<IDisposable>();
            _viewModelBindings = new List<IDisposable>();
			_manager = manager;
			_ui = ui;

			InitializeComponent();
            BindToModel();
		}

        /// <summary>
        /// Builds a main panel over a splitter and a 60-pixel button row. The button row gets
        /// eleven column styles, then a gap is inserted at index 4, giving twelve columns: 0 help,
        /// 1 test connection, 2 percent filler, 3 skip, 4 gap, 5 back, 6 gap, 7 next, 8 gap, 9
        /// finish, 10 gap, 11 cancel. The filler pushes the skip through cancel buttons to the
        /// right edge. The client height adds 60 to the default height to make room for the button
        /// row.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
			Name = "DataBindingWizard";
            BackColor = _ui.Colors.Window;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96, 96);

            var tlMain = new TableLayoutPanel
            {
                RowCount = 2, ColumnCount = 1, Dock = DockStyle.Fill, Padding = Padding.Empty
            };
            tlMain.ColumnStyles.Add(ControlFactory.ColumnPercent(100));
            tlMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            tlMain.RowStyles.Add(new RowStyle(SizeType.Absolute, 1));
            tlMain.RowStyles.Add(new RowStyle());
            tlMain.Margin = Padding.Empty;

            _mainPanel = new Panel {Dock = DockStyle.Fill, Padding = ColumnWidth.MainPanelPadding, Margin = Padding.Empty};
            tlMain.Controls.Add(_mainPanel, 0, 0);

            _helpButton = ControlFactory.Button(DataBindingWizardResources.HelpButtonCaption, b =>
            {
                b.Visible = false;
                b.TabIndex = 103;
                b.Dock = DockStyle.Left;
                b.Click += HelpButtonClick;
            });

            _backButton = ControlFactory.Button(DataBindingWizardResources.BackButtonCaption, b => {
                b.Visible = false;
                b.TabIndex = 103;
                b.Dock = DockStyle.Left;
            });

            _cancelButton = ControlFactory.Button(CommonSmartPanel.CancelButtonCaption, b => {
                b.Margin = Padding.Empty;
                b.DialogResult = DialogResult.Cancel;
                b.TabIndex = 104;
                b.Dock = DockStyle.Left;
            });
            CancelButton = _cancelButton;

            _nextButton = ControlFactory.Button(DataBindingWizardResources.NextButtonCaption, b => {
                b.TabIndex = 101;
                b.Dock = DockStyle.Left;
            });
            AcceptButton = _nextButton;

            _finishButton = ControlFactory.Button(DataBindingWizardResources.FinishButtonCaption, b =>
            {
                b.TabIndex = 102;
                b.Dock = DockStyle.Left;
            });

            _testConnectionButton = ControlFactory.Button(DataBindingWizardResources.TestConnectionCaption, b =>
            {
                b.Margin = Padding.Empty;
                b.Width = 125;
                b.TabIndex = 100;
                b.Dock = DockStyle.Left;
                b.Visible = false;
            });

            _skipAndCreateButton = ControlFactory.Button(DataBindingWizardResources.SkipAndCreateCaption, b =>
            {
                b.TabIndex = 99;
                b.Dock = DockStyle.Left;
                b.Width = 125;
            });

            _backGapColumnStyleIndex = 4;
            _buttonsPanel = new TableLayoutPanel
            {
                Height = 60,
                BackColor = ControlFactory.ButtonsPanelBackColor,
                Padding = ColumnWidth.ButtonPanelPadding, Dock = DockStyle.Fill, Margin = Padding.Empty, BorderStyle = BorderStyle.None, RowCount = 1
            };
            _buttonsPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnAuto()); // help button
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnAuto()); // test connection button
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnPercent(100));
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnAuto()); // skip button
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnAuto()); // back button
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnGap());
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnAuto()); // next button
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnGap());
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnAuto()); // finish button
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnGap());
            _buttonsPanel.ColumnStyles.Add(ControlFactory.ColumnAuto()); // cancel button
            _buttonsPanel.ColumnStyles.Insert(_backGapColumnStyleIndex, ControlFactory.ColumnGap());

            _buttonsPanel.Controls.Add(_helpButton, 0, 0);
            _buttonsPanel.Controls.Add(_testConnectionButton, 1, 0);
            _buttonsPanel.Controls.Add(_skipAndCreateButton, 3, 0);
            _buttonsPanel.Controls.Add(_backButton, 5, 0);
            _buttonsPanel.Controls.Add(_nextButton, 7, 0);
            _buttonsPanel.Controls.Add(_finishButton, 9, 0);
            _buttonsPanel.Controls.Add(_cancelButton, 11, 0);

            tlMain.Controls.Add(ControlFactory.HorizontalSplitter(), 0, 1);
            tlMain.Controls.Add(_buttonsPanel, 0, 2);

            DockPadding.All = 0;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(ColumnWidth.DefaultClientSize.Width, ColumnWidth.DefaultClientSize.Height + 60);
            MinimumSize = Size;
            MaximizeBox = false;
            MinimizeBox = false;

            Controls.Add(tlMain);

            ResumeLayout(true);
        }

        /// <summary>
        /// Opens an EditorDialog on the report view model's parameter collection. It returns true
        /// only when the dialog is not cancelled and a selected item with a non-empty name exists.
        /// </summary>
        private bool TryGetSelectedParameter(string name, out ParameterItem parameter)
        {
            // Only a ReportViewModel carries Parameters. SelectParameter, the sole caller, is
            // handed out only to ReportViewModel instances.
            if (_manager.ActiveViewModel is not ReportViewModel p)
            {
                throw new NotSupportedException($"{_manager.ActiveViewModel.GetType()} doesn't support this method.");
            }
            // The default name is set on the shared parameters view model before the dialog is
            // created on it.
            p.Parameters.DefaultParameterName = name;
            var vm = p.Parameters;
            var form = new EditorDialog(vm, _ui)
            {
                StartPosition = FormStartPosition.CenterParent
            };
            // Only Cancel aborts here. Any other dialog result goes on to read the selection.
            if (form.ShowDialog(this) == DialogResult.Cancel)
            {
                parameter = null;
                return false;
            }

            // The first selected item wins. No selection, or a selection with an empty name, both
            // yield false.
            var result = vm.Items.FirstOrDefault(i => i.IsSelected);
            if (string.IsNullOrEmpty(result?.Name))
            {
                parameter = null;
                return false;
            }

            parameter = result;
            return true;
        }

        /// <summary>
        /// Clears earlier bindings first, so a repeated call replaces the subscriptions instead of
        /// stacking duplicates.
        /// </summary>
        private void BindToModel()
        {
            ClearBindings();
            _bindings.AddRange(new []
            {
                _cancelButton.Bind(_manager.CancelCmd),
                _backButton.Bind(_manager.BackCmd),
                _skipAndCreateButton.Bind(_manager.SkipAndCreateCmd),
                _helpButton.Bind(_manager, m => m.HelpButtonVisible, (b, v) => b.Visible = v),
                _backButton.Bind(_manager, m => m.BackButtonVisible,
                    (b, v) =>
                    {
                        // The gap column is replaced, not edited. A shown back button gets a gap
                        // column, and a hidden one gets an auto column, which holds no control and
                        // so collapses, removing the extra spacing.
                        _buttonsPanel.ColumnStyles.RemoveAt(_backGapColumnStyleIndex);
                        var style = v ? ControlFactory.ColumnGap() : ControlFactory.ColumnAuto();
                        _buttonsPanel.ColumnStyles.Insert(_backGapColumnStyleIndex, style);
                        b.Visible = v;
                    }),
                _skipAndCreateButton.Bind(_manager, m => m.SkipAndCreateVisible,
                    (b, v) =>
                    {
                        // Enabled is recomputed from the command each time visibility changes, so
                        // the button reappears with the command's current state.
                        b.Visible = v; 
                        b.Enabled = _manager.SkipAndCreateCmd.CanExecute(null);
                    }),
                _nextButton.Bind(_manager.NextCmd),
                _finishButton.Bind(_manager.FinishCmd, () => WizardSteps.FinishState.CommonFinish),
                this.Bind(_manager, m => m.ActiveViewModel, (_, _) => BindToViewModel()),
                this.Bind(_manager, m => m.CurrentStep, (_, v) =>
                {
                    // Declared outside the try so the focus step after ResumeLayout can see the
                    // page that was added.
                    Control newStep = null;

                    // Layout is suspended while the old page is removed and the new one added. The
                    // finally block resumes it even if CreatePage throws for an unknown step.
                    SuspendLayout();
                    try
                    {
                        // remove existing child control
                        foreach (var ctrl in _mainPanel.Controls.OfType<Control>())
                        {
                            // Clears the previous step's page so the main panel only ever hosts
                            // one page.
                            _mainPanel.Controls.Remove(ctrl);
                        }

                        // Builds a fresh page on every step change. CreatePage throws
                        // InvalidOperationException for step types it does not map.
                        newStep = CreatePage(v);

                        // The same button tests a web request on the WebApiConnection step and a
                        // connection on every other step, so its caption follows the step.
                        _testConnectionButton.Text = v is WizardSteps.StepDefinitions.WebApiConnection
                            ? DataBindingWizardResources.TestRequestCaption
                            : DataBindingWizardResources.TestConnectionCaption;
                        
                        // Fill docking makes the page take the whole main panel.
                        newStep.Dock = DockStyle.Fill;
                        _mainPanel.Controls.Add(newStep);
                    }
                    finally
                    {
                        ResumeLayout(true);
                    }

                    // A control named "DefaultFocus" gets selection only when moving forward.
                    // Going back to a previous step leaves focus where the manager or page puts
                    // it.
                    if (!_manager.InProgressToPreviousStep && newStep != null)
                    {
                        (newStep.Controls.Find("DefaultFocus", true).FirstOrDefault())?.Select();
                    }
                }),
                this.Bind(_manager, m => m.CurrentFinishState , (_, v) => {
                    // None means the wizard is still running.
                    if (v == WizardSteps.FinishState.None) {
                        return;
                    }
                    // Any other finish state sets DialogResult, which closes the dialog when it is
                    // shown modally.
                    DialogResult = DialogResult.OK;
                }),
                this.Bind(_manager, m => m.Title, (_, v) => Text = v),
                this.Bind(_manager, m => m.IsBusy, (_, v) =>
                {
                    // While busy, both the page and the buttons are disabled and the wait cursor
                    // is shown. When busy ends, they are re-enabled and focus returns to the
                    // "DefaultFocus" control, if one exists.
                    if (v)
                    {
                        _mainPanel.Enabled = false;
                        _buttonsPanel.Enabled = false;
                        Cursor = Cursors.WaitCursor;
                    }
                    else
                    {
                        _mainPanel.Enabled = true;
                        _buttonsPanel.Enabled = true;
                        Cursor = Cursors.Default;
                        _mainPanel.Controls.Find("DefaultFocus", true).FirstOrDefault()?.Focus();
                    }
                }),
                _manager.InfoViewModel.Bind(m => m.Message,  this, (_, v) =>
                {
                    // A null message is ignored. Error messages open a modal ErrorDialog with
                    // type, text and details, and every other type opens an information box titled
                    // with the success caption.
                    if (v != null)
                    {
                        if (v.Value.Type == InfoPanelMessageType.Error)
                        {
                            var f = new ErrorDialog(v.Value.ErrorType, v.Value.Message, v.Value.Details)
                            {
                                StartPosition = FormStartPosition.CenterParent
                            };
                            f.ShowDialog(_);
                        }
                        else
                        {
                            MessageBox.Show(_, v.Value.Message, DataBindingWizardResources.SuccessMessageFormTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                })
            });
        }

        /// <summary>
        /// Rebinds the test-connection button to the new active view model. For anything other than
        /// a ReportViewModel it only drops the old bindings, leaving the button unbound.
        /// </summary>
        private void BindToViewModel()
        {
            ClearViewModelBindings();
            var m = _manager.ActiveViewModel;
            if (m is not ReportViewModel vm)
            {
                return;
            }

            // Lets the view model ask the form for modal UI. These local functions close over this
            // form and vm.
            vm.SetParameter = SelectParameter;
            vm.AdvancedOptions = EditAdvancedOptions;

            _viewModelBindings.AddRange(new[]
            {
                _testConnectionButton.Bind(vm.TestConnectionVm.TestConnectionCommand),
                _testConnectionButton.Bind(vm.TestConnectionVm, x => x.TestConnectionButtonVisible, (b, v) =>
                {
                    b.Visible = v;
                    // Enabled is refreshed from the command alongside visibility, and again
                    // whenever ConnectionState changes, so the button tracks the command's
                    // CanExecute.
                    b.Enabled = vm.TestConnectionVm.TestConnectionCommand.CanExecute(null);
                }),
                _testConnectionButton.Bind(vm.TestConnectionVm, m => m.ConnectionState,
                    (b, _) =>  b.Enabled = vm.TestConnectionVm.TestConnectionCommand.CanExecute(null))
            });

            // Invokes the callback only when a parameter was chosen. It passes the raw name and
            // the name formatted through UIRepresentationParameterPattern.
            void SelectParameter(Action<ParameterInfo> callback, string userParamName)
            {
                if(TryGetSelectedParameter(userParamName, out var parameter)){
                    callback(new ParameterInfo(parameter.Name, string.Format(ParameterStrings.UIRepresentationParameterPattern, parameter.Name)));
                }
            }

            // Edits a copy so that cancelling leaves the caller's options untouched. On OK the
            // original is cleared and rebuilt from the copy's valid keys only. For example, three
            // edited keys with one invalid leave query with two keys.
            void EditAdvancedOptions(AdvancedOptionsModel query, string designer)
            {
                using var q = new AdvancedOptionsModel(query);
                using var f = new AdvancedOptionsDialog(q, _ui) {
                    Text = designer,
                    StartPosition = FormStartPosition.CenterParent
                };
                if (f.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // Clearing before re-adding keeps keys that were removed in the dialog from
                // surviving in the original.
                query.Clear();
                foreach (var p in q.Keys.Where(p => p.IsValid))
                {
                    var sp = query.AddNewKey();
                    sp.Name = p.Name;
                    sp.Value = p.Value;
                }
            }
        }

        /// <summary>
        /// Disposes each manager subscription, skipping null entries, and empties the list so later
        /// calls do nothing.
        /// </summary>
        private void ClearBindings()
        {
            _bindings.ForEach(a => a?.Dispose());
            _bindings.Clear();
        }

        /// <summary>
        /// Same pattern as ClearBindings, but only for the view-model subscriptions.
        /// </summary>
        private void ClearViewModelBindings()
        {
            _viewModelBindings.ForEach(a => a?.Dispose());
            _viewModelBindings.Clear();
        }

        /// <summary>
        /// Swallows a double-click on the non-client area, such as the title bar, so it does not
        /// toggle the window state. All other messages go to the base handler.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_NCLBUTTONDBLCLK = 0xA3;
            if (m.Msg == WM_NCLBUTTONDBLCLK) {
                m.Result = IntPtr.Zero;
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Disposes the manager bindings and the buttons panel plus four of the buttons, then nulls
        /// _bindings before the base class disposes the remaining controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearBindings();
                _backButton?.Dispose();
                _nextButton?.Dispose();
                _finishButton?.Dispose();
                _cancelButton?.Dispose();
                _buttonsPanel?.Dispose();
                _bindings = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Maps each wizard step type to a new page control that wraps the step's view model.
        /// Generic connection steps are told apart by their type argument. Any step not listed
        /// throws, which stops the page swap in the CurrentStep binding.
        /// </summary>
        private Control CreatePage(WizardSteps.WizardStep2<INotifyPropertyChanged> p)
        {
            switch (p)
            {
                case WizardSteps.StepDefinitions.NewReport np:
                    return new ReportTypePage(np.ViewModel, _ui);
                case WizardSteps.StepDefinitions.SampleReportStep srp:
                    // The sample report page is given the form's button row as well as its view
                    // model.
                    return new ReportSelectionPanel(srp.ViewModel, _ui, _buttonsPanel);
                case WizardSteps.StepDefinitions.PageSettingsStep psp:
                    {
                        // An RdlDashboard report gets the alternative page settings view; every
                        // other report type, or a non-report view model, gets the standard one.
                        if (_manager.ActiveViewModel is ReportViewModel customVm && customVm.Model.ReportType == ReportWizardReportType.RdlDashboard)
                        {
                            return new PageSettingsView2(psp.ViewModel, _ui);
                        }
                        return new PageSettingsView(psp.ViewModel, _ui);
                    }
                case WizardSteps.StepDefinitions.DataSource dsp:
                    return new DataSourceSelectorView(dsp.ViewModel, _ui);
                case WizardSteps.StepDefinitions.SqlConnection<MsSqlConnectionModel> sqlCp:
                    return new ConnectionStringEditor<MsSqlConnectionModel>(sqlCp.ViewModel, _ui, DataBindingWizardResources.MSSQLConnectionTitle, new MsSqlConnectionPanel(sqlCp.ViewModel.DataSourceViewModel, _ui));
                case WizardSteps.StepDefinitions.SqlConnection<PgSqlConnectionViewModel> pgsqlCp:
                    return new ConnectionStringEditor<PgSqlConnectionViewModel>(pgsqlCp.ViewModel, _ui, DataBindingWizardResources.PostgreSQLConnectionTitle, new PgSqlConnectionPanel(pgsqlCp.ViewModel.DataSourceViewModel, _ui));
                case WizardSteps.StepDefinitions.SqlConnection<SqliteConnectionModel> sqliteCp:
                    return new ConnectionStringEditor<SqliteConnectionModel>(sqliteCp.ViewModel, _ui, DataBindingWizardResources.SQLiteConnectionTitle, new SqliteSourcePanel(sqliteCp.ViewModel.DataSourceViewModel, _ui));
                case WizardSteps.StepDefinitions.SqlConnection<MySqlConnectionModel> mySqlCp:
                    return new ConnectionStringEditor<MySqlConnectionModel>(mySqlCp.ViewModel, _ui, DataBindingWizardResources.MySqlConnectionTitle, new MySqlConnectionEditor(mySqlCp.ViewModel.DataSourceViewModel, _ui));
                case WizardSteps.StepDefinitions.XmlConnection xp:
                    return new XmlConnectionEditor2(xp.ViewModel, _ui);
                case WizardSteps.StepDefinitions.CsvConnection cp:
                    return new CsvConnectionPanel(cp.ViewModel, _ui);
                case WizardSteps.StepDefinitions.JsonConnection jp:
                    return new JsonFilePathPanel(jp.ViewModel, _ui);
                case WizardSteps.StepDefinitions.SqlDataSets sdp:
                    // The page title depends on the step's DataSource. GetDataSetsTitle throws for
                    // any source other than the four SQL kinds.
                    return new EditorPage<SqlDataSetItem>(GetDataSetsTitle(sdp.DataSource), sdp.ViewModel.DataSets, _ui, new CollectionListPage<SqlDataSetItem>(
                            sdp.ViewModel.DataSets, _ui,"DataSetName"),
                        new SqlDatasetPanel(_ui), 0);
                case WizardSteps.StepDefinitions.ObjectDataSets odp:
                    return new DataClassesPage(odp.ViewModel, _ui);
                case WizardSteps.StepDefinitions.JsonDataSets jp:
                    return new EditorPage<DataSetItem>(DataBindingWizardResources.JsonDataSetsStepTitle, jp.ViewModel.DataSets, _ui, new CollectionListPage<DataSetItem>(
                            jp.ViewModel.DataSets, _ui, "DataSetName"),
                        new DataSetQueryPanel(_ui), 0);
                case WizardSteps.StepDefinitions.ObjectConnection op:
                    return new AssemblySelectionPage(op.ViewModel, _ui);
                case WizardSteps.StepDefinitions.XmlDataSets xp:
                    return new EditorPage<DataSetItem>(DataBindingWizardResources.XmlDataSetsStepTitle, xp.ViewModel.DataSets, _ui, new CollectionListPage<DataSetItem>(
                            xp.ViewModel.DataSets, _ui, "DataSetName"),
                        new DataSetQueryPanel(_ui), 0);
                case WizardSteps.StepDefinitions.CsvDataSets cp:
                    return new CsvFieldsEditor(_ui, cp.ViewModel);
                case WizardSteps.StepDefinitions.WebApiConnection wac:
                    return new WebApiRequestEditor(wac.ViewModel, _ui);
                case WizardSteps.StepDefinitions.ExcelConnection exc:
                    return new ExcelFilePathPanel(exc.ViewModel, _ui);
                case WizardSteps.StepDefinitions.ExcelDataSets edp:
                    return new EditorPage<ExcelDataSetItem>(DataBindingWizardResources.ExcelDataSetsStepTitle, edp.ViewModel.DataSets, _ui, new CollectionListPage<ExcelDataSetItem>(
                            edp.ViewModel.DataSets, _ui, "DataSetName"),
                        new ExcelSourcePanel(_ui, true), 0);

                /*Table Wizard*/
                case WizardSteps.StepDefinitions.AddDataRegion adrp:
                    return new DataRegionSelector(adrp.ViewModel, _ui);
                case WizardSteps.StepDefinitions.TableFields tfsp:
                    return new FieldSelectionPanel(tfsp.ViewModel, _ui, DataBindingWizardResources.TableFieldsSelectDescription);
                case WizardSteps.StepDefinitions.TablixFields tixPage:
                    return new FieldSelectionPanel(tixPage.ViewModel, _ui, DataBindingWizardResources.TablixFieldsSelectDescription);
                case WizardSteps.StepDefinitions.TableGrouping tgsp:
                    return CreateTableGroupingsPage(tgsp);
                case WizardSteps.StepDefinitions.TableColumns tcsp:
                    return new EditorPage<TableColumnOptions>(DataBindingWizardResources.TableColumnsHeader, tcsp.ViewModel.Groupings, _ui, new CollectionListPage<TableColumnOptions>(
                            tcsp.ViewModel.Groupings, _ui, "GroupName"),
                        new SummaryOptionsControl(_ui), 230);
                case WizardSteps.StepDefinitions.TablixRowGrouping trgp:
                    return CreateTablixRowGroupingPage(trgp);
                case WizardSteps.StepDefinitions.TablixValues tvp:
                    return new EditorPage<TablixValuesGroup>(DataBindingWizardResources.TablixValuesHeader, tvp.ViewModel.Groupings, _ui, new CollectionListPage<TablixValuesGroup>(
                            tvp.ViewModel.Groupings, _ui, "GroupName"),
                        new AggregateValuesEditor(_ui), 230);
                case WizardSteps.StepDefinitions.TablixColumnGrouping tcgp:
                    return new EditorPage<ColumnGrouping2>(DataBindingWizardResources.TablixColumnGroupingHeader, tcgp.ViewModel.Groupings, _ui, new CollectionListPage<ColumnGrouping2>(
                            tcgp.ViewModel.Groupings, _ui, "GroupName"),
                        new ColumnGroupingsView(_ui, tcgp.ViewModel), 230);

                /*Chart wizard*/
                case WizardSteps.StepDefinitions.ChartQuery chcqp:
                    // The chart query page receives the manager's NextCmd directly, in addition to
                    // its view model.
                    return new ChartQueryPanel(chcqp.ViewModel,_manager.NextCmd, _ui);
                case WizardSteps.StepDefinitions.ChartValues<ChartValueItem<BarPlotValues>> chvp:
                    // Assumes the active view model is a clc to read its PlotType. A cast failure
                    // here throws InvalidCastException.
                    return new ChartValuesEditor<BarPlotValues>(chvp.ViewModel, _ui, ((clc)_manager.ActiveViewModel).Model.PlotType);
                case WizardSteps.StepDefinitions.ChartValues<ChartValueItem<FieldAggregateViewModel>> chvp:
                    return new ChartValuesEditor<FieldAggregateViewModel>(chvp.ViewModel, _ui, ((clc)_manager.ActiveViewModel).Model.PlotType);
                case WizardSteps.StepDefinitions.ChartDataGroupings chdgp:
                    return new ChartGroupingsPanel(chdgp.ViewModel, _ui);
                case WizardSteps.StepDefinitions.GaugeRanges grp:
                    return new GaugeRangesView(grp.ViewModel, _ui);
                case WizardSteps.StepDefinitions.ReportColors rcp:
                    return new ReportColorsPanel(rcp.ViewModel, _ui);
                default:
                    // Reached for any step type not matched above.
                    throw new InvalidOperationException($"Unknown data wizard step {p}");
            }
        }

        /// <summary>
        /// Composes a settings editor from a general settings section and a groupings list editor
        /// over the same Groupings collection, with the parameters button enabled.
        /// </summary>
        private PageSettingsEditor<GroupSettingsViewModel> CreateTableGroupingsPage(WizardSteps.StepDefinitions.TableGrouping tgsp)
        {
            return new PageSettingsEditor<GroupSettingsViewModel>(
                new GeneralPageSettings(DataBindingWizardResources.GeneralSettingsTitle,
                    DataBindingWizardResources.GroupSettingsTitle,
                    new TableGroupGeneralSettings(tgsp.ViewModel)),
                new EditorPage<GroupSettingsViewModel>(DataBindingWizardResources.TableGroupingHeader, tgsp.ViewModel.Groupings, _ui, new CollectionListPage<GroupSettingsViewModel>(
                        tgsp.ViewModel.Groupings, _ui,"GroupName", true),
                    new GroupingsPanel(_ui, tgsp.ViewModel), 230, showParametersButton: true),
                _ui);
        }

        /// <summary>
        /// Same composition as the table groupings page, with tablix-specific general settings and
        /// a row-groupings editor.
        /// </summary>
        private PageSettingsEditor<RowGroupingSettings> CreateTablixRowGroupingPage(WizardSteps.StepDefinitions.TablixRowGrouping trgp)
        {
            return new PageSettingsEditor<RowGroupingSettings>(
                new GeneralPageSettings(DataBindingWizardResources.GeneralSettingsTitle,
                    DataBindingWizardResources.GroupSettingsTitle,
                    new TablixGroupGeneralSettings(_ui, trgp.ViewModel)),
                new EditorPage<RowGroupingSettings>(DataBindingWizardResources.TablixGroupingHeader, trgp.ViewModel.Groupings, _ui, new CollectionListPage<RowGroupingSettings>(
                        trgp.ViewModel.Groupings, _ui, "GroupName", true),
                    new TablixRowGroupingsEditor(_ui, trgp.ViewModel), 230, showParametersButton: true),
                _ui);
        }

        /// <summary>
        /// Maps the four SQL data source kinds to their data-sets titles. Any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetDataSetsTitle(DataSources dataSource){
            switch(dataSource){
                case DataSources.MSSQLServer:
                    return DataBindingWizardResources.MsSqlDataSetsTitle;
                case DataSources.MySQL:
                    return DataBindingWizardResources.MySqlDataSetsTitle;
                case DataSources.PostgreSQL:
                    return DataBindingWizardResources.PgSqlDataSetsTitle;
                case DataSources.SQLite:
                    return DataBindingWizardResources.SQLiteDataSetsTitle;
                default: throw new ArgumentOutOfRangeException(nameof(dataSource), dataSource, null);
            }
        }

        /// <summary>
        /// Opens the manager's HelpButtonLink through the shell, which is what UseShellExecute true
        /// requests, so the target opens in its default handler.
        /// </summary>
        private void HelpButtonClick(object sender, EventArgs e)
        {
            Process.Start(new ProcessStartInfo(_manager.HelpButtonLink) { UseShellExecute = true });
        }
    }
}
