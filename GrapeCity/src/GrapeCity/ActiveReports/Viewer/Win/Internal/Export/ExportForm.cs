/*
 * Modal dialog that lets the user pick an export format and its options, then writes the viewer's
 * report to a file or folder. The constructor builds one fixed format list per ReportType. Show
 * picks the matching list, fills the combo box and blocks in ShowDialog. Choosing a format hands
 * its option object and hidden property names to the grid, and OK asks for a path and calls
 * DoExport. Cancelling that path prompt sets a flag that makes Show open the dialog again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	public partial class ExportForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Selects which prebuilt format list Show offers, and which Fpl-only or Cpl-only options
		/// the grid hides.
		/// </summary>
		public enum ReportType
		{
			Section = 0,
			PageCpl,
			PageFpl,
			Dashboard,
		}

		/// <summary>
		/// Per-report-type formats, built once in the constructor with disabled entries dropped;
		/// typed object[] so they go straight into the combo box items.
		/// </summary>
		private readonly object[] _sectionExports;
		private readonly object[] _cplExports;
		private readonly object[] _fplExports;
		private readonly object[] _dashboardExports;
		private IExportViewer _viewer;
		private System.Windows.Forms.Timer _timer;
		/// <summary>
		/// Set by the save prompts on cancel; Show checks it after ShowDialog returns, to reopen
		/// the dialog.
		/// </summary>
		private bool _cancelPressedInSaveDialog;

		[Obsolete]
		public ExportForm(bool usePdfExportFilter) : this() { }

		public ExportForm()
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			lblExport.Font = DefaultFontFactory.GetApplicationDefaultFont(Font.Size + 1f, FontStyle.Bold);

			List<Export> sectionExports = new List<Export>();
			List<Export> cplExports = new List<Export>();
			List<Export> fplExports = new List<Export>();
			List<Export> dashboardExports = new List<Export>();
			foreach (ExportType export in Enum.GetValues(typeof(ExportType)))
			{
				// Rdf is skipped here and added at index 0 below through the dedicated Rdf export
				// classes.
				if (export == ExportType.Rdf)
				{
					continue;
				}

				// ExcelTD goes to every page list but not to the section list.
				if (export != ExportType.ExcelTD)
				{
					sectionExports.Add(new SectionExport(export));
				}

				if (export == ExportType.Xml || export == ExportType.Csv || export == ExportType.Json ||
					export == ExportType.ExcelTD || export == ExportType.Txt)
				{
					dashboardExports.Add(new PageExport(export, true));
				}

				cplExports.Add(new PageExport(export, false));
				fplExports.Add(new PageExport(export, true));
			}

			// These Html and Word entries use different constructor flags and come after the enum
			// pass, so a list can hold two entries of the same ExportType.
			sectionExports.Add(new SectionExport(ExportType.Html, true, false));
			cplExports.Add(new PageExport(ExportType.Html, false, true));
			fplExports.Add(new PageExport(ExportType.Html, true, true));

			cplExports.Add(new SectionExport(ExportType.Word, true, true));
			fplExports.Add(new SectionExport(ExportType.Word, true, true));

			// The sort by extension, case-insensitive in the current culture, sets the combo
			// order; the Rdf entries are inserted afterwards so they stay first.
			sectionExports.Sort((a, b) => string.Compare(a.Extension, b.Extension, StringComparison.CurrentCultureIgnoreCase));
			cplExports.Sort((a, b) => string.Compare(a.Extension, b.Extension, StringComparison.CurrentCultureIgnoreCase));
			fplExports.Sort((a, b) => string.Compare(a.Extension, b.Extension, StringComparison.CurrentCultureIgnoreCase));
			dashboardExports.Sort((a, b) => string.Compare(a.Extension, b.Extension, StringComparison.CurrentCultureIgnoreCase));

			sectionExports.Insert(0, new SectionToRdfExport());
			cplExports.Insert(0, new PageToRdfExport());
			fplExports.Insert(0, new PageToRdfExport());

			// Enabled is set by each subclass, so a disabled export never reaches the combo box,
			// and a list can end up empty.
			_sectionExports = sectionExports.Where(a => a.Enabled).ToArray();
			_cplExports = cplExports.Where(a => a.Enabled).ToArray();
			_fplExports = fplExports.Where(a => a.Enabled).ToArray();
			_dashboardExports = dashboardExports.Where(a => a.Enabled).ToArray();
		}

		public void Show(Control parent, IExportViewer viewer, ReportType reportType)
		{
			_viewer = viewer;
			// Only the section list receives the document's compatibility mode, and only when a
			// document is loaded.
			foreach (var item in _sectionExports.Where(a => a is SectionExport))
			{
				if (_viewer.Document != null)
				{
					((SectionExport)item).SetMode(_viewer.Document.CompatibilityMode);
				}
			}

			// If the viewer is not ready, OK starts disabled and the timer enables it later.
			if (!viewer.CanExport)
			{
				Cursor = Cursors.WaitCursor;
				btnOK.Enabled = false;
				StartTimer();
			}

			// Section is the default for any ReportType not matched below.
			object[] items = _sectionExports;
			switch (reportType)
			{
				case ReportType.PageCpl:
					items = _cplExports;
					break;
				case ReportType.PageFpl:
					items = _fplExports;
					break;
				case ReportType.Dashboard:
					items = _dashboardExports;
					break;
			}

			btnOK.Enabled = items.Length != 0 && viewer.CanExport;
			pgOptions.ReportType = reportType;
			// The old index is kept and clamped below: -1 becomes 0, and 5 with three items
			// becomes 2.
			int selecteIndex = cboExportFormat.SelectedIndex;
			cboExportFormat.Items.Clear();
			cboExportFormat.Items.AddRange(items);
			if (cboExportFormat.Items.Count > 0)
			{
				// Set selected index when handle created correctly.
				if (Handle == IntPtr.Zero)
					CreateHandle();
				// The handle is forced above so this can be posted; it runs once ShowDialog pumps
				// messages, and setting the index fires SelectedIndexChanged, which fills the
				// option grid.
				BeginInvoke((MethodInvoker)(() => cboExportFormat.SelectedIndex = Math.Max(0, Math.Min(selecteIndex, cboExportFormat.Items.Count - 1))));
			}
			ShowDialog(parent);
			// After a cancelled save prompt the dialog reopens by calling Show again with the same
			// arguments; the flag is cleared first, so this repeats only while the user keeps
			// cancelling.
			if (_cancelPressedInSaveDialog)
			{
				_cancelPressedInSaveDialog = false;
				Show(parent, viewer, reportType);
			}
		}

		/// <summary>
		/// Polls every 100 ms until the viewer can export, then restores the cursor and enables OK
		/// only if a format is selected. A single timer is reused, and Stop then Start restarts it.
		/// </summary>
		private void StartTimer()
		{
			if (_timer == null)
			{
				_timer = new System.Windows.Forms.Timer();
				_timer.Interval = 100;
				_timer.Tick += (a, b) =>
				{
					if (!_viewer.CanExport)
						return;
					_timer.Stop();

					Cursor = Cursors.Default;
					btnOK.Enabled = cboExportFormat.SelectedItem != null;
				};
			}

			_timer.Stop();
			_timer.Start();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			Cursor oldCursor = Cursor.Current;
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				Export export = (Export)cboExportFormat.SelectedItem;
				if (export.IsOneFileExport)
				{
					string fileName = PromptSaveFile(export);
					if (!string.IsNullOrEmpty(fileName))
					{
						export.DoExport(_viewer, fileName);
					}
				}
				else
				{
					// A multi-file export gets a folder, and the default file name plus the
					// extension inside it is passed as the base path.
					string directory = PromptSaveFiles(export);
					if (!string.IsNullOrEmpty(directory))
					{
						string extension = export.Extension;
						string path = Path.Combine(directory, ExportResources.GetResource("DefaultFileName") + extension);
						export.DoExport(_viewer, path);
					}
				}
			}
			catch (Exception ex)
			{
				_viewer.HandleError(ex);
			}
			finally
			{
				Cursor.Current = oldCursor;
				Hide();
			}
		}

		private string PromptSaveFile(Export exportFormat)
		{
			var oldCursor = Cursor.Current;
			var extension = exportFormat.Extension;
			dlgSaveFile.Filter = exportFormat.Filter;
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
			// Only the OK branch restores the cursor here; btnOK_Click's finally restores it in
			// either case.
			_cancelPressedInSaveDialog = true;
			return null;
		}

		private string PromptSaveFiles(Export exportFormat)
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
			var exportFormat = (Export)cboExportFormat.SelectedItem;
			// FilteredProperties is set before SelectedObject, so the rows built for the new
			// option object already exclude its hidden names.
			pgOptions.FilteredProperties = exportFormat.FilteredProperties;
			pgOptions.SelectedObject = exportFormat.ExportOptions;
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			Hide();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The polling timer is created only when needed, so it can be null here.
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

		#region Windows Form Designer code
		private System.Windows.Forms.Panel pBanner;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Label lblExport;
		private System.Windows.Forms.ComboBox cboExportFormat;
		private System.Windows.Forms.Label lblExportFormat;
		private System.Windows.Forms.Label lblExportOptions;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.SaveFileDialog dlgSaveFile;
		private FilteredPropertyGrid pgOptions;
		private System.Windows.Forms.FolderBrowserDialog dlgSaveFiles;
		private System.ComponentModel.Container components = null;

		#region InitializeComponent
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportForm));
			this.pBanner = new System.Windows.Forms.Panel();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblExport = new System.Windows.Forms.Label();
			this.cboExportFormat = new System.Windows.Forms.ComboBox();
			this.lblExportFormat = new System.Windows.Forms.Label();
			this.lblExportOptions = new System.Windows.Forms.Label();
			this.dlgSaveFile = new System.Windows.Forms.SaveFileDialog();
			this.dlgSaveFiles = new System.Windows.Forms.FolderBrowserDialog();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.pgOptions = new Viewer.Win.Internal.Export.FilteredPropertyGrid();
			this.pBanner.SuspendLayout();
			this.SuspendLayout();
			// 
			// pBanner
			// 
			resources.ApplyResources(this.pBanner, "pBanner");
			this.pBanner.BackColor = System.Drawing.Color.White;
			this.pBanner.Controls.Add(this.lblDescription);
			this.pBanner.Controls.Add(this.lblExport);
			this.pBanner.Name = "pBanner";
			// 
			// lblDescription
			// 
			resources.ApplyResources(this.lblDescription, "lblDescription");
			this.lblDescription.Name = "lblDescription";
			// 
			// lblExport
			// 
			resources.ApplyResources(this.lblExport, "lblExport");
			this.lblExport.Name = "lblExport";
			// 
			// cboExportFormat
			// 
			resources.ApplyResources(this.cboExportFormat, "cboExportFormat");
			this.cboExportFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboExportFormat.Name = "cboExportFormat";
			this.cboExportFormat.SelectedIndexChanged += new System.EventHandler(this.cboExportFormat_SelectedIndexChanged);
			// 
			// lblExportFormat
			// 
			resources.ApplyResources(this.lblExportFormat, "lblExportFormat");
			this.lblExportFormat.Name = "lblExportFormat";
			// 
			// lblExportOptions
			// 
			resources.ApplyResources(this.lblExportOptions, "lblExportOptions");
			this.lblExportOptions.Name = "lblExportOptions";
			// 
			// dlgSaveFile
			// 
			this.dlgSaveFile.FileName = "ActiveReports";
			// 
			// dlgSaveFiles
			// 
			this.dlgSaveFiles.RootFolder = System.Environment.SpecialFolder.MyComputer;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// pgOptions
			// 
			resources.ApplyResources(this.pgOptions, "pgOptions");
			this.pgOptions.FilteredProperties = null;
			this.pgOptions.LineColor = System.Drawing.SystemColors.ScrollBar;
			this.pgOptions.Name = "pgOptions";
			// 
			// ExportForm
			// 
			this.AcceptButton = this.btnOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.pgOptions);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblExportOptions);
			this.Controls.Add(this.lblExportFormat);
			this.Controls.Add(this.cboExportFormat);
			this.Controls.Add(this.pBanner);
			this.Name = "ExportForm";
			this.pBanner.ResumeLayout(false);
			this.pBanner.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		#endregion
	}
}
