/*
 * Runs a step-by-step report wizard in a fixed-size dialog, with one page per step in a main panel
 * and a button bar below for navigation. The constructor builds the controls, then BindToModel
 * ties buttons and form properties to the wizard manager, so changes to its current step, title,
 * busy flag, finish state and info messages update the UI. Each change of the manager's active
 * view model runs BindToViewModel, which rewires the test-connection button and installs dialog
 * callbacks on a ReportWizardViewModel. CreatePage maps each step type to its editor control.
 * Binding handles are kept in two lists so they can be disposed before rebinding.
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
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  /// <summary>
  /// Dialog form whose content and button states follow the wizard manager through bindings rather
  /// than through event handlers written here.
  /// </summary>
  internal class ReportWizardForm : Form
  {
    /// <summary>
    /// Source of every command, visibility flag and step shown by the form; the bindings and
    /// CreatePage read it on each change.
    /// </summary>
    private WizardManager _manager;
    /// <summary>
    /// Control factory passed to every page and dialog this form creates, so they share its colors
    /// and helpers.
    /// </summary>
    private readonly ControlFactory _ui;
    private Button _helpButton;
    private Button _backButton;
    private Button _skipAndCreateButton;
    private Button _nextButton;
    private Button _finishButton;
    private Button _cancelButton;
    private Button _testConnectionButton;
    private TableLayoutPanel _buttonsPanel;
    private Panel _mainPanel;
    /// <summary>
    /// Column in the button bar that sits just before the back button; it is swapped between a gap
    /// and an auto-size column as that button shows or hides.
    /// </summary>
    private int _backGapColumnStyleIndex;
    /// <summary>
    /// Disposable handles for the bindings to the wizard manager; ClearBindings disposes and
    /// empties them.
    /// </summary>
    private List<IDisposable> _bindings = new List<IDisposable>();
    /// <summary>
    /// Disposable handles for the bindings to the current step view model, replaced each time the
    /// active view model changes.
    /// </summary>
    private List<IDisposable> _viewModelBindings = new List<IDisposable>();

    /// <summary>
    /// Controls must exist before BindToModel runs, because the bindings attach to the buttons and
    /// panels built by InitializeComponent.
    /// </summary>
    public ReportWizardForm(WizardManager manager, ControlFactory ui)
    {
      this._manager = manager;
      this._ui = ui;
      this.InitializeComponent();
      this.BindToModel();
    }

    /// <summary>
    /// Builds a vertical layout: the main panel takes the remaining height, a 1-pixel splitter row
    /// follows, and the auto-sized button bar comes last. The button bar gets eleven column styles
    /// plus one inserted at index 4, giving twelve: help 0, test connection 1, a 100 percent spacer
    /// 2 that pushes the rest right, skip 3, back gap 4, back 5, then gap and button pairs for next
    /// 7, finish 9 and cancel 11. Enter maps to Next and Escape to Cancel. The client height is the
    /// default size plus the 60-pixel button bar, and the minimum size fixes the dialog at that
    /// starting size.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.Name = "DataBindingWizard";
      this.BackColor = this._ui.Colors.Window;
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.AutoScaleDimensions = new SizeF(96f, 96f);
      TableLayoutPanel control1 = new TableLayoutPanel()
      {
        RowCount = 2,
        ColumnCount = 1,
        Dock = DockStyle.Fill,
        Padding = Padding.Empty,
        ColumnStyles = {
          ControlFactory.ColumnPercent(100f)
        },
        RowStyles = {
          new RowStyle(SizeType.Percent, 100f),
          new RowStyle(SizeType.Absolute, 1f),
          new RowStyle(SizeType.AutoSize)
        },
        Margin = Padding.Empty
      };
      this._mainPanel = new Panel()
      {
        Dock = DockStyle.Fill,
        Padding = DesignMetrics.MainPanelPadding,
        Margin = Padding.Empty
      };
      control1.Controls.Add((Control) this._mainPanel, 0, 0);
      this._helpButton = ControlFactory.Button(DataBindingWizardResources.HelpButtonCaption, (Action<Button>) (helpButton =>
      {
        helpButton.Visible = true;
        helpButton.Click += (EventHandler) ((sender, args) => Process.Start(this._manager.HelpButtonLink));
        helpButton.TabIndex = 105;
        Button button = helpButton;
        Padding margin = helpButton.Margin;
        margin.Right = margin.Right + 6;
        button.Margin = margin;
        helpButton.Dock = DockStyle.Left;
      }));
      this._backButton = ControlFactory.Button(DataBindingWizardResources.BackButtonCaption, (Action<Button>) (button =>
      {
        button.Visible = false;
        button.TabIndex = 103;
        button.Dock = DockStyle.Left;
      }));
      this._cancelButton = ControlFactory.Button(Design.Resources.CommonSmartPanel.CancelButtonCaption, (Action<Button>) (button =>
      {
        button.Margin = Padding.Empty;
        button.DialogResult = DialogResult.Cancel;
        button.TabIndex = 104;
        button.Dock = DockStyle.Left;
      }));
      this.CancelButton = (IButtonControl) this._cancelButton;
      this._nextButton = ControlFactory.Button(DataBindingWizardResources.NextButtonCaption, (Action<Button>) (button =>
      {
        button.TabIndex = 101;
        button.Dock = DockStyle.Left;
      }));
      this.AcceptButton = (IButtonControl) this._nextButton;
      this._finishButton = ControlFactory.Button(DataBindingWizardResources.FinishButtonCaption, (Action<Button>) (button =>
      {
        button.TabIndex = 102;
        button.Dock = DockStyle.Left;
      }));
      this._testConnectionButton = ControlFactory.Button(DataBindingWizardResources.TestConnectionCaption, (Action<Button>) (button =>
      {
        button.Margin = Padding.Empty;
        button.Width = 125;
        button.TabIndex = 100;
        button.Dock = DockStyle.Left;
        button.Visible = false;
      }));
      this._skipAndCreateButton = ControlFactory.Button(DataBindingWizardResources.SkipAndCreateCaption, (Action<Button>) (button =>
      {
        button.TabIndex = 99;
        button.Dock = DockStyle.Left;
        button.Width = 125;
      }));
      this._backGapColumnStyleIndex = 4;
      this._buttonsPanel = new TableLayoutPanel()
      {
        Height = 60,
        BackColor = ControlFactory.ButtonsPanelBackColor,
        Padding = DesignMetrics.ButtonPanelPadding,
        Dock = DockStyle.Fill,
        Margin = Padding.Empty,
        BorderStyle = BorderStyle.None,
        RowCount = 1,
        RowStyles = {
          new RowStyle(SizeType.Percent, 100f)
        },
        ColumnStyles = {
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnPercent(100f),
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnGap(),
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnGap(),
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnGap(),
          ControlFactory.ColumnAuto()
        }
      };
      this._buttonsPanel.ColumnStyles.Insert(this._backGapColumnStyleIndex, ControlFactory.ColumnGap());
      this._buttonsPanel.Controls.Add((Control) this._helpButton, 0, 0);
      this._buttonsPanel.Controls.Add((Control) this._testConnectionButton, 1, 0);
      this._buttonsPanel.Controls.Add((Control) this._skipAndCreateButton, 3, 0);
      this._buttonsPanel.Controls.Add((Control) this._backButton, 5, 0);
      this._buttonsPanel.Controls.Add((Control) this._nextButton, 7, 0);
      this._buttonsPanel.Controls.Add((Control) this._finishButton, 9, 0);
      this._buttonsPanel.Controls.Add((Control) this._cancelButton, 11, 0);
      control1.Controls.Add(ControlFactory.HorizontalSplitter(), 0, 1);
      control1.Controls.Add((Control) this._buttonsPanel, 0, 2);
      this.DockPadding.All = 0;
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.ShowInTaskbar = false;
      Size defaultClientSize = DesignMetrics.DefaultClientSize;
      defaultClientSize.Height = DesignMetrics.DefaultClientSize.Height + 60;
      this.ClientSize = defaultClientSize;
      this.MinimumSize = this.Size;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Controls.Add((Control) control1);
      this.ResumeLayout(true);
    }

    /// <summary>
    /// Shows the parameter selection dialog modally over this form and returns the chosen
    /// parameter. It returns false on Cancel, when nothing is selected, or when the selected item
    /// has a null or empty name.
    /// </summary>
    private bool TryGetSelectedParameter(string defaultName, out ParameterViewModel2 parameter)
    {
      // Only a ReportWizardViewModel carries the parameter collection, so any other active view
      // model raises NotSupportedException naming its type.
      if (!(this._manager.ActiveViewModel is ReportWizardViewModel activeViewModel))
        throw new NotSupportedException(string.Format("{0} doesn't support this method.", (object) this._manager.ActiveViewModel.GetType()));
      // The default name is set on the collection before the dialog is built, so the dialog opens
      // with it in place.
      activeViewModel.Parameters.DefaultParameterName = defaultName;
      ParameterCollection2 parameters = activeViewModel.Parameters;
      if (new ParameterSelectionDialog(parameters, this._ui)
      {
        StartPosition = FormStartPosition.CenterParent
      }.ShowDialog((IWin32Window) this) == DialogResult.Cancel)
      {
        parameter = (ParameterViewModel2) null;
        return false;
      }

      // Selection is read back from the items' IsSelected flags after the dialog closes; the first
      // selected item wins.
      ParameterViewModel2 selectedItem = Enumerable.FirstOrDefault<ParameterViewModel2>(parameters.Items, item => item.IsSelected);
      if (string.IsNullOrEmpty(selectedItem?.Name))
      {
        parameter = (ParameterViewModel2) null;
        return false;
      }

      parameter = selectedItem;
      return true;
    }

    /// <summary>
    /// Replaces any earlier subscriptions with fourteen bindings to the manager. Commands drive
    /// cancel, back, skip, next and finish. Property bindings swap the page on step change, rebind
    /// the step view model, close the dialog on finish, mirror the title, lock the UI while busy
    /// and show info messages.
    /// </summary>
    private void BindToModel()
    {
      // Disposing earlier handles first keeps a repeated call from leaving duplicate subscriptions
      // that would run every handler twice.
      this.ClearBindings();
      this._bindings.AddRange((IEnumerable<IDisposable>) new IDisposable[14]
      {
        BindingExtensions.Bind((Control) this._cancelButton, this._manager.CancelCmd),
        BindingExtensions.Bind((Control) this._backButton, this._manager.BackCmd),
        BindingExtensions.Bind((Control) this._skipAndCreateButton, this._manager.SkipAndCreateCmd),
        BindingExtensions.Bind(this._helpButton, this._manager, (m => m.HelpButtonVisible), (Action<Button, bool>) ((button, visible) => button.Visible = visible)),
        BindingExtensions.Bind(this._backButton, this._manager, (m => m.BackButtonVisible), (Action<Button, bool>) ((button, visible) =>
        {
          // Replacing the style at the back-gap index keeps the column count at twelve: a hidden
          // back button gets an auto-size column, which collapses because that column holds no
          // control, so no empty gap is left before Next.
          this._buttonsPanel.ColumnStyles.RemoveAt(this._backGapColumnStyleIndex);
          ColumnStyle columnStyle = visible ? ControlFactory.ColumnGap() : ControlFactory.ColumnAuto();
          this._buttonsPanel.ColumnStyles.Insert(this._backGapColumnStyleIndex, columnStyle);
          button.Visible = visible;
        })),
        BindingExtensions.Bind(this._skipAndCreateButton, this._manager, (m => m.SkipAndCreateVisible), (Action<Button, bool>) ((button, visible) =>
        {
          button.Visible = visible;
          // Enabled is taken from the command's CanExecute at the moment visibility changes, not
          // from a separate binding.
          button.Enabled = this._manager.SkipAndCreateCmd.CanExecute(null);
        })),
        BindingExtensions.Bind((Control) this._nextButton, (IDelegateCommand) this._manager.NextCmd),
        BindingExtensions.Bind(this._finishButton, (IDelegateCommand) this._manager.FinishCmd, (Func<WizardModel2.FinishState>) (() => WizardModel2.FinishState.CommonFinish)),
        BindingExtensions.Bind(this, this._manager, (m => m.ActiveViewModel), (Action<ReportWizardForm, IStepViewModel>) ((form, viewModel) => this.BindToViewModel())),
        BindingExtensions.Bind(this, this._manager, (m => m.CurrentStep), (Action<ReportWizardForm, WizardModel2.IWizardStep<INotifyPropertyChanged>>) ((form, step) =>
        {
          // Starts as null so the focus step below is skipped when CreatePage throws before a page
          // is assigned.
          Control page = null;
          form.SuspendLayout();
          try
          {
            // Clears the previous step's page out of the main panel before the new page is added.
            foreach (Control control in this._mainPanel.Controls)
              this._mainPanel.Controls.Remove(control);
            page = this.CreatePage((WizardModel2.IWizardStep<INotifyPropertyChanged>) step);
            // Web API connection steps relabel the shared test button with the request caption;
            // every other step restores the connection caption.
            this._testConnectionButton.Text = (object) step is WizardModel2.WizardSteps.WebApiConnection ? DataBindingWizardResources.TestRequestCaption : DataBindingWizardResources.TestConnectionCaption;
            page.Dock = DockStyle.Fill;
            this._mainPanel.Controls.Add(page);
          }
          finally
          {
            // Layout resumes in finally so an exception from CreatePage still leaves the form able
            // to lay out.
            form.ResumeLayout(true);
          }
          // When the manager is moving back to an earlier step, focus is left alone instead of
          // jumping to the page's default control.
          if (this._manager.InProgressToPreviousStep || page == null)
            return;
          // Searches the new page's descendants for a control named DefaultFocus and selects the
          // first match, if any.
          Enumerable.FirstOrDefault<Control>(page.Controls.Find("DefaultFocus", true))?.Select();
        })),
        BindingExtensions.Bind(this, this._manager, (m => m.CurrentFinishState), (Action<ReportWizardForm, WizardModel2.FinishState>) ((form, state) =>
        {
          // Any finish state other than NotFinished sets DialogResult to OK, which closes the
          // modal dialog; the finish kind itself stays with the manager.
          if (state == WizardModel2.FinishState.NotFinished)
            return;
          this.DialogResult = DialogResult.OK;
        })),
        BindingExtensions.Bind(this, this._manager, (m => m.Title), (Action<ReportWizardForm, string>) ((form, title) => this.Text = title)),
        BindingExtensions.Bind(this, this._manager, (m => m.IsBusy), (Action<ReportWizardForm, bool>) ((form, busy) =>
        {
          // While busy, both panels are disabled so no page input or navigation click can arrive
          // until the work ends.
          if (busy)
          {
            this._mainPanel.Enabled = false;
            this._buttonsPanel.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
          }
          else
          {
            this._mainPanel.Enabled = true;
            this._buttonsPanel.Enabled = true;
            this.Cursor = Cursors.Default;
            // After the busy period, focus returns to the first DefaultFocus control in the
            // current page, if there is one.
            Enumerable.FirstOrDefault<Control>((IEnumerable<Control>) this._mainPanel.Controls.Find("DefaultFocus", true))?.Focus();
          }
        })),
        BindingExtensions.Bind<InfoPanelViewModel, InfoPanelMessage?, ReportWizardForm>(this._manager.InfoViewModel, (m => m.Message), this, (Action<ReportWizardForm, InfoPanelMessage?>) ((form, message) =>
        {
          // A null message is the cleared state and shows nothing.
          if (!message.HasValue)
            return;
          // Error messages open the error dialog with type, text and details; every other message
          // type shows an OK message box with the success title.
          if (message.Value.Type == InfoPanelMessageType.Error)
          {
            new ErrorDialog(message.Value.ErrorType, message.Value.Message, message.Value.Details)
            {
              StartPosition = FormStartPosition.CenterParent
            }.ShowDialog((IWin32Window) form);
          }
          else
          {
            int num = (int) MessageBox.Show((IWin32Window) form, message.Value.Message, DataBindingWizardResources.SuccessMessageFormTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          }
        }))
      });
    }

    /// <summary>
    /// Drops the previous step view model's bindings, then rebinds to the new active view model. If
    /// it is not a ReportWizardViewModel, nothing is rebound and the test-connection button keeps
    /// no bindings.
    /// </summary>
    private void BindToViewModel()
    {
      this.ClearViewModelBindings();
      IStepViewModel activeViewModel = this._manager.ActiveViewModel;
      ReportWizardViewModel viewModel = activeViewModel as ReportWizardViewModel;
      if (viewModel == null)
        return;
      // Callback the view model calls to pick a parameter. On success it hands apply a
      // ParameterInfo holding the name and its display form built from the parameter pattern; on
      // cancel or an empty choice apply is never called.
      viewModel.SetParameter = (apply, defaultName) =>
      {
        if (!TryGetSelectedParameter(defaultName, out ParameterViewModel2 parameter))
          return;
        apply(new ParameterInfo(parameter.Name, string.Format(ParameterSubstitutor.UIRepresentationParameterPattern, parameter.Name)));
      };
      // Callback for editing key-value options. Edits go through a separate options model, and the
      // source collection is rewritten only when the dialog returns OK.
      viewModel.AdvancedOptions = (source, title) =>
      {
        using (AdvancedOptionsModel options = new AdvancedOptionsModel(source))
        {
          using (AdvancedOptionsDialog dialog = new AdvancedOptionsDialog(options, this._ui)
          {
            Text = title,
            StartPosition = FormStartPosition.CenterParent
          })
          {
            if (dialog.ShowDialog((IWin32Window) this) == DialogResult.OK)
            {
              // On OK the source is emptied and refilled with only the keys marked valid, so
              // invalid rows from the dialog are dropped and cancel leaves the source unchanged.
              source.Clear();
              foreach (KeyValueItem key in options.Keys)
              {
                if (key.IsValid)
                {
                  KeyValueItem item = source.AddNewKey();
                  item.Name = key.Name;
                  item.Value = key.Value;
                }
              }
            }
          }
        }
      };
      // Three bindings for the test-connection button: its command, its visibility, and a re-check
      // of Enabled whenever the connection state changes, since CanExecute can depend on that
      // state.
      this._viewModelBindings.AddRange((IEnumerable<IDisposable>) new IDisposable[3]
      {
        BindingExtensions.Bind((Control) this._testConnectionButton, viewModel.TestConnectionVm.TestConnectionCommand),
        BindingExtensions.Bind(this._testConnectionButton, (ConnectionViewModel) viewModel.TestConnectionVm, (x => x.TestConnectionButtonVisible), (Action<Button, bool>) ((button, visible) =>
        {
          button.Visible = visible;
          button.Enabled = viewModel.TestConnectionVm.TestConnectionCommand.CanExecute(null);
        })),
        BindingExtensions.Bind(this._testConnectionButton, (ConnectionViewModel) viewModel.TestConnectionVm, (m => m.ConnectionState), (Action<Button, ConnectionState>) ((button, state) => button.Enabled = viewModel.TestConnectionVm.TestConnectionCommand.CanExecute(null)))
      });
    }

    /// <summary>
    /// Dispose each handle, skipping null entries, then empty the list so the next BindToModel
    /// starts fresh.
    /// </summary>
    private void ClearBindings()
    {
      this._bindings.ForEach((Action<IDisposable>) (binding => binding?.Dispose()));
      this._bindings.Clear();
    }

    /// <summary>
    /// Same pattern as ClearBindings, for the step view model list only.
    /// </summary>
    private void ClearViewModelBindings()
    {
      this._viewModelBindings.ForEach((Action<IDisposable>) (binding => binding?.Dispose()));
      this._viewModelBindings.Clear();
    }

    /// <summary>
    /// For message 163, sets the result to zero and skips the base handler; every other message
    /// goes to the base form.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      if (m.Msg == 163)
        m.Result = IntPtr.Zero;
      else
        base.WndProc(ref m);
    }

    /// <summary>
    /// Managed cleanup disposes the manager bindings and the listed buttons and button panel before
    /// the base form disposes the remaining controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.ClearBindings();
        this._backButton?.Dispose();
        this._nextButton?.Dispose();
        this._finishButton?.Dispose();
        this._cancelButton?.Dispose();
        this._buttonsPanel?.Dispose();
        this._bindings = (List<IDisposable>) null;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Maps a wizard step to the control that edits it, giving each page the step's own view model
    /// and the shared control factory. A step type not listed raises InvalidOperationException.
    /// </summary>
    private Control CreatePage(WizardModel2.IWizardStep<INotifyPropertyChanged> step)
    {
      switch (step)
      {
        case WizardModel2.WizardSteps.NewReport _:
          return (Control) new DataSourceStepPage2(((WizardModel2.WizardSteps.NewReport) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.SampleReportStep _:
          return (Control) new SampleReportPage(((WizardModel2.WizardSteps.SampleReportStep) step).ViewModel, this._ui, this._buttonsPanel);
        case WizardModel2.WizardSteps.PageSettingsStep _:
          // Dashboard reports get the dashboard page-settings editor; any other report type, or an
          // active view model that is not a ReportWizardViewModel, gets the regular editor.
          return this._manager.ActiveViewModel is ReportWizardViewModel activeViewModel && activeViewModel.Model.ReportType == ReportWizardReportType.RdlDashboard ? (Control) new PageSettingsDashboardEditor(((WizardModel2.WizardSteps.PageSettingsStep) step).ViewModel, this._ui) : (Control) new PageSettingsEditor(((WizardModel2.WizardSteps.PageSettingsStep) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.DataSource _:
          return (Control) new DataSourceStepPage(((WizardModel2.WizardSteps.DataSource) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.SqlConnection<MsSqlConnectionModel> _:
          // Each SQL provider uses the same connection string editor, wrapped around its
          // provider-specific data source page and title.
          return (Control) new ConnectionStringEditor<MsSqlConnectionModel>(((WizardModel2.WizardSteps.SqlConnection<MsSqlConnectionModel>) step).ViewModel, this._ui, DataBindingWizardResources.MSSQLConnectionTitle, new SqlDataSourcePage(((WizardModel2.WizardSteps.SqlConnection<MsSqlConnectionModel>) step).ViewModel.DataSourceViewModel, this._ui));
        case WizardModel2.WizardSteps.SqlConnection<PostgreSqlConnectionModel> _:
          return (Control) new ConnectionStringEditor<PostgreSqlConnectionModel>(((WizardModel2.WizardSteps.SqlConnection<PostgreSqlConnectionModel>) step).ViewModel, this._ui, DataBindingWizardResources.PostgreSQLConnectionTitle, new PostgreSqlDataSourcePage(((WizardModel2.WizardSteps.SqlConnection<PostgreSqlConnectionModel>) step).ViewModel.DataSourceViewModel, this._ui));
        case WizardModel2.WizardSteps.SqlConnection<SqliteViewModel> _:
          return (Control) new ConnectionStringEditor<SqliteViewModel>(((WizardModel2.WizardSteps.SqlConnection<SqliteViewModel>) step).ViewModel, this._ui, DataBindingWizardResources.SQLiteConnectionTitle, new SqliteConnectionEditor(((WizardModel2.WizardSteps.SqlConnection<SqliteViewModel>) step).ViewModel.DataSourceViewModel, this._ui));
        case WizardModel2.WizardSteps.SqlConnection<MySqlConnectionModel> _:
          return (Control) new ConnectionStringEditor<MySqlConnectionModel>(((WizardModel2.WizardSteps.SqlConnection<MySqlConnectionModel>) step).ViewModel, this._ui, DataBindingWizardResources.MySqlConnectionTitle, new MySqlDataSourcePage(((WizardModel2.WizardSteps.SqlConnection<MySqlConnectionModel>) step).ViewModel.DataSourceViewModel, this._ui));
        case WizardModel2.WizardSteps.XmlConnection _:
          return (Control) new XmlConnectionPage(((WizardModel2.WizardSteps.XmlConnection) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.CsvConnection _:
          return (Control) new CsvConnectionPage(((WizardModel2.WizardSteps.CsvConnection) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.JsonConnection _:
          return (Control) new JsonFileSourceEditor(((WizardModel2.WizardSteps.JsonConnection) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.SqlDataSets _:
          // The title comes from GetDataSetsTitle, so this step works only for the four SQL data
          // sources it knows.
          return (Control) new global::CollectionEditor2<PageDataSetItem>(this.GetDataSetsTitle(((WizardModel2.WizardSteps.SqlDataSets) step).DataSource), (CollectionEditor2<PageDataSetItem>) ((WizardModel2.WizardSteps.SqlDataSets) step).ViewModel.DataSets, this._ui, (CollectionEditorPanel<PageDataSetItem>) new CollectionEditorPanel<PageDataSetItem>(((WizardModel2.WizardSteps.SqlDataSets) step).ViewModel.DataSets, this._ui, "DataSetName", false), (ViewBase<PageDataSetItem>) new SqlQueryEditor(this._ui), 0, false, (string) null);
        case WizardModel2.WizardSteps.ObjectDataSets _:
          return (Control) new ClassSelectionView(((WizardModel2.WizardSteps.ObjectDataSets) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.JsonDataSets _:
          return (Control) new global::CollectionEditor2<QueryViewModel>(DataBindingWizardResources.JsonDataSetsStepTitle, (CollectionEditor2<QueryViewModel>) ((WizardModel2.WizardSteps.JsonDataSets) step).ViewModel.DataSets, this._ui, (CollectionEditorPanel<QueryViewModel>) new CollectionEditorPanel<QueryViewModel>(((WizardModel2.WizardSteps.JsonDataSets) step).ViewModel.DataSets, this._ui, "DataSetName", false), (ViewBase<QueryViewModel>) new DataSetQueryEditor(this._ui), 0, false, (string) null);
        case WizardModel2.WizardSteps.ObjectConnection _:
          return (Control) new AssemblySelectionView(((WizardModel2.WizardSteps.ObjectConnection) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.XmlDataSets _:
          return (Control) new global::CollectionEditor2<QueryViewModel>(DataBindingWizardResources.XmlDataSetsStepTitle, (CollectionEditor2<QueryViewModel>) ((WizardModel2.WizardSteps.XmlDataSets) step).ViewModel.DataSets, this._ui, (CollectionEditorPanel<QueryViewModel>) new CollectionEditorPanel<QueryViewModel>(((WizardModel2.WizardSteps.XmlDataSets) step).ViewModel.DataSets, this._ui, "DataSetName", false), (ViewBase<QueryViewModel>) new DataSetQueryEditor(this._ui), 0, false, (string) null);
        case WizardModel2.WizardSteps.CsvDataSets _:
          return (Control) new CsvDataSetEditor(this._ui, ((WizardModel2.WizardSteps.CsvDataSets) step).ViewModel);
        case WizardModel2.WizardSteps.WebApiConnection _:
          return (Control) new WebApiConnectionPage(((WizardModel2.WizardSteps.WebApiConnection) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.ExcelConnection _:
          return (Control) new ExcelConnectionPage(((WizardModel2.WizardSteps.ExcelConnection) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.ExcelDataSets _:
          return (Control) new global::CollectionEditor2<DataSetItemViewModel>(DataBindingWizardResources.ExcelDataSetsStepTitle, (CollectionEditor2<DataSetItemViewModel>) ((WizardModel2.WizardSteps.ExcelDataSets) step).ViewModel.DataSets, this._ui, (CollectionEditorPanel<DataSetItemViewModel>) new CollectionEditorPanel<DataSetItemViewModel>(((WizardModel2.WizardSteps.ExcelDataSets) step).ViewModel.DataSets, this._ui, "DataSetName", false), (ViewBase<DataSetItemViewModel>) new ExcelDataSetEditor(this._ui, true), 0, false, (string) null);
        case WizardModel2.WizardSteps.AddDataRegion _:
          return (Control) new DataRegionSelectionPage(((WizardModel2.WizardSteps.AddDataRegion) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.TableFields _:
          return (Control) new FieldSelectionPage(((WizardModel2.WizardSteps.TableFields) step).ViewModel, this._ui, DataBindingWizardResources.TableFieldsSelectDescription);
        case WizardModel2.WizardSteps.TablixFields _:
          return (Control) new FieldSelectionPage(((WizardModel2.WizardSteps.TablixFields) step).ViewModel, this._ui, DataBindingWizardResources.TablixFieldsSelectDescription);
        case WizardModel2.WizardSteps.TableGrouping _:
          return (Control) this.CreateTableGroupingsPage((WizardModel2.WizardSteps.TableGrouping) step);
        case WizardModel2.WizardSteps.TableColumns _:
          // Grouping editors pass 230 and GroupName to the collection editor, unlike data set
          // editors, which pass 0 and DataSetName.
          return (Control) new global::CollectionEditor2<GroupingColumnViewModel>(DataBindingWizardResources.TableColumnsHeader, (CollectionEditor2<GroupingColumnViewModel>) ((WizardModel2.WizardSteps.TableColumns) step).ViewModel.Groupings, this._ui, (CollectionEditorPanel<GroupingColumnViewModel>) new CollectionEditorPanel<GroupingColumnViewModel>(((WizardModel2.WizardSteps.TableColumns) step).ViewModel.Groupings, this._ui, "GroupName", false), (ViewBase<GroupingColumnViewModel>) new TableColumnEditor(this._ui), 230, false, (string) null);
        case WizardModel2.WizardSteps.TablixRowGrouping _:
          return (Control) this.CreateTablixRowGroupingPage((WizardModel2.WizardSteps.TablixRowGrouping) step);
        case WizardModel2.WizardSteps.TablixValues _:
          return (Control) new global::CollectionEditor2<TablixValueGroup>(DataBindingWizardResources.TablixValuesHeader, (CollectionEditor2<TablixValueGroup>) ((WizardModel2.WizardSteps.TablixValues) step).ViewModel.Groupings, this._ui, (CollectionEditorPanel<TablixValueGroup>) new CollectionEditorPanel<TablixValueGroup>(((WizardModel2.WizardSteps.TablixValues) step).ViewModel.Groupings, this._ui, "GroupName", false), (ViewBase<TablixValueGroup>) new AggregateFieldEditor(this._ui), 230, false, (string) null);
        case WizardModel2.WizardSteps.TablixColumnGrouping _:
          return (Control) new global::CollectionEditor2<TotalsGroup>(DataBindingWizardResources.TablixColumnGroupingHeader, (CollectionEditor2<TotalsGroup>) ((WizardModel2.WizardSteps.TablixColumnGrouping) step).ViewModel.Groupings, this._ui, (CollectionEditorPanel<TotalsGroup>) new CollectionEditorPanel<TotalsGroup>(((WizardModel2.WizardSteps.TablixColumnGrouping) step).ViewModel.Groupings, this._ui, "GroupName", false), (ViewBase<TotalsGroup>) new ColumnGroupingsPanel(this._ui, ((WizardModel2.WizardSteps.TablixColumnGrouping) step).ViewModel), 230, false, (string) null);
        case WizardModel2.WizardSteps.ChartQuery _:
          return (Control) new ChartQueryPage(((WizardModel2.WizardSteps.ChartQuery) step).ViewModel, this._manager.NextCmd, this._ui);
        case WizardModel2.WizardSteps.ChartValues<ChartValuesViewModel<ChartRangeValue>> _:
          // The active view model is cast to ChartWizard to get the plot type; any other type
          // throws InvalidCastException.
          return (Control) new ChartValuesEditor<ChartRangeValue>(((WizardModel2.WizardSteps.ChartValues<ChartValuesViewModel<ChartRangeValue>>) step).ViewModel, this._ui, ((ChartWizard) this._manager.ActiveViewModel).Model.PlotType);
        case WizardModel2.WizardSteps.ChartValues<ChartValuesViewModel<ChartFieldValue>> _:
          return (Control) new ChartValuesEditor<ChartFieldValue>(((WizardModel2.WizardSteps.ChartValues<ChartValuesViewModel<ChartFieldValue>>) step).ViewModel, this._ui, ((ChartWizard) this._manager.ActiveViewModel).Model.PlotType);
        case WizardModel2.WizardSteps.ChartDataGroupings _:
          return (Control) new ChartGroupingsPage(((WizardModel2.WizardSteps.ChartDataGroupings) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.GaugeRanges _:
          return (Control) new GaugeRangesEditor(((WizardModel2.WizardSteps.GaugeRanges) step).ViewModel, this._ui);
        case WizardModel2.WizardSteps.ReportColors _:
          return (Control) new ReportColorsPanel(((WizardModel2.WizardSteps.ReportColors) step).ViewModel, this._ui);
        default:
          throw new InvalidOperationException(string.Format("Unknown data wizard step {0}", (object) step));
      }
    }

    /// <summary>
    /// Builds a two-part page: general settings with a layout selector, and a collection editor of
    /// row groups whose panel and editor get true flags where the plain collection editors pass
    /// false.
    /// </summary>
    private CollectionPageEditor<RowsLayoutGroup> CreateTableGroupingsPage(WizardModel2.WizardSteps.TableGrouping step)
    {
      return new CollectionPageEditor<RowsLayoutGroup>(new GeneralPageSettings(DataBindingWizardResources.GeneralSettingsTitle, DataBindingWizardResources.GroupSettingsTitle, new LayoutSelector(((WizardModel2.WizardSteps.TableGrouping) step).ViewModel)), new global::CollectionEditor2<RowsLayoutGroup>(DataBindingWizardResources.TableGroupingHeader, (CollectionEditor2<RowsLayoutGroup>) ((WizardModel2.WizardSteps.TableGrouping) step).ViewModel.Groupings, this._ui, (CollectionEditorPanel<RowsLayoutGroup>) new CollectionEditorPanel<RowsLayoutGroup>(((WizardModel2.WizardSteps.TableGrouping) step).ViewModel.Groupings, this._ui, "GroupName", true), (ViewBase<RowsLayoutGroup>) new GroupingEditor(this._ui, ((WizardModel2.WizardSteps.TableGrouping) step).ViewModel), 230, true, (string) null), this._ui);
    }

    /// <summary>
    /// Same two-part structure as the table grouping page, with stepped row group panels in place
    /// of the layout selector and grouping editor.
    /// </summary>
    private CollectionPageEditor<SteppedGroup> CreateTablixRowGroupingPage(WizardModel2.WizardSteps.TablixRowGrouping step)
    {
      return new CollectionPageEditor<SteppedGroup>(new GeneralPageSettings(DataBindingWizardResources.GeneralSettingsTitle, DataBindingWizardResources.GroupSettingsTitle, new SteppedRowGroupsPanel(this._ui, ((WizardModel2.WizardSteps.TablixRowGrouping) step).ViewModel)), new global::CollectionEditor2<SteppedGroup>(DataBindingWizardResources.TablixGroupingHeader, (CollectionEditor2<SteppedGroup>) ((WizardModel2.WizardSteps.TablixRowGrouping) step).ViewModel.Groupings, this._ui, (CollectionEditorPanel<SteppedGroup>) new CollectionEditorPanel<SteppedGroup>(((WizardModel2.WizardSteps.TablixRowGrouping) step).ViewModel.Groupings, this._ui, "GroupName", true), (ViewBase<SteppedGroup>) new RowGroupingsPanel(this._ui, ((WizardModel2.WizardSteps.TablixRowGrouping) step).ViewModel), 230, true, (string) null), this._ui);
    }

    /// <summary>
    /// Returns the data-sets step title for a SQL source; any other data source raises
    /// ArgumentOutOfRangeException.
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
          throw new ArgumentOutOfRangeException(nameof (dataSource), (object) dataSource, (string) null);
      }
    }
  }
}
