/*
 * Builds a wizard page where the user takes a connection string either from a named configuration
 * entry or from the supplied data source editor, kept in step with a ConnectionStringModel2. The
 * constructor lays out the controls first, and BindToModel then wires them to the model, so the
 * controls must exist before binding. The model's IsConnectionStringFromConfig flag drives three
 * things: which radio button is checked, whether the name combo box is enabled, and whether the
 * editor is hidden.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ConnectionStringChoicePage<T> : BindingPanelBase where T : DataSourceModelBase
	{
		private readonly ConnectionStringModel2<T> _viewModel;
		private readonly Control _dataSourceEditor;
		private readonly string _title;
		private RadioButton _configBtn;
		private RadioButton _manualBtn;
		private GroupBox _choiceGroup;
		private ComboBox _connectionStringNames;

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Controls are disposed with Controls Collection of user controls.")]
		public ConnectionStringChoicePage(ConnectionStringModel2<T> viewModel, ControlFactory position, string title, Control dataSourceEditor) : base(position)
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
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			var selectPaneLayout = ControlFactory.TableLayoutEditors(new[] {
				ControlFactory.Column(156), ControlFactory.ColumnPercent(100)
			}, new[] {
				new Control[]
				{
					_configBtn = ControlFactory.RadioButton(DataBindingWizardResources.FromConfigText)
				},
				new Control[]
				{
					ControlFactory.Label(DataBindingWizardResources.SelectConnectionString),
					_connectionStringNames = ControlFactory.ComboBox(false),
				},
				new Control[]
				{
					_manualBtn = ControlFactory.RadioButton(DataBindingWizardResources.FromManualText)
				}
			});
			selectPaneLayout.SetColumnSpan(_configBtn, 2);
			selectPaneLayout.SetColumnSpan(_manualBtn, 2);
			_configBtn.CheckedChanged += _configBtn_CheckedChanged;
			_manualBtn.CheckedChanged += _configBtn_CheckedChanged;
			_dataSourceEditor.Dock = DockStyle.Fill;
			_dataSourceEditor.Margin = Padding.Empty;
			_dataSourceEditor.Padding = Padding.Empty;

			Controls.Add(ControlFactory.VStack(ControlFactory.Header(_title), _choiceGroup = ControlFactory.Group("", selectPaneLayout), _dataSourceEditor));
			if (_viewModel.IsConnectionStringFromConfig)
			{
				SetControlNameToFocused(_configBtn);
			}

			ResumeLayout(false);
		}

		/// <summary>
		/// A change on either radio button puts both back in the tab order, so each can still be
		/// reached with Tab.
		/// </summary>
		private void _configBtn_CheckedChanged(object sender, EventArgs e)
		{
			_configBtn.TabStop = true;
			_manualBtn.TabStop = true;
		}

		/// <summary>
		/// Tags a control by name as the default focus target; a null control is ignored.
		/// </summary>
		private void SetControlNameToFocused(Control control)
		{
			if (control == null)
				return;
			control.Name = "DefaultFocus";
		}

		public void BindToModel()
		{
			ClearBindings();
			// The choice group is shown only when the settings allow connection strings from
			// configuration.
			_choiceGroup.Visible = _viewModel.SettingsAllowsStringsFromConfig;
			_dataSourceEditor.Visible = !_viewModel.IsConnectionStringFromConfig;
			// A null list gives an empty array. The names are then sorted, so entries Beta and
			// Alpha show as Alpha, Beta.
			var values = _viewModel.ConnectionStrings?.Select(a => a.Name).ToArray() ?? new string[0];

			Array.Sort(values);
			_connectionStringNames.Items.AddRange(values);
			AddBindings(
				_configBtn.Bind(_viewModel.SelectExist),
				_configBtn.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (a, b) =>
				{
					// Only one button keeps the DefaultFocus name: the chosen one takes it and the
					// other's is cleared. This happens only while the choice group is shown.
					if (_viewModel.IsConnectionStringFromConfig)
					{
						if (_viewModel.SettingsAllowsStringsFromConfig)
						{
							SetControlNameToFocused(_configBtn);
							_manualBtn.Name = string.Empty;
						}
					}

					a.Checked = _viewModel.IsConnectionStringFromConfig;
				}),
				_manualBtn.Bind(_viewModel.SelectManually),
				_manualBtn.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (a, b) =>
				{
					if (!_viewModel.IsConnectionStringFromConfig)
					{
						if (_viewModel.SettingsAllowsStringsFromConfig)
						{
							SetControlNameToFocused(_manualBtn);
							_configBtn.Name = string.Empty;
						}
					}

					a.Checked = !_viewModel.IsConnectionStringFromConfig;
				}),
				_connectionStringNames.Bind(_viewModel, m => m.IsConnectionStringFromConfig, (a, b) =>
				{
					a.Enabled = _viewModel.IsConnectionStringFromConfig;
				}),
				_connectionStringNames.TwoWayBind(_viewModel, m => m.ConnectionName, (a, b) =>
				{
					a.ConnectionName = b;
				}, new ComboBoxTextAdapter(_connectionStringNames)),
				_viewModel.Listen(x => x.IsConnectionStringFromConfig, a =>
				{
					_dataSourceEditor.Visible = !a.IsConnectionStringFromConfig;
					_dataSourceEditor.Controls.Find("DefaultFocus", true).FirstOrDefault()?.Select();
				})
			);
		}
	}
}
