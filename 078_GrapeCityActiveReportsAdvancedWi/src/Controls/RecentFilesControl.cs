/*
 * Shows the designer's recently opened reports as a tile list and opens the chosen one through the
 * owning file panel. The list is rebuilt from RecentFilesManager on load and whenever that manager
 * raises RecentFilesChanged. Each row is paired by index with a FileInfo kept in _recentFiles.
 * Double-click or Enter opens the selected report, but first it checks that the file still exists
 * and asks the panel to confirm unsaved changes. Escape calls EnablePanel(false) on the panel.
 * FilePane must be set by the host before a report can be opened.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Design.Advanced;
using GrapeCity.ActiveReports.Design.Advanced.Controls;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
	internal partial class RecentFilesControl : UserControl, IColorScheme
	{
		/// <summary>
		/// Runs parallel to the list items: both are inserted at index 0 in the same loop, so list
		/// item i matches _recentFiles[i].
		/// </summary>
		private List<FileInfo> _recentFiles = new List<FileInfo>();
		/// <summary>
		/// FilePanelControl of the form.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public FilePanelControl FilePane { get; set; }

		public RecentFilesControl()
		{
			InitializeComponent();
			// With this subscription, every AddToRecentFiles call rebuilds the list without the
			// host refreshing it.
			RecentFilesManager.RecentFilesChanged += FillRecentFilesListView;
			InitializeImageList();
		}

		/// <inheritdoc/>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			FillRecentFilesListView();
		}

		/// <summary>
		/// Each tile's image index is the report type cast to int in FillRecentFilesListView, so
		/// the order of these three images decides which icon a type gets.
		/// </summary>
		private void InitializeImageList()
		{
			imageList.Images.Clear();
			imageList.Images.Add("SectionReport", Resources.AdvancedResources.RecentFilesSectionReport);
			imageList.Images.Add("PageReport", Resources.AdvancedResources.RecentFilesPageReport);
			imageList.Images.Add("RdlReport", Resources.AdvancedResources.RecentFilesRdlReport);

			//set image keys
			imageList.Images.SetKeyName(0, "SectionReport");
			imageList.Images.SetKeyName(1, "PageReport");
			imageList.Images.SetKeyName(2, "RdlReport");
		}

		private void FillRecentFilesListView()
		{
			recentFilesListView.Items.Clear();
			var recentFilesNames = RecentFilesManager.GetRecentFilesNames();
			if (recentFilesNames != null)
			{
				foreach (var srv in recentFilesNames)
				{
					var file = new FileInfo(srv.filePath);

					// Inserting at 0 reverses the stored order. Storage appends the newest file
					// last, so stored A, B, C show as tiles C, B, A, newest first.
					var item = recentFilesListView.Items.Insert(0, null, (int)srv.reportType);
					item.SubItems.Add(Path.GetFileNameWithoutExtension(file.Name));
					item.SubItems.Add(file.Directory.FullName);
					try
					{
						// LastWriteTime is read from disk here; a missing file gets an empty date
						// instead.
						item.SubItems.Add(file.Exists ? file.LastWriteTime.ToString() : string.Empty);
					}
					catch //who knows what exception can occur here
					{
						item.SubItems.Add(string.Empty);
					}
					item.ToolTipText = srv.filePath;
					_recentFiles.Insert(0, file);
				}
			}
		}

		internal void SelectFirst()
		{
			if (recentFilesListView.Items.Count > 0)
			{
				recentFilesListView.Items[0].Selected = true;
				recentFilesListView.Select();
			}
		}

		private void recentFilesListView_DoubleClick(object sender, EventArgs e)
		{
			OpenSelectedReport();
		}

		private void recentFilesListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				OpenSelectedReport();
			}
			if(e.KeyCode == Keys.Escape)
			{
				CloseFilePanel();
			}
		}

		private void OpenSelectedReport()
		{
			if (recentFilesListView.SelectedItems.Count > 0)
			{
				if (FilePane != null)
				{
					var file = _recentFiles[recentFilesListView.Items.IndexOf(recentFilesListView.SelectedItems[0])];
					// Refresh drops the state cached when the list was filled, so a file deleted
					// since then is caught here.
					file.Refresh();
					if (!file.Exists)
					{
						var version = typeof(RecentFilesControl).Assembly.GetName().Version;
						// The message box title is the designer form's title, or, when that is
						// null, the localized title built from this assembly's major and minor
						// version.
						MessageBox.Show(this, Resources.AdvancedResources.FileNotFound + "\r\n" + file.FullName,
							FilePane.MainForm.DesignerTitle ?? string.Format(Resources.AdvancedResources.DesignerFormTitle, version.Major, version.Minor),
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					// The panel is disabled before the save prompt; if the user cancels that
					// prompt, nothing is loaded.
					FilePane.EnablePanel(false);
					if (!FilePane.ConfirmSaveChanges(this))
						return;

					FilePane.TryLoadReport(file.FullName, false);
				}
			}
		}

		private void RecentFilesControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				CloseFilePanel();
			}
		}

		private void CloseFilePanel()
		{
			FilePane.EnablePanel(false);
		}

		#region IColorScheme

		/// <inheritdoc/>
		public void SetColor(Color color)
		{
			recentFilesTitle.ForeColor = color;
		}

		#endregion IColorScheme

		private void recentFilesListView_SizeChanged(object sender, EventArgs e)
		{
			const int preferredWidth = 400;
			const int space = 20;
			// The name and path columns share whatever the icon and date columns plus a 20px gap
			// leave. Below 800 they split evenly, so width 601 gives 300 and 301. At 800 or more
			// the name column is fixed at 400 and the path takes the rest, so 1000 gives 400 and
			// 600.
			var width = recentFilesListView.Width - recentFilesListView.Columns[0].Width - recentFilesListView.Columns[3].Width - space;

			if (width < preferredWidth * 2)
			{
				recentFilesListView.Columns[1].Width = width / 2;
				recentFilesListView.Columns[2].Width = width - recentFilesListView.Columns[1].Width;
			}
			else
			{
				recentFilesListView.Columns[1].Width = preferredWidth;
				recentFilesListView.Columns[2].Width = width - preferredWidth;
			}
		}
	}
}
