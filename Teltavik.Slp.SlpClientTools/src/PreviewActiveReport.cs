/*
 * Shows an already-built section document in a maximized report viewer window that the viewer
 * fills. Each constructor first builds the designer layout and then hands the document to the
 * viewer. The second constructor also turns a percentage into the viewer's zoom factor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// アクティブレポートプレビュー
	/// </summary>
	public class PreviewActiveReport : FormEx
	{
		private System.ComponentModel.IContainer components;
		private GrapeCity.ActiveReports.Viewer.Win.Viewer rptViewer;

		public PreviewActiveReport(GrapeCity.ActiveReports.Document.SectionDocument doc)
		{
			// The viewer control is created here, so this call must come before the Document
			// assignment, or rptViewer is still null.
			InitializeComponent();

			//データを取得します

			rptViewer.Document = doc;
		}

		public PreviewActiveReport(GrapeCity.ActiveReports.Document.SectionDocument doc, int nZoom)
		{
			InitializeComponent();

			//データを取得します

			rptViewer.Document = doc;
			// The percentage becomes a factor. For example, 150 becomes 15000, floors to 15000,
			// divides back to 150, and then becomes 1.5.
			rptViewer.Zoom = (float)System.Math.Floor((double)nZoom * 100) / 100f / 100f;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer サポートに必要なメソッドです。
		/// このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewActiveReport));
            this.rptViewer = new GrapeCity.ActiveReports.Viewer.Win.Viewer();
            this.SuspendLayout();
            // 
            // rptViewer
            // 
            this.rptViewer.CurrentPage = 0;
            this.rptViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rptViewer.Location = new System.Drawing.Point(0, 0);
            this.rptViewer.Name = "rptViewer";
            this.rptViewer.PreviewPages = 0;
            this.rptViewer.Sidebar.ParametersPanel.ContextMenu = null;
            this.rptViewer.Sidebar.ParametersPanel.Text = "パラメータ";
            this.rptViewer.Sidebar.ParametersPanel.Width = 200;
            this.rptViewer.Sidebar.SearchPanel.ContextMenu = null;
            this.rptViewer.Sidebar.SearchPanel.Text = "検索";
            this.rptViewer.Sidebar.SearchPanel.Width = 200;
            this.rptViewer.Sidebar.ThumbnailsPanel.ContextMenu = null;
            this.rptViewer.Sidebar.ThumbnailsPanel.Text = "サムネイル";
            this.rptViewer.Sidebar.ThumbnailsPanel.Width = 200;
            this.rptViewer.Sidebar.ThumbnailsPanel.Zoom = 0.1;
            this.rptViewer.Sidebar.TocPanel.ContextMenu = null;
            this.rptViewer.Sidebar.TocPanel.Expanded = true;
            this.rptViewer.Sidebar.TocPanel.Text = "見出しマップラベル";
            this.rptViewer.Sidebar.TocPanel.Width = 200;
            this.rptViewer.Sidebar.Width = 200;
            this.rptViewer.Size = new System.Drawing.Size(790, 572);
            this.rptViewer.TabIndex = 0;
            this.rptViewer.Zoom = -2F;
            // 
            // PreviewActiveReport
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(790, 572);
            this.Controls.Add(this.rptViewer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PreviewActiveReport";
            this.ShowInTaskbar = false;
            this.Text = "Preview";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
		#endregion
	}
}
