/*
 * Lets the user edit a SQL dataset: its name, whether the command is text or a stored procedure,
 * and the query text. It also offers an insert-parameter link and a Validate button. The controls
 * are stacked vertically. When a PageDataSetItem is set, they are bound to it; when null is set,
 * they are reset to defaults. Focus given to the editor is passed on to the query box.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal class SqlQueryEditor : ViewBase<PageDataSetItem>
  {
    private TableLayoutPanel _tableLayoutPanel;
    private TextBox _nameTextBox;
    private TextBox _queryTextBox;
    private RadioButton _commandTypeTextButton;
    private RadioButton _commandTypeStoredButton;
    private Button _validate;
    private LinkLabel _linkParameter;
    private TableLayoutPanel _commandTypePanel;
    private Control _commandTyperRowGap;
    private TableLayoutPanel _layout;

    public SqlQueryEditor(ControlFactory context)
      : base(context)
    {
      this.InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.AutoScaleMode = AutoScaleMode.Dpi;
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.Padding = Padding.Empty;
      this.Margin = Padding.Empty;
      this._nameTextBox = ControlFactory.TextBox("SqlDatasetName", false);
      Label label = ControlFactory.Label(DataBindingWizardResources.DataSetNameHeader);
      TableLayoutPanel nameLayout = ControlFactory.TableLayoutEditors(
        new ColumnStyle[]
        {
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnPercent(100),
        },
        new Control[][]
        {
          new Control[]
          {
            label,
            this._nameTextBox,
          },
        });

      this._commandTypeTextButton = ControlFactory.RadioButton(DataBindingWizardResources.CommandTypeTextCaption, a => a.TextAlign = System.Drawing.ContentAlignment.MiddleLeft);
      this._commandTypeStoredButton = ControlFactory.RadioButton(DataBindingWizardResources.CommandTypeStoredCaption, a => a.TextAlign = System.Drawing.ContentAlignment.MiddleLeft);
      this._commandTypePanel = ControlFactory.TableLayoutEditors(
        new ColumnStyle[]
        {
          ControlFactory.ColumnAuto(),
          ControlFactory.Column(12),
          ControlFactory.ColumnAuto(),
        },
        new Control[][]
        {
          new Control[]
          {
            this._commandTypeTextButton,
            null,
            this._commandTypeStoredButton,
          },
        });

      this._queryTextBox = ControlFactory.FocusedTextBox("SqlDatasetQuery", a =>
      {
        a.AcceptsReturn = true;
        a.Dock = DockStyle.Fill;
        a.Multiline = true;
        a.WordWrap = true;
        a.Margin = new Padding(0, 0, 1, 0);
      }, true);

      this._validate = ControlFactory.Button(DataBindingWizardResources.ValidateCaption);
      this._linkParameter = ControlFactory.Link(DataBindingWizardResources.InsertParameter);

      TableLayoutPanel controlsPanel = ControlFactory.TableLayoutEditors(
        new ColumnStyle[]
        {
          ControlFactory.ColumnAuto(),
          ControlFactory.ColumnFill(),
          ControlFactory.ColumnAuto()
        },
        new Control[][]
        {
          new Control[]
          {
            this._linkParameter,
            null,
            this._validate,
          }
        });

      controlsPanel.Margin = new Padding(0, 5, 0, 25);
      this._commandTyperRowGap = ControlFactory.RowGap(0);
      this._layout = ControlFactory.VStack(nameLayout, this._commandTyperRowGap, this._commandTypePanel,
        ControlFactory.RowGap(0), this._queryTextBox, controlsPanel);
      this.Controls.Add(this._layout);
      this._queryTextBox.Focus();

      this.ResumeLayout(true);
    }

    protected override void OnSetViewModel(PageDataSetItem viewModel)
    {
      if (viewModel != null)
      {
        if (viewModel.IsSQLiteProvider)
        {
          // For a SQLite provider, the command-type row and its gap are taken out of the stack.
          // The Contains checks let this run again without failing, and nothing here puts them
          // back for a later non-SQLite item.
          if (this._layout.Controls.Contains(this._commandTyperRowGap))
            this._layout.Controls.Remove(this._commandTyperRowGap);
          if (this._layout.Controls.Contains(this._commandTypePanel))
            this._layout.Controls.Remove(this._commandTypePanel);
        }
        this.AddBindings(
          viewModel.TwoWayBind(this._nameTextBox, model => model.DataSetName, (m, v) => m.DataSetName = v),
          viewModel.Bind(model => model.IsDataSetNameValid, this._nameTextBox, (c, v) => c.BackColor = v ? ControlFactory.ValidBackgroundColor : ControlFactory.InvalidBackgroundColor),
          viewModel.TwoWayBind(this._queryTextBox, model => model.Query, (m, v) => m.Query = v),
          this.Bind(viewModel, model => model.IsTextType, (c, v) => {
            this._commandTypeTextButton.Checked = viewModel.IsTextType;
            // The stored-procedure button is always set to the opposite of the text button, so
            // both reflect the single IsTextType flag.
            this._commandTypeStoredButton.Checked = !this._commandTypeTextButton.Checked;
          }),
          this._commandTypeTextButton.Bind(viewModel.SetTextTypeCommand),
          this._commandTypeStoredButton.Bind(viewModel.SetStoredProcTypeCommand),
          this._validate.Bind(viewModel.ValidateCommand),
          this._linkParameter.Bind(viewModel.LinkParameterCommand, () => this._queryTextBox.SelectionStart)
        );
      }
      else
      {
        this._nameTextBox.Text = string.Empty;
        this._nameTextBox.BackColor = ControlFactory.ValidBackgroundColor;
        this._queryTextBox.Text = string.Empty;
        // With no item, the form goes back to an empty name and query, the valid colour and the
        // text command type.
        this._commandTypeTextButton.Checked = true;
        this._commandTypeStoredButton.Checked = false;
      }
    }

    protected override void OnGotFocus(System.EventArgs e)
    {
      base.OnGotFocus(e);
      this._queryTextBox.Focus();
    }
  }
}
