namespace GrapeCity.ActiveReports.Viewer.Win.Views
{
	internal sealed partial class SearchPaneView
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SearchPaneView));
			this.btnFind = new GrapeCity.ActiveReports.Viewer.Win.Controls.ModernUIButton();
			this.cbMatchCase = new System.Windows.Forms.CheckBox();
			this.cbMatchWholeWord = new System.Windows.Forms.CheckBox();
			this.tbSearch = new GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableTextBox();
			this.gbAdditional = new System.Windows.Forms.GroupBox();
			this.lblResults = new System.Windows.Forms.Label();
			this.btnClear = new GrapeCity.ActiveReports.Viewer.Win.Controls.ModernUIButton();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblQuestion = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.listResults = new GrapeCity.ActiveReports.Viewer.Win.Controls.CustomListBox();
			this.gbAdditional.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnFind
			// 
			resources.ApplyResources(this.btnFind, "btnFind");
			this.btnFind.Name = "btnFind";
			this.btnFind.UseVisualStyleBackColor = true;
			// 
			// cbMatchCase
			// 
			resources.ApplyResources(this.cbMatchCase, "cbMatchCase");
			this.cbMatchCase.Name = "cbMatchCase";
			// 
			// cbMatchWholeWord
			// 
			resources.ApplyResources(this.cbMatchWholeWord, "cbMatchWholeWord");
			this.cbMatchWholeWord.Name = "cbMatchWholeWord";
			// 
			// tbSearch
			// 
			resources.ApplyResources(this.tbSearch, "tbSearch");
			this.tbSearch.Name = "tbSearch";
			this.tbSearch.UseCustomRenderer = false;
			// 
			// gbAdditional
			// 
			this.gbAdditional.Controls.Add(this.cbMatchCase);
			this.gbAdditional.Controls.Add(this.cbMatchWholeWord);
			resources.ApplyResources(this.gbAdditional, "gbAdditional");
			this.gbAdditional.Name = "gbAdditional";
			this.gbAdditional.TabStop = false;
			// 
			// lblResults
			// 
			resources.ApplyResources(this.lblResults, "lblResults");
			this.lblResults.Name = "lblResults";
			// 
			// btnClear
			// 
			resources.ApplyResources(this.btnClear, "btnClear");
			this.btnClear.Name = "btnClear";
			this.btnClear.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.lblQuestion, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.tbSearch, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.gbAdditional, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.lblResults, 0, 3);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// lblQuestion
			// 
			resources.ApplyResources(this.lblQuestion, "lblQuestion");
			this.lblQuestion.Name = "lblQuestion";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.panel2);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.btnClear);
			this.panel2.Controls.Add(this.btnFind);
			this.panel2.Name = "panel2";
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.listResults, 0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// listResults
			// 
			resources.ApplyResources(this.listResults, "listResults");
			this.listResults.FormattingEnabled = true;
			this.listResults.Name = "listResults";
			this.listResults.TabStop = false;
			// 
			// SearchPaneView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.tableLayoutPanel2);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "SearchPaneView";
			this.gbAdditional.ResumeLayout(false);
			this.gbAdditional.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private GrapeCity.ActiveReports.Viewer.Win.Controls.ModernUIButton btnFind;
		private GrapeCity.ActiveReports.Viewer.Win.Controls.ModernUIButton btnClear;
		private GrapeCity.ActiveReports.Viewer.Win.Theming.ColorableTextBox tbSearch;
		private System.Windows.Forms.CheckBox cbMatchCase;
		private System.Windows.Forms.CheckBox cbMatchWholeWord;
		private System.Windows.Forms.GroupBox gbAdditional;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private Controls.CustomListBox listResults;
		private System.Windows.Forms.Label lblQuestion;
		private System.Windows.Forms.Label lblResults;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Panel panel2;
	}
}
