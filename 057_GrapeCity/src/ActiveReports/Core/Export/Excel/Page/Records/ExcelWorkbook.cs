/*
 * Builds the output workbook from a template workbook embedded in the assembly, and exposes
 * saving, security settings and the toggle map shared by its sheets. CreateWorkbook reads the
 * template into a new model, removes its sheets, and applies the format's limits and the palette
 * choice. Sheets are then created through AddWorksheet, which adds each one to Impl.
 */
using System;
using GrapeCity.ActiveReports.Extensibility;
using DDR = GrapeCity.ActiveReports.Export.Excel.DDR;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class ExcelWorkbook : ExcelWorkbookBase, IWorkbookOutput
	{
		private readonly GrapeCity.ActiveReports.Export.Excel.Page.FileFormat format;
		private readonly Workbook2 workbook;
		private readonly System.Collections.Generic.List<ExcelWorksheet> worksheets;
		private readonly ToggleMapping toggleMap;
		private bool enableToggles;

		public ExcelWorkbook(GrapeCity.ActiveReports.Export.Excel.Page.FileFormat fileFormat, bool useDefaultPalette, string sheetName, bool rightToLeft = false)
		{
			format = fileFormat;
			workbook = CreateWorkbook(useDefaultPalette, sheetName, rightToLeft);
			worksheets = new System.Collections.Generic.List<ExcelWorksheet>();
			toggleMap = new ToggleMapping();
		}

		private Workbook2 CreateWorkbook(bool isDefaultPaletteUsed, string sheetName, bool rightToLeft)
		{
			// The template comes from the manifest resource "Empty.xls", read as a compound
			// document; the finally block closes it even if reading throws.
			GrapeCity.CompoundDocument.IStorage doc = GrapeCity.CompoundDocument.Storage.OpenStorage(GetType().Assembly.GetManifestResourceStream("Empty.xls"));
			try
			{
				using (var st = doc.OpenStream("Workbook"))
				{
					var helper = new WorkbookReader(new WorkbookLoaderBase());
					var bookr = new WorkbookContext(null) { Workbook = new Workbook3() };
					bookr.Workbook.NumberFormatTable.RuntimeOptimization = false;
					bookr.Workbook.XfTable.RuntimeOptimization = false;
					bookr.Workbook.FontTable.RuntimeOptimization = false;
					// Right-to-left and the three table options are set before Read, so they are
					// already in place while the template's records load.
					bookr.Workbook.RightToleft = rightToLeft;
					helper.Read(RecordManager.GetManager(GrapeCity.SharpCells.FileFormat.WorkbookNormal, st), bookr);
					// After reading, the sheet-name prefix is set, every template worksheet is
					// removed so only sheets added later exist, and the model is marked read-only.
					bookr.Workbook.DefaultSheetPrefix = sheetName;
					bookr.Workbook.RemoveAllWorksheets();
					bookr.Workbook.ReadOnly = true;
					var helper2 = new Workbook2(bookr.Workbook);
					// The Xls format gets Xls limits; any other format value gets Xlsx limits.
					helper2.ApplyLimits(format == GrapeCity.ActiveReports.Export.Excel.Page.FileFormat.Xls ? SharpCells.Limits.XlsLimits : SharpCells.Limits.XlsxLimits);
					// A custom palette is used exactly when the default palette was not requested.
					helper2.Colors.UseCustomPalette = !isDefaultPaletteUsed;

					return helper2;
				}
			}
			finally
			{
				doc.Close();
			}
		}

		/// <summary>
		/// The ExcelWorksheet constructor adds the sheet to Impl; this class does not keep the
		/// returned wrapper.
		/// </summary>
		public ExcelWorksheet AddWorksheet(string name = null, int order = 0)
			=> new ExcelWorksheet(this, name, order);

		internal Workbook3 Impl => workbook.impl;

		public void SaveToStream(System.IO.Stream stream, Uri uri)
		{
			workbook.SaveToStream(stream, uri);
		}

		public void SetSecuritySettings(string password, string writePassword, string protectedBy, bool readOnlyRecommended)
		{
			workbook.Password = password;
			workbook.WritePassword = writePassword;
			// The write password is both stored and applied through SetWriteProtectPassword. A
			// null protectedBy is stored as an empty string.
			workbook.SetWriteProtectPassword(writePassword);
			workbook.ReadOnlyRecommended = readOnlyRecommended;
			workbook.ProtectedBy = protectedBy ?? string.Empty;
		}

		public string Password => workbook.Password;

		public bool ReadOnlyRecommended => workbook.ReadOnlyRecommended;

		public string WritePassword => workbook.WritePassword;

		public string ProtectedBy => workbook.ProtectedBy;

		public bool UseCustomPalette => workbook.Colors.UseCustomPalette;

		/// <summary>
		/// This single instance is shared by every sheet through ExcelWorksheet.ToggleMap.
		/// </summary>
		public ToggleMapping ToggleMap => toggleMap;

		public bool EnableToggles
		{
			get => enableToggles;
			set => enableToggles = value;
		}
	}
}
