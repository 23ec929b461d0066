/*
 * Export dialog for the viewer. The constructor builds four lists of formats: section, CPL page,
 * FPL page and dashboard. Show picks one list by report type, fills the format combo and runs the
 * dialog modally. Choosing a format gives the property grid that format's options object and its
 * hidden property names, and OK asks for a file or folder and then calls DoExport. While the
 * viewer cannot export yet, a timer polls it, and a cancelled save prompt makes Show open the
 * dialog again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	public partial class ExportForm : Form
	{
		/// <summary>
		/// Formats for each report type, already filtered to enabled entries. They are typed as
		/// object so they can go straight into ComboBox.Items.AddRange.
		/// </summary>
		private readonly object[] _sectionExports;
		private readonly object[] _cplExports;
		private readonly object[] _fplExports;
		private readonly object[] _dashboardExports;

		private IExportViewer _viewer;

		private Timer _timer;
		/// <summary>
		/// The save prompts set this when the user cancels. Show reads and clears it after
		/// ShowDialog returns, and then reopens the dialog.
		/// </summary>
		private bool _cancelPressedInSaveDialog;

		[Obsolete]
		public ExportForm(bool usePdfExportFilter) : this()
		{
		}

		public ExportForm()
		{
			InitializeComponent();

			Font = DefaultFontFactory.ApplicationDefaultFont;
			lblExport.Font = DefaultFontFactory.GetApplicationDefaultFont(Font.Size + 1.0f, FontStyle.Bold);

			List<Export> sectionExports = new List<Export>();
			List<Export> cplExports = new List<Export>();
			List<Export> fplExports = new List<Export>();
			List<Export> dashboardExports = new List<Export>();

			// Every ExportType except Rdf goes into the CPL and FPL lists. Section reports get all
			// of them except ExcelTD, and dashboards get only Xml, Csv, Json, ExcelTD and Txt.
			foreach (ExportType exportType in Enum.GetValues(typeof(ExportType)))
			{
				if (exportType == ExportType.Rdf)
				{
					// Rdf export is not document type which handled separately
                    continue;
				}
                if (exportType != ExportType.ExcelTD)
				    sectionExports.Add(new SectionExport(exportType));
				if (exportType == ExportType.Xml || exportType == ExportType.Csv || exportType == ExportType.Json || exportType == ExportType.ExcelTD || exportType == ExportType.Txt)
				{
				    dashboardExports.Add(new PageExport(exportType, true));
				}
				cplExports.Add(new PageExport(exportType, false));
				fplExports.Add(new PageExport(exportType, true));
			}

			// Extra multi-file HTML and Word entries. The section HTML entry is created disabled,
			// so the Enabled filter below drops it.
			sectionExports.Add(new SectionExport(ExportType.Html, multipleFiles: true, enabled: false));
			cplExports.Add(new PageExport(ExportType.Html, false, true));
			fplExports.Add(new PageExport(ExportType.Html, multipleFiles: true, enabled: true));

			cplExports.Add(new SectionExport(ExportType.Word, multipleFiles: true, enabled: true));
			fplExports.Add(new SectionExport(ExportType.Word, multipleFiles: true, enabled: true));

			// Sorting by extension sets the combo order. The Rdf entries are inserted after the
			// sort, so they stay first.
			sectionExports.Sort((a, b) => String.Compare(a.Extension, b.Extension, StringComparison.CurrentCultureIgnoreCase));
			cplExports.Sort((a, b) => String.Compare(a.Extension, b.Extension, StringComparison.CurrentCultureIgnoreCase));
			fplExports.Sort((a, b) => String.Compare(a.Extension, b.Extension, StringComparison.CurrentCultureIgnoreCase));
			dashboardExports.Sort((a, b) => String.Compare(a.Extension, b.Extension, StringComparison.CurrentCultureIgnoreCase));

            sectionExports.Insert(0, new SectionToRdfExport());
            cplExports.Insert(0, new PageToRdfExport());
            fplExports.Insert(0, new PageToRdfExport());
            // Only enabled formats are kept, so disabled ones never reach the combo.
            _sectionExports = sectionExports.Where(a => a.Enabled).ToArray();
            _cplExports = cplExports.Where(a => a.Enabled).ToArray();
            _fplExports = fplExports.Where(a => a.Enabled).ToArray();
            _dashboardExports = dashboardExports.Where(a => a.Enabled).ToArray();
        }

		public void Show(Control parent, IExportViewer viewer, ReportType reportType)
		{
			_viewer = viewer;

			// Section exports follow the document's compatibility mode. This is skipped when no
			// document is loaded.
			foreach (SectionExport export in _sectionExports.Where(a => a is SectionExport))
			{
				if (_viewer.Document != null)
					export.SetMode(_viewer.Document.CompatibilityMode);
			}

			// While the viewer cannot export, OK is disabled and a wait cursor shows until the
			// timer sees CanExport become true.
			if (!viewer.CanExport)
			{
				Cursor = Cursors.WaitCursor;
				btnOK.Enabled = false;
				StartTimer();
			}

			var availableOptions = _sectionExports;
			switch (reportType)
			{
				case ReportType.PageCpl:
					availableOptions = _cplExports;
					break;
				case ReportType.PageFpl:
					availableOptions = _fplExports;
					break;
				case ReportType.Dashboard:
					availableOptions = _dashboardExports;
					break;

			}
			btnOK.Enabled = availableOptions.Length > 0 && viewer.CanExport;
			pgOptions.ReportType = reportType;
			// The previous selection index is clamped into the new list. For example, index 5 with
			// 3 items becomes 2, and -1 becomes 0. The selection is posted with BeginInvoke, which
			// needs a window handle, so the handle is created first if missing.
			int sel_index = cboExportFormat.SelectedIndex;
			cboExportFormat.Items.Clear();
			cboExportFormat.Items.AddRange(availableOptions);
			if (cboExportFormat.Items.Count > 0)
			{
				if (Handle == IntPtr.Zero)
					CreateHandle();
				BeginInvoke(new MethodInvoker(() =>
				cboExportFormat.SelectedIndex = Math.Max(0, Math.Min(sel_index, cboExportFormat.Items.Count - 1))));
			}

			ShowDialog(parent);

			// After a cancelled save prompt, the dialog calls Show again with the same arguments.
			if (_cancelPressedInSaveDialog)
			{
				_cancelPressedInSaveDialog = false;
				Show(parent, viewer, reportType);
			}
		}

		/// <summary>
		/// Polls every 100 ms. The tick handler stops the timer once CanExport is true and enables
		/// OK only if a format is selected. The timer is created once and restarted on later calls.
		/// </summary>
		private void StartTimer()
		{
			if (_timer == null)
			{
				_timer = new Timer { Interval = 100 };
				_timer.Tick += (a, b) =>
				{
					if (!_viewer.CanExport)
						return;

					_timer.Stop();
					Cursor = Cursors.Default;
					btnOK.Enabled = (cboExportFormat.SelectedItem != null);
				};
			}

			_timer.Stop();
			_timer.Start();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			var oldCursor = Cursor.Current;

			try
			{
				// set cursor style
				Cursor.Current = Cursors.WaitCursor;

				// Single-file formats get a file name from the save dialog. Other formats get a
				// folder, and the file inside it is the DefaultFileName resource plus the
				// extension.
				Export export = (Export)cboExportFormat.SelectedItem;
				if (export.IsOneFileExport)
				{
					string fileName = PromptSaveFile(export);
					if (!String.IsNullOrEmpty(fileName))
						export.DoExport(_viewer, fileName);
				}
				else
				{
					string path = PromptSaveFiles(export);
					if (!String.IsNullOrEmpty(path))
					{
						string extension = export.Extension;
						string fileName = Path.Combine(path, ExportResources.GetResource("DefaultFileName") + extension);
						export.DoExport(_viewer, fileName);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors from the prompts or from DoExport go to the viewer instead of being
				// rethrown, and the dialog is hidden in every case.
				_viewer.HandleError(ex);
			}
			finally
			{
				Cursor.Current = oldCursor;
				this.Hide();
			}
		}

		private string PromptSaveFile(Export exportInfo)
		{
			var oldCursor = Cursor.Current;

			string extension = exportInfo.Extension;
			dlgSaveFile.Filter = exportInfo.Filter;
			dlgSaveFile.FileName = ExportResources.GetResource("DefaultFileName") + extension;
			dlgSaveFile.FilterIndex = 0;
			dlgSaveFile.RestoreDirectory = true;
			dlgSaveFile.DefaultExt = extension;

			if (dlgSaveFile.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = oldCursor;
				_cancelPressedInSaveDialog = false;
				return dlgSaveFile.FileName;
			}

			// Returning null makes btnOK_Click skip the export.
			_cancelPressedInSaveDialog = true;

			return null;
		}

		private string PromptSaveFiles(Export exportInfo)
		{
			var oldCursor = Cursor.Current;
			if (dlgSaveFiles.ShowDialog() == DialogResult.OK)
			{
				Cursor.Current = oldCursor;
				_cancelPressedInSaveDialog = false;
				return dlgSaveFiles.SelectedPath;
			}

			_cancelPressedInSaveDialog = true;

			return null;
		}

		private void cboExportFormat_SelectedIndexChanged(object sender, EventArgs e)
		{
			Export selectedExport = (Export)cboExportFormat.SelectedItem;
			// FilteredProperties is assigned before SelectedObject, so the grid refresh for the
			// new object already hides the listed names.
			pgOptions.FilteredProperties = selectedExport.FilteredProperties;
			pgOptions.SelectedObject = selectedExport.ExportOptions;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Hide();
		}

		/// <summary>
		/// Disposes the polling timer as well as the designer components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        public enum ReportType
        {
            Section,
            PageCpl,
            PageFpl,
            Dashboard,
        }
    }
}
