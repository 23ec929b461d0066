/*
 * Runs a data-source wizard as a fixed-size modal dialog driven by a DataSourceWizard view model.
 * The constructor builds the page area and button bar. BindToModel then ties the buttons to
 * view-model commands and visibility flags, and installs callbacks that the view model uses to
 * open the parameter and advanced-options dialogs. It also subscribes to step, title, busy and
 * message changes. Each CurrentStep change replaces the page in the main panel with one built by
 * CreatePage, and every subscription is held in bindings so ClearBindings can dispose it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportWizardForm : Form
	{
		private DataSourceWizard _viewModel;
		private readonly ControlFactory _ui;
		private Button _helpButton;
		private Button _backButton;
		private Button _nextButton;
		private Button _finishButton;
		private Button _cancelButton;
		private Button _testConnectionButton;
		private TableLayoutPanel _buttonsPanel;
		private Panel _mainPanel;
		/// <summary>
		/// Disposable subscriptions made by BindToModel; ClearBindings disposes and empties them,
		/// so rebinding does not leave duplicate handlers behind.
		/// </summary>
		private List<IDisposable> bindings = new List<IDisposable>();
		public ReportWizardForm(DataSourceWizard viewModel, ControlFactory ui)
		{
			_viewModel = viewModel;
			_ui = ui;
			// Must run before BindToModel, because the bindings refer to the buttons and panels
			// created here.
			InitializeComponent();
			BindToModel();
		}
		/// <summary>
		/// Stacks three rows: the page panel filling the rest, a 1-pixel splitter, and an
		/// auto-sized button bar. In the bar, help and test-connection sit left, and a 100% column
		/// pushes back, next, finish and cancel right, with gap columns between them. Back's column
		/// is fixed to its width, so hiding back does not move the buttons after it. The client
		/// height adds 60 for the bar's height, and MinimumSize takes the resulting window size.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			Name = "DataBindingWizard";
			BackColor = _ui.Colors.Window;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96f, 96f);
			TableLayoutPanel rootLayout = new TableLayoutPanel
			{
				RowCount = 2,
				ColumnCount = 1,
				Dock = DockStyle.Fill,
				Padding = Padding.Empty,
				ColumnStyles = 
				{
					ControlFactory.ColumnPercent(100)
				},
				RowStyles = 
				{
					new RowStyle(SizeType.Percent, 100f),
					new RowStyle(SizeType.Absolute, 1f),
					new RowStyle(SizeType.AutoSize)
				},
				Margin = Padding.Empty
			};
			_mainPanel = new Panel
			{
				Dock = DockStyle.Fill,
				Padding = LayoutConstants.MainPanelPadding,
				Margin = Padding.Empty
			};
			rootLayout.Controls.Add(_mainPanel, 0, 0);
			_helpButton = ControlFactory.Button(DataBindingWizardResources.HelpButtonCaption, delegate(Button button)
			{
				button.Visible = true;
				button.Click += delegate
				{
					Process.Start(DataBindingWizardResources.HelpButtonLink);
				};
				button.TabIndex = 105;
				Padding margin = button.Margin;
				margin.Right = margin.Right + 6;
				button.Margin = margin;
				button.Dock = DockStyle.Left;
			});
			_backButton = ControlFactory.Button(DataBindingWizardResources.BackButtonCaption, delegate(Button button)
			{
				button.Visible = false;
				button.TabIndex = 103;
				button.Dock = DockStyle.Left;
			});
			_cancelButton = ControlFactory.Button(CommonSmartPanel.CancelButtonCaption, delegate(Button button)
			{
				button.Margin = Padding.Empty;
				button.DialogResult = DialogResult.Cancel;
				button.TabIndex = 104;
				button.Dock = DockStyle.Left;
			});
			base.CancelButton = _cancelButton;
			_nextButton = ControlFactory.Button(DataBindingWizardResources.NextButtonCaption, delegate(Button button)
			{
				button.TabIndex = 101;
				button.Dock = DockStyle.Left;
			});
			base.AcceptButton = _nextButton;
			_finishButton = ControlFactory.Button(DataBindingWizardResources.FinishButtonCaption, delegate(Button button)
			{
				button.DialogResult = DialogResult.OK;
				button.TabIndex = 102;
				button.Dock = DockStyle.Left;
			});
			_testConnectionButton = ControlFactory.Button(DataBindingWizardResources.TestConnectionCaption, delegate(Button button)
			{
				button.Margin = Padding.Empty;
				button.Width = 125;
				button.TabIndex = 100;
				button.Dock = DockStyle.Left;
			});
			_buttonsPanel = new TableLayoutPanel
			{
				Height = 60,
				BackColor = ControlFactory.ButtonsPanelBackColor,
				Padding = LayoutConstants.ButtonPanelPadding,
				Dock = DockStyle.Fill,
				Margin = Padding.Empty,
				BorderStyle = BorderStyle.None,
				RowCount = 1,
				RowStyles = 
				{
					new RowStyle(SizeType.Percent, 100f)
				},
				ColumnStyles = 
				{
					ControlFactory.ColumnAuto(),
					ControlFactory.ColumnAuto(),
					ControlFactory.ColumnPercent(100),
					ControlFactory.Column(_backButton.Width),
					ControlFactory.ColumnGap(),
					ControlFactory.ColumnAuto(),
					ControlFactory.ColumnGap(),
					ControlFactory.ColumnAuto(),
					ControlFactory.ColumnGap(),
					ControlFactory.ColumnAuto()
				}
			};
			_buttonsPanel.Controls.Add(_helpButton, 0, 0);
			_buttonsPanel.Controls.Add(_testConnectionButton, 1, 0);
			_buttonsPanel.Controls.Add(_backButton, 3, 0);
			_buttonsPanel.Controls.Add(_nextButton, 5, 0);
			_buttonsPanel.Controls.Add(_finishButton, 7, 0);
			_buttonsPanel.Controls.Add(_cancelButton, 9, 0);
			rootLayout.Controls.Add(ControlFactory.HorizontalSplitter(), 0, 1);
			rootLayout.Controls.Add(_buttonsPanel, 0, 2);
			DockPadding.All = 0;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowInTaskbar = false;
			System.Drawing.Size clientSize = LayoutConstants.DefaultClientSize;
			clientSize.Height = LayoutConstants.DefaultClientSize.Height + 60;
			ClientSize = clientSize;
			base.MinimumSize = base.Size;
			MaximizeBox = false;
			MinimizeBox = false;
			base.Controls.Add(rootLayout);
			ResumeLayout(performLayout: true);
		}
		/// <summary>
		/// Sets the default name, shows ParametersDialog modally, then reads the selection. Returns
		/// false with a null parameter on Cancel or when the selected item is missing or has an
		/// empty name. Other dialog results fall through to the selection check.
		/// </summary>
		private bool TryGetSelectedParameter(string defaultName, out ParameterViewModel2 parameter)
		{
			_viewModel.Parameters.DefaultParameterName = defaultName;
			ParameterCollectionEditor parameters = _viewModel.Parameters;
			if (new ParametersDialog(parameters, _ui)
			{
				StartPosition = FormStartPosition.CenterParent
			}.ShowDialog(this) == DialogResult.Cancel)
			{
				parameter = null;
				return false;
			}
			// If several items are marked selected, the first one wins.
			ParameterViewModel2 selected = parameters.Items.FirstOrDefault((ParameterViewModel2 item) => item.IsSelected);
			if (string.IsNullOrEmpty(selected?.Name))
			{
				parameter = null;
				return false;
			}
			parameter = selected;
			return true;
		}
		public void BindToModel()
		{
			// Clearing first lets BindToModel be called again without stacking subscriptions.
			ClearBindings();
			// The view model calls this with a setter; apply runs only when a named parameter was
			// picked. It receives the name and that name formatted through
			// UIRepresentationParameterPattern.
			_viewModel.SetParameter = delegate(Action<ParameterInfo2> apply, string defaultName)
			{
				if (TryGetSelectedParameter(defaultName, out var selected))
				{
					apply(new ParameterInfo2(selected.Name, string.Format(ExpressionParameterBinder.UIRepresentationParameterPattern, selected.Name)));
				}
			};
			// Edits a copy of the keys, so Cancel leaves the caller's collection untouched. On OK
			// the original is emptied and refilled with only the valid edited entries, which drops
			// invalid rows.
			_viewModel.AdvancedOptions = delegate(ConnectionKeyEditor keys, string title)
			{
				using (ConnectionKeyEditor editedKeys = new ConnectionKeyEditor(keys))
				{
					AdvancedOptionsDialog dialog = new AdvancedOptionsDialog(editedKeys, _ui);
					dialog.Text = title;
					dialog.StartPosition = FormStartPosition.CenterParent;
					using (AdvancedOptionsDialog optionsDialog = dialog)
					{
						if (optionsDialog.ShowDialog(this) == DialogResult.OK)
						{
							keys.Clear();
							foreach (ConnectionKeyItem item in editedKeys.Keys)
							{
								if (item.IsValid)
								{
									ConnectionKeyItem newKey = keys.AddNewKey();
									newKey.Name = item.Name;
									newKey.Value = item.Value;
								}
							}
						}
					}
				}
			};
			// Commands drive Enabled through Bind. The property bindings below push view-model
			// changes into visibility, page content, title, busy state and message display.
			bindings.AddRange(new IDisposable[]
			{
				_cancelButton.Bind(_viewModel.CancelCmd),
				_backButton.Bind(_viewModel.BackCmd),
				_helpButton.Bind(_viewModel, (DataSourceWizard m) => m.HelpButtonVisible, delegate(Button button, bool visible)
				{
					button.Visible = visible;
				}),
				_backButton.Bind(_viewModel, (DataSourceWizard m) => m.BackButtonVisible, delegate(Button button, bool visible)
				{
					button.Visible = visible;
				}),
				_nextButton.Bind(_viewModel.NextCmd),
				_testConnectionButton.Bind(_viewModel.TestConnectionVm.TestConnectionCommand),
				_testConnectionButton.Bind(_viewModel.TestConnectionVm, (ConnectionTestViewModel x) => x.TestConnectionButtonVisible, delegate(Button button, bool visible)
				{
					button.Visible = visible;
					// Enabled is recomputed from CanExecute here and on every connection-state
					// change, so the button follows whether a test can currently run.
					button.Enabled = _viewModel.TestConnectionVm.TestConnectionCommand.CanExecute(null);
				}),
				_testConnectionButton.Bind(_viewModel.TestConnectionVm, (ConnectionTestViewModel m) => m.ConnectionState, delegate(Button button, ConnectionState _)
				{
					button.Enabled = _viewModel.TestConnectionVm.TestConnectionCommand.CanExecute(null);
				}),
				_finishButton.Bind(_viewModel.FinishCmd, () => DataSourceWizard.FinishState.CommonFinish),
				this.Bind(_viewModel, (DataSourceWizard m) => m.CurrentStep, delegate(ReportWizardForm form, DataSourceWizard.IWizardStep<INotifyPropertyChanged> step)
				{
					SuspendLayout();
					foreach (Control oldPage in _mainPanel.Controls)
					{
						_mainPanel.Controls.Remove(oldPage);
					}
					Control page = CreatePage(step);
					// The shared test button reads as a request test on the JSON API step and as a
					// connection test everywhere else.
					if (step is DataSourceWizard.WizardStepFactory.JsonApiDataSourceStep)
					{
						_testConnectionButton.Text = DataBindingWizardResources.TestRequestCaption;
					}
					else
					{
						_testConnectionButton.Text = DataBindingWizardResources.TestConnectionCaption;
					}
					page.Dock = DockStyle.Fill;
					_mainPanel.Controls.Add(page);
					ResumeLayout(performLayout: true);
					// Focus moves to the control named DefaultFocus only when moving forward, not
					// while stepping back.
					if (!_viewModel.InProgressToPreviousStep)
					{
						page.Controls.Find("DefaultFocus", searchAllChildren: true).FirstOrDefault()?.Select();
					}
				}),
				this.Bind(_viewModel, (DataSourceWizard m) => m.CurrentFinishState, delegate(ReportWizardForm form, DataSourceWizard.FinishState state)
				{
					// Any change to CurrentFinishState closes the dialog with OK, whatever the new
					// state value is.
					DialogResult = DialogResult.OK;
				}),
				this.Bind(_viewModel, (DataSourceWizard m) => m.Title, delegate(ReportWizardForm form, string title)
				{
					Text = title;
				}),
				this.Bind(_viewModel, (DataSourceWizard m) => m.IsBusy, delegate(ReportWizardForm form, bool busy)
				{
					// While busy, both the page and the buttons are disabled and the wait cursor
					// shows. When work ends they are re-enabled and focus returns to the
					// DefaultFocus control, if there is one.
					if (busy)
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
						_mainPanel.Controls.Find("DefaultFocus", searchAllChildren: true).FirstOrDefault()?.Focus();
					}
				}),
				_viewModel.InfoViewModel.Bind((InfoPanelViewModel m) => m.Message, this, delegate(ReportWizardForm form, InfoPanelMessage? message)
				{
					// A null message does nothing. Error messages open an ErrorForm with type and
					// details, and any other type shows a success message box.
					if (message.HasValue)
					{
						if (message.Value.Type == InfoPanelMessageType.Error)
						{
							new ErrorForm(_ui, message.Value.ErrorType, message.Value.Message, message.Value.Details)
							{
								StartPosition = FormStartPosition.CenterParent
							}.ShowDialog(form);
						}
						else
						{
							MessageBox.Show(form, message.Value.Message, DataBindingWizardResources.SuccessMessageFormTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
					}
				})
			});
		}
		private void ClearBindings()
		{
			// Null entries are skipped before disposal, and the list is emptied afterwards.
			bindings.ForEach(delegate(IDisposable binding)
			{
				if (binding != null)
				{
					binding.Dispose();
				}
			});
			bindings.Clear();
		}
		protected override void WndProc(ref Message m)
		{
			// Messages with code 163 are answered with a zero result and not passed on; all others
			// go to the base handler.
			if (m.Msg == 163)
			{
				m.Result = IntPtr.Zero;
			}
			else
			{
				base.WndProc(ref m);
			}
		}
		/// <summary>
		/// Disposes the subscriptions before the controls they touch, then drops the list and
		/// view-model references.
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
				bindings = null;
				_viewModel = null;
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Maps each step type to its page by pattern matching. The database connection step is
		/// matched once per connection view-model type, and each match wraps a matching connection
		/// panel in a ConnectionStringChoicePage. Collection-based steps get a
		/// CollectionEditorPanel, with items listed under "DataSetName" and a step-specific detail
		/// editor.
		/// </summary>
		private Control CreatePage(DataSourceWizard.IWizardStep<INotifyPropertyChanged> step)
		{
			if (step is DataSourceWizard.WizardStepFactory.ReportTypeStep reportTypeStep)
			{
				return new ReportTypeListPanel(reportTypeStep.ViewModel, _ui);
			}
			if (step is DataSourceWizard.WizardStepFactory.DataSourceSelectionStep sourceSelectionStep)
			{
				return new DataSourceSelectorPage(sourceSelectionStep.ViewModel, _ui);
			}
			if (step is DataSourceWizard.WizardStepFactory.DatabaseConnectionStep<MsSqlConnectionViewModel> msSqlStep)
			{
				return new ConnectionStringChoicePage<MsSqlConnectionViewModel>(msSqlStep.ViewModel, _ui, DataBindingWizardResources.MSSQLConnectionTitle, new MsSqlConnectionPanel(msSqlStep.ViewModel.DataSourceViewModel, _ui));
			}
			if (step is DataSourceWizard.WizardStepFactory.DatabaseConnectionStep<PostgreSqlConnectionModel> pgSqlStep)
			{
				return new ConnectionStringChoicePage<PostgreSqlConnectionModel>(pgSqlStep.ViewModel, _ui, DataBindingWizardResources.PostgreSQLConnectionTitle, new PgSqlConnectionPanel(pgSqlStep.ViewModel.DataSourceViewModel, _ui));
			}
			if (step is DataSourceWizard.WizardStepFactory.DatabaseConnectionStep<SqliteConnectionViewModel> sqliteStep)
			{
				return new ConnectionStringChoicePage<SqliteConnectionViewModel>(sqliteStep.ViewModel, _ui, DataBindingWizardResources.SQLiteConnectionTitle, new SqliteConnectionPanel(sqliteStep.ViewModel.DataSourceViewModel, _ui));
			}
			if (step is DataSourceWizard.WizardStepFactory.DatabaseConnectionStep<MySqlConnectionViewModel> mySqlStep)
			{
				return new ConnectionStringChoicePage<MySqlConnectionViewModel>(mySqlStep.ViewModel, _ui, DataBindingWizardResources.MySqlConnectionTitle, new MySqlConnectionPanel(mySqlStep.ViewModel.DataSourceViewModel, _ui));
			}
			if (step is DataSourceWizard.WizardStepFactory.XmlDataSourceStep xmlSourceStep)
			{
				return new XmlConnectionEditor(xmlSourceStep.ViewModel, _ui);
			}
			if (step is DataSourceWizard.WizardStepFactory.CsvDataSourceStep csvSourceStep)
			{
				return new CsvConnectionPage(csvSourceStep.ViewModel, _ui);
			}
			if (step is DataSourceWizard.WizardStepFactory.JsonDataSourceStep jsonSourceStep)
			{
				return new JsonConnectionEditor(jsonSourceStep.ViewModel, _ui);
			}
			if (step is DataSourceWizard.WizardStepFactory.SqlDataSetsStep sqlDataSetsStep)
			{
				// The title depends on which SQL source the step belongs to, so GetDataSetsTitle
				// must handle every source that reaches this step.
				return new CollectionEditorPanel<QueryModel>(GetDataSetsTitle(sqlDataSetsStep.DataSource), (CollectionEditorBase<QueryModel>)sqlDataSetsStep.ViewModel.DataSets, _ui, new CollectionItemsPanel<QueryModel>(sqlDataSetsStep.ViewModel.DataSets, _ui, "DataSetName"), new DataSetQueryPanel(_ui));
			}
			if (step is DataSourceWizard.WizardStepFactory.ClassSelectionStep classStep)
			{
				return new ClassSelectionView(classStep.ViewModel, _ui);
			}
			if (step is DataSourceWizard.WizardStepFactory.ValidatedDataSetsStep validatedDataSetsStep)
			{
				return new CollectionEditorPanel<QueryViewModel>(DataBindingWizardResources.JsonDataSetsStepTitle, (CollectionEditorBase<QueryViewModel>)validatedDataSetsStep.ViewModel.DataSets, _ui, new CollectionItemsPanel<QueryViewModel>(validatedDataSetsStep.ViewModel.DataSets, _ui, "DataSetName"), new DataSetEditor(_ui));
			}
			if (step is DataSourceWizard.WizardStepFactory.AssemblyStep assemblyStep)
			{
				return new AssemblySelectionView(assemblyStep.ViewModel, _ui);
			}
			if (step is DataSourceWizard.WizardStepFactory.XmlDataSetsStep xmlDataSetsStep)
			{
				return new CollectionEditorPanel<QueryViewModel>(DataBindingWizardResources.XmlDataSetsStepTitle, (CollectionEditorBase<QueryViewModel>)xmlDataSetsStep.ViewModel.DataSets, _ui, new CollectionItemsPanel<QueryViewModel>(xmlDataSetsStep.ViewModel.DataSets, _ui, "DataSetName"), new DataSetEditor(_ui));
			}
			if (step is DataSourceWizard.WizardStepFactory.CsvColumnsStep csvColumnsStep)
			{
				return new CsvFieldsEditor(_ui, csvColumnsStep.ViewModel);
			}
			if (step is DataSourceWizard.WizardStepFactory.JsonApiDataSourceStep jsonApiStep)
			{
				return new HttpRequestEditor(jsonApiStep.ViewModel, _ui);
			}
			if (step is DataSourceWizard.WizardStepFactory.ExcelDataSourceStep excelSourceStep)
			{
				return new FilePathPage(excelSourceStep.ViewModel, _ui);
			}
			if (step is DataSourceWizard.WizardStepFactory.ExcelDataSetsStep excelDataSetsStep)
			{
				return new CollectionEditorPanel<ExcelDataSetViewModel>(DataBindingWizardResources.ExcelDataSetsStepTitle, (CollectionEditorBase<ExcelDataSetViewModel>)excelDataSetsStep.ViewModel.DataSets, _ui, new CollectionItemsPanel<ExcelDataSetViewModel>(excelDataSetsStep.ViewModel.DataSets, _ui, "DataSetName"), new ExcelSourceOptionsControl(_ui, showNamePanel: true));
			}
			if (step is DataSourceWizard.WizardStepFactory.NoNextStep finalStep)
			{
				return new FinalPageControl(finalStep, _ui);
			}
			// A step with no matching branch stops the wizard here instead of showing an empty
			// page.
			throw new InvalidOperationException(string.Format("Unknown data wizard step {0}", step));
		}
		/// <summary>
		/// Covers only MSSQLServer, MySQL, PostgreSQL and SQLite; any other value throws
		/// ArgumentOutOfRangeException naming dataSource.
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
				throw new ArgumentOutOfRangeException("dataSource", dataSource, null);
			}
		}
	}
}
