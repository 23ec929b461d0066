/*
 * Builds a connection-string panel with a title, a group holding two radio buttons and a combo
 * box, and the data-source editor control supplied by the caller below them. After the controls
 * are built, BindToModel ties them to the view model. The radio buttons and
 * IsConnectionStringFromConfig pick one of two modes. In the config mode the combo box lists the
 * named connection strings and writes the chosen name back to the model. In the manual mode the
 * data-source editor is shown. Whichever radio button matches the mode gets the "DefaultFocus"
 * name as a focus marker.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ConnectionStringEditor<T1> : PanelBase where T1 : IConnectionSettings
    {
        #region Fields

		private RadioButton _configBtn;
		private RadioButton _manualBtn;
		private ComboBox _connectionStringNames;
		private readonly Control _dataSourceEditor;
		private readonly DataSourceSelectionViewModel<T1> _viewModel;
		private readonly string _title;
		private GroupBox _choiceGroup;

        #endregion

        /// <summary>
        /// The supplied editor must exist before InitializeComponent docks it, and the controls
        /// must exist before BindToModel wires bindings to them.
        /// </summary>
        public ConnectionStringEditor(DataSourceSelectionViewModel<T1> viewModel, ControlFactory ctx, string title, Control dataSourceEditor) : base(ctx)
        {
            _viewModel = viewModel;
            _title = title;
            _dataSourceEditor = dataSourceEditor;
            InitializeComponent();
            BindToModel();
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            var table = ControlFactory.TableLayoutEditors(
                new[] { ControlFactory.Column(156), ControlFactory.ColumnPercent(100) },
                new Control[][] {
					new Control[] { _configBtn = ControlFactory.RadioButton(DataBindingWizardResources.FromConfigText) },
					new Control[] { ControlFactory.Label(DataBindingWizardResources.SelectConnectionString), _connectionStringNames = ControlFactory.ComboBox() },
					new Control[] { _manualBtn = ControlFactory.RadioButton(DataBindingWizardResources.FromManualText) }
            });
            table.SetColumnSpan(_configBtn, 2);
            table.SetColumnSpan(_manualBtn, 2);

            _configBtn.CheckedChanged += _configBtn_CheckedChanged;
            _manualBtn.CheckedChanged += _configBtn_CheckedChanged;
            _dataSourceEditor.Dock = DockStyle.Fill;
            _dataSourceEditor.Margin = Padding.Empty;
            _dataSourceEditor.Padding = Padding.Empty;

            Controls.Add(ControlFactory.VStack(ControlFactory.Header(_title), _choiceGroup = ControlFactory.Group("", table), _dataSourceEditor));
            if (_viewModel.IsConnectionStringFromConfig)
            {
                SetControlNameToFocused(_configBtn);
            }

            ResumeLayout(false);
        }

        /// <summary>
        /// Shared by both radio buttons, so both stay reachable with Tab after every change in
        /// which one is checked.
        /// </summary>
        private void _configBtn_CheckedChanged(object sender, EventArgs e)
        {
            _configBtn.TabStop = true;
            _manualBtn.TabStop = true;
        }

        /// <summary>
        /// Marks a control by name so a lookup for "DefaultFocus", like the one in BindToModel's
        /// listener, can find it; a null control is ignored.
        /// </summary>
        private void SetControlNameToFocused(Control control)
        {
            if (control == null)
                return;
            control.Name = "DefaultFocus";
        }
        public void BindToModel()
        {
            // Drops any earlier bindings before new ones are added.
            ClearBindings();

            #region Bindings
            // The whole choice group is hidden when settings allow no config strings, leaving just
            // the manual editor path.
            _choiceGroup.Visible = _viewModel.SettingsAllowsStringsFromConfig;
            _dataSourceEditor.Visible = !_viewModel.IsConnectionStringFromConfig;

            string[] getAppSettConnStr;

            // A null collection becomes an empty array, so the combo box gets no items rather than
            // failing.
            var connAppSec = _viewModel.ConnectionStrings;
            if (connAppSec != null)
                getAppSettConnStr = connAppSec.Select(a => a.Name).ToArray();
            else
                getAppSettConnStr = null;
            if (getAppSettConnStr == null)
                getAppSettConnStr = new string[0];

            var connectionStrin = getAppSettConnStr;
            // Sorts the names in place, so a list such as "Sales", "Archive" appears as "Archive",
            // "Sales".
            Array.Sort(connectionStrin);
            _connectionStringNames.Items.AddRange(connectionStrin);

            AddBindings(
                 _configBtn.Bind(_viewModel.SelectExist),
                 _configBtn.Bind(_viewModel, m => m.IsConnectionStringFromConfig,
                    (a, b) =>
                    {
                        // Moves the focus marker to the config button and clears it from the
                        // manual button, but only when the choice group is visible.
                        if (_viewModel.IsConnectionStringFromConfig)
                        {
                            if (_viewModel.SettingsAllowsStringsFromConfig)
                            {
                                SetControlNameToFocused(_configBtn);
                                _manualBtn.Name = string.Empty;
                            }
                        }
                        a.Checked = _viewModel.IsConnectionStringFromConfig;
                    }
                 ),

                 _manualBtn.Bind(_viewModel.SelectManually),
                 _manualBtn.Bind(_viewModel, m => m.IsConnectionStringFromConfig,
                    (a, b) =>
                    {
                        // Mirror of the config handler: in manual mode the marker moves to the
                        // manual button.
                        if (!_viewModel.IsConnectionStringFromConfig)
                        {
                            if (_viewModel.SettingsAllowsStringsFromConfig)
                            {
                                SetControlNameToFocused(_manualBtn);
                                _configBtn.Name = string.Empty;
                            }
                        }
                        a.Checked = !_viewModel.IsConnectionStringFromConfig;
                    }
                 ),


                 _connectionStringNames.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (a, b) => a.Enabled = _viewModel.IsConnectionStringFromConfig),
                 _connectionStringNames.TwoWayBind(_viewModel, m => m.ConnectionName,
                    (m, b) => m.ConnectionName = b,
                    new ComboBoxTextAdapter(_connectionStringNames)
                 ),
                _viewModel.Listen(
                    x => x.IsConnectionStringFromConfig,
                    _ =>
                    {
                        // Runs on every mode change: shows the editor only in manual mode and
                        // selects the editor's inner "DefaultFocus" control, if it has one.
                        _dataSourceEditor.Visible = !_viewModel.IsConnectionStringFromConfig;
                        _dataSourceEditor.Controls.Find("DefaultFocus", true).FirstOrDefault()?.Select();
                    })
            );
            #endregion
        }
    }
}
