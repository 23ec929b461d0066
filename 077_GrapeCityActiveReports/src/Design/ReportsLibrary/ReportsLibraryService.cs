/*
 * Loads report files into a shared library object that the designer's reports library draws on. An
 * absolute file URI, or a folder scanned recursively, is turned into FileInfo objects, and each
 * one ends up in LoadFromFile, which reads RDL/RDLX files as PageReport objects and passes them to
 * AddReport. Failures while reading one file go to the injected exception handler, so a bad file
 * does not stop a folder scan.
 */
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.ReportsLibrary
{
	/// <summary>Default implementation of IReportsLibraryService.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ReportsLibraryService : IReportsLibraryService
	{
		/// <summary>
		/// Every report added through this service goes into this one instance, and Clear empties
		/// it.
		/// </summary>
		private readonly ParameterNameParser _library;
		private readonly Action<Exception> _exceptionHandler;

		/// <summary>Initializes a new object with the specified parameters.</summary>
		/// <param name="exceptionHandler">Handles unhandled exceptions.</param>
		public ReportsLibraryService(
			Action<Exception> exceptionHandler = null)
		{
			// With no handler supplied, exceptions from loading a file are silently discarded.
			_exceptionHandler = exceptionHandler ?? (_ => { });
			_library = new ParameterNameParser();
		}

		internal ParameterNameParser Library => _library;

		/// <summary>
		/// Default path where the report library is located
		/// </summary>
		public static string DefaultReportsPath =>
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ActiveReports Library");

		void IReportsLibraryService.LoadReport(string libraryPath)
		{
			if (Uri.TryCreate(libraryPath, UriKind.Absolute, out var fileUri))
			{
				if (fileUri.Scheme == Uri.UriSchemeFile)
				{
					if (File.Exists(fileUri.LocalPath))
					{
						LoadFromFile(new FileInfo(fileUri.LocalPath));
					}
				}
			}
		}

		internal void LoadFromFile(FileInfo reportFile)
		{
			// Any exception from reading or adding the report is passed to the handler rather than
			// thrown, so callers never see load errors.
			try
			{
				if (IsRdlxReport(reportFile.Extension))
				{
					AddReport(new PageReport(reportFile), reportFile.Name);
				}
			}
			catch (Exception ex)
			{
				_exceptionHandler(ex);
			}
		}

		internal void AddReport(PageReport report, string displayName)
		{
			_library.AddReport(report, displayName);
		}

		void IReportsLibraryService.Clear()
		{
			_library.Clear();
		}

		void IReportsLibraryService.LoadFromFolder(string folderPath)
		{
			if (!Directory.Exists(folderPath))
			{
				return;
			}

			LoadFromFolder(new DirectoryInfo(folderPath));
		}

		/// <summary>
		/// Loads the files in this folder before walking its subfolders depth-first. A folder whose
		/// file list cannot be read because of UnauthorizedAccessException is skipped together with
		/// all of its subfolders.
		/// </summary>
		private void LoadFromFolder(DirectoryInfo folderInfo)
		{
			if (!folderInfo.Exists)
			{
				return;
			}

			FileInfo[] fileInfos;
			try
			{
				fileInfos = folderInfo.GetFiles();
			}
			catch (UnauthorizedAccessException)
			{
				return;
			}

			// The extension is matched case-insensitively, so ".RDLX" and ".Rpx" are both picked
			// up.
			foreach (var fileInfo in fileInfos.Where(i =>
				IsRdlxReport(i.Extension) ||
				i.Extension.Equals(".rpx", StringComparison.InvariantCultureIgnoreCase)))
			{
				try
				{
					LoadFromFile(fileInfo);
				}
				catch (UnauthorizedAccessException)
				{
					return;
				}
			}

			foreach (var subFolderInfo in folderInfo.GetDirectories())
			{
				LoadFromFolder(subFolderInfo);
			}
		}

		private SectionReport LoadSectionReportFromFile(FileInfo reportFile)
		{
			SectionReport report = new SectionReport();
			using (var reader = new XmlTextReader(reportFile.OpenRead()))
			{
				reader.XmlResolver = null;
				report.LoadLayout(reader);
			}

			return report;
		}

		/// <summary>
		/// Path.GetExtension of a string such as ".rdlx" returns that same string, so both a bare
		/// extension and a full file name work here, compared without regard to case.
		/// </summary>
		internal static bool IsRdlxReport(string extension) =>
			new[] { ".rdl", ".rdlx" }.Contains(Path.GetExtension(extension), StringComparer.InvariantCultureIgnoreCase);
	}
}
