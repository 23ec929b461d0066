/*
 * Shows the SQLite connection editor as a general group box above a row that holds an Advanced
 * button, bound to a SqliteConnectionModel. The constructor stores the model, builds the controls
 * and then binds them. That order is needed because BindToModel reads both the model and the
 * button created during layout.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.Viewer.Common;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class SqliteSourcePanel : BindingPanel
	{
		public SqliteSourcePanel(SqliteConnectionModel viewModel, ControlFactory controlFactory) : base(controlFactory)
		{
			this._viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		private void InitializeComponent()
		{
			SuspendLayout();

			var sqliteGroupBox = CreateGeneralGroupBox();
			var panel = ControlFactory.TableLayoutEditors(
				 new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnFill()},
				 new Control[] { _advancedButton = ControlFactory.WideButton(DataBindingWizardResources.AdvancedCaption) });
			var layout = ControlFactory.VStack(sqliteGroupBox, panel);

			Controls.Add(layout);
			ResumeLayout(false);
		}

		/// <summary>
		/// Lets the user pick a single database file, and only an OK result writes the chosen path
		/// into the URI box, so cancelling leaves it unchanged.
		/// </summary>
		private void SelectDbFileButtonClick(object sender, EventArgs e)
		{
			var openFileDialog = new OpenFileDialog();
			openFileDialog.Multiselect = false;
			openFileDialog.Filter = DataBindingWizardResources.SQLiteFileFilter;

			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				_uriTextBox.Text = openFileDialog.FileName;
			}
		}
		public void BindToModel()
		{
			ClearBindings();
			AddBindings(
				_viewModel.TwoWayBind(_uriTextBox, m => m.DataSource, (m, value) => m.DataSource = value,
					new TextBoxAdapter(_uriTextBox, true)));
			_advancedButton.Bind(_viewModel.AdvancedOptionsCommand);
			_uriParamLinkLabel.Bind(_viewModel.SelectParameterCommand, () => SqliteProperties.DataSource);
		}
	}
}
