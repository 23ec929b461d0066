/*
 * Lets the user choose between a named connection string from configuration and a manually edited
 * data source, kept in step with a view model. The constructor stores its arguments, builds the
 * controls, then binds them. Binding ties both radio buttons, the name combo box and the editor's
 * visibility to IsConnectionStringFromConfig, and marks the control that should take focus by
 * naming it "DefaultFocus".
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class ConnectionStringEditor<T0> : BindingPanel where T0 : IDataSourceSettings
	{
		public ConnectionStringEditor(DataSourceViewModel<T0> viewModel, ControlFactory controlFactory, string title, Control dataSourceEditor) : base(controlFactory)
		{
			// These fields must be set before InitializeComponent, which reads the view model and
			// places the data source editor.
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
			AutoScaleDimensions = new SizeF(96, 96);
			TableLayoutPanel layout = ControlFactory.TableLayoutEditors(new[]
			{
				ControlFactory.Column(156), ControlFactory.ColumnPercent(100)
			}, new[]
			{
				new Control[]
				{
					_configBtn = ControlFactory.RadioButton(DataBindingWizardResources.FromConfigText)
				}, new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.SelectConnectionString), _connectionStringNames = ControlFactory.ComboBox(false, false)
				}, new Control[]
				{
					_manualBtn = ControlFactory.RadioButton(DataBindingWizardResources.FromManualText)
				}
			});
			layout.SetColumnSpan(_configBtn, 2);
			layout.SetColumnSpan(_manualBtn, 2);
			_configBtn.CheckedChanged += _configBtn_CheckedChanged;
			_manualBtn.CheckedChanged += _configBtn_CheckedChanged;
			_dataSourceEditor.Dock = DockStyle.Fill;
			_dataSourceEditor.Margin = Padding.Empty;
			_dataSourceEditor.Padding = Padding.Empty;
			Controls.Add(ControlFactory.VStack(new[]
			{
				ControlFactory.Header(_title), _choiceGroup = ControlFactory.Group("", layout), _dataSourceEditor
			}));
			if (_viewModel.IsConnectionStringFromConfig)
				SetControlNameToFocused(_configBtn);
			ResumeLayout(false);
		}
		private void _configBtn_CheckedChanged(object? sender, EventArgs e)
		{
			// Both buttons share this handler, so a change on either sets TabStop back on both.
			_configBtn.TabStop = true;
			_manualBtn.TabStop = true;
		}
		private void SetControlNameToFocused(Control? control)
		{
			if (control == null)
				return;
			control.Name = "DefaultFocus";
		}
		public void BindToModel()
		{
			ClearBindings();
			_choiceGroup.Visible = _viewModel.SettingsAllowsStringsFromConfig;
			_dataSourceEditor.Visible = !_viewModel.IsConnectionStringFromConfig;
			// A null ConnectionStrings list yields an empty, sorted name list rather than an
			// exception.
			string[] names = _viewModel.ConnectionStrings?.Select(setting => setting.Name).ToArray() ?? Array.Empty<string>();
			Array.Sort(names);
			_connectionStringNames.Items.AddRange(names);
			AddBindings(_configBtn.Bind(_viewModel.SelectExist), _configBtn.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (button, value) =>
			{
				// Only the checked button keeps the "DefaultFocus" name, and only while
				// configuration strings are offered.
				if (_viewModel.IsConnectionStringFromConfig)
				{
					if (_viewModel.SettingsAllowsStringsFromConfig)
					{
						SetControlNameToFocused(_configBtn);
						_manualBtn.Name = string.Empty;
					}
				}
				button.Checked = _viewModel.IsConnectionStringFromConfig;
			}), _manualBtn.Bind(_viewModel.SelectManually), _manualBtn.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (button, value) =>
			{
				if (!_viewModel.IsConnectionStringFromConfig)
				{
					if (_viewModel.SettingsAllowsStringsFromConfig)
					{
						SetControlNameToFocused(_manualBtn);
						_configBtn.Name = string.Empty;
					}
				}
				button.Checked = !_viewModel.IsConnectionStringFromConfig;
			}), _connectionStringNames.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (combo, value) => combo.Enabled = _viewModel.IsConnectionStringFromConfig), _connectionStringNames.TwoWayBind(_viewModel, m => m.ConnectionName, (model, name) => model.ConnectionName = name, new ComboBoxTextAdapter(_connectionStringNames)), _viewModel.Listen(x => x.IsConnectionStringFromConfig, model =>
			{
				// Switching to manual entry shows the editor and selects its own "DefaultFocus"
				// control, if it has one.
				_dataSourceEditor.Visible = !model.IsConnectionStringFromConfig;
				_dataSourceEditor.Controls.Find("DefaultFocus", true).FirstOrDefault()?.Select();
			}));
		}
	}
}
