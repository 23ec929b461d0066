/*
 * Hosts the data binding wizard as a modal dialog whose state lives in an IWizardManager and whose
 * content is swapped as the manager moves between steps. The constructor lays out a content panel
 * above a row of navigation buttons. BindToModel then ties those buttons to the manager's commands
 * and subscribes the form to its step, title, busy, finish and message properties. Each
 * CurrentStep change empties the content panel and fills it with the control CreatePage builds for
 * that step type, while each ActiveViewModel change runs BindToViewModel to rebuild a second,
 * separate set of bindings. A finish state other than Unknown sets DialogResult to OK, which
 * closes the modal form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    // The wizard's own view models and pages come before the older Win.Internal family's names.
    using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common.GeneralSettingsPage;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.TableGrouping;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping.Table;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Grouping.Tablix;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.Chart;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.Chart.GaugeChart;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataRegion.AIBased;
    using GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Csv;
    using SteppedGrouping = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixRowGroupingViewModel;
    using RowGrouping2 = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupingViewModel;
    using WizardManager = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;
    using MsSqlConnectionViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.MsSqlConnectionViewModel;
    using MySqlConnectionViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.MySqlConnectionViewModel;
    using PgSqlConnectionViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PgSqlConnectionViewModel;
    using SqliteConnectionViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.SqliteConnectionViewModel;
    partial class DataBindingWizard : Form
    {
        /// <summary>
        /// The form reads its navigation state from here: commands, current step, active view
        /// model, busy flag, finish state and title, and it reacts to their changes through
        /// bindings.
        /// </summary>
        private readonly IWizardManager _manager;
        /// <summary>
        /// The shared UI factory is passed to every page, panel and dialog the form creates, and it
        /// also supplies the window's back colour.
        /// </summary>
        private readonly DataWizardUiFactory _ui;
        private Button _helpButton;
        private Button _backButton;
        private Button _skipAndCreateButton;
        private Button _nextButton;
        private Button _finishButton;
        private Button _cancelButton;
        /// <summary>
        /// Bound only while the active view model is a report wizard. Its caption is switched
        /// between the test-request and test-connection texts on every step change.
        /// </summary>
        private Button _testConnectionButton;
        /// <summary>
        /// Subscriptions to the manager made in BindToModel. Each one is disposed by ClearBindings,
        /// and Dispose sets the list to null afterwards.
        /// </summary>
        private List<IDisposable> _bindings = new List<IDisposable>();
        /// <summary>
        /// Subscriptions tied to the current report wizard view model. They are kept apart from
        /// _bindings so that an active view model change can drop and rebuild just these without
        /// touching the manager bindings.
        /// </summary>
        private List<IDisposable> _viewModelBindings = new List<IDisposable>();
        /// <summary>
        /// Index of the gap column between the skip-and-create column and the back button, set to 4
        /// in InitializeComponent after a gap is inserted there. After that insertion the styles
        /// run help 0, test 1, filler 2, skip 3, gap 4, back 5, and the back-visibility binding
        /// swaps the style at this index.
        /// </summary>
        private int _backGapColumnStyleIndex;

        /// <summary>
        /// InitializeComponent must run first because the bindings reference the buttons and
        /// _buttonsPanel. A binding applies the current value when it is made, so the first page is
        /// built during construction.
        /// </summary>
        public DataBindingWizard(IWizardManager manager, DataWizardUiFactory ui)
        {
            _manager = manager;
            _ui = ui;
            InitializeComponent();
            BindToModel();
        }

        /// <summary>
        /// Clearing first keeps a repeated call from stacking a second set of handlers on the same
        /// manager. Command bindings tie the buttons to manager commands, and property bindings
        /// drive visibility, page content, title, busy state, messages and closing.
        /// </summary>
        private void BindToModel()
        {
            ClearBindings();
            // Each entry is an IDisposable subscription; keeping them lets ClearBindings detach
            // the form from the manager in one pass.
            _bindings.AddRange(new IDisposable[]
                               {
                                   _cancelButton.Bind(_manager.CancelCmd),
                                   _backButton.Bind(_manager.BackCmd),
                                   _skipAndCreateButton.Bind(_manager.SkipAndCreateCmd),
                                   _helpButton.Bind(_manager, m => m.HelpButtonVisible, (button, visible) => button.Visible = visible),
                                   _backButton.Bind(_manager, m => m.BackButtonVisible, (button, visible) =>
                                                                                        {
                                                                                            // A gap column sits before the back button only
                                                                                            // while that button is visible. When it is hidden,
                                                                                            // the gap becomes an AutoSize column, which takes no
                                                                                            // width because its only control is hidden, so no
                                                                                            // extra space is left between skip-and-create and
                                                                                            // next.
                                                                                            _buttonsPanel.ColumnStyles.RemoveAt(_backGapColumnStyleIndex);
                                                                                            var newColumnStyle = visible ? DataWizardUiFactory.ColumnGap() : DataWizardUiFactory.ColumnAuto();
                                                                                            _buttonsPanel.ColumnStyles.Insert(_backGapColumnStyleIndex, newColumnStyle);
                                                                                            button.Visible = visible;
                                                                                        }),
                                   _skipAndCreateButton.Bind(_manager, m => m.SkipAndCreateVisible,(button, visible) =>
                                                                                        {
                                                                                            button.Visible = visible;
                                                                                            // Enabled is read from CanExecute when this
                                                                                            // visibility value arrives, so it reflects the
                                                                                            // command's state at that moment.
                                                                                            button.Enabled = _manager.SkipAndCreateCmd.CanExecute(null);
                                                                                        }),
                                   _nextButton.Bind(_manager.NextCmd),
                                   _finishButton.Bind(_manager.FinishCmd, () => WizardManager.FinishState.CommonFinish),
                                   this.Bind(_manager, m => m.ActiveViewModel, (w, page) => BindToViewModel()), // rebind view model on active view model change
                                   this.Bind(_manager, m => m.CurrentStep, (w, page) =>
                                                                                {
                                                                                    // Declared outside the try block so the focus step
                                                                                    // that runs after layout resumes can reach the new
                                                                                    // page.
                                                                                    Control pageControl = null;
                                                                                    // Layout is suspended while the old page is removed
                                                                                    // and the new one is added, so the form lays out
                                                                                    // once. The finally block resumes layout even when
                                                                                    // CreatePage throws for a step it does not know.
                                                                                    SuspendLayout();
                                                                                    try
                                                                                    {
                                                                                        foreach (Control control in _mainPanel.Controls)
                                                                                        {
                                                                                            _mainPanel.Controls.Remove(control);
                                                                                        }
                                                                                        pageControl = CreatePage(page);
                                                                                        // Only the web API connection step renames the test
                                                                                        // button to a request test. Every other step
                                                                                        // restores the connection caption, whether or not
                                                                                        // the button is visible there.
                                                                                        if (page is WizardManager.Step.WebApiConnection)
                                                                                        {
                                                                                            _testConnectionButton.Text = DataBindingWizardResources.TestRequestCaption;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            _testConnectionButton.Text = DataBindingWizardResources.TestConnectionCaption;
                                                                                        }

                                                                                        pageControl.Dock = DockStyle.Fill;
                                                                                        _mainPanel.Controls.Add(pageControl);
                                                                                    }
                                                                                    finally
                                                                                    {
                                                                                        ResumeLayout(true);
                                                                                    }

                                                                                    // Default focus is applied only when moving forward;
                                                                                    // going back leaves focus where it is. The target is
                                                                                    // found by control name across the page's whole
                                                                                    // control tree, and the first match is selected, so
                                                                                    // a page without such a control sees no focus
                                                                                    // change.
                                                                                    if (!_manager.InProgressToPreviousStep && pageControl != null)
                                                                                    {
                                                                                        pageControl.Controls.Find("DefaultFocus", true).FirstOrDefault()?.Select();
                                                                                    }
                                                                                }),
                                   this.Bind(_manager, m => m.CurrentFinishState, (w, finish) =>
                                                                                  {
                                                                                      // Unknown is ignored so the value read
                                                                                      // when the binding is first made does not close the
                                                                                      // dialog.
                                                                                      if (finish == WizardManager.FinishState.Unknown)
                                                                                          return;
                                                                                      // Setting DialogResult on a form shown modally
                                                                                      // closes it. Any FinishState except Unknown
                                                                                      // therefore ends the dialog with OK.
                                                                                      DialogResult = DialogResult.OK;
                                                                                  }),
                                   this.Bind(_manager, m => m.Title, (w, title) => Text = title),
                                   this.Bind(_manager, m => m.IsBusy, (w, waiting) =>
                                                                      {
                                                                          // While busy, the content panel and button row are
                                                                          // disabled together, so neither page input nor
                                                                          // navigation can start during the operation, and the
                                                                          // wait cursor is shown.
                                                                          if (waiting)
                                                                          {
                                                                              _mainPanel.Enabled = false;
                                                                              _buttonsPanel.Enabled = false;
                                                                              Cursor = Cursors.WaitCursor;
                                                                          }
                                                                          else
                                                                          {
                                                                              // When the work ends, both panels are re-enabled and
                                                                              // focus goes to the first control named DefaultFocus
                                                                              // anywhere in the main panel, whatever the
                                                                              // navigation direction.
                                                                              _mainPanel.Enabled = true;
                                                                              _buttonsPanel.Enabled = true;
                                                                              Cursor = Cursors.Default;
                                                                              _mainPanel.Controls.Find("DefaultFocus", true).FirstOrDefault()?.Focus();
                                                                          }
                                                                      }),
                                   _manager.InfoViewModel.Bind(m => m.Message, this, (window, message) =>
                                                                                     {
                                                                                         // A message without a value shows nothing.
                                                                                         if (!message.HasValue)
                                                                                             return;
                                                                                         // Errors go to the modal ErrorForm with its
                                                                                         // details. Every other message type is shown as an
                                                                                         // information box with the success title.
                                                                                         if (message.Value.Type == InfoPanelMessageType.Error)
                                                                                         {
                                                                                             // The error form is modal over the wizard and
                                                                                             // centred on it. It receives the error type, text
                                                                                             // and details, and the using block disposes it once
                                                                                             // it closes.
                                                                                             using (var infoDialog = new ErrorForm(message.Value.ErrorType, message.Value.Message, message.Value.Details) { StartPosition = FormStartPosition.CenterParent })
                                                                                             {
                                                                                                 infoDialog.ShowDialog(window);
                                                                                             }
                                                                                         }
                                                                                         else
                                                                                         {
                                                                                             MessageBox.Show(window, message.Value.Message, DataBindingWizardResources.SuccessMessageFormTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                                                                         }
                                                                                     })
                               });
        }

        /// <summary>
        /// Installs two callbacks on the report wizard view model, SetParameter and
        /// AdvancedOptions, which open modal dialogs owned by this form. It then binds the
        /// test-connection button to the view model's connection tester.
        /// </summary>
        private void BindToViewModel()
        {
            // Runs on every active view model change. The previous bindings are dropped first, and
            // when the new view model is not a report wizard none are made, so the test-connection
            // button is then left unbound.
            ClearViewModelBindings();
            var viewModel = _manager.ActiveViewModel as ReportWizardViewModel;
            if (viewModel == null)
                return;
            // The view model calls this with a setter and a suggested parameter name.
            // TryGetSelectedParameter shows the parameters dialog and returns false on cancel or
            // when no selected parameter has a non-empty name; in those cases the setter is never
            // called. It throws NotSupportedException if the active view model is no longer a
            // report wizard when this runs.
            viewModel.SetParameter = (setter, defaultParameterName) =>
                                     {
                                         if (TryGetSelectedParameter(defaultParameterName, out var parameter))
                                         {
                                             // The setter receives the parameter's name and its UI
                                             // form, which is produced by formatting the
                                             // substitution service's pattern with that name.
                                             setter(new ViewModels.ParameterInfo(parameter.Name, string.Format(ViewModels.Common.ParameterSubstitutionService.UIRepresentationParameterPattern, parameter.Name)));
                                         }
                                     };

            // The view model hands over its option collection and a title, and the form edits a
            // copy of it.
            viewModel.AdvancedOptions = (options, title) =>
                                         {
                                             // The using blocks dispose both the key editor and
                                             // the form, whatever result the dialog returns.
                                             using (var editor = new ConnectionStringKeysViewModel(options))
                                             {
                                                 using (var panel = new AdvancedOptionsForm(editor, _ui) { Text = title, StartPosition = FormStartPosition.CenterParent })
                                                 {
                                                     // Any result other than OK, including closing the
                                                     // form, leaves the caller's options unchanged.
                                                     if (panel.ShowDialog(this) != DialogResult.OK)
                                                         return;
                                                     // Only after OK is the original collection cleared
                                                     // and refilled, in the editor's order, with the keys
                                                     // that pass IsValid; invalid rows are dropped. For
                                                     // example, three edited keys with one invalid leave
                                                     // two keys in options.
                                                     options.Clear();
                                                     foreach (var editorOption in editor.Keys)
                                                     {
                                                         if (!editorOption.IsValid)
                                                             continue;
                                                         var option = options.AddNewKey();
                                                         option.Name = editorOption.Name;
                                                         option.Value = editorOption.Value;
                                                     }
                                                 }
                                             }
                                         };
            // The first binding ties the button to the test command. The other two recompute
            // Enabled from CanExecute whenever visibility or connection state changes.
            _viewModelBindings.AddRange(new IDisposable[]
                                        {
                                            _testConnectionButton.Bind(viewModel.TestConnectionVm.TestConnectionCommand),
                                            _testConnectionButton.Bind(viewModel.TestConnectionVm, x => x.TestConnectionButtonVisible, (btn, b) =>
                                                                                                                                       {
                                                                                                                                           // Visibility follows the view model, and Enabled is
                                                                                                                                           // recomputed at the same moment from the test
                                                                                                                                           // command.
                                                                                                                                           btn.Visible = b;
                                                                                                                                           btn.Enabled = viewModel.TestConnectionVm.TestConnectionCommand.CanExecute(null);
                                                                                                                                       }),
                                            _testConnectionButton.Bind(viewModel.TestConnectionVm, m => m.ConnectionState, (btn, st) =>
                                                                                                                           {
                                                                                                                               // A change in connection state can change whether
                                                                                                                               // the test command may run, so Enabled is recomputed
                                                                                                                               // here. Visibility is left to the binding above.
                                                                                                                               btn.Enabled = viewModel.TestConnectionVm.TestConnectionCommand.CanExecute(null);
                                                                                                                           })
                                        });
        }

        /// <summary>
        /// Null entries are skipped, and the list is emptied so that a later call never disposes
        /// the same subscriptions again.
        /// </summary>
        private void ClearBindings()
        {
            _bindings.ForEach(binding => binding?.Dispose());
            _bindings.Clear();
        }

        /// <summary>
        /// Same pattern for the view model bindings. BindToViewModel calls this before every
        /// rebind.
        /// </summary>
        private void ClearViewModelBindings()
        {
            _viewModelBindings.ForEach(binding => binding?.Dispose());
            _viewModelBindings.Clear();
        }

        /// <summary>
        /// Swallows WM_NCLBUTTONDBLCLK, a double-click on the non-client area such as the caption,
        /// by returning zero without calling the base procedure. The default handling for that
        /// double-click therefore never runs; every other message passes through.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int wmNcLButtonDblClk = 0x00A3;
            if (m.Msg == wmNcLButtonDblClk)

            {
                m.Result = IntPtr.Zero;
                return;
            }
            else base.WndProc(ref m);
        }

        /// <summary>
        /// Manager bindings are disposed before the buttons, so later manager changes no longer
        /// reach these controls. base.Dispose then disposes the remaining child controls.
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
        /// Maps a step to a newly built page by testing its runtime type in sequence, and the first
        /// match wins. Most pages take only the step's view model and _ui. A step type not listed
        /// here throws InvalidOperationException, and because the CurrentStep handler has already
        /// removed the old page, the main panel is left empty.
        /// </summary>
        private Control CreatePage(WizardManager.IStep<INotifyPropertyChanged> step)
        {
            if (step is WizardManager.Step.NewReport newReportPage)
            {
                return new NewReportControl(newReportPage.ViewModel, _ui);
            }
            if (step is WizardManager.Step.SampleReportStep sampleReportStep)
            {
                // The sample report page is the only page given the form's button row.
                return new SampleReportPage(sampleReportStep.ViewModel, _ui, _buttonsPanel);
            }
            if (step is WizardManager.Step.PageSettingsStep pageSettingsStep)
            {
                // Only a report wizard building an RDL dashboard gets the dashboard page. Every
                // other case, including a different active view model, gets the common page.
                var viewModel = _manager.ActiveViewModel as ReportWizardViewModel;
                if (viewModel?.Model.ReportType == ReportWizardReportType.RdlDashboard)
                {
                    return new DashboardPageSettingsPage(pageSettingsStep.ViewModel, _ui);
                }

                return new CommonPageSettingsPage(pageSettingsStep.ViewModel, _ui);
            }
            if (step is WizardManager.Step.DataSource dataSourcePageS)
            {
                return new DataSourcePage(dataSourcePageS.ViewModel, _ui);
            }
            // Each SQL provider shares the connection page, paired with its own connection panel
            // built from the step's data source view model.
            if (step is WizardManager.Step.SqlConnection<MsSqlConnectionViewModel> mssqlsConnectionPage)
            {
                // The page title is specific to the provider, and the connection panel is built
                // from the DataSourceViewModel of the same step.
                return new ConnectionPage<MsSqlConnectionViewModel>(mssqlsConnectionPage.ViewModel, _ui, DataBindingWizardResources.MSSQLConnectionTitle, new MsSqlCreateConnectionPage(mssqlsConnectionPage.ViewModel.DataSourceViewModel, _ui));
            }
            if (step is WizardManager.Step.SqlConnection<PgSqlConnectionViewModel> pgsqlConnectionPage)
            {
                return new ConnectionPage<PgSqlConnectionViewModel>(pgsqlConnectionPage.ViewModel, _ui, DataBindingWizardResources.PostgreSQLConnectionTitle, new PgSqlCreateConnectionControl(pgsqlConnectionPage.ViewModel.DataSourceViewModel, _ui));
            }
            if (step is WizardManager.Step.SqlConnection<SqliteConnectionViewModel> sqlitesConnectionPage)
            {
                return new ConnectionPage<SqliteConnectionViewModel>(sqlitesConnectionPage.ViewModel, _ui, DataBindingWizardResources.SQLiteConnectionTitle, new SqliteCreateConnectionPage(sqlitesConnectionPage.ViewModel.DataSourceViewModel, _ui));
            }
            if (step is WizardManager.Step.SqlConnection<MySqlConnectionViewModel> mysqlsConnectionPage)
            {
                return new ConnectionPage<MySqlConnectionViewModel>(mysqlsConnectionPage.ViewModel, _ui, DataBindingWizardResources.MySqlConnectionTitle, new MySqlCreateConnectionControl(mysqlsConnectionPage.ViewModel.DataSourceViewModel, _ui));
            }
            // XML, CSV and JSON connections each get their own page built directly from the step's
            // view model, without the shared connection page used for SQL.
            if (step is WizardManager.Step.XmlConnection xmlConnectionPage)
            {
                return new XMLCreateConnectionPage(xmlConnectionPage.ViewModel, _ui);
            }
            if (step is WizardManager.Step.CsvConnection csvConnectionPage)
            {
                return new CsvCreateConnectionPage(csvConnectionPage.ViewModel, _ui);
            }
            if (step is WizardManager.Step.JsonConnection jsonConnectionPage)
            {
                return new JsonCreateConnectionPage(jsonConnectionPage.ViewModel, _ui);
            }
            if (step is WizardManager.Step.SqlDataSets dataSetsStep)
            {
                // SQL data sets use the generic collection page: the item list is keyed by
                // DataSetName, and SqlDataSetPanel edits the selected item. The title comes from
                // GetDataSetsTitle, which throws for any source outside the four SQL providers.
                return new CollectionItemsPage<SqlDataSetViewModel>(GetDataSetsTitle(dataSetsStep.DataSource), dataSetsStep.ViewModel.DataSets, _ui, new CollectionItemsPanel<SqlDataSetViewModel>(dataSetsStep.ViewModel.DataSets, _ui, nameof(DataSetViewModel.DataSetName), false), new SqlDataSetPanel(_ui));
            }
            if (step is WizardManager.Step.ObjectDataSets objectDataSetsStep)
            {
                return new CreateObjectDatasetPage(objectDataSetsStep.ViewModel, _ui);
            }
            if (step is WizardManager.Step.JsonDataSets jsonDataSetsStep)
            {
                // JSON and XML data sets share the tree-query item type and JsonXmlDataSetControl;
                // only the title differs.
                return new CollectionItemsPage<TreeQueryViewModelXml>(DataBindingWizardResources.JsonDataSetsStepTitle, jsonDataSetsStep.ViewModel.DataSets, _ui, new CollectionItemsPanel<TreeQueryViewModelXml>(jsonDataSetsStep.ViewModel.DataSets, _ui, nameof(DataSetViewModel.DataSetName), false), new JsonXmlDataSetControl(_ui));
            }
            if (step is WizardManager.Step.ObjectConnection objectConnectionPage)
            {
                return new ObjectCreateConnectionPage(objectConnectionPage.ViewModel, _ui);
            }
            if (step is WizardManager.Step.XmlDataSets xmlDataSetsStep)
            {
                return new CollectionItemsPage<TreeQueryViewModelXml>(DataBindingWizardResources.XmlDataSetsStepTitle, xmlDataSetsStep.ViewModel.DataSets, _ui, new CollectionItemsPanel<TreeQueryViewModelXml>(xmlDataSetsStep.ViewModel.DataSets, _ui, nameof(DataSetViewModel.DataSetName), false), new JsonXmlDataSetControl(_ui));
            }
            if (step is WizardManager.Step.CsvDataSets csvDataSetsStep)
            {
                return new CsvCreateDataSetPage(_ui, csvDataSetsStep.ViewModel);
            }
            // For this step, the CurrentStep handler also switches the test button to its request
            // caption.
            if (step is WizardManager.Step.WebApiConnection wepApiConnectionStep)
            {
                return new WebApiCreateConnectionPage(wepApiConnectionStep.ViewModel, _ui);
            }
            if (step is WizardManager.Step.ExcelConnection excelConnectionStep)
            {
                return new ExcelCreateConnectionPage(excelConnectionStep.ViewModel, _ui);
            }
            if (step is WizardManager.Step.ExcelDataSets excelDataSetsStep)
            {
                // Excel data sets follow the same collection layout, keyed by DataSetName, and
                // ExcelDataSetControl edits the selected item.
                return new CollectionItemsPage<ExcelDataSetViewModel>(DataBindingWizardResources.ExcelDataSetsStepTitle,
                    excelDataSetsStep.ViewModel.DataSets, _ui, new CollectionItemsPanel<ExcelDataSetViewModel>(excelDataSetsStep.ViewModel.DataSets, _ui, nameof(DataSetViewModel.DataSetName), false),
                    new ExcelDataSetControl(_ui, true));
            }
            if (step is WizardManager.Step.AddDataRegion addDataRegionStep)
            {
                return new AddDataRegionPage(addDataRegionStep.ViewModel, _ui);
            }
            if (step is WizardManager.Step.TableFields tableFieldsStep)
            {
                // FieldsPage serves table fields, tablix fields and AI settings; only the
                // description text differs.
                return new FieldsPage(tableFieldsStep.ViewModel, _ui,
                    DataBindingWizardResources.TableFieldsSelectDescription);
            }
            if (step is WizardManager.Step.TablixFields tablixFieldsStep)
            {
                return new FieldsPage(tablixFieldsStep.ViewModel, _ui, DataBindingWizardResources.TablixFieldsSelectDescription);
            }
            if (step is WizardManager.Step.TableGrouping tableGroupingStep)
            {
                // Grouping steps combine a general settings section with a collection page, built
                // by the helper methods below.
                return CreateTableGroupingsPage(tableGroupingStep);
            }
            if (step is WizardManager.Step.TableColumns tableColumnsGroupingStep)
            {
                // Table columns are listed by GroupName rather than DataSetName, and
                // TableColumnsControl edits the selected column.
                return new CollectionItemsPage<TableColumnViewModel>(DataBindingWizardResources.TableColumnsHeader, tableColumnsGroupingStep.ViewModel.Groupings, _ui,
                    new CollectionItemsPanel<TableColumnViewModel>(tableColumnsGroupingStep.ViewModel.Groupings, _ui, nameof(ViewModels.Grouping.GroupingBaseViewModel.GroupName), false),
                    new TableColumnsControl(_ui), 230);
            }
            if (step is WizardManager.Step.TablixRowGrouping tablixRowGroupingStep)
            {
                return CreateTablixRowGroupingPage(tablixRowGroupingStep);
            }
            if (step is WizardManager.Step.TablixValues tablixValuesStep)
            {
                return new CollectionItemsPage<TablixValueViewModel>(DataBindingWizardResources.TablixValuesHeader,
                    tablixValuesStep.ViewModel.Groupings, _ui, new CollectionItemsPanel<TablixValueViewModel>(tablixValuesStep.ViewModel.Groupings, _ui, nameof(ViewModels.Grouping.GroupingBaseViewModel.GroupName), false),
                    new TablixValuesControl(_ui), 230);
            }
            if (step is WizardManager.Step.TablixColumnGrouping tablixColumnGroupingStep)
            {
                // Unlike the values page, the column grouping control also receives the step's
                // view model.
                return new CollectionItemsPage<TablixColumnGroupingViewModel>(DataBindingWizardResources.TablixColumnGroupingHeader, tablixColumnGroupingStep.ViewModel.Groupings, _ui, new CollectionItemsPanel<TablixColumnGroupingViewModel>(tablixColumnGroupingStep.ViewModel.Groupings, _ui, nameof(ViewModels.Grouping.GroupingBaseViewModel.GroupName), false),
                    new TablixColumnGroupingControl(_ui, tablixColumnGroupingStep.ViewModel), 230);
            }
            if (step is WizardManager.Step.ChartQuery chartQueryStep)
            {
                // ChartQueryPage is the only page given a manager command, NextCmd.
                return new ChartQueryPage(chartQueryStep.ViewModel, _manager.NextCmd, _ui);
            }
            // Scatter values use start and end values, other charts single values. The two closed
            // generic types are distinct, so the order of these checks does not matter.
            if (step is WizardManager.Step.ChartValues<ChartValuesViewModel<ChartStartEndValueViewModel>> scatterChartValuesStep)
            {
                // The active view model must be the chart wizard here, otherwise the cast throws
                // InvalidCastException. The plot type is handed to the page.
                return new ChartValuesPage<ChartStartEndValueViewModel>(scatterChartValuesStep.ViewModel, _ui, ((ChartWizardViewModel)_manager.ActiveViewModel).Model.PlotType);
            }
            if (step is WizardManager.Step.ChartValues<ChartValuesViewModel<ChartSimpleValueViewModel>> chartValuesStep)
            {
                // Non-scatter charts take single values. This cast also requires the chart wizard
                // to be the active view model.
                return new ChartValuesPage<ChartSimpleValueViewModel>(chartValuesStep.ViewModel, _ui, ((ChartWizardViewModel)_manager.ActiveViewModel).Model.PlotType);
            }
            if (step is WizardManager.Step.ChartDataGroupings chartDataGroupingsStep)
            {
                return new ChartDataGroupingsPage(chartDataGroupingsStep.ViewModel, _ui);
            }
            if (step is WizardManager.Step.GaugeRanges gaugeRangesStep)
            {
                return new GaugeRangesPage(gaugeRangesStep.ViewModel, _ui);
            }
            if (step is WizardManager.Step.ReportColors reportColorsStep)
            {
                return new ReportColorsPage(reportColorsStep.ViewModel, _ui);
            }
            if (step is WizardManager.Step.AISettings aiSettingsStep)
            {
                return new FieldsPage(aiSettingsStep.ViewModel, _ui, DataBindingWizardResources.AISettingsSelectDescription);
            }
            if (step is WizardManager.Step.AIDataRegionsSelector dataRegionsStep)
            {
                return new AIDataRegionsSelectorPage(_ui, dataRegionsStep.ViewModel);
            }
            // Report-from-image is the last step type checked; anything else reaches the exception
            // below.
            if (step is WizardManager.Step.ReportFromImage reportFromImagePage)
            {
                return new ReportFromImagePage(reportFromImagePage.ViewModel, _ui);
            }
            // The step's ToString is put into the message to identify the step that was not
            // handled.
            throw new InvalidOperationException($"Unknown data wizard step {step}");
        }

        /// <summary>
        /// Composes the table grouping page from two parts. One is a general settings section
        /// titled with the general and group titles, holding TableGroupingGeneralSettings over the
        /// step's view model. The other is a collection page of its groupings keyed by GroupName.
        /// Unlike the plain collection pages, the item panel and the page each get true for their
        /// flag argument.
        /// </summary>
        private GeneralSectionCollectionPage<RowGrouping2> CreateTableGroupingsPage(WizardManager.Step.TableGrouping step)
        {
            return new GeneralSectionCollectionPage<RowGrouping2>(new GeneralPageSettings(DataBindingWizardResources.GeneralSettingsTitle,
                DataBindingWizardResources.GroupSettingsTitle,
                new TableGroupingGeneralSettings(step.ViewModel)), new CollectionItemsPage<RowGrouping2>(DataBindingWizardResources.TableGroupingHeader,
                step.ViewModel.Groupings, _ui,
                new CollectionItemsPanel<RowGrouping2>(step.ViewModel.Groupings, _ui, nameof(ViewModels.Grouping.GroupingBaseViewModel.GroupName), true),
                new TableGroupingControl(_ui, step.ViewModel),
                230, true), _ui);
        }

        /// <summary>
        /// Same composition for tablix row groups, using the SteppedGrouping alias. Unlike the
        /// table version, its general settings control also takes _ui.
        /// </summary>
        private GeneralSectionCollectionPage<SteppedGrouping> CreateTablixRowGroupingPage(WizardManager.Step.TablixRowGrouping step)
        {
            return new GeneralSectionCollectionPage<SteppedGrouping>(new GeneralPageSettings(DataBindingWizardResources.GeneralSettingsTitle,
                DataBindingWizardResources.GroupSettingsTitle,
                new TablixRowGroupingGeneralSettings(_ui, step.ViewModel)), new CollectionItemsPage<SteppedGrouping>(DataBindingWizardResources.TablixGroupingHeader,
                step.ViewModel.Groupings, _ui,
                new CollectionItemsPanel<SteppedGrouping>(step.ViewModel.Groupings, _ui, nameof(ViewModels.Grouping.GroupingBaseViewModel.GroupName), true),
                new TablixRowGroupingControl(_ui, step.ViewModel),
                230, true), _ui);
        }

        /// <summary>
        /// Only the four SQL data sources have a data sets title here. The SQL data sets step in
        /// CreatePage is the only caller.
        /// </summary>
        private string GetDataSetsTitle(DataSources dataSource)
        {
            switch (dataSource)
            {
                case DataSources.MSSQLServer:
                    return DataBindingWizardResources.MsSqlDataSetsTitle;
                case DataSources.MySQL:
                    return DataBindingWizardResources.MySqlDataSetsTitle;
                case DataSources.PostgreSQL:
                    return DataBindingWizardResources.PgSqlDataSetsTitle;
                case DataSources.SQLite:
                    return DataBindingWizardResources.SQLiteDataSetsTitle;
                default:
                    // Any other DataSources value throws ArgumentOutOfRangeException carrying the
                    // value that was passed.
                    throw new ArgumentOutOfRangeException(nameof(dataSource), dataSource, null);
            }
        }
    }
}
