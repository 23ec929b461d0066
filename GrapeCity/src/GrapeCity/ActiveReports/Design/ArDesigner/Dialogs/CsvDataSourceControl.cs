/*
 * A Windows Forms user control that shows a connection string in a text box next to a build
 * button. Pressing the button opens the CSV connection string editor on the current text and
 * copies its result back when the user confirms with OK. The ConnectionString property reads and
 * writes the same text box.
 */
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal class CsvDataSourceControl : UserControl
	{

		#region Fields (1)

		/// <summary>
		/// Public field passed unchanged to the editor form on each build click; it is not checked
		/// for null here.
		/// </summary>
		public ResourceLocator ResourceLocator;

		#endregion Fields

		#region Constructors (1)

		public CsvDataSourceControl()
		{
			InitializeComponent();
			// Set after InitializeComponent, so these captions replace whatever text the resource
			// manager applied to the label and button.
			_lblConnectionString.Text = Resources.CsvDataSourceControl_lblConnectionStringText;
			_btnBuild.Text = Resources.CsvDataSourceControl_btnBuildText;
		}

		#endregion Constructors

		#region Methods (2)

		// Private Methods (1) 

		private void OnBuildClick(object sender, EventArgs e)
		{
			var dlg = new GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.CsvConnectionStringEditorForm(_tbConnectionString.Text,
				ResourceLocator);
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// Any other dialog result leaves the text box as it was.
				_tbConnectionString.Text = dlg.ConnectionString;
			}
		}

		// Public Properties (1) 

		public string ConnectionString
		{
			get
			{
				return _tbConnectionString.Text;
			}
			set
			{
				_tbConnectionString.Text = value;
			}
		}

		#endregion Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CsvDataSourceControl));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this._btnBuild = new System.Windows.Forms.Button();
			this._lblConnectionString = new System.Windows.Forms.Label();
			this._tbConnectionString = new System.Windows.Forms.TextBox();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this._btnBuild, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this._lblConnectionString, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this._tbConnectionString, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// _btnBuild
			// 
            resources.ApplyResources(this._btnBuild, "_btnBuild");
			this._btnBuild.Name = "_btnBuild";
			this._btnBuild.UseVisualStyleBackColor = true;
			this._btnBuild.Click += new System.EventHandler(this.OnBuildClick);
			// 
			// _lblConnectionString
			// 
            resources.ApplyResources(this._lblConnectionString, "_lblConnectionString");
			this._lblConnectionString.Name = "_lblConnectionString";
			// 
			// _tbConnectionString
			// 
            this.tableLayoutPanel1.SetColumnSpan(this._tbConnectionString, 2);
			resources.ApplyResources(this._tbConnectionString, "_tbConnectionString");
			this._tbConnectionString.Name = "_tbConnectionString";
			// 
			// CsvDataSourceControl
			// 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "CsvDataSourceControl";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button _btnBuild;
		private System.Windows.Forms.Label _lblConnectionString;
		private System.Windows.Forms.TextBox _tbConnectionString;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

	}
}
