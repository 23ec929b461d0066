/*
 * SqliteConnectionPage lets the user choose a SQLite database file. The path text box is two-way
 * bound to DataSource. A browse dialog fills that text box, and the binding carries the path into
 * the model. The Advanced button and the parameter link run view model commands.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using SysControls = System.Windows.Forms.Control;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	partial class SqliteConnectionPage : BindingPanelBase
	{
		public SqliteConnectionPage(SqliteConnectionStep viewModel, BindingContext context) : base(context)
		{
			_viewModel = viewModel;
			InitializeComponent();
			BindToModel();
		}

		/// <summary>
		/// _advancedButton is created here, so this must run before BindToModel binds it.
		/// </summary>
		void InitializeComponent()
		{
			SuspendLayout();

			var groupBox = CreateGeneralGroupBox();

			var panel = Ui.TableLayoutEditors(new[]
                {
                    Ui.ColumnAuto(),
                    Ui.ColumnFill()
                },
                new[]
                {
                    new[]
                    {
                       _advancedButton = Ui.WideButton(DataBindingWizardResources.AdvancedCaption)
                    }
                }
            );

			var placeholder = Ui.VStack(groupBox, panel);
			Controls.Add(placeholder);

			ResumeLayout(false);

		}

		void SelectDbFileButtonClick(object? sender, System.EventArgs e)
		{
			using (var openFileDialog = new System.Windows.Forms.OpenFileDialog())
			{
				openFileDialog.Multiselect = false;
				openFileDialog.Filter = DataBindingWizardResources.SQLiteFileFilter;
				if (openFileDialog.ShowDialog() == DialogResult.OK)
					_uriTextBox.Text = openFileDialog.FileName;
			}
		}
	}

	partial class SqliteConnectionPage
	{
		public void BindToModel()
		{
			ClearBindings();
			AddBindings(
				_viewModel.TwoWayBind(_uriTextBox, m => m.DataSource, (m, s) => m.DataSource = s,
					new TextBoxAdapter(_uriTextBox, true)));
			_advancedButton.Bind(_viewModel.AdvancedOptionsCommand);
			_uriParamLinkLabel.Bind(
				_viewModel.SelectParameterCommand,
				() => SqliteProperties.DataSource
			);
		}
	}
}
