/*
 * Builds a panel that stacks one ReportTypeButton per view-model entry in a single-column table,
 * with tab order following list order, and adds a report-type header.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.Viewer.Common;

using Font = System.Drawing.Font;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using Color = System.Drawing.Color;


	partial class ReportTypeListView : BindingPanelBase
	{
		public ReportTypeListView(ReportTypeButtonGroup viewModel, BindingContext ui) : base(ui)
		{
			_viewModel = viewModel;

			InitializeComponent();
			BindToModel();
		}

		public void BindToModel()
		{
			ClearBindings();
		}

		void InitializeComponent()
		{
			SuspendLayout();

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			
			_tableLayoutPanel = new TableLayoutPanel
			{
				ColumnCount = 1,
				Dock = DockStyle.Fill,
				AutoSize = true,
				Margin = new Padding(2)
			};

			var buttonListCounter = 0;
			foreach (var button in _viewModel.ButtonsVM)
			{
				var control = new ReportTypeButton(button, Ui) {Height = 58};
				var panel = control;
				panel.Dock = DockStyle.Top;
				panel.TabIndex = buttonListCounter++;
				_tableLayoutPanel.Controls.Add(panel);
			}
			Controls.Add(_tableLayoutPanel);


			var textSource = Ui.Header(DataBindingWizardResources.ReportTypeTitle);
			Controls.Add(textSource);

			ResumeLayout(true);
		}
	}
}
