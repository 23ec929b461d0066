/*
 * Edits one SQL data set item: its name, its command type (text or stored procedure) and its
 * multiline query, with an insert-parameter link and a Validate button. Controls are built once in
 * the constructor and bound only when OnSetViewModel receives a non-null view model. A null view
 * model resets the fields to a blank, valid-looking, text-type state. For SQLite providers, the
 * command-type row and the gap above it are taken out of the layout. Focus given to the panel is
 * passed on to the query box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    internal class SqlDataSetPanel : CollectionItemEditor<SqlDataSetViewModel>
    {
        #region Controls

        private TextBox _nameTextBox;
        private TextBox _queryTextBox;
        private RadioButton _commandTypeTextButton;
        private RadioButton _commandTypeStoredButton;

        private Button _validate;
        private LinkLabel _linkParameter;
        private TableLayoutPanel _commandTypePanel;
        private Control _commandTyperRowGap;
        private TableLayoutPanel _layout;

        #endregion

        public SqlDataSetPanel(DataWizardUiFactory ui) : base(ui)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Declaring 96 DPI as the design scale lets WinForms scale the fixed sizes set here, such
        /// as the paddings, to the current screen DPI.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);
            Padding = Padding.Empty;
            Margin = Padding.Empty;

            _nameTextBox = DataWizardUiFactory.TextBox("SqlDatasetName");
            var nameLabel = DataWizardUiFactory.Label(DataBindingWizardResources.DataSetNameHeader);
            var nameField = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.ColumnAuto(),
                DataWizardUiFactory.ColumnPercent(100),
            },
             new Control[]
            {
                nameLabel,
                _nameTextBox,
            });

            _commandTypeTextButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.CommandTypeTextCaption,
                button => button.TextAlign = ContentAlignment.MiddleLeft);
            _commandTypeStoredButton = DataWizardUiFactory.RadioButton(DataBindingWizardResources.CommandTypeStoredCaption,
                button => button.TextAlign = ContentAlignment.MiddleLeft);
            _commandTypePanel = DataWizardUiFactory.TableLayoutEditors(new[]
            {
                DataWizardUiFactory.ColumnAuto(),
                DataWizardUiFactory.Column(12),
                DataWizardUiFactory.ColumnAuto(),
            },
            new Control[]
            {
                _commandTypeTextButton,
                null,
                _commandTypeStoredButton
            });

            _queryTextBox = DataWizardUiFactory.FocusedTextBox("SqlDatasetQuery", t =>
            {
                t.AcceptsReturn = true;
                t.Dock = DockStyle.Fill;
                t.Multiline = true;
                t.WordWrap = true;
                t.Margin = new Padding(0, 0, 1, 0);
            }, true);

            _validate = DataWizardUiFactory.Button(DataBindingWizardResources.ValidateCaption);
            _linkParameter = DataWizardUiFactory.Link(DataBindingWizardResources.InsertParameter);
            var bottomPanel = DataWizardUiFactory.TableLayoutEditors(new[]
           {
                DataWizardUiFactory.ColumnAuto(),
                DataWizardUiFactory.ColumnFill(),
                DataWizardUiFactory.ColumnAuto(),
            },
            new Control[]
            {
                _linkParameter,
                null,
                _validate
            });

            bottomPanel.Margin = new Padding(0, 5, 0, 25);

            _commandTyperRowGap = DataWizardUiFactory.RowGap(0);

            _layout = DataWizardUiFactory.VStack(new[]
            {
                nameField,
                _commandTyperRowGap,
                _commandTypePanel,
                DataWizardUiFactory.RowGap(0),
                _queryTextBox,
                bottomPanel,
            });

            Controls.Add(_layout);
            _queryTextBox.Focus();
            ResumeLayout(true);
        }

        /// <summary>
        /// Called with the view model to show. A null value means no item is selected.
        /// </summary>
        protected override void OnSetViewModel(SqlDataSetViewModel viewModel)
        {
            if (viewModel != null)
            {
                // SQLite removes only the command-type row and its gap. The name, query and bottom
                // row stay. The Contains checks make a second SQLite call do nothing.
                if (viewModel.IsSQLiteProvider)
                {
                    if (_layout.Controls.Contains(_commandTyperRowGap))
                    {
                        _layout.Controls.Remove(_commandTyperRowGap);
                    }
                    if (_layout.Controls.Contains(_commandTypePanel))
                    {
                        _layout.Controls.Remove(_commandTypePanel);
                    }
                }
                AddBindings(
                viewModel.TwoWayBind(_nameTextBox, m => m.DataSetName, (t, v) => t.DataSetName = v),
                viewModel.Bind(m => m.IsDataSetNameValid, _nameTextBox, (c, v) =>
                    c.BackColor = v ? DataWizardUiFactory.ValidBackgroundColor : DataWizardUiFactory.InvalidBackgroundColor),
                viewModel.TwoWayBind(_queryTextBox, m => m.Query, (t, v) => t.Query = v),
                this.Bind(viewModel, m => m.IsTextType, (m, p) =>
                {
                    // Stored procedure is always set to the opposite of Text, so exactly one radio
                    // button is checked whatever IsTextType holds.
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
                // With no item, this shows the same state as a new text-type data set, with the
                // name box reset to the valid color.
                _nameTextBox.Text = string.Empty;
                _nameTextBox.BackColor = DataWizardUiFactory.ValidBackgroundColor;
                _queryTextBox.Text = string.Empty;
                _commandTypeTextButton.Checked = true;
                _commandTypeStoredButton.Checked = false;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Keeps typing focus in the query editor even when the panel itself is focused.
            _queryTextBox.Focus();
        }
    }

}
