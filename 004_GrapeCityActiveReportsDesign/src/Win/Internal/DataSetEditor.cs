/*
 * Edits an SQL data set's name, query text and command type through a SqlDataSetViewModel. The
 * constructor builds the controls once. Each time a view model is set, the command-type row is
 * shown or hidden depending on the provider, and the controls are bound to that model. A null
 * model instead resets the controls to blank defaults. Focus that arrives on the editor is passed
 * on to the query box.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using QueryDesignerViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.SqlDataSetViewModel;
    internal class DataSetEditor : ViewModelEditorBase<QueryDesignerViewModel>
    {
        private TextBox _nameTextBox;
        private TextBox _queryTextBox;
        private RadioButton _commandTypeTextButton;
        private RadioButton _commandTypeStoredButton;
        private Button _validate;
        private LinkLabel _linkParameter;
        private TableLayoutPanel _commandTypePanel;
        /// <summary>
        /// Spacer row kept in a field so it can be taken out of the stack together with the
        /// command-type panel for SQLite.
        /// </summary>
        private Control _commandTyperRowGap;
        private TableLayoutPanel _layout;
        public DataSetEditor(DesignControlFactory ui)
            : base(ui)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96, 96);
            Padding = Padding.Empty;
            Margin = Padding.Empty;

            _nameTextBox = DesignControlFactory.TextBox("SqlDatasetName", false);
            var nameLayout = DesignControlFactory.TableLayoutEditors(
                new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnPercent(100) },
                new[] {
                    new Control[] {
                        DesignControlFactory.Label(DataBindingWizardResources.DataSetNameHeader),
                        _nameTextBox
                    }
                });

            _commandTypeTextButton = DesignControlFactory.RadioButton(DataBindingWizardResources.CommandTypeTextCaption, button => button.TextAlign = ContentAlignment.MiddleLeft);
            _commandTypeStoredButton = DesignControlFactory.RadioButton(DataBindingWizardResources.CommandTypeStoredCaption, button => button.TextAlign = ContentAlignment.MiddleLeft);

            _commandTypePanel = DesignControlFactory.TableLayoutEditors(
                new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.Column(12), DesignControlFactory.ColumnAuto() },
                new[] {
                    new Control[] {
                        _commandTypeTextButton, null, _commandTypeStoredButton
                    }
                });

            _queryTextBox = DesignControlFactory.FocusedTextBox("SqlDatasetQuery",
                t =>
                {
                    t.AcceptsReturn = true;
                    t.Dock = DockStyle.Fill;
                    t.Multiline = true;
                    t.WordWrap = true;
                    t.Margin = new Padding(0, 0, 1, 0);
                }, true);

            _validate = DesignControlFactory.Button(DataBindingWizardResources.ValidateCaption);

            _linkParameter = DesignControlFactory.Link(DataBindingWizardResources.InsertParameter);

            var queryOptionsLayout = DesignControlFactory.TableLayoutEditors(
                new[] { DesignControlFactory.ColumnAuto(), DesignControlFactory.ColumnFill(), DesignControlFactory.ColumnAuto() },
                new[] {
                    new Control[] {
                        _linkParameter, null, _validate
                    }
                });
            queryOptionsLayout.Margin = new Padding(0, 5, 0, 25);

            _commandTyperRowGap = DesignControlFactory.RowGap(0);

            _layout = DesignControlFactory.VStack(new Control[]
            {
                nameLayout,
                _commandTyperRowGap,
                _commandTypePanel,
                DesignControlFactory.RowGap(0),
                _queryTextBox,
                queryOptionsLayout
            });

            Controls.Add(_layout);

            _queryTextBox.Focus();
            ResumeLayout(true);
        }

        protected override void OnSetViewModel(QueryDesignerViewModel viewModel)
        {
            if (viewModel is not null)
            {
                // SQLite connections get no command-type choice, so the radio panel and its gap
                // row are taken out of the stack. Other providers put the panel back in its row.
                if (viewModel.IsSQLiteProvider)
                {
                    if (_layout.Controls.Contains(_commandTyperRowGap))
                        _layout.Controls.Remove(_commandTyperRowGap);
                    if (_layout.Controls.Contains(_commandTypePanel))
                        _layout.Controls.Remove(_commandTypePanel);
                }
                else if (!_layout.Controls.Contains(_commandTypePanel))
                {
                    // Row index 2 puts the panel back in the slot it held in the stack built by
                    // InitializeComponent, just after the name row and its gap.
                    _layout.Controls.Add(_commandTypePanel, 0, 2);
                }

                // Each binding links one control to one model member or command. The name box
                // turns the invalid background colour whenever IsDataSetNameValid is false.
                AddBindings(new[]
                {
                    viewModel.TwoWayBind(_nameTextBox, m=>m.DataSetName, (t,v)=>t.DataSetName = v),
                    viewModel.Bind(m=>m.IsDataSetNameValid, _nameTextBox, (c,v) => c.BackColor = v? DesignControlFactory.ValidBackgroundColor: DesignControlFactory.InvalidBackgroundColor),

                    viewModel.TwoWayBind(_queryTextBox, m=>m.Query, (t,v)=>t.Query = v),
                    this.Bind(viewModel, m => m.IsTextType, (m, p) =>
                    {
                        // Both buttons are set from the one flag, so exactly one ends up checked:
                        // IsTextType true gives Text checked and Stored unchecked, and false gives
                        // the reverse.
                        _commandTypeTextButton.Checked = viewModel.IsTextType;
                        _commandTypeStoredButton.Checked = !_commandTypeTextButton.Checked;
                    }),
                    _commandTypeTextButton.Bind(viewModel.SetTextTypeCommand),
                    _commandTypeStoredButton.Bind(viewModel.SetStoredProcTypeCommand),
                    _validate.Bind(viewModel.ValidateCommand),
                    _linkParameter.Bind(viewModel.LinkParameterCommand, () => _queryTextBox.SelectionStart),
                });
            }
            else
            {
                // With no model, the controls return to empty text, the valid background colour
                // and the text command type.
                _nameTextBox.Text = string.Empty;
                _nameTextBox.BackColor = DesignControlFactory.ValidBackgroundColor;
                _queryTextBox.Text = string.Empty;
                _commandTypeTextButton.Checked = true;
                _commandTypeStoredButton.Checked = false;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            _queryTextBox.Focus();
        }
    }
}
