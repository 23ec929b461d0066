/*
 * Provides a connection panel for a SQLite data source: a General group holding the database path
 * box, an Open file button and a parameter link, followed by an Advanced button. The constructor
 * builds the controls before binding, because BindToModel needs them to exist. The path box is
 * bound two-way to the view model's DataSource. A file chosen in the dialog is written into that
 * box, and the change then reaches the model through the binding. The Advanced button and the
 * parameter link run commands on the view model.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class SqliteConnectionEditor : PanelBase
  {
    private TextBox _uriTextBox;
    private Button _selectDbFieButton;
    /// <summary>
    /// The Url parameters link label
    /// </summary>
    private LinkLabel _uriParamLinkLabel;
    private Button _advancedButton;
    private readonly SqliteViewModel _viewModel;

    public SqliteConnectionEditor(SqliteViewModel viewModel, ControlFactory context) : base(context)
    {
      _viewModel = viewModel;
      this.InitializeComponent();
      this.BindToModel();
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      GroupBox generalGroupBox = this.CreateGeneralGroupBox();
      TableLayoutPanel moreLayout = ControlFactory.TableLayoutEditors(
        new ColumnStyle[]
        {
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnFill()
        },
        new Control[][]
        {
          new Control[]
          {
            this._advancedButton = ControlFactory.WideButton(DataBindingWizardResources.AdvancedCaption),
          }
        });

      TableLayoutPanel container = ControlFactory.VStack(generalGroupBox, moreLayout);

      this.Controls.Add(container);
      this.ResumeLayout(false);
    }

    private GroupBox CreateGeneralGroupBox()
    {
      Label databasePathLabel = ControlFactory.Label(DataBindingWizardResources.SQLiteDatabasePathCaption);
      this._uriTextBox = ControlFactory.FocusedTextBox("SqliteUri", a =>
      {
        a.TabIndex = 0;
      }, false);
      this._selectDbFieButton = ControlFactory.Button(DataBindingWizardResources.OpenFile);
      this._selectDbFieButton.Click += this.SelectDbFileButtonClick;
      this._uriParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);

      // The first column is 125 minus the group's left padding, so padding plus label column come
      // to 125 (for example, 10 of padding leaves 115).
      const int DatabaseFirstBaseGroupWidth = 125;
      TableLayoutPanel generalDockBoxInternalPanel = ControlFactory.TableLayoutEditors(
          new ColumnStyle[]
          {
            ControlFactory.Column(DatabaseFirstBaseGroupWidth - DesignMetrics.GroupPaddings.Left),
            ControlFactory.ColumnPercent(100),
            ControlFactory.ColumnAuto(),
            ControlFactory.ColumnAuto()
          },
          new Control[][]
          {
            new Control[]
            {
              databasePathLabel,
              this._uriTextBox,
              this._selectDbFieButton,
              this._uriParamLinkLabel,
            }
          });

      return ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, generalDockBoxInternalPanel);
    }

    private void SelectDbFileButtonClick(object sender, EventArgs e)
    {
      // Only one file can be chosen, and the list is limited by the SQLite file filter resource.
      var openFileDialog = new OpenFileDialog
      {
        Multiselect = false,
        Filter = DataBindingWizardResources.SQLiteFileFilter
      };
      // When the dialog is cancelled, the current path is kept.
      if (openFileDialog.ShowDialog() == DialogResult.OK)
      {
        _uriTextBox.Text = openFileDialog.FileName;
      }
    }

    public void BindToModel()
    {
      // Clears existing bindings first, so calling this again does not leave a second text-box
      // binding in place.
      this.ClearBindings();

      this.AddBindings(
        this._viewModel.TwoWayBind<TextBox, SqliteViewModel, string>(this._uriTextBox, model => model.DataSource, (m, v) => m.DataSource = v, new TextBoxAdapter(this._uriTextBox, true))
      );
      this._advancedButton.Bind(this._viewModel.AdvancedOptionsCommand);
      // Gives the parameter command the DataSource property as its target.
      this._uriParamLinkLabel.Bind(this._viewModel.SelectParameterCommand, () => SqliteProperties.DataSource);
    }
  }
}
