/*
 * Shows a Visual Studio dialog that lists convertible project items with checkboxes, runs
 * caller-supplied conversion and package-update delegates on the checked items, and streams
 * progress into a read-only log box. On load, only items that cannot be skipped fill the list, all
 * checked. Pressing OK swaps the list for two progress bars and the log, and disables both buttons
 * until the work ends. The Log methods have event-handler signatures, and the three failure ones
 * set a shared error flag that picks the final message. After a successful run the solution is
 * saved, closed and reopened, and the log is written to UpgradeLog.txt in the solution folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Dialogs
{
	internal class RpxForm : Form
	{
		/// <summary>
		/// Full input list; the Load handler shows only the entries whose CanBeSkipped is false.
		/// </summary>
		private IEnumerable<IConvertableProjectItem> _items;
		/// <summary>
		/// Set by each failure log method and never cleared; read once after package updates to
		/// choose the completion message.
		/// </summary>
		private bool hasErrors;
		/// <summary>
		/// Solution folder, used only as the directory for UpgradeLog.txt.
		/// </summary>
		private string logDir;
		/// <summary>
		/// Returning false skips package updates, the solution reload and the log file; only Close
		/// is re-enabled.
		/// </summary>
		private Func<IList<IConvertableProjectItem>, ValueTask<bool>> convertItems;
		/// <summary>
		/// Receives the MainFile of every checked ConvertProjectTask, not every checked item.
		/// </summary>
		private Func<IEnumerable<string>, Task> updatePackages;
		private _DTE _dte;

		public RpxForm(IList<IConvertableProjectItem> items, Func<IList<IConvertableProjectItem>, ValueTask<bool>> convert, Func<IEnumerable<string>, Task> update, string solutionFolder, _DTE dte)
		{
			InitializeComponent();
			_dte = dte;
			_items = items;
			listItems.Visible = true;
			listItems.SelectedIndexChanged += this.ListItems_SelectedIndexChanged;
			progressBar1.Value = 0;
			NugetInstallationProgress.Value = 0;
			NugetInstallationProgress.Step = 1;
			progressBar1.Step = 1;
			// The starting view shows only the list and its caption; the progress bars, progress
			// labels and log stay hidden until OK is pressed.
			label1.Visible = true;
			NugetInstallationLabel.Visible = true;
			NugetInstallationLabel.Visible = false;
			ItemUpdateLabel.Visible = false;
			progressBar1.Visible = false;
			NugetInstallationProgress.Visible = false;
			UpgradeLog.Visible = false;
			convertItems = convert;
			updatePackages = update;
			logDir = solutionFolder;
			this.Text = string.Format(Resources.ARCONVERTER, AssemblyInfo1.MajorVersion);
		}
		/// <summary>
		/// Deselects the first selected row, so rows never stay highlighted; with MultiSelect off
		/// there is at most one, and the checkboxes still toggle.
		/// </summary>
		private void ListItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			foreach (ListViewItem selectedItem in ((ListView)sender).SelectedItems)
			{
				selectedItem.Selected = false;
				break;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(RpxForm));
			this.panel1 = new System.Windows.Forms.Panel();
			this.listItems = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.NugetInstallationProgress = new System.Windows.Forms.ProgressBar();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this._btnOK = new System.Windows.Forms.Button();
			this._btnClose = new System.Windows.Forms.Button();
			this.NugetInstallationLabel = new System.Windows.Forms.Label();
			this.ItemUpdateLabel = new System.Windows.Forms.Label();
			this.UpgradeLog = new System.Windows.Forms.TextBox();
			this._pnlTop = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this._pnlTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.progressBar1);
			this.panel1.Controls.Add(this.NugetInstallationProgress);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Controls.Add(this._btnOK);
			this.panel1.Controls.Add(this._btnClose);
			this.panel1.Controls.Add(this.NugetInstallationLabel);
			this.panel1.Controls.Add(this.ItemUpdateLabel);
			this.panel1.Controls.Add(this.UpgradeLog);
			this.panel1.Controls.Add(this.listItems);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// listItems
			// 
			this.listItems.BackColor = System.Drawing.Color.White;
			this.listItems.CheckBoxes = true;
			this.listItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.listItems.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listItems.HideSelection = false;
			resources.ApplyResources(this.listItems, "listItems");
			this.listItems.MultiSelect = false;
			this.listItems.Name = "listItems";
			this.listItems.UseCompatibleStateImageBehavior = false;
			this.listItems.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// progressBar1
			// 
			resources.ApplyResources(this.progressBar1, "progressBar1");
			this.progressBar1.Name = "progressBar1";
			// 
			// NugetInstallationProgress
			// 
			resources.ApplyResources(this.NugetInstallationProgress, "NugetInstallationProgress");
			this.NugetInstallationProgress.Name = "NugetInstallationProgress";
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// _btnOK
			// 
			resources.ApplyResources(this._btnOK, "_btnOK");
			this._btnOK.Name = "_btnOK";
			this._btnOK.Click += new System.EventHandler(this.btnOK_ClickAsync);
			// 
			// _btnClose
			// 
			resources.ApplyResources(this._btnClose, "_btnClose");
			this._btnClose.Name = "_btnClose";
			this._btnClose.Click += new System.EventHandler(this._btnClose_Click);
			// 
			// NugetInstallationLabel
			// 
			resources.ApplyResources(this.NugetInstallationLabel, "NugetInstallationLabel");
			this.NugetInstallationLabel.Name = "NugetInstallationLabel";
			// 
			// ItemUpdateLabel
			// 
			resources.ApplyResources(this.ItemUpdateLabel, "ItemUpdateLabel");
			this.ItemUpdateLabel.Name = "ItemUpdateLabel";
			// 
			// UpgradeLog
			// 
			resources.ApplyResources(this.UpgradeLog, "UpgradeLog");
			this.UpgradeLog.Name = "UpgradeLog";
			this.UpgradeLog.ReadOnly = true;
			// 
			// _pnlTop
			// 
			this._pnlTop.BackColor = System.Drawing.Color.White;
			this._pnlTop.Controls.Add(this.label1);
			resources.ApplyResources(this._pnlTop, "_pnlTop");
			this._pnlTop.Name = "_pnlTop";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this._pnlTop);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RpxForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.RpxForm_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this._pnlTop.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button _btnOK;
		private System.Windows.Forms.Button _btnClose;
		private System.Windows.Forms.Panel _pnlTop;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.TextBox UpgradeLog;
		private System.Windows.Forms.Label NugetInstallationLabel;
		private System.Windows.Forms.Label ItemUpdateLabel;
		private System.Windows.Forms.ProgressBar NugetInstallationProgress;
		private System.Windows.Forms.ListView listItems;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Index is 1-based, so index 1 resets the bar: with Total 3 the maximum becomes 3 and the
		/// three steps fill it.
		/// </summary>
		internal void LogNugetInstalling(object sender, PackageManagerEventArgs e)
		{
			this.Invoke(new Action(() =>
			  {
				  if (e.Index == 1)
				  {
					  this.NugetInstallationProgress.Maximum = e.Total;
					  this.NugetInstallationProgress.Value = 0;
				  }
				  this.NugetInstallationLabel.Text = string.Format(Resources.InstallingPackagesProgressLabel, e.ProjectName, e.Index, e.Total);
				  NugetInstallationProgress.PerformStep();
				  // Resource strings hold a literal backslash-r-backslash-n, which Replace turns
				  // into a real line break before formatting.
				  this.UpgradeLog.Text += string.Format(Resources.InstallingPackagesLogEntry.Replace(@"\r\n", "\r\n"), e.PackageName, e.PackageVersion, e.ProjectName);
				  ScrollDown();
			  }));
		}

		internal void LogNugetUninstalling(object sender, PackageManagerEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				if (e.Index == 1)
				{
					this.NugetInstallationProgress.Value = 0;
					this.NugetInstallationProgress.Maximum = e.Total;
				}
				// When Total is 0, the label and the step are skipped, but the log line is still
				// written.
				if (e.Total != 0)
				{
					NugetInstallationLabel.Text = string.Format(Resources.UninstallingPackagesProgressLabel, e.ProjectName, e.Index, e.Total);
					NugetInstallationProgress.PerformStep();
				}

				this.UpgradeLog.Text += string.Format(Resources.UninstallingPackagesLogEntry.Replace(@"\r\n", "\r\n"), e.PackageName, e.ProjectName);
				ScrollDown();
			}));
		}

		internal void LogNugetFailure(object sender, PackageManagerEventArgs e)
		{
			this.UpgradeLog.Invoke(new Action(() =>
			{
				this.hasErrors = true;
				this.UpgradeLog.AppendText(string.Format(Resources.ErrorLogEntry.Replace(@"\r\n", "\r\n"), e.GetErrorMessage()));
				ScrollDown();
			}));
		}

		internal void LogNugetInstallSuccess(object sender, PackageManagerEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				UpgradeLog.AppendText(string.Format(Resources.PackageInstalledSuccessfullyLogEntry.Replace(@"\r\n", "\r\n"), e.PackageName, e.PackageVersion));
				ScrollDown();
			}));
		}

		internal void LogNugetUinstallSuccess(object sender, PackageManagerEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				UpgradeLog.AppendText(string.Format(Resources.PackageUninstalledSuccessfullyLogEntry.Replace(@"\r\n", "\r\n"), e.PackageName, e.PackageVersion));
				ScrollDown();
			}));
		}

		/// <summary>
		/// Logs each removed reference as a key/value pair using the uninstall-success entry; a
		/// null References list logs nothing.
		/// </summary>
		internal void LogPackageReferenceRemoved(object sender, ReferencesManagerEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				if (e.References != null)
				{
					foreach (var reference in e.References)
					{
						this.UpgradeLog.AppendText(string.Format(Resources.PackageUninstalledSuccessfullyLogEntry.Replace(@"\r\n", "\r\n"), reference.Key, reference.Value));
					}
					ScrollDown();
				}
				ScrollDown();
			}));
		}

		internal void LogPackageReferenceAddSuccess(object sender, ReferencesManagerEventArgs e)
		{
			this.Invoke(new Action(() =>
			{
				if (e.References != null)
				{
					foreach (var reference in e.References)
					{
						UpgradeLog.AppendText(string.Format(Resources.PackageReferenceAddedSuccessfullyLogEntry.Replace(@"\r\n", "\r\n"), reference.Key, reference.Value));
					}
					ScrollDown();
				}
			}));
		}

		internal void LogPackageReferenceFailure(object sender, ReferencesManagerEventArgs e)
		{
			this.UpgradeLog.Invoke(new Action(() =>
			{
				this.hasErrors = true;
				this.UpgradeLog.AppendText(string.Format(Resources.ErrorLogEntry.Replace(@"\r\n", "\r\n"), e.GetErrorMessage()));
				ScrollDown();
			}));
		}
		/// <summary>
		/// Unlike the package handlers, these converter handlers touch controls without Invoke, so
		/// they must be raised on the UI thread.
		/// </summary>
		internal void LogItemConverting(object sender, ReportConverterEventArgs e)
		{
			// The maximum is set only on the first item; the bar's value is not reset, so it
			// relies on the 0 set in the constructor.
			if (e.ItemIndex == 1)
			{
				this.progressBar1.Maximum = e.ItemsCount;
			}
			this.UpgradeLog.AppendText(string.Format(Resources.ItemUpdatingLogEntry.Replace(@"\r\n", "\r\n"), e.ItemName));
			ScrollDown();
			this.ItemUpdateLabel.Text = string.Format(Resources.ItemUpdatingProgressLabel, e.ItemIndex, e.ItemsCount);
			this.progressBar1.PerformStep();
		}

		internal void LogItemConverted(object sender, ReportConverterEventArgs e)
		{
			this.UpgradeLog.AppendText(string.Format(Resources.ItemUpdatedSuccessfully.Replace(@"\r\n", "\r\n"), e.ItemName));
			ScrollDown();
		}

		internal void LogItemFail(object sender, ReportConverterEventArgs e)
		{
			this.hasErrors = true;
			UpgradeLog.AppendText(string.Format(Resources.ErrorLogEntry.Replace(@"\r\n", "\r\n"), e.Error.Message));
			ScrollDown();
		}

		internal void LogProjectSkipped(object sender, ReportConverterEventArgs e)
		{
			this.UpgradeLog.AppendText(string.Format(Resources.CONVERTERNOFILES, e.ProjectName));
			ScrollDown();
		}
		internal void LogTargetFrameworkUpdated(object sender, TargetFrameworkUpdatedEventArgs e)
		{
			this.Invoke(new Action(() =>
			  {
				  this.UpgradeLog.AppendText(string.Format(Resources.TargetFrameworkUpdatedLogEntry.Replace(@"\r\n", "\r\n"), e.ProjectName, e.TargetFramework));
				  ScrollDown();
			  }));
		}

		/// <summary>
		/// Moving the caret to the end and scrolling to it keeps the newest entry in view.
		/// </summary>
		private void ScrollDown()
		{
			this.UpgradeLog.SelectionStart = this.UpgradeLog.TextLength;
			this.UpgradeLog.ScrollToCaret();
		}

		private async void btnOK_ClickAsync(object sender, EventArgs e)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			// Each row's Tag holds the IConvertableProjectItem stored by the Load handler, so the
			// cast recovers the checked items in list order.
			var filtereditem = listItems.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(t => t.Tag).Cast<IConvertableProjectItem>().ToList();
			// With nothing checked, the message box shows and the form stays in its selection
			// view.
			if (filtereditem.Count == 0)
			{
				MessageBox.Show(Resources.NoFilesSelected);
				return;
			}

			// Suspending layout lets the view swap happen in one layout pass.
			this.SuspendLayout();
			NugetInstallationProgress.Visible = true;
			progressBar1.Visible = true;
			UpgradeLog.Visible = true;
			NugetInstallationLabel.Visible = true;
			ItemUpdateLabel.Visible = true;
			listItems.Visible = false;
			label1.Visible = false;
			_btnClose.Enabled = false;
			_btnOK.Enabled = false;
			this.ResumeLayout();
			// Only ConvertProjectTask items contribute a main file, so other checked item types
			// are converted but not passed to the package update.
			var filter = filtereditem.OfType<ConvertProjectTask>().Select(x => x.MainFile).ToList();
			// RunAsync is awaited so the UI thread keeps pumping messages while conversion and
			// package updates run, and the form repaints between log entries written through Invoke.
			await ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
			{
				// Awaiting inside RunAsync keeps the UI thread pumping messages, so the Invoke
				// calls in the log handlers can complete.
				if (await convertItems(filtereditem))
				{
					await updatePackages(filter);
					// The delegates may resume off the UI thread, so control returns to it before
					// touching buttons or showing messages.
					await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
					this._btnClose.Enabled = true;
					if (this.hasErrors)
						MessageBox.Show(Resources.UpdateCompletedWithErrors, Resources.UpdateCompletedCaption);
					else
						MessageBox.Show(Resources.UpdateCompletedSuccessfully, Resources.UpdateCompletedCaption);

					// close and reopen the solution after we're done converting it. This prevents problems with loaded solution structure that was created before the reference modifications (a slightly hacky way of refreshing it)
					var filename = _dte.Solution.FullName;
					// Passing true saves the solution before closing; the full path was read first
					// because the reopen needs it.
					_dte.Solution.Close(true);
					_dte.Solution.Open(filename);
					// Written after the reopen and overwrites any earlier UpgradeLog.txt in that
					// folder.
					File.WriteAllText(Path.Combine(logDir, "UpgradeLog.txt"), UpgradeLog.Text);
				}
				else
				{
					// Conversion reported failure, so only Close becomes usable again and OK stays
					// disabled.
					await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
					this._btnClose.Enabled = true;
				}
			});
		}

		private void _btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}


		private void RpxForm_Load(object sender, EventArgs e)
		{

			// Skippable items never appear; every shown row starts checked, with the item kept in
			// Tag for the OK handler.
			var nonskipable = _items.Where(item => !item.CanBeSkipped).ToList();
			var itemsArray = new ListViewItem[nonskipable.Count];
			for (int i = 0; i < nonskipable.Count; i++)
			{
				itemsArray[i] = new ListViewItem(nonskipable[i].GetDisplayName()) { Checked = true, Tag = nonskipable[i] };
			}
			this.listItems.Items.AddRange(itemsArray);
			// Sizes the single column to its widest display name.
			listItems.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
		}
	}
}
