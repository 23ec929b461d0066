using ARDesignCommon;
using DDUI = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using DrawPt = System.Drawing.Point;
using DrawSize = System.Drawing.Size;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	partial class DataSetNameEditor
	{
		private ControlGroupHeadingLabel _labelDataSource;
		private GrapeCity.ActiveReports.Design.Controls.ExtendedComboBox cbDataSetName;


		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbDataSetName = new GrapeCity.ActiveReports.Design.Controls.ExtendedComboBox(this.ServiceProvider);
            this._labelDataSource = new ControlGroupHeadingLabel( this.ServiceProvider );

			SuspendLayout();

			// _labelDataSource
			this._labelDataSource.Text = "Dataset name".AutoLocalize( this );
			this._labelDataSource.DisplayStyle = DDUI.DisplayStyle.Control;

            //cbDataSetName
            this.cbDataSetName.Location = xy( 10, 37 );
            this.cbDataSetName.Size = FormUtils.DpiScale(new DrawSize(260, 24)); // Designed for Segoe UI, 9pt
            this.cbDataSetName.TabIndex = 0; this.cbDataSetName.TabStop = true;
            this.cbDataSetName.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cbDataSetName.AllowsInheritance = false;
            this.cbDataSetName.PopulateComboOnDesigner = false;
            this.cbDataSetName.DropDownStyle = DDUI.ComboBox.DropDownStyle.DropDown;
			this.cbDataSetName.SelectedIndexChanged += cbDataSetName_SelectedIndexChanged;
			this.cbDataSetName.Validated += cbDataSetName_Validated;
			// DataSetNameEditor
			AutoScaleDimensions = FormUtils.DpiScale(new DrawSize(7, 15));
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = FormUtils.DpiScale(new DrawSize(280, 70));
            Controls.Add(this.cbDataSetName);
            Controls.Add(_labelDataSource);
			DoubleBuffered = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			ResumeLayout();

		}
		#endregion
	}
}
