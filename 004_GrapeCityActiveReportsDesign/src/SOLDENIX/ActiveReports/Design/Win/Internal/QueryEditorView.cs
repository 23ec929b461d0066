/*
 * Edits a data set's name, command type and query text against a DataSetViewModel. The constructor
 * builds the layout once, and bindings are attached only when a view model is set. A null view
 * model resets the controls to defaults instead. The name box background shows IsDataSetNameValid,
 * and focus given to the editor is passed on to the query box.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class QueryEditorView : ViewModelEditorBase<DataSetViewModel>
    {
        public QueryEditorView(BindingContext context) : base(context)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            Padding = Padding.Empty;
            Margin = Padding.Empty;
            TableLayoutPanel headerPanel = Ui.TableLayoutEditors(new[] { Ui.ColumnAuto(), Ui.ColumnPercent(100) }, new[]
            {
                new[]
                {
                    Ui.Label(DataBindingWizardResources.DataSetNameHeader),
                    _nameTextBox = Ui.TextBox()
                }
            });

            _commandTypeTextButton = Ui.RadioButton(DataBindingWizardResources.CommandTypeTextCaption, a => a.TextAlign = System.Drawing.ContentAlignment.MiddleLeft);
            _commandTypeStoredButton = Ui.RadioButton(DataBindingWizardResources.CommandTypeStoredCaption, a => a.TextAlign = System.Drawing.ContentAlignment.MiddleLeft);
            TableLayoutPanel commandTypePanel = Ui.TableLayoutEditors(new []{ Ui.ColumnAuto(), Ui.Column(12), Ui.ColumnAuto()},  new []
            {
                new [] { _commandTypeTextButton, null, _commandTypeStoredButton }
            });

            _queryTextBox = Ui.FocusedTextBox(a =>
            {
                a.AcceptsReturn = true;
                a.Dock = DockStyle.Fill;
                a.Multiline = true;
                a.WordWrap = true;
				a.Margin = new Padding(0, 0, 1, 0);
            }, true);

            _validate = Ui.Button(DataBindingWizardResources.ValidateCaption);
            _linkParameter = Ui.Link(DataBindingWizardResources.InsertParameter);
            TableLayoutPanel panelLink = Ui.TableLayoutEditors(new[] { Ui.ColumnAuto(), Ui.ColumnFill(), Ui.ColumnAuto() }, new[]
            {
                new[] { _linkParameter, null, _validate }
            });
            panelLink.Margin = new Padding(0, 5, 0, 25);

            Controls.Add(Ui.VStack(headerPanel,
                Ui.RowGap(),
                commandTypePanel,
                Ui.RowGap(),
                _queryTextBox,
                panelLink
                ));
            _queryTextBox.Focus();
            ResumeLayout(true);
        }

        protected override void OnSetViewModel(DataSetViewModel viewModel)
        {
            if (viewModel != null)
            {
                AddBindings(
                    _nameTextBox.TwoWayBind(viewModel, m => m.DataSetName, (a, val) => a.DataSetName = val),
                    viewModel.Bind(m => m.IsDataSetNameValid, _nameTextBox, (textBox, isValid) => textBox.BackColor = isValid ? Ui.ValidBackgroundColor : Ui.InvalidBackgroundColor),
                    _queryTextBox.TwoWayBind(viewModel, m => m.Query, (a, b) => a.Query = b),
                    this.Bind(viewModel, m => m.IsTextType, (_, __) =>
                    {
                        // Both radio buttons are set from IsTextType, with Stored taking the
                        // opposite value, so exactly one is checked; for example, IsTextType false
                        // unchecks Text and checks Stored.
                        _commandTypeTextButton.Checked = viewModel.IsTextType;
                        _commandTypeStoredButton.Checked = !_commandTypeTextButton.Checked;
                    }),
                    _commandTypeTextButton.Bind(viewModel.SetTextTypeCommand),
                    _commandTypeStoredButton.Bind(viewModel.SetStoredProcTypeCommand),
                    _validate.Bind(viewModel.ValidateCommand),
                    _linkParameter.Bind(viewModel.LinkParameterCommand, () => _queryTextBox.SelectionStart));
            }
            else
            {
                // With no view model, the fields are cleared so no values from an earlier model
                // stay on screen. The name box is shown in the valid colour, and the command type
                // falls back to text.
                _nameTextBox.Text = string.Empty;
                _nameTextBox.BackColor = Ui.ValidBackgroundColor;
                _queryTextBox.Text = string.Empty;
                _commandTypeTextButton.Checked = true;
                _commandTypeStoredButton.Checked = false;
            }
        }

        protected override void OnGotFocus(System.EventArgs e)
        {
            base.OnGotFocus(e);
            // Focus is forwarded to the query box, so activating the editor lets the user type the
            // query straight away.
            _queryTextBox.Focus();
        }
    }
}
