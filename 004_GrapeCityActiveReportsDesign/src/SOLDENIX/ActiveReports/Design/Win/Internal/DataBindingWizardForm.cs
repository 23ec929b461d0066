/*
 * Hosts the data binding wizard as a modal dialog driven by a DataBindingWizardViewModel. The
 * constructor builds a fixed frame of a page panel, a splitter and a row of buttons, then
 * BindToModel wires the buttons and form properties to view-model commands and properties. Each
 * change of CurrentStep replaces the page in _mainPanel with a control built by CreatePage. The
 * view model also gets callbacks through which it opens the parameter and advanced-options dialogs
 * owned by this form. The bindings are held in a list so they can be disposed together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class DataBindingWizardForm : Form
	{
		private const int WM_NCLBUTTONDBLCLK = 0xA3;

		/// <summary>
		/// The order matters here: InitializeComponent reads _ui, and BindToModel needs the buttons
		/// and panels that InitializeComponent creates.
		/// </summary>
		public DataBindingWizardForm(DataBindingWizardViewModel viewModel, BindingContext ui)
		{
			bindings = new List<IDisposable>();
			_viewModel = viewModel;
			_ui = ui;
			InitializeComponent();
			BindToModel();
		}

		/// <summary>
		/// The root layout stacks the page panel, which takes the remaining height, a 1-pixel
		/// absolute row for the splitter, and the button strip at the bottom.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			//
			// DataBindingWizard
			//
			Name = "DataBindingWizard";
			BackColor = _ui.Colors.Window;
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);
			var rootTableLayoutPanel = new TableLayoutPanel
			{
				RowCount = 2,
				ColumnCount = 1,
				Dock = DockStyle.Fill,
				Padding = Padding.Empty,
				ColumnStyles =
				{
					_ui.ColumnPercent(100)
				},
				RowStyles =
				{
					new RowStyle(SizeType.Percent, 100F),
					new RowStyle(SizeType.Absolute, 1),
					new RowStyle()
				},
				Margin = Padding.Empty
			};
			_mainPanel = new Panel { Dock = DockStyle.Fill, Padding = GroupWidth.MainPanelPadding, Margin = Padding.Empty };
			rootTableLayoutPanel.Controls.Add(_mainPanel, 0, 0);

			_helpButton = _ui.Button(
				DataBindingWizardResources.HelpButtonCaption,
				OpenHelpLink);

			_backButton = _ui.Button(
				DataBindingWizardResources.BackButtonCaption,
				a =>
				{
					a.Visible = false;
					a.TabIndex = 103;
					a.Dock = DockStyle.Left;
				});

			_cancelButton = _ui.Button(
				GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.CancelButtonCaption,
				a =>
				{
					a.Margin = Padding.Empty;
					a.DialogResult = DialogResult.Cancel;
					a.TabIndex = 104;
					a.Dock = DockStyle.Left;
				});
			CancelButton = _cancelButton;

			_nextButton = _ui.Button(
				DataBindingWizardResources.NextButtonCaption,
				a =>
				{
					a.TabIndex = 101;
					a.Dock = DockStyle.Left;
				});
			AcceptButton = _nextButton;

			_finishButton = _ui.Button(
				DataBindingWizardResources.FinishButtonCaption,
				a =>
				{
					a.DialogResult = DialogResult.OK;
					a.TabIndex = 102;
					a.Dock = DockStyle.Left;
				});
			_testConnectionButton = _ui.Button(
				DataBindingWizardResources.TestConnectionCaption,
				a =>
				{
					a.Margin = Padding.Empty;
					a.Width = 125;
					a.TabIndex = 100;
					a.Dock = DockStyle.Left;
				});
			_buttonsPanel = new TableLayoutPanel
			{
				Height = 60,
				BackColor = _ui.ButtonsPanelBackColor,
				Padding = GroupWidth.ButtonPanelPadding,
				Dock = DockStyle.Fill,
				Margin = Padding.Empty,
				BorderStyle = BorderStyle.None,
				RowCount = 1,
				RowStyles =
				{
					new RowStyle(SizeType.Percent, 100F)
				},
				ColumnStyles =
				{
					_ui.ColumnAuto(),
					_ui.ColumnAuto(),
					_ui.ColumnPercent(100),
					_ui.Column(_backButton.Width),
					_ui.ColumnGap(),
					_ui.ColumnAuto(),
					_ui.ColumnGap(),
					_ui.ColumnAuto(),
					_ui.ColumnGap(),
					_ui.ColumnAuto()
				}
			};
			_buttonsPanel.Controls.Add(_helpButton, 0, 0);
			_buttonsPanel.Controls.Add(_testConnectionButton, 1, 0);
			_buttonsPanel.Controls.Add(_backButton, 3, 0);
			_buttonsPanel.Controls.Add(_nextButton, 5, 0);
			_buttonsPanel.Controls.Add(_finishButton, 7, 0);
			_buttonsPanel.Controls.Add(_cancelButton, 9, 0);

			rootTableLayoutPanel.Controls.Add(_ui.HorizontalSplitter(), 0, 1);
			rootTableLayoutPanel.Controls.Add(_buttonsPanel, 0, 2);

			DockPadding.All = 0;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowInTaskbar = false;
			var clientSize = GroupWidth.DefaultClientSize;
			clientSize.Height = GroupWidth.DefaultClientSize.Height + 60;
			ClientSize = clientSize;
			MinimumSize = Size;
			MaximizeBox = false;
			MinimizeBox = false;
			Controls.Add(rootTableLayoutPanel);
			ResumeLayout(true);
		}

		/// <summary>
		/// Opens ParameterDialog preselected on defParameterName and returns the first selected
		/// item. It returns false if the dialog is cancelled or the selected item is missing or has
		/// an empty name. For example, choosing an item with Name "Year" yields true with that
		/// item.
		/// </summary>
		private bool TryGetSelectedParameter(string defParameterName, out ParameterItem parameter)
		{
			// This is set before the dialog is built so the dialog can start on the current
			// parameter.
			_viewModel.Parameters.DefaultParameterName = defParameterName;
			var model = _viewModel.Parameters;
			var parametersForm = new ParameterDialog(model, _ui) { StartPosition = FormStartPosition.CenterParent };
			if (parametersForm.ShowDialog(this) == DialogResult.Cancel)
			{
				parameter = null;
				return false;
			}
			var param = model.Items.FirstOrDefault(p => p.IsSelected);
			if (string.IsNullOrEmpty(param?.Name))
			{
				parameter = null;
				return false;
			}

			parameter = param;
			return true;
		}

		/// <summary>
		/// Calling this again is harmless, because ClearBindings first disposes any earlier
		/// bindings.
		/// </summary>
		public void BindToModel()
		{
			ClearBindings();
			// The view model calls this with a setter and the current parameter name. The setter
			// runs only when a parameter was picked, and it receives a reference whose display
			// text is built from ParameterTextResources.UIRepresentationParameterPattern.
			_viewModel.SetParameter = (setValue, currentValue) =>
			{
				if (TryGetSelectedParameter(currentValue, out var param))
				{
					setValue(new ParameterReference(param.Name, string.Format(ParameterTextResources.UIRepresentationParameterPattern, param.Name)));
				}
			};
			// The view model calls this to let the user edit a key/value collection. Any result
			// other than OK leaves the collection unchanged. On OK the collection is emptied and
			// rebuilt from the dialog's keys in order.
			_viewModel.AdvancedOptions = (collection, caption) =>
			{
				using (var model = new AdvancedOptionsViewModel(collection))
				{
					using (var editDialog =
						new AdvancedOptionsDialog(model, _ui) { Text = caption, StartPosition = FormStartPosition.CenterParent })
					{
						if (editDialog.ShowDialog(this) != DialogResult.OK)
						{
							return;
						}

						collection.Clear();
						foreach (var key in model.Keys)
						{
							// Invalid keys must not be saved.
							if (!key.IsValid) continue;
							var optionKey = collection.AddNewKey();
							optionKey.Name = key.Name;
							optionKey.Value = key.Value;
						}
					}
				}
			};
			// Each call returns an IDisposable that is kept in bindings, so Dispose and a repeated
			// BindToModel can detach them.
			var newBindings = new[]
			{
				_cancelButton.Bind(_viewModel.CancelCmd),
				_backButton.Bind(_viewModel.BackCmd),
				_helpButton.Bind(_viewModel, m => m.HelpButtonVisible, (b, value) => { b.Visible = value; }),
				_backButton.Bind(_viewModel, m => m.BackButtonVisible, (b, value) => { b.Visible = value; }),
				_nextButton.Bind(_viewModel.NextCmd),
				_testConnectionButton.Bind(_viewModel.TestConnectionVm.TestConnectionCommand),
				_testConnectionButton.Bind(_viewModel.TestConnectionVm, x => x.TestConnectionButtonVisible,
					(b, value) =>
					{
						b.Visible = value;
						// Enabled is recomputed from CanExecute whenever visibility changes,
						// rather than left as it was.
						b.Enabled = ((ICommand)_viewModel.TestConnectionVm.TestConnectionCommand).CanExecute(null);
					}),
				_testConnectionButton.Bind(_viewModel.TestConnectionVm, m => m.ConnectionState, (b, val) =>
				{
					// A change in connection state can alter whether testing is allowed, so the
					// button's Enabled is refreshed from the command.
					b.Enabled = ((ICommand)_viewModel.TestConnectionVm.TestConnectionCommand).CanExecute(null);
				}),
				_finishButton.Bind(_viewModel.FinishCmd, () => DataBindingWizardViewModel.FinishState.CommonFinish),
				this.Bind(_viewModel, m => m.CurrentStep, (control, current) => DataBindingWizardControl_CurrentStepChanged(control, current)),
				this.Bind(_viewModel, m => m.CurrentFinishState, (control, state) => DataBindingWizardControl_FinishStateChanged(control, state)),
				this.Bind(_viewModel, m => m.Title, (control, title) => ((Control) this).Text = title),
				this.Bind(_viewModel, m => m.IsBusy, (control, val) => DataBindingWizardControl_UpdateBusyIndicatorStateChanged(control, val)),
				BindingExtensions.Bind(_viewModel.InfoViewModel, m => m.Message, this, (form, message) =>
					{
						// A message without a value is ignored.
						if (!message.HasValue)
						{
							return;
						}

						if (message.Value.Type == InfoPanelMessageType.Error)
						{
							// Error messages get a detailed dialog with its own new
							// BindingContext. Every other message type falls to the information
							// MessageBox below.
							var errorForm = new MessageDialog(
								new BindingContext(),
								message.Value.ErrorType,
								message.Value.Message,
								message.Value.Details)
							{ StartPosition = FormStartPosition.CenterParent };
							errorForm.ShowDialog(form);
						}
						else
						{
							MessageBox.Show(form, message.Value.Message,
								DataBindingWizardResources.SuccessMessageFormTitle,
								MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					})
			};
			bindings.AddRange(newBindings);
		}

		/// <summary>
		/// Null entries are skipped. The list is emptied so the same binding is never disposed
		/// twice.
		/// </summary>
		private void ClearBindings()
		{
			bindings.ForEach(a => a?.Dispose());
			bindings.Clear();
		}

		protected override void WndProc(ref Message m)
		{
			// Suppress double-clicks on the caption.
			if (m.Msg == WM_NCLBUTTONDBLCLK)
			{
				// A zero result marks the message as handled, and returning before base.WndProc
				// keeps the default caption behaviour from running.
				m.Result = IntPtr.Zero;
				return;
			}
			base.WndProc(ref m);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The bindings must be disposed before the list is set to null, because
				// ClearBindings iterates it.
				ClearBindings();
				_backButton?.Dispose();
				_nextButton?.Dispose();
				_finishButton?.Dispose();
				_cancelButton?.Dispose();
				_buttonsPanel?.Dispose();
				bindings = null;
				_viewModel = null;
			}
			// The base call disposes the form's remaining child controls and components.
			base.Dispose(disposing);
		}

		/// <summary>
		/// Maps each concrete step type to the page control that edits its view model. Each
		/// connection step pairs a shared ConnectionStepPage with a database-specific settings
		/// panel. A step type with no matching case throws InvalidOperationException.
		/// </summary>
		private Control CreatePage(DataBindingWizardViewModel.StepBase<INotifyPropertyChanged> step)
		{
			switch (step)
			{
				case DataBindingWizardViewModel.Steps.WelcomeStep welcomeStep:
					return new ReportTypeListView(welcomeStep.ViewModel, _ui);
				case DataBindingWizardViewModel.Steps.DataSourceStep dataSourceStep:
					return new SelectDataSourcePage(dataSourceStep.ViewModel, _ui);
				case DataBindingWizardViewModel.Steps.ConnectionStep<MsSqlConnectionStep> mssqlStep:
					return new ConnectionStepPage<MsSqlConnectionStep>(
					   mssqlStep.ViewModel,
					   _ui,
					   DataBindingWizardResources.MSSQLConnectionTitle,
					   new SqlConnectionPanel(mssqlStep.ViewModel.DataSourceViewModel, _ui));
				case DataBindingWizardViewModel.Steps.ConnectionStep<PostgreSqlConnectionStep> pgSqlStep:
					return new ConnectionStepPage<PostgreSqlConnectionStep>(
						pgSqlStep.ViewModel,
						_ui,
						DataBindingWizardResources.PostgreSQLConnectionTitle,
						new PostgresSettingsView(pgSqlStep.ViewModel.DataSourceViewModel, _ui));
				case DataBindingWizardViewModel.Steps.ConnectionStep<SqliteConnectionStep> sqLiteStep:
					return new ConnectionStepPage<SqliteConnectionStep>(
						sqLiteStep.ViewModel,
						_ui,
						DataBindingWizardResources.SQLiteConnectionTitle,
						new SqliteConnectionPage(sqLiteStep.ViewModel.DataSourceViewModel, _ui));
				case DataBindingWizardViewModel.Steps.ConnectionStep<MySqlConnectionStep> mySqlStep:
					return new ConnectionStepPage<MySqlConnectionStep>(
						mySqlStep.ViewModel,
						_ui,
						DataBindingWizardResources.MySqlConnectionTitle,
						new MySqlConnectionView(mySqlStep.ViewModel.DataSourceViewModel, _ui));
				case DataBindingWizardViewModel.Steps.ObjectSourceStep objectSourceStep:
					return new XmlDataSourceView(objectSourceStep.ViewModel, _ui);
				case DataBindingWizardViewModel.Steps.FileSourceStep fileSourceStep:
					return new CsvConnectionPanel(fileSourceStep.ViewModel, _ui);
				case DataBindingWizardViewModel.Steps.ServiceSourceStep serviceSourceStep:
					return new JsonSourcePathDialog(serviceSourceStep.ViewModel, _ui);
				case DataBindingWizardViewModel.Steps.DataSetsStepModel datasetsStep:
					// The title depends on the step's DataSource. GetDataSetsTitle accepts only
					// the four SQL sources and throws for any other.
					return new ViewModelSelectorPanel<DataSetViewModel>(
						GetDataSetsTitle(datasetsStep.DataSource),
						datasetsStep.ViewModel.DataSets, _ui,
						new CollectionEditorPanel<DataSetViewModel>(datasetsStep.ViewModel.DataSets, _ui, "DataSetName"),
						new QueryEditorView(_ui));
				case DataBindingWizardViewModel.Steps.XmlStep xmlStep:
					return new ClassSelectionView(xmlStep.ViewModel, _ui);
				case DataBindingWizardViewModel.Steps.JsonStep jsonStep:
					return new ViewModelSelectorPanel<JsonDataSourceViewModel2>(
						DataBindingWizardResources.JsonDataSetsStepTitle, jsonStep.ViewModel.DataSets, _ui,
						new CollectionEditorPanel<JsonDataSourceViewModel2>(jsonStep.ViewModel.DataSets, _ui, "DataSetName"),
						new JsonDataSourceView(_ui));
				case DataBindingWizardViewModel.Steps.ExcelStep excelStep:
					return new AssemblySelectionView(excelStep.ViewModel, _ui);
				case DataBindingWizardViewModel.Steps.ExcelDataSetsStepModel xmlDataSetsStep:
					return new ViewModelSelectorPanel<JsonDataSourceViewModel2>(
						DataBindingWizardResources.XmlDataSetsStepTitle, xmlDataSetsStep.ViewModel.DataSets, _ui,
						new CollectionEditorPanel<JsonDataSourceViewModel2>(xmlDataSetsStep.ViewModel.DataSets, _ui, "DataSetName"),
						new JsonDataSourceView(_ui));
				case DataBindingWizardViewModel.Steps.ProjectStep projectStep:
					return new CsvDataSetEditor(_ui, projectStep.ViewModel);
				case DataBindingWizardViewModel.Steps.TestRequestStep testRequestStep:
					return new WebApiRequestPage(testRequestStep.ViewModel, _ui);
				case DataBindingWizardViewModel.Steps.ResultsStep resultsStep:
					return new PathSettingsView(resultsStep.ViewModel, _ui);
				case DataBindingWizardViewModel.Steps.JsonDataSetsStep excelDataSetsStep:
					return new ViewModelSelectorPanel<ExcelDataSetsStep>(
						DataBindingWizardResources.ExcelDataSetsStepTitle, excelDataSetsStep.ViewModel.DataSets, _ui,
						new CollectionEditorPanel<ExcelDataSetsStep>(excelDataSetsStep.ViewModel.DataSets, _ui, "DataSetName"),
						new ExcelSourcePage(_ui, true));
				case DataBindingWizardViewModel.Steps.PageContext finalStep:
					return new FinalPagePanel(finalStep, _ui);
				default:
					throw new InvalidOperationException($"Unknown data wizard step {step}");
			}
		}

		/// <summary>
		/// For example, DataSources.MySQL yields MySqlDataSetsTitle. Sources other than the four
		/// SQL ones throw ArgumentOutOfRangeException.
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
					throw new ArgumentOutOfRangeException(nameof(dataSource), dataSource, null);
			}
		}

		/// <summary>
		/// Runs on each CurrentStep change. The old page is taken out of _mainPanel and a new one
		/// is built and docked to fill it, all under suspended layout.
		/// </summary>
		private void DataBindingWizardControl_CurrentStepChanged(DataBindingWizardForm form, DataBindingWizardViewModel.StepBase<INotifyPropertyChanged> step)
		{
			form.SuspendLayout();
			foreach (Control control in _mainPanel.Controls)
			{
				_mainPanel.Controls.Remove(control);
			}
			var page = CreatePage(step);
			// The shared test button reads "test request" on the request step and "test
			// connection" everywhere else.
			if (step is DataBindingWizardViewModel.Steps.TestRequestStep)
			{
				_testConnectionButton.Text = DataBindingWizardResources.TestRequestCaption;
			}
			else
			{
				_testConnectionButton.Text = DataBindingWizardResources.TestConnectionCaption;
			}
			page.Dock = DockStyle.Fill;
			_mainPanel.Controls.Add(page);
			form.ResumeLayout(true);
			// Focus moves to a control named "DefaultFocus" only when navigating forward. When
			// going back, the page gets no automatic focus.
			if (!_viewModel.InProgressToPreviousStep)
			{
				page.Controls.Find("DefaultFocus", true).FirstOrDefault()?.Select();
			}
		}

		/// <summary>
		/// Whatever the state value, setting DialogResult ends the modal ShowDialog loop with OK.
		/// </summary>
		private void DataBindingWizardControl_FinishStateChanged(DataBindingWizardForm form, DataBindingWizardViewModel.FinishState state)
		{
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// While busy, the page and buttons are disabled and a wait cursor is shown. When the busy
		/// state ends, they are enabled again and focus returns to the page's "DefaultFocus"
		/// control, if one exists.
		/// </summary>
		private void DataBindingWizardControl_UpdateBusyIndicatorStateChanged(DataBindingWizardForm form, bool isBusy)
		{
			if (isBusy)
			{
				_mainPanel.Enabled = false;
				_buttonsPanel.Enabled = false;
				Cursor = Cursors.WaitCursor;
				return;
			}
			_mainPanel.Enabled = true;
			_buttonsPanel.Enabled = true;
			Cursor = Cursors.Default;
			_mainPanel.Controls.Find("DefaultFocus", true).FirstOrDefault()?.Focus();
		}
	}
}
