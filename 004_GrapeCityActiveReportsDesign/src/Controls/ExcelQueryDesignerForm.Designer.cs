using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.Controls
{
    internal partial class ExcelQueryDesignerForm : Form
    {
        public string Query { get { return _dataSetModel.Query; } }

        public ExcelQueryDesignerForm(DataSchema dataSchema, IServiceProvider serviceProvider, string query)
        {
            _serviceProvider = serviceProvider;
            InitializeComponent();
            _dataSetModel = new ExcelDataSetItem(dataSchema, null, query);
            _queryDesignerControl.ViewModel = _dataSetModel;
            _queryDesignerControl.Enabled = true;
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            MinimumSize = ControlFactory.DefaultAdvancedSize;
            Margin = Padding.Empty;
            Padding = Padding.Empty;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96F, 96F);

            var bottomPanel = new TableLayoutPanel()
            {
                ColumnCount =  3,
                ColumnStyles =
                {
                    new ColumnStyle(SizeType.Percent, 100f),
                    new ColumnStyle(SizeType.AutoSize),
                    new ColumnStyle(SizeType.AutoSize)
                },
                Dock = DockStyle.Bottom,
                AutoSize = true,
                RowCount = 1,
                RowStyles = { new RowStyle() },
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };

            var okButton = new Button();
            var cancelButton = new Button();

            bottomPanel.SuspendLayout();
            okButton.SuspendLayout();
            cancelButton.SuspendLayout();

            _queryDesignerControl = new ExcelSourcePanel(new ControlFactory(_serviceProvider), false)
            {
                Margin = new Padding(8),
                Dock = DockStyle.Fill
            };

            var mainLayout = new TableLayoutPanel()
            {
                ColumnCount = 1,
                ColumnStyles = { new ColumnStyle(SizeType.Percent, 100f) },
                Dock = DockStyle.Fill,
                RowCount = 2,
                RowStyles = { new RowStyle(SizeType.Percent, 100f), new RowStyle()},
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            mainLayout.Controls.Add(_queryDesignerControl, 0, 0);
            mainLayout.Controls.Add(bottomPanel, 0, 1);

            bottomPanel.Controls.Add(okButton, 1, 0);
            bottomPanel.Controls.Add(cancelButton, 2, 0);
            bottomPanel.Name = "bottomPanel";

            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.Text = "OK";
            okButton.UseVisualStyleBackColor = true;
            okButton.Size = new Size(100, 28);
            okButton.MaximumSize = new Size(100, 28);
            okButton.TabIndex = 0;
            okButton.Margin = new Padding(8, 4, 8, 4);

            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Text = Design.Resources.CommonResources.Cancel;
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Size = new Size(100, 28);
            cancelButton.MaximumSize = new Size(100, 28);
            cancelButton.TabIndex = 1;
            cancelButton.Margin = new Padding(8, 4, 8, 4);

            Controls.Add(mainLayout);
            _queryDesignerControl.Focus();

            okButton.ResumeLayout(false);
            cancelButton.ResumeLayout(false);
            bottomPanel.ResumeLayout(false);
            ResumeLayout(true);

        }
    }
}
