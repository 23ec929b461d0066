// The layout half of ReportSettingsDlg (not in the tree), written from ReportSettingsDlg.cs: the sheet list on the
// left, the sheets' panel, and the OK and Cancel buttons.
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	using ShortCutBar = GrapeCity.ActiveReports.Design.ArDesigner.Controls.ShortCutBar;
	using ShortCutButton = GrapeCity.ActiveReports.Design.ArDesigner.Controls.ShortCutButton;

	partial class ReportSettingsDlg
	{
		private SectionReport report;
		private int m_curSheet;
		private bool _areSettingsChanged;
		private PageSettingsSheet m_pageSettingsSheet;
		private GridSettingsSheet m_gridSettingsSheet;
		private StyleSettingsSheet m_styleSettingsSheet;
		private PrinterSettingsSheet m_printerSettingsSheet;
		private ShortCutBar shortCutBar;
		private Panel fillPanel;
		private Panel buttonPanel;
		private Button btnOK;
		private Button btnCancel;

		private void InitializeComponent()
		{
			this.shortCutBar = new ShortCutBar();
			this.fillPanel = new Panel();
			this.buttonPanel = new Panel();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();

			this.shortCutBar.Dock = DockStyle.Left;
			this.shortCutBar.Width = 110;
			this.shortCutBar.TabIndex = 0;
			this.shortCutBar.SelectionChanged += new System.EventHandler(this.OnSheetChanged);

			this.fillPanel.Dock = DockStyle.Fill;
			this.fillPanel.TabIndex = 1;

			this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(416, 8);
			this.btnOK.Size = new Size(80, 24);
			this.btnOK.TabIndex = 0;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);

			this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(504, 8);
			this.btnCancel.Size = new Size(80, 24);
			this.btnCancel.TabIndex = 1;

			this.buttonPanel.Controls.Add(this.btnOK);
			this.buttonPanel.Controls.Add(this.btnCancel);
			this.buttonPanel.Dock = DockStyle.Bottom;
			this.buttonPanel.Height = 40;
			this.buttonPanel.TabIndex = 2;

			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(592, 440);
			this.Controls.Add(this.fillPanel);
			this.Controls.Add(this.shortCutBar);
			this.Controls.Add(this.buttonPanel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.ReportSettingsDlg_Load);
			this.buttonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
