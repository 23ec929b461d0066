/*
 * Builds a SQLite connection form with a General group and an Advanced button below it. The group
 * holds a database-path text box, an Open File button and a parameter-selection link. BindToModel
 * binds the path text box two-way to DataSource on SqliteConnectionViewModel. It also binds the
 * link to SelectParameterCommand and the button to AdvancedOptionsCommand.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SqliteConnectionPanel : BindingPanelBase
	{
		public SqliteConnectionPanel(SqliteConnectionViewModel viewModel, ControlFactory ui)
			: base(ui)
		{
			this._viewModel = viewModel;
			this.InitializeComponent();
			this.BindToModel();
		}

		private void InitializeComponent()
		{
			base.SuspendLayout();
			GroupBox groupBox = this.CreateGeneralGroupBox();
			TableLayoutPanel tableLayoutPanel = ControlFactory.TableLayoutEditors(new ColumnStyle[]
			{
				ControlFactory.ColumnAuto(),
				ControlFactory.ColumnFill()
			}, new Control[][]
			{
				new Control[] { this._advancedButton = ControlFactory.WideButton(DataBindingWizardResources.AdvancedCaption) }
			});
			TableLayoutPanel tableLayoutPanel2 = ControlFactory.VStack(new Control[] { groupBox, tableLayoutPanel });
			base.Controls.Add(tableLayoutPanel2);
			base.ResumeLayout(false);
		}

		private GroupBox CreateGeneralGroupBox()
		{
			Label label = ControlFactory.Label(DataBindingWizardResources.SQLiteDatabasePathCaption);
			// TabIndex 0 puts the path box first in tab order within its table.
			this._uriTextBox = ControlFactory.FocusedTextBox(delegate(TextBox a)
			{
				a.TabIndex = 0;
			}, false);
			this._selectDbFieButton = ControlFactory.Button(DataBindingWizardResources.OpenFile);
			this._selectDbFieButton.Click += this.SelectDbFileButtonClick;
			this._uriParamLinkLabel = ControlFactory.Link(DataBindingWizardResources.SelectParameterCaption);
			// The label column is 125 minus the group's left padding, so the column plus that
			// padding always adds up to 125.
			TableLayoutPanel tableLayoutPanel = ControlFactory.TableLayoutEditors(new ColumnStyle[]
			{
				ControlFactory.Column(125 - LayoutConstants.GroupPaddings.Left),
				ControlFactory.ColumnPercent(100),
				ControlFactory.ColumnAuto(),
				ControlFactory.ColumnAuto()
			}, new Control[][]
			{
				new Control[] { label, this._uriTextBox, this._selectDbFieButton, this._uriParamLinkLabel }
			});
			return ControlFactory.Group(DataBindingWizardResources.GeneralGroupTitle, tableLayoutPanel);
		}

		/// <summary>
		/// A cancelled dialog leaves the path unchanged. On OK, only the text box is set, and
		/// DataSource is then written through the two-way binding's setter.
		/// </summary>
		private void SelectDbFileButtonClick(object sender, EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Multiselect = false;
			openFileDialog.Filter = DataBindingWizardResources.SQLiteFileFilter;
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				this._uriTextBox.Text = openFileDialog.FileName;
			}
		}

		public void BindToModel()
		{
			this.ClearBindings();
			base.AddBindings(new IDisposable[]
			{
				this._viewModel.TwoWayBind(this._uriTextBox, (SqliteConnectionViewModel m) => m.DataSource, (SqliteConnectionViewModel m, string val) => m.DataSource = val, new TextBoxAdapter(this._uriTextBox, true))
			});
			this._advancedButton.Bind(this._viewModel.AdvancedOptionsCommand);
			// The lambda tells SelectParameterCommand that the chosen parameter is for
			// SqliteProperties.DataSource.
			this._uriParamLinkLabel.Bind(this._viewModel.SelectParameterCommand, () => SqliteProperties.DataSource);
		}

		private TextBox _uriTextBox;

		private Button _selectDbFieButton;

		private LinkLabel _uriParamLinkLabel;

		private Button _advancedButton;

		private readonly SqliteConnectionViewModel _viewModel;
	}
}
