/*
 * Converts reports from several source formats into page (.rdlx) or section (.rpx) report files in
 * an output folder. A caller fills Reports with UpdateReportsList, which scans InputPath according
 * to InputFormat. It may then set each entry's OutputFormat through UpdateReportsOutFormats, and
 * finally calls Import. Import sends each entry marked Import to a per-format branch in
 * ImportReport, or for Excel converts the whole workbook in ImportReportExcel. The Access, Crystal
 * and Rpx converters are created on first use and cached in fields, and output paths pass through
 * NextAvailableFilename, which asks the user before reusing an existing file. Failures are logged
 * with Trace and clear ImportSuccessful instead of stopping the batch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using CrystalDecisions.CrystalReports.Engine;
using GrapeCity.ActiveReports.Imports.Access;
using GrapeCity.ActiveReports.Imports.Crystal;
using GrapeCity.ActiveReports.Imports.Excel;
using GrapeCity.ActiveReports.Imports.Rpx;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Import;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Imports.Win
{
    [Obfuscation(Feature = "renaming", Exclude = true)]
    class Importer : IDisposable
    {
        /// <summary>
        /// Passed as AllowCpl to every Access and Crystal converter this class creates.
        /// </summary>
        private static readonly bool AllowCplReport = true;

        /// <summary>
        /// Static cache filled on first use by InvalidCharsRegex and shared by all instances.
        /// </summary>
        private static Regex _invalidCharsRegex;

        /// <summary>
        /// Cached by GetAccessConverter for one database file; replaced and disposed when a
        /// different file is requested, and disposed in Dispose.
        /// </summary>
        private AccessConverter _accessConverter;
        private CrystalConverter _crystalConverter;
        private RpxConverter _rpxConverter;

        /// <summary>
        /// InputFormat decides both how UpdateReportsList reads InputPath and which branch
        /// ImportReport takes. InputPath is a file for Access and Excel and a folder for Crystal,
        /// Rpx and SSRS.
        /// </summary>
        public InputFormats InputFormat;
        public string InputPath;
        public string OutputPath;

        public bool MergeSheets { get; set; }

        public bool FormulaAsText { get; set; }

        public bool BandedListMode { get; set; }

        /// <summary>
        /// Replaced as a whole by UpdateReportsList; only entries with Import set are converted.
        /// </summary>
        public IEnumerable<Report> Reports { get; private set; }

        /// <summary>
        /// NextAvailableFilename inserts this before the extension so GetNextFilename can fill the
        /// counter, e.g. "a.rdlx" becomes "a ({0}).rdlx".
        /// </summary>
        private static string numberPattern = " ({0})";

        /// <summary>
        /// Rebuilds Reports from savedReports when given, copying it into a new list, or otherwise
        /// by scanning InputPath. Every scanned entry starts with Import set. A malformed path or a
        /// missing file or folder leaves an empty list instead of throwing.
        /// </summary>
        public void UpdateReportsList(IEnumerable<Report> savedReports)
        {
            // If the report list is passed to the method, use it.
            if (savedReports != null)
            {
                Reports = new List<Report>(savedReports);
                return;
            }

            // Reports is assigned before scanning so every early return leaves an empty list
            // rather than null or the previous entries.
            var reports = new List<Report>();
            Reports = reports;
            if(string.IsNullOrEmpty(InputPath))
                return;

            string extension;
            try
            {
                extension = Path.GetExtension(InputPath);
            }
            catch(ArgumentException)
            {
                extension = null;
            }
            // Access input needs a .mdb or .accdb extension, compared case-insensitively; any
            // other extension matches none of the branches and leaves the list empty.
            if (InputFormat == InputFormats.Access && extension != null && (extension.ToLowerInvariant() == ".mdb" || extension.ToLowerInvariant() == ".accdb"))
            {
                FileInfo dataBase;
                try
                {
                    dataBase = new FileInfo(InputPath);
                }
                catch(ArgumentException)
                {
                    dataBase = null;
                }
                if(dataBase == null || !dataBase.Exists)
                    return;

                // Names come from the converter's AllReports; this call also creates and caches
                // the converter that Import reuses for the same file.
                reports.AddRange(GetAccessConverter(dataBase).AllReports.Select(reportName => new Report {Import = true, Name = reportName}));
            }
            else if(InputFormat == InputFormats.Crystal)
            {
                DirectoryInfo dir;
                try
                {
                    dir = new DirectoryInfo(InputPath);
                }
                catch (ArgumentException)
                {
                    dir = null;
                }
                if (dir == null || !dir.Exists)
                    return;
                
                // Only .rpt files directly in the folder are listed; subfolders are not searched.
                reports.AddRange(dir.GetFiles("*.rpt").Select(fileInfo => new Report {Import = true, Name = fileInfo.Name}));
            }
            else if(InputFormat == InputFormats.Excel)
            {
                FileInfo excelFile;
                try
                {
                    excelFile = new FileInfo(InputPath);
                } 
                catch (ArgumentException)
                {
                    excelFile = null;
                }
                catch (NotSupportedException)
                {
                    excelFile = null;
                }
                if (excelFile == null || !excelFile.Exists)
                    return;

                // Each sheet becomes an entry already set to Page output.
                reports.AddRange(ExcelConverter.GetSheets(excelFile).Select(sheetName => new Report {Import = true, Name = sheetName, OutputFormat = OutputFormats.Page}));
            }
            else if(InputFormat == InputFormats.Rpx)
            {
                DirectoryInfo dir;
                try
                {
                    dir = new DirectoryInfo(InputPath);
                }
                catch (ArgumentException)
                {
                    dir = null;
                }
                if (dir == null || !dir.Exists)
                    return;

                reports.AddRange(dir.GetFiles("*.rpx").Select(fileInfo => new Report { Import = true, Name = fileInfo.Name }));
            }
            else if (InputFormat == InputFormats.SSRS)
            {
                DirectoryInfo dir;
                try
                {
                    dir = new DirectoryInfo(InputPath);
                }
                catch (ArgumentException)
                {
                    dir = null;
                }
                if (dir == null || !dir.Exists)
                    return;

                // On Windows a three-letter extension pattern such as "*.rdl" also matches longer
                // extensions like ".rdlx", so the Where filter drops those files.
                reports.AddRange(dir.GetFiles("*.rdl").Where(x => !x.Extension.Contains("rdlx")).Select(fileInfo => new Report { Import = true, Name = fileInfo.Name }));
            }
        }

        /// <summary>
        /// Sets OutputFormat to Page on each report marked Import and reports progress per report.
        /// It stops early when ContinueAnalysis is cleared, which leaves the remaining entries
        /// unchanged.
        /// </summary>
        public void UpdateReportsOutFormats(Action<string, int, int> progressCallBack)
        {
            // Reports must already be set by UpdateReportsList; an empty list makes this a no-op.
            if(!Reports.Any())
                return;

            var reportsToConvert = Reports.Where(r => r.Import).ToArray();
            int index = 1;
            // index is captured by the lambda and increases on each call, so three reports report
            // (name,1,3), (name,2,3), (name,3,3).
            Action<string> callback = (name) =>
            {
                if (progressCallBack != null)
                    progressCallBack(name, index++, reportsToConvert.Length);
            };
            switch(InputFormat)
            {
                case InputFormats.Crystal:
                    {
                        foreach(var report in reportsToConvert)
                        {
                            if (!ContinueAnalysis)
                                return;
                            callback(report.Name);
                            
                            string spreadReportFile = Path.Combine(InputPath, report.Name);
                            report.OutputFormat = OutputFormats.Page;
                        }
                        break;
                    }
                default:
                    {
                        var accessConverter = GetAccessConverter(new FileInfo(InputPath));
                        var reportNames = reportsToConvert.Select(r => r.Name).ToArray();
                        foreach(var report in reportsToConvert)
                        {
                            if (!ContinueAnalysis)
                                return;
                            callback(report.Name);
                            report.OutputFormat = OutputFormats.Page;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Excel ignores Reports and converts the workbook at InputPath, limited to pages. Every
        /// other format converts each entry marked Import in turn. An exception from one report is
        /// logged, clears ImportSuccessful and moves on to the next.
        /// </summary>
        public void Import(Action<string, int, int> overallProgress, Action<int, int> reportProgress, string[] pages)
        {
            if(InputFormat == InputFormats.Excel)
            {
                // Name holds the full input path so ImportReportExcel can derive a default
                // OutputPath from its directory.
                var report = new Report { Import = true, Name = InputPath, OutputFormat = OutputFormats.Page};
                ImportReportExcel(report, overallProgress, reportProgress, pages);
                return;
            }
            var reportsToConvert = Reports.Where(r => r.Import).ToArray();
            // Names of all selected reports with the Page flag; the same list is passed to every
            // ImportReport call, where the Access branch gives it to ConvertToPage.
            var pageReports = new List<string>();
            foreach(var r in reportsToConvert)
            {
                if((r.OutputFormat & OutputFormats.Page) != 0)
                {
                    pageReports.Add(r.Name);
                }
            }

            // Unlike UpdateReportsOutFormats, this count starts at 0, so the first of three
            // reports is announced as (name,0,3).
            int index = 0;
            foreach(var report in reportsToConvert)
            {
                if (overallProgress != null)
                    overallProgress(report.Name, index++, reportsToConvert.Length);
                try
                {
                    ImportReport(report, reportProgress, pageReports.ToArray());
                }
                catch(Exception e)
                {
                    // This path only ever sets the flag to false, so after a batch it stays false
                    // if any report failed since it was last set to true.
                    ImportSuccessful = false;
                    Trace.TraceError(e.Message);
                    continue;
                }
            }
            
        }

        /// <summary>
        /// Converts the workbook into one or more page reports and writes each to OutputPath as
        /// .rdlx. Any exception aborts the remaining sheets, is logged, and clears
        /// ImportSuccessful.
        /// </summary>
        private void ImportReportExcel(Report report, Action<string, int, int> overallProgress, System.Action<int, int> reportProgress, string[] pages)
        {
            try
            {
                // Progress is reported out of 100, and ImportContinue is handed back to the
                // converter on every call.
                Func<int, bool> progress = i =>
                {
                    if (reportProgress != null)
                        reportProgress(i, 100);
                    return ImportContinue;
                };
                ImportSuccessful = true;
                FileInfo excelFile = new FileInfo(InputPath);
                // IsRdl chooses ConvertToRdl or ConvertToPage; the result maps an output name to
                // its report.
                Dictionary<string, GrapeCity.ActiveReports.PageReportModel.Report> newReports = IsRdl ? ExcelConverter.ConvertToRdl(excelFile, pages, MergeSheets, FormulaAsText, overallProgress, progress) : ExcelConverter.ConvertToPage(excelFile, pages, MergeSheets, FormulaAsText, overallProgress, progress);
                // With no OutputPath set, files go to the workbook's own folder, because
                // report.Name holds InputPath here.
                if (OutputPath == null) OutputPath = System.IO.Path.GetDirectoryName(report.Name);
                List<string> fileNames = new List<string>();
                foreach (var newReport in newReports) 
                {
                    // Each invalid file-name character becomes one underscore, e.g. "Q1/Q2" gives
                    // "Q1_Q2".
                    string fileName = string.Join("_",
                        newReport.Key.Split(Path.GetInvalidFileNameChars()));
                    int nameIndex = 0;
                    // Keys can collide once sanitized. Three keys that all become "A" give "A",
                    // then "A_000" (no suffix taken yet), then "A_001" after "A_000" is found in
                    // fileNames.
                    if (fileNames.Any(x => x == fileName))
                    {
                        while (fileNames.Any(x => x == fileName + "_" + nameIndex.ToString("D3")))
                        {
                            nameIndex++;
                        }
                        fileName = fileName + "_" + nameIndex.ToString("D3");
                    }
                    fileNames.Add(fileName);
                    // GetFileNameWithoutExtension drops anything after the last dot, so "Sheet.v2"
                    // is saved as "Sheet.rdlx". Names that collide on disk are left to
                    // NextAvailableFilename.
                    string reportName = Path.GetFileNameWithoutExtension(fileName) + ".rdlx";
                    string combine = Path.Combine(OutputPath, reportName);
                    string nextAvailableFilename = NextAvailableFilename(combine);
                    var filter = new PersistenceFilter(ReportComponentFactory.Instance, newReport.Value, new DefaultResourceLocator());
                    filter.SerializeRoot(newReport.Value, new FileInfo(nextAvailableFilename));
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess,
                        excelFile.Name, IsRdl ? LogFormats.Rdl : LogFormats.Page, nextAvailableFilename));
                }
            }
            catch (Exception e)
            {
                ImportSuccessful = false;
                Trace.TraceError(e.Message);
            }
        }

        /// <summary>
        /// additionalProgress widens the progress range to 200 for Both and BothRdlPage so the
        /// second output continues after the first. For example, a section conversion at 50 reports
        /// (150, 200).
        /// </summary>
        private void ImportReport(Report report, Action<int, int> reportProgress, string[] pageReports)
        {
            int additionalProgress = report.OutputFormat == OutputFormats.Both ||
                                     report.OutputFormat == OutputFormats.BothRdlPage
                ? 100
                : 0;
            Func<int, bool> progress = i =>
            {
                if (reportProgress != null)
                    reportProgress(i, 100 + additionalProgress);
                return ImportContinue;
            };
            // Resets the report's progress to zero before any conversion starts.
            progress(0);
            // For Access, report.Name is a report inside the database rather than a file, so
            // fileInfo only supplies the name used in log messages.
            FileInfo fileInfo = new FileInfo(Path.Combine(InputPath, report.Name));
            switch (InputFormat)
            {
                // Only CrystalImportException is handled here; any other exception reaches
                // Import's catch.
                case InputFormats.Crystal:
                    try
                    {
                        CrystalProcessing(report, progress, fileInfo, additionalProgress);
                    }
                    catch (CrystalImportException e)
                    {
                        ImportSuccessful = false;
                        Trace.TraceError(e.Message);
                    }
                    break;
                case InputFormats.Access:
                    try
                    {
                        var accessConverter = GetAccessConverter(new FileInfo(InputPath));
                        // Both invalid file-name and invalid path characters become "_", and the
                        // result names both output files.
                        string name = InvalidCharsRegex.Replace(report.Name, "_");
                        if ((report.OutputFormat & OutputFormats.Page) != 0)
                        {
                            // The handler is attached only around this conversion so the cached
                            // converter does not keep reporting into this report's progress after
                            // it.
                            accessConverter.Progress += progress;
                            PageReport result = accessConverter.ConvertToPage(report.Name, pageReports);
                            string outputFile = NextAvailableFilename(Path.Combine(OutputPath, name + ".rdlx"));
                            result.Save(new FileInfo(outputFile));
                            accessConverter.Progress -= progress;
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess, fileInfo.Name, LogFormats.RDLX, outputFile));
                        }
                        if ((report.OutputFormat & OutputFormats.Section) != 0)
                        {
                            // Section progress is shifted by additionalProgress so it follows the
                            // page output in the same range.
                            Func<int, bool> progressWithAdditional = i => progress(i + additionalProgress);
                            accessConverter.Progress += progressWithAdditional;
                            SectionReport result = accessConverter.ConvertToSection(report.Name);
                            string outputFile = NextAvailableFilename(Path.Combine(OutputPath, name + ".rpx"));
                            // Entitize writes newlines that the reader would otherwise normalize
                            // as character entities, so they keep their exact form when the layout
                            // is read back.
                            using (XmlWriter writer = XmlWriter.Create(outputFile, new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize }))
                            {
                                result.SaveLayout(writer);
                            }
                            accessConverter.Progress -= progressWithAdditional;
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess, fileInfo.Name, LogFormats.RPX, outputFile));
                        }
                    }
                    catch (AccessImportException e)
                    {
                        ImportSuccessful = false;
                        Trace.TraceError(e.Message);
                    }
                    break;
                case InputFormats.Rpx:
                    try
                    {
                        var rpxConverter = GetRpxConverter();
                        // Rpx tests for exact values rather than flags, so only Rdl, Page and
                        // BothRdlPage produce files. With BothRdlPage, "Invoice.rpx" gives
                        // "Invoice_rdl.rdlx" and "Invoice_page.rdlx".
                        if (report.OutputFormat == OutputFormats.Rdl || report.OutputFormat == OutputFormats.BothRdlPage)
                        {
                            PageReport pageRdl = rpxConverter.ConvertToRdl(fileInfo, report.UseDvChart);
                            string reportNameRdl = Path.GetFileNameWithoutExtension(report.Name) + (report.OutputFormat == OutputFormats.BothRdlPage ? "_rdl" : string.Empty) + ".rdlx";
                            string saveFilePathRdl = NextAvailableFilename(Path.Combine(OutputPath, reportNameRdl));
                            pageRdl.Save(new FileInfo(saveFilePathRdl));
                            progress(100);
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess, fileInfo.Name, LogFormats.RDLX, saveFilePathRdl));
                        }
                        if (report.OutputFormat == OutputFormats.Page || report.OutputFormat == OutputFormats.BothRdlPage)
                        {
                            PageReport pagePageRdl = rpxConverter.ConvertToPage(fileInfo, report.UseBandedListMode, report.UseDvChart);
                            string reportNamePage = Path.GetFileNameWithoutExtension(report.Name) + (report.OutputFormat == OutputFormats.BothRdlPage ? "_page" : string.Empty) + ".rdlx";
                            string saveFilePathPage = NextAvailableFilename(Path.Combine(OutputPath, reportNamePage));
                            pagePageRdl.Save(new FileInfo(saveFilePathPage));
                            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess, fileInfo.Name, LogFormats.Page, saveFilePathPage));
                        }
                        // Marks the end of the whole range, e.g. 200 of 200 for BothRdlPage.
                        progress(100 + additionalProgress);
                    }
                    catch (RpxImportException e)
                    {
                        ImportSuccessful = false;
                        Trace.TraceError(e.Message);
                        Trace.TraceError(string.Format(Resources.ReportConversionFail, fileInfo.Name));
                    }
                    catch (Exception e)
                    {
                        ImportSuccessful = false;
                        Trace.TraceError(e.ToString());
                        Trace.TraceError(string.Format(Resources.ReportConversionFail, fileInfo.Name));
                        break;
                    }
                    break;
                case InputFormats.SSRS:
                    try
                    {
                        // Options are built per report from its TextBoxConversionType and
                        // UseTablixSmartConversion, and RdlVersion.Rdl2011 is set as the import
                        // version.
                        var importOptions = new ImportOptions
                        {
                            TextBoxOptions =
                            {
                                ConversionType = report.TextBoxConversionType
                            }
                        };
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.StartReportConversion, fileInfo.Name, LogFormats.RDLX));
                        if (report.UseTablixSmartConversion)
                        {
                            importOptions.TablixOptions.ConversionType = TablixConversionType.SmartConvert;
                        }
                        importOptions.Version = RdlVersion.Rdl2011;
                        var report2016 = new ReportImporter().ImportRdl(fileInfo, importOptions);
                        string reportNameRdl = Path.GetFileNameWithoutExtension(report.Name) + ".rdlx";
                        string saveFilePathRdl = NextAvailableFilename(Path.Combine(OutputPath, reportNameRdl));
                        // Saved through PersistenceFilter, the same way ImportReportExcel writes
                        // its results.
                        new PersistenceFilter(ReportComponentFactory.Instance, report2016, new DefaultResourceLocator()).SerializeRoot(report2016,
                            new FileInfo(saveFilePathRdl));
                        progress(100);
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess, fileInfo.Name, LogFormats.RDLX, saveFilePathRdl));
                    }
                    catch (Exception e)
                    {
                        ImportSuccessful = false;
                        Trace.TraceError(string.Format(Resources.ReportConversionFail, fileInfo.Name) + ", " + e.Message);
                    }
                    break;
            }
        }

        /// <summary>
        /// NoInlining keeps this body, and the Crystal types it uses, compiled separately from
        /// ImportReport, so the JIT resolves them only when this method is first called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CrystalProcessing(Report report, Func<int, bool> progress, FileInfo fileInfo, int additionalProgress)
        {
            CrystalConverter converter = CrystalConverter;
            converter.LogCrystalVertion();
            // Writes the main report, then each embedded subreport, for the Page flag and then the
            // Section flag. Subreport files are written straight to OutputPath without
            // NextAvailableFilename's overwrite prompt.
            if ((report.OutputFormat & OutputFormats.Page) != 0)
            {
                converter.Progress += progress;
                PageReport result = converter.ConvertToPage(fileInfo);
                string outputFileName = Path.GetFileNameWithoutExtension(report.Name) + ".rdlx";
                string outputFile = NextAvailableFilename(Path.Combine(OutputPath, outputFileName));
                result.Save(new FileInfo(outputFile));
                foreach (var subreport in converter.GetSubreports(fileInfo))
                {
                    PageReport subResult = converter.ConvertEmbeddedSubreportToPage(subreport);
                    string subOutputFileName = Path.GetFileNameWithoutExtension(subreport.SubreportName) + ".rdlx";
                    string subOutputFile = Path.Combine(OutputPath, subOutputFileName);
                    subResult.Save(new FileInfo(subOutputFile));
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess, subreport.SubreportName, LogFormats.Page, subOutputFile));
                }
                converter.Progress -= progress;
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess, fileInfo.Name, LogFormats.Page, outputFile));
            }
            if ((report.OutputFormat & OutputFormats.Section) != 0)
            {
                Func<int, bool> progressWithAdditional = i => progress(i + additionalProgress);
                converter.Progress += progressWithAdditional;
                SectionReport result = converter.ConvertToSection(fileInfo);
                string outputFileName = Path.GetFileNameWithoutExtension(report.Name) + ".rpx";
                string outputFile = NextAvailableFilename(Path.Combine(OutputPath, outputFileName));
                using (XmlWriter writer = XmlWriter.Create(outputFile, new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize }))
                {
                    result.SaveLayout(writer);
                }
                // Subreports are fetched again for the section output; each branch enumerates them
                // on its own.
                foreach (var subreport in converter.GetSubreports(fileInfo))
                {
                    SectionReport subResult = converter.ConvertEmbeddedSubreportToSection(subreport);
                    string subOutputFileName = Path.GetFileNameWithoutExtension(subreport.SubreportName) + ".rpx";
                    string subOutputFile = Path.Combine(OutputPath, subOutputFileName);
                    using (XmlWriter writer = XmlWriter.Create(subOutputFile, new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize }))
                    {
                        subResult.SaveLayout(writer);
                    }
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess, subreport.Name, LogFormats.RPX, subOutputFile));
                }
                converter.Progress -= progressWithAdditional;
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, Resources.ReportConversionSuccess, fileInfo.Name, LogFormats.RPX, outputFile));
            }
        }
        #region AccessFields
        /// <summary>
        /// Returns the cached converter when it was opened for the same full path. Otherwise it
        /// disposes the old converter, logging only AccessImportException, and opens a new one.
        /// </summary>
        private AccessConverter GetAccessConverter(FileInfo dataBase)
        {
            if (_accessConverter != null)
            {
                if (_accessConverter.DataBaseFile.FullName != dataBase.FullName)
                {
                    try
                    {
                        _accessConverter.Dispose();
                    }
                    catch (AccessImportException e)
                    {
                        Trace.TraceError(e.Message);
                    }
                    _accessConverter = new AccessConverter(dataBase) { AllowCpl = AllowCplReport };
                }
            }
            else
                _accessConverter = new AccessConverter(dataBase) { AllowCpl = AllowCplReport };
            return _accessConverter;
        }
        #endregion

        #region RpxFields
        private RpxConverter GetRpxConverter()
        {
            // Created on first request and reused for every later Rpx report.
            return _rpxConverter ?? (_rpxConverter = new RpxConverter());
        }
        #endregion

        #region CrystalFields
        private CrystalConverter CrystalConverter
        {
            get
            {
                // Created on first access with three empty strings and reused for every later
                // Crystal report.
                return _crystalConverter ?? (_crystalConverter = new CrystalConverter(string.Empty, string.Empty, string.Empty) { AllowCpl = AllowCplReport });
            }
        }
        #endregion

        #region ui true      
        /// <summary>
        /// ContinueAnalysis is checked before each report in UpdateReportsOutFormats, and
        /// ImportContinue is returned from every progress callback given to the converters.
        /// </summary>
        public bool ContinueAnalysis = true;
        public bool ImportContinue = true;
        public bool ImportSuccessful = true;
        public bool HasSelectedReports
        {
            get
            {
                // True only with an input path set and at least one entry marked Import.
                return !string.IsNullOrEmpty(InputPath) && Reports != null && Reports.Any(r => r.Import);
            }
        }

        public bool OutputPathIsValid
        {
            get
            {
                // Any exception from DirectoryInfo counts as invalid instead of reaching the
                // caller.
                if (string.IsNullOrEmpty(OutputPath))
                    return false;
                try
                {
                    return new DirectoryInfo(OutputPath).Exists;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
        #endregion
        /// <summary>
        /// Returns path unchanged if no file is there. Otherwise it asks the user: Yes keeps path
        /// so the file is overwritten, and No builds a numbered name. For example, "out\a.rdlx"
        /// becomes the pattern "out\a ({0}).rdlx", which GetNextFilename fills.
        /// </summary>
        public static string NextAvailableFilename(string path)
        {
            // Short-cut if already available
            if (!File.Exists(path)) 
                return path;

            if (MessageBox.Show(Resources.FileExist, Resources.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning)
                    == DialogResult.No)
            {
                // If path has extension then insert the number pattern just before the extension and return next filename
                if (Path.HasExtension(path))
                    return GetNextFilename(path.Insert(path.LastIndexOf(Path.GetExtension(path)), numberPattern));

                // Otherwise just append the pattern to the path and return next filename
                return GetNextFilename(path + numberPattern);
            }
            else return path;
        }

        /// <summary>
        /// Finds a free index by doubling and then binary search, assuming numbered files run
        /// without gaps from 1. With (1) to (5) present: max grows 2, 4, 8; the pivots 6 (free) and
        /// 5 (taken) leave max at 6. With (1), (2) and (4) present, it returns 5 and never fills
        /// the gap at 3.
        /// </summary>
        private static string GetNextFilename(string pattern)
        {
            string tmp = string.Format(pattern, 1);
            // string.Format returns the text unchanged when it has no placeholder, so equality
            // shows the pattern is unusable.
            if (tmp == pattern)
                throw new ArgumentException("The pattern must include an index place-holder", "pattern");

            if (!File.Exists(tmp))
                return tmp; // short-circuit if no matches

            int min = 1, max = 2; // min is inclusive, max is exclusive/untested

            while (File.Exists(string.Format(pattern, max)))
            {
                min = max;
                max *= 2;
            }

            while (max != min + 1)
            {
                int pivot = (max + min) / 2;
                if (File.Exists(string.Format(pattern, pivot)))
                    min = pivot;
                else
                    max = pivot;
            }

            return string.Format(pattern, max);
        }

        #region IDisposable implementation
        /// <summary>
        /// Only the Access converter is disposed here; AccessImportException from it is logged
        /// rather than thrown.
        /// </summary>
        public void Dispose()
        {
            if (_accessConverter != null)
            {
                try
                {
                    _accessConverter.Dispose();
                }
                catch (AccessImportException e)
                {
                    Trace.TraceError(e.Message);
                }
                _accessConverter = null;
            }
        }
        #endregion

        public static bool IsAccessInstalled { get { return AccessConverter.IsAccessInstalled; } }

        public static bool IsCrystalInstalledAndSupported { get { return CrystalConverter.IsCrystalInstalledAndSupported; } }

        /// <summary>
        /// Builds a single character class from both invalid-character sets, escaped so they match
        /// literally.
        /// </summary>
        private static Regex InvalidCharsRegex
        {
            get
            {
                if (_invalidCharsRegex == null)
                {
                    string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
                    _invalidCharsRegex = new Regex(string.Format("[{0}]", Regex.Escape(invalidChars)));
                }
                return _invalidCharsRegex;
            }
        }
        /// <summary>
        /// For Excel input, selects ConvertToRdl instead of ConvertToPage.
        /// </summary>
        public bool IsRdl { get; set; }
    }
}
