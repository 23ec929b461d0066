/*
 * Hosts an ExcelDataSetControl bound to a view model built from the schema and starting query,
 * above OK and Cancel buttons that set the dialog result. Callers read Query once the dialog
 * closes.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Views;
using ExcelDataSetViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ExcelDataSetViewModel;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ExcelQueryDesignerForm : Form
	{
		private readonly ExcelDataSetViewModel _dataSetModel;
		private ExcelDataSetControl _queryDesignerControl;
		private readonly IServiceProvider _serviceProvider;

		/// <summary>
		/// Read from the view model, so it reflects the edits made in the control whichever button
		/// closed the dialog.
		/// </summary>
		public string Query => _dataSetModel.Query;

		public ExcelQueryDesignerForm(DataSchema dataSchema, IServiceProvider serviceProvider, string query)
		{
			// Must be set before InitializeComponent, which passes it to the control factory.
			// InitializeComponent must run before the view model is assigned because it creates
			// the control.
			_serviceProvider = serviceProvider;
			InitializeComponent();
			_dataSetModel = new ExcelDataSetViewModel(dataSchema, null, query);
			_queryDesignerControl.ViewModel = _dataSetModel;
			_queryDesignerControl.Enabled = true;
		}

		/// <summary>
		/// Builds a one-column table: the query control fills the percent row, and the button panel
		/// sits in the auto-size row. The panel's first percent column takes the spare width, which
		/// pushes both buttons to the right.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			MinimumSize = ControlFactory.DefaultAdvancedSize;
			Margin = System.Windows.Forms.Padding.Empty;
			Padding = System.Windows.Forms.Padding.Empty;
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			var bottomPanel = new TableLayoutPanel()
			{
				ColumnCount = 3,
				ColumnStyles =
				{
					new ColumnStyle(SizeType.Percent, 100F),
					new ColumnStyle(SizeType.AutoSize),
					new ColumnStyle(SizeType.AutoSize)
				},
				Dock = DockStyle.Bottom,
				AutoSize = true,
				RowCount = 1,
				RowStyles = { new RowStyle(SizeType.AutoSize) },
				Margin = System.Windows.Forms.Padding.Empty,
				Padding = System.Windows.Forms.Padding.Empty,
			};
			var okButton = new Button();
			var cancelButton = new Button();
			bottomPanel.SuspendLayout();
			okButton.SuspendLayout();
			cancelButton.SuspendLayout();
			_queryDesignerControl = new ExcelDataSetControl(new DataWizardUiFactory(_serviceProvider), false)
			{ Margin = new System.Windows.Forms.Padding(8), Dock = DockStyle.Fill };
			var tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel()
			{
				ColumnCount = 1,
				ColumnStyles = { new ColumnStyle(SizeType.Percent, 100F) },
				Dock = DockStyle.Fill,
				RowCount = 2,
				RowStyles = { new RowStyle(SizeType.Percent, 100F), new RowStyle(SizeType.AutoSize) },
				Margin = System.Windows.Forms.Padding.Empty,
				Padding = System.Windows.Forms.Padding.Empty,
			};

			tableLayoutPanel2.Controls.Add(_queryDesignerControl, 0, 0);
			tableLayoutPanel2.Controls.Add(bottomPanel, 0, 1);
			bottomPanel.Controls.Add(okButton, 1, 0);
			bottomPanel.Controls.Add(cancelButton, 2, 0);
			bottomPanel.Name = "bottomPanel";

			okButton.DialogResult = DialogResult.OK;
			okButton.Name = "okButton";
			okButton.Text = "OK";
			okButton.UseVisualStyleBackColor = true;
			okButton.Size = new System.Drawing.Size(100, 28);
			okButton.MaximumSize = new System.Drawing.Size(100, 28);
			okButton.TabIndex = 0;
			okButton.Margin = new System.Windows.Forms.Padding(8, 4, 8, 4);

			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.Text = CommonResources.Cancel;
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Size = new System.Drawing.Size(100, 28);
			cancelButton.MaximumSize = new System.Drawing.Size(100, 28);
			cancelButton.TabIndex = 1;
			cancelButton.Margin = new System.Windows.Forms.Padding(8, 4, 8, 4);

			Controls.Add(tableLayoutPanel2);
			_queryDesignerControl.Focus();
			okButton.ResumeLayout(false);
			cancelButton.ResumeLayout(false);
			bottomPanel.ResumeLayout(false);
			ResumeLayout(true);
		}
	}
}
