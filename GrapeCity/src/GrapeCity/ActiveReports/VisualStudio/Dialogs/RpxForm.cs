/*
 * A Visual Studio dialog that lists convertible project items with checkboxes, runs a supplied
 * conversion delegate on the checked ones, and then runs a supplied package-update delegate,
 * showing progress bars and a running text log. The constructor stores the delegates, the DTE
 * object and the solution folder, and hides the progress controls. The Load handler fills the
 * list. Clicking OK swaps the list for the progress view and starts the work. The internal Log
 * handlers take event-style arguments; they append log entries, advance the bars and set
 * hasErrors, which decides the final message. After a successful run, the solution is closed and
 * reopened and the log is saved to the solution folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using shell = Microsoft.VisualStudio.Shell.Interop;
using System.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Dialogs
{
	internal class RpxForm : System.Windows.Forms.Form
	{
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
		private IEnumerable<IConvertableProjectItem> _items;
		/// <summary>
		/// Set by every failure handler and never cleared, so one failure anywhere in a run turns
		/// the completion message into the with-errors variant.
		/// </summary>
		private bool hasErrors;
		private string logDir;
		/// <summary>
		/// A true result is the only path that leads to package updates, the solution reload and
		/// the saved log.
		/// </summary>
		private readonly Func<IList<IConvertableProjectItem>, ValueTask<bool>> convertItems;
		/// <summary>
		/// Receives the main files of the selected project tasks, not the items themselves.
		/// </summary>
		private readonly Func<IEnumerable<string>, Task> updatePackages;
		private readonly EnvDTE._DTE _dte;
		private System.Windows.Forms.ColumnHeader columnHeader1;

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public RpxForm(IList<IConvertableProjectItem> items, 
					   Func<IList<IConvertableProjectItem>, ValueTask<bool>> convert,
					   Func<IEnumerable<string>, Task> update,
			string solutionFolder,
			EnvDTE._DTE dte)
		{
			InitializeComponent();

			_dte = dte;
			_items = items;
			listItems.Visible = true;
			listItems.SelectedIndexChanged += ListItems_SelectedIndexChanged;
			progressBar1.Value = 0;
			NugetInstallationProgress.Value = 0;
			NugetInstallationProgress.Step = 1;
			progressBar1.Step = 1;
			label1.Visible = true;
			NugetInstallationLabel.Visible = true;
			NugetInstallationLabel.Visible = false;
			ItemUpdateLabel.Visible = false;
			// Progress bars, labels and log stay hidden until OK is clicked.
			progressBar1.Visible = false;
			NugetInstallationProgress.Visible = false;
			UpgradeLog.Visible = false;
			convertItems = convert;
			updatePackages = update;
			logDir = solutionFolder;
			this.Text = string.Format(Resources.ARCONVERTER, AssemblyInfo.MajorVersion);
		}

		/// <summary>
		/// Clears the selected row and returns. With MultiSelect off there is at most one, so rows
		/// never stay highlighted and the check state is the only way to choose items.
		/// </summary>
		private void ListItems_SelectedIndexChanged(object sender, EventArgs e)
		{
			foreach (ListViewItem cc in ((ListView)sender).SelectedItems)
			{
				cc.Selected = false;
				return;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RpxForm));
            panel1 = new Panel();
            listItems = new ListView();
            columnHeader1 = new ColumnHeader();
            progressBar1 = new ProgressBar();
            NugetInstallationProgress = new ProgressBar();
            groupBox1 = new GroupBox();
            _btnOK = new Button();
            _btnClose = new Button();
            NugetInstallationLabel = new Label();
            ItemUpdateLabel = new Label();
            UpgradeLog = new TextBox();
            _pnlTop = new Panel();
            label1 = new Label();
            panel1.SuspendLayout();
            _pnlTop.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(progressBar1);
            panel1.Controls.Add(NugetInstallationProgress);
            panel1.Controls.Add(groupBox1);
            panel1.Controls.Add(_btnOK);
            panel1.Controls.Add(_btnClose);
            panel1.Controls.Add(NugetInstallationLabel);
            panel1.Controls.Add(ItemUpdateLabel);
            panel1.Controls.Add(UpgradeLog);
            panel1.Controls.Add(listItems);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // listItems
            // 
            listItems.BackColor = Color.White;
            listItems.CheckBoxes = true;
            listItems.Columns.AddRange(new ColumnHeader[] { columnHeader1 });
            listItems.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listItems.HideSelection = false;
            resources.ApplyResources(listItems, "listItems");
            listItems.MultiSelect = false;
            listItems.Name = "listItems";
            listItems.UseCompatibleStateImageBehavior = false;
            listItems.View = View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // progressBar1
            // 
            resources.ApplyResources(progressBar1, "progressBar1");
            progressBar1.Name = "progressBar1";
            // 
            // NugetInstallationProgress
            // 
            resources.ApplyResources(NugetInstallationProgress, "NugetInstallationProgress");
            NugetInstallationProgress.Name = "NugetInstallationProgress";
            // 
            // groupBox1
            // 
            groupBox1.BackColor = Color.White;
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // _btnOK
            // 
            resources.ApplyResources(_btnOK, "_btnOK");
            _btnOK.Name = "_btnOK";
            _btnOK.Click += btnOK_ClickAsync;
            // 
            // _btnClose
            // 
            resources.ApplyResources(_btnClose, "_btnClose");
            _btnClose.Name = "_btnClose";
			_btnClose.Click += _btnClose_Click;
			// 
			// NugetInstallationLabel
			// 
			resources.ApplyResources(NugetInstallationLabel, "NugetInstallationLabel");
			NugetInstallationLabel.Name = "NugetInstallationLabel";
			// 
			// ItemUpdateLabel
			// 
			resources.ApplyResources(ItemUpdateLabel, "ItemUpdateLabel");
			ItemUpdateLabel.Name = "ItemUpdateLabel";
			// 
			// UpgradeLog
			// 
			resources.ApplyResources(UpgradeLog, "UpgradeLog");
			UpgradeLog.Name = "UpgradeLog";
            UpgradeLog.ReadOnly = true;
            // 
            // _pnlTop
            // 
            _pnlTop.BackColor = Color.White;
            _pnlTop.Controls.Add(label1);
            resources.ApplyResources(_pnlTop, "_pnlTop");
            _pnlTop.Name = "_pnlTop";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // RpxForm
            // 
            resources.ApplyResources(this, "$this");
            ControlBox = false;
            Controls.Add(_pnlTop);
            Controls.Add(panel1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RpxForm";
            ShowInTaskbar = false;
            Load += RpxForm_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            _pnlTop.ResumeLayout(false);
            ResumeLayout(false);
        }
        internal void LogNugetInstalling(object sender, PackageManagerEventArgs e)
		{
			// Invoke runs this on the form's UI thread and blocks the raising thread until it
			// finishes.
			System.Action function = () =>
			{
				// Index 1 starts a new batch, so the bar is rescaled. For example, Index 1 of
				// Total 3 sets Maximum 3 and Value 0, and the Step of 1 then moves it to 1.
				if (e.Index == 1)
				{
					NugetInstallationProgress.Maximum = e.Total;
					NugetInstallationProgress.Value = 0;
				}
				NugetInstallationLabel.Text = string.Format(Resources.InstallingPackagesProgressLabel, e.ProjectName, e.Index, e.Total);
				NugetInstallationProgress.PerformStep();
				// The Replace turns literal backslash-r-backslash-n text in the resource string
				// into real line breaks.
				UpgradeLog.Text += string.Format(Resources.InstallingPackagesLogEntry.Replace(@"\r\n", "\r\n"),
					e.PackageName, e.PackageVersion, e.ProjectName);
				ScrollDown();
			};
			Invoke(function);
		}

		internal void LogNugetUninstalling(object sender, PackageManagerEventArgs e)
		{
			System.Action function = () =>
			{
				if (e.Index == 1)
				{
					NugetInstallationProgress.Value = 0;
					NugetInstallationProgress.Maximum = e.Total;
				}
				// A Total of zero skips the label and the step but still writes the log entry.
				if (e.Total != 0)
				{
					NugetInstallationLabel.Text = string.Format(Resources.UninstallingPackagesProgressLabel, e.ProjectName, e.Index, e.Total);
					NugetInstallationProgress.PerformStep();
				}

				UpgradeLog.Text += string.Format(Resources.UninstallingPackagesLogEntry.Replace(@"\r\n", "\r\n"),
					e.PackageName, e.ProjectName);
				ScrollDown();
			};
			Invoke(function);
		}

		internal void LogNugetFailure(object sender, PackageManagerEventArgs e)
		{
			System.Action function = () =>
			{
				hasErrors = true;
				UpgradeLog.AppendText(string.Format(Resources.ErrorLogEntry.Replace(@"\r\n", "\r\n"), e.GetErrorMessage()));
				ScrollDown();
			};
			// Marshals through the log box, which belongs to the same UI thread as the form.
			UpgradeLog.Invoke(function);
		}
		internal void LogNugetInstallSuccess(object sender, PackageManagerEventArgs e)
		{
			System.Action function = () =>
			{
				UpgradeLog.AppendText(string.Format(Resources.PackageInstalledSuccessfullyLogEntry.Replace(@"\r\n", "\r\n"), e.PackageName, e.PackageVersion));
				ScrollDown();
			};
			Invoke(function);
		}

		internal void LogNugetUinstallSuccess(object sender, PackageManagerEventArgs e)
		{
			System.Action function = () =>
			{
				UpgradeLog.AppendText(string.Format(Resources.PackageUninstalledSuccessfullyLogEntry.Replace(@"\r\n", "\r\n"), e.PackageName, e.PackageVersion));
				ScrollDown();
			};
			Invoke(function);
		}
		internal void LogPackageReferenceRemoved(object sender, ReferencesManagerEventArgs e)
		{
			System.Action function = () =>
			{
				// A null References collection logs nothing but still scrolls.
				if (e.References != null)
				{
					foreach (var item in e.References)
					{
						UpgradeLog.AppendText(string.Format(Resources.PackageUninstalledSuccessfullyLogEntry.Replace(@"\r\n", "\r\n"), item.Key, item.Value));
					}
					ScrollDown();
				}
				ScrollDown();
			};
			Invoke(function);
		}

		internal void LogPackageReferenceAddSuccess(object sender, ReferencesManagerEventArgs e)
		{
			System.Action function = () =>
			{
				if (e.References != null)
				{
					foreach (var item in e.References)
					{
						UpgradeLog.AppendText(string.Format(Resources.PackageReferenceAddedSuccessfullyLogEntry.Replace(@"\r\n", "\r\n"), item.Key, item.Value));
					}
					ScrollDown();
				}
			};
			Invoke(function);
		}

		internal void LogPackageReferenceFailure(object sender, ReferencesManagerEventArgs e)
		{
			System.Action function = () =>
			{
				hasErrors = true;
				UpgradeLog.AppendText(string.Format(Resources.ErrorLogEntry.Replace(@"\r\n", "\r\n"), e.GetErrorMessage()));
				ScrollDown();
			};
			UpgradeLog.Invoke(function);
		}

		/// <summary>
		/// This handler, like the other item handlers below, touches controls without Invoke, so
		/// its event must be raised on the UI thread.
		/// </summary>
		internal void LogItemConverting(object sender, ReportConverterEventArgs e)
		{
			// The maximum is set only on the first item. For example, ItemIndex 1 of 4 sets
			// Maximum 4, and four calls fill the bar.
			if (e.ItemIndex == 1)
			{
				progressBar1.Maximum = e.ItemsCount;
			}
			UpgradeLog.AppendText(
				string.Format(Resources.ItemUpdatingLogEntry.Replace(@"\r\n", "\r\n"), e.ItemName));
			ScrollDown();
			ItemUpdateLabel.Text = string.Format(Resources.ItemUpdatingProgressLabel, e.ItemIndex, e.ItemsCount);
			progressBar1.PerformStep();
		}

		internal void LogItemConverted(object sender, ReportConverterEventArgs e)
		{
			UpgradeLog.AppendText(
				string.Format(Resources.ItemUpdatedSuccessfully.Replace(@"\r\n", "\r\n"), e.ItemName));
			ScrollDown();
		}

		internal void LogItemFail(object sender, ReportConverterEventArgs e)
		{
			hasErrors = true;
			UpgradeLog.AppendText(string.Format(Resources.ErrorLogEntry.Replace(@"\r\n", "\r\n"), e.Error.Message));
			ScrollDown();
		}
		internal void LogProjectSkipped(object sender, ReportConverterEventArgs e)
		{
			UpgradeLog.AppendText(string.Format(Resources.CONVERTERNOFILES, e.ProjectName));
			ScrollDown();
		}
		/// <summary>
		/// Moving the caret to the end and scrolling to it keeps the newest log entry in view.
		/// </summary>
		private void ScrollDown()
		{
			UpgradeLog.SelectionStart = UpgradeLog.TextLength;
			UpgradeLog.ScrollToCaret();
		}

		private async void btnOK_ClickAsync(object sender, EventArgs e)
		{
			// The list and its check states are read next, which needs the main thread.
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var filtereditem = listItems.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(t => t.Tag).Cast<IConvertableProjectItem>().ToList();
			// With nothing checked, the list stays visible and the user can choose again.
			if (filtereditem.Count == 0)
			{
				MessageBox.Show(Resources.NoFilesSelected);
				return;
			}
			// Layout is suspended so that all the visibility changes below are applied in one
			// pass.
			this.SuspendLayout();
			NugetInstallationProgress.Visible = true;
			progressBar1.Visible = true;
			UpgradeLog.Visible = true;
			NugetInstallationLabel.Visible = true;
			ItemUpdateLabel.Visible = true;
			listItems.Visible = false;
			label1.Visible = false;
			_btnClose.Enabled = false;
			// OK stays disabled for good, so the conversion runs at most once per dialog. Close is
			// re-enabled when the work ends.
			_btnOK.Enabled = false;
			this.ResumeLayout();

			// Only ConvertProjectTask items add their MainFile. Other selected items are converted
			// but add no entry to this list.
			var filter = filtereditem.OfType<ConvertProjectTask>().Select(x => x.MainFile).ToList();

			// RunAsync is awaited so the UI thread keeps pumping messages while conversion and
			// package updates run, and progress events written through the Invoke calls in the Log
			// handlers reach the form.
			await ThreadHelper.JoinableTaskFactory.RunAsync(async () =>
			{
				if (await convertItems(filtereditem))
				{
					await updatePackages(filter);
					// Awaiting updatePackages may resume off the main thread, and the code below
					// touches controls and DTE.
					await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
					_btnClose.Enabled = true;

					if (hasErrors)
					{
						MessageBox.Show(Resources.UpdateCompletedWithErrors, Resources.UpdateCompletedCaption);
					}
					else
					{
						MessageBox.Show(Resources.UpdateCompletedSuccessfully, Resources.UpdateCompletedCaption);
					}

					// The path is saved before Close so that the same solution can be reopened.
					var path = _dte.Solution.FullName;
					_dte.Solution.Close(true);
					_dte.Solution.Open(path);

					// Written after the reload. File.WriteAllText replaces any earlier
					// UpgradeLog.txt.
					File.WriteAllText(Path.Combine(logDir, "UpgradeLog.txt"), UpgradeLog.Text);
				}
				else
				{
					// On a failed conversion there is no message, no reload and no saved log; the
					// user can only close the dialog.
					await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
					_btnClose.Enabled = true;
				}
			});
		}

		private void _btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void RpxForm_Load(object sender, EventArgs e)
		{
			// Items marked CanBeSkipped are never shown and so can never be converted.
			var visibleItems = _items.Where(item => !item.CanBeSkipped).ToList();
			var listItemsArray = new ListViewItem[visibleItems.Count];
			for (var i = 0; i < visibleItems.Count; i++)
			{
				// Tag holds the item itself, which the OK handler casts back to
				// IConvertableProjectItem. Every row starts checked.
				listItemsArray[i] = new ListViewItem(visibleItems[i].GetDisplayName()) { Checked = true, Tag = visibleItems[i] };
			}

			listItems.Items.AddRange(listItemsArray);
			// Sizes the single column to the longest display name.
			listItems.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
		}
	}
}
