using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
#pragma warning disable CS1591
	partial class FlatReportsLibrary
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			libraryInternal = new ReportsLibraryControl();
			libraryInternal.SuspendLayout();
			SuspendLayout();
			// 
			// libraryInternal
			// 
			libraryInternal.Location = new System.Drawing.Point(0, 0);
			libraryInternal.Dock = System.Windows.Forms.DockStyle.Fill;
			libraryInternal.Name = "libraryInternal";
			// 
			// ReportsLibrary
			// 
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(libraryInternal);
			Name = "ReportsLibrary";
			Size = new System.Drawing.Size(253, 211);
			libraryInternal.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion

		private ReportsLibraryControl libraryInternal;
	}
#pragma warning restore CS1591
}
