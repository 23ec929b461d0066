/*
 * Lets the user choose between a named connection string from configuration and a data source
 * typed in by hand, in a caller-supplied editor control. The constructor builds the controls
 * first, then BindToModel fills the sorted name list and ties the radio buttons, combo box and
 * editor visibility to the view model. Focus is steered by naming a control "DefaultFocus". The
 * radio button that matches the model's choice takes that name and the other loses it. When the
 * choice changes, the editor's own "DefaultFocus" child is selected.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.Views.DataWizardUiFactory;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    [ToolboxItem(false)]
    internal class ConnectionPage<TDsViewModel> : DataWizardPanel
        where TDsViewModel : IConnectionViewModel
    {
        private RadioButton _configBtn;
        private RadioButton _manualBtn;
        private ComboBox _connectionStringNames;

        /// <summary>
        /// Docked to fill the space under the choice group, and hidden whenever the model says the
        /// string comes from configuration.
        /// </summary>
        private readonly Control _dataSourceEditor;
        private readonly SelectConnectionPageViewModel<TDsViewModel> _viewModel;
        private readonly string _title;

        private GroupBox _choiceGroup;

        public ConnectionPage(SelectConnectionPageViewModel<TDsViewModel> model, DataWizardUiFactory ui, string title, Control dataSourceControl) : base(ui)
        {
            _viewModel = model;
            _title = title;
            _dataSourceEditor = dataSourceControl;

            // Must run before BindToModel, because the bindings and visibility settings use the
            // controls created here.
            InitializeComponent();
            BindToModel();
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            var choicePanel = TableLayoutEditors(
                new[] { Column(156), ColumnPercent(100) },
                new[]
                {
                    new Control[] { _configBtn = RadioButton(DataBindingWizardResources.FromConfigText) },
                    new Control[] { Label(DataBindingWizardResources.SelectConnectionString), _connectionStringNames = ComboBox() },
                    new Control[] { _manualBtn = RadioButton(DataBindingWizardResources.FromManualText) }
                });

            choicePanel.SetColumnSpan(_configBtn, 2);
            choicePanel.SetColumnSpan(_manualBtn, 2);

            _configBtn.CheckedChanged += _configBtn_CheckedChanged;
            _manualBtn.CheckedChanged += _configBtn_CheckedChanged;

            _dataSourceEditor.Dock = DockStyle.Fill;
            _dataSourceEditor.Margin = Padding.Empty;
            _dataSourceEditor.Padding = Padding.Empty;

            Controls.Add(
                VStack(
                    Header(_title),
                    _choiceGroup = Group("", choicePanel),
                    _dataSourceEditor
                )
            );

            if (_viewModel.IsConnectionStringFromConfig)
            {
                SetControlNameToFocused(_configBtn);
            }

            ResumeLayout(false);
        }

        /// <summary>
        /// Both radio buttons share this handler, so any toggle turns Tab stops back on for both
        /// and either can be reached with Tab.
        /// </summary>
        private void _configBtn_CheckedChanged(object sender, EventArgs e)
        {
            _configBtn.TabStop = true;
            _manualBtn.TabStop = true;
        }

        /// <summary>
        /// The "DefaultFocus" name is a marker that focus lookups such as
        /// Controls.Find("DefaultFocus", true) search for. A null control is ignored.
        /// </summary>
        private void SetControlNameToFocused(Control control)
        {
            if (control == null)
                return;

            control.Name = "DefaultFocus";
        }

        public void BindToModel()
        {
            // Drops earlier bindings, so a repeated call does not leave the old bindings active
            // next to the new ones.
            ClearBindings();

            _choiceGroup.Visible = _viewModel.SettingsAllowsStringsFromConfig;
            _dataSourceEditor.Visible = !_viewModel.IsConnectionStringFromConfig;

            // A null ConnectionStrings list gives an empty array, so the combo box simply stays
            // empty. Names are sorted before adding: for example, Sales and Archive appear as
            // Archive, Sales.
            var strings = _viewModel.ConnectionStrings?
                .Select(cs => cs.Name)
                .ToArray()
                ?? new string[0];

            System.Array.Sort(strings);
            _connectionStringNames.Items.AddRange(strings);

            AddBindings(
                _configBtn.Bind(_viewModel.SelectExist),
                _configBtn.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (rbtn, st) =>
                {
                    // The marker is moved only when the config option is visible, so the hidden
                    // button never takes default focus.
                    if(_viewModel.IsConnectionStringFromConfig && _viewModel.SettingsAllowsStringsFromConfig)
                    {
                        SetControlNameToFocused(_configBtn);
                        _manualBtn.Name = string.Empty;
                    }
                        
                    rbtn.Checked = _viewModel.IsConnectionStringFromConfig;
                }),

                _manualBtn.Bind(_viewModel.SelectManually),
                _manualBtn.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (rbtn, st) =>
                {
                    // Mirror of the config button's handler: in manual mode this button takes the
                    // marker and the config button gives it up.
                    if (!_viewModel.IsConnectionStringFromConfig && _viewModel.SettingsAllowsStringsFromConfig)
                    {
                        SetControlNameToFocused(_manualBtn);
                        _configBtn.Name = string.Empty;
                    }
                    rbtn.Checked = !_viewModel.IsConnectionStringFromConfig;
                }),

                _connectionStringNames.Bind(_viewModel, m => (m.IsConnectionStringFromConfig), (combo, st) => combo.Enabled = _viewModel.IsConnectionStringFromConfig),

                _connectionStringNames.TwoWayBind(_viewModel, (m => m.ConnectionName), (m, s) => m.ConnectionName = s, new ComboBoxTextAdapter(_connectionStringNames)),

                _viewModel.Listen(x => x.IsConnectionStringFromConfig, b => { _dataSourceEditor.Visible = !b.IsConnectionStringFromConfig;
                    // Searches all descendants of the editor, and does nothing if none is named
                    // "DefaultFocus".
                    _dataSourceEditor.Controls.Find("DefaultFocus", true).FirstOrDefault()?.Select();
                })
            );
        }
    }
}
