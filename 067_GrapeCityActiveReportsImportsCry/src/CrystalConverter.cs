/*
 * Converts Crystal report files and their embedded subreports into page or section reports by
 * handing each call to one of two converters that are created on first use and cached per
 * instance. The static constructor runs first. It tries each listed Crystal assembly version from
 * newest to oldest and registers an AssemblyResolve handler that returns whichever assemblies
 * loaded. Each conversion method attaches the public Progress handler to the chosen converter for
 * that call and detaches it afterwards. The remaining helpers load a report to inspect its areas,
 * either to suggest a page or section target or to list subreports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using GrapeCity.ActiveReports.Imports.Crystal.AssemblyResources;
using GrapeCity.ActiveReports.Imports.Crystal.Internal;

namespace GrapeCity.ActiveReports.Imports.Crystal
{
	public class CrystalConverter
	{
		private const string VS2019Version = "13.0.4000.0";
		private const string VS2017Version = "13.0.3500.0";
		private const string VS2015Version = "13.0.2000.0";
		private const string VS2008Version = "10.5.3700.0";

		private const string CrystalSharedName = "CrystalDecisions.Shared, Version={0}, Culture=neutral, PublicKeyToken=692fbea5521e1304";

		private const string CrystalSourceName =
			"CrystalDecisions.ReportSource, Version={0}, Culture=neutral, PublicKeyToken=692fbea5521e1304";

		private const string CrystalEngineName =
			"CrystalDecisions.CrystalReports.Engine, Version={0}, Culture=neutral, PublicKeyToken=692fbea5521e1304";

		private const string CrystalSharedPartialName = "CrystalDecisions.Shared";
		private const string CrystalSourcePartialName = "CrystalDecisions.ReportSource";
		private const string CrystalEnginePartialName = "CrystalDecisions.CrystalReports.Engine";

		public event Func<int, bool> Progress;

		/// <summary>
		/// Set only when the engine assembly loads. Both the resolve handler and
		/// IsCrystalInstalledAndSupported depend on it.
		/// </summary>
		private static readonly bool _isCrystalResolved;
		private static readonly Version InstalledCrystalVersion;

		private readonly string _provider;
		private readonly string _connectionString;
		private readonly string _sqlQuery;

		private CrystalReportConverter _pageConverter;
		private CrystalConverter2 _sectionConverter;

		/// <summary>
		/// Read once, when the page converter is first built. Setting it after the first page
		/// conversion does not change that cached converter, though GetAppropriateReportType still
		/// reads it on each call.
		/// </summary>
		public bool AllowCpl = true;

		static CrystalConverter()
		{
			var log4netAssembly = LoadAssembly("log4net, Version=1.2.10.0, Culture=neutral, PublicKeyToken=692fbea5521e1304", "log4net");
			// In each chain, the first non-null load wins. LoadAssembly falls back to the short
			// name inside every attempt, so if the assembly can be found by short name, the chain
			// ends at its first call.
			var sharedAssembly =
				LoadAssembly(String.Format(CrystalSharedName, VS2019Version), CrystalSharedPartialName)
				?? LoadAssembly(String.Format(CrystalSharedName, VS2017Version), CrystalSharedPartialName)
				?? LoadAssembly(String.Format(CrystalSharedName, VS2015Version), CrystalSharedPartialName)
				?? LoadAssembly(String.Format(CrystalSharedName, VS2008Version), CrystalSharedPartialName);

			var engineAssembly =
				LoadAssembly(String.Format(CrystalEngineName, VS2019Version), CrystalEnginePartialName)
				?? LoadAssembly(String.Format(CrystalEngineName, VS2017Version), CrystalEnginePartialName)
				?? LoadAssembly(String.Format(CrystalEngineName, VS2015Version), CrystalEnginePartialName)
				?? LoadAssembly(String.Format(CrystalEngineName, VS2008Version), CrystalEnginePartialName);

			var sourceAssembly =
				LoadAssembly(String.Format(CrystalSourceName, VS2019Version), CrystalSourcePartialName)
				?? LoadAssembly(String.Format(CrystalSourceName, VS2017Version), CrystalSourcePartialName)
				?? LoadAssembly(String.Format(CrystalSourceName, VS2015Version), CrystalSourcePartialName)
				?? LoadAssembly(String.Format(CrystalSourceName, VS2008Version), CrystalSourcePartialName);

			// Only the engine is required. If the shared or source assembly failed to load, the
			// handler below returns null for those names.
			if (engineAssembly is null)
			{
				return;
			}

			_isCrystalResolved = true;
			InstalledCrystalVersion = (engineAssembly.GetName().Version);

			// Maps any requested name that starts with a Crystal short name to the assembly loaded
			// here, whatever version was asked for. This lets references to another version bind
			// to the one that is installed.
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
			{
				// Satellite resource requests also start with those short names. Returning null
				// keeps them from resolving to the main assemblies.
				if (args.Name.Contains(".resources,"))
				{
					return null;
				}
				if (_isCrystalResolved)
				{
					if (args.Name.StartsWith(CrystalSharedPartialName))
					{
						return sharedAssembly;
					}
					if (args.Name.StartsWith(CrystalEnginePartialName))
					{
						return engineAssembly;
					}
					if (args.Name.StartsWith(CrystalSourcePartialName))
					{
						return sourceAssembly;
					}
					if (args.Name.Equals("log4net, Version=1.2.10.0, Culture=neutral, PublicKeyToken=692fbea5521e1304"))
					{
						return log4netAssembly;
					}
				}
				return null;
			};
		}

		/// <summary>
		/// Tries the full strong name, then the short name. If both throw, it returns null so the
		/// callers can chain with ??.
		/// </summary>
		private static Assembly LoadAssembly(string fullName, string name)
		{
			try
			{
				try
				{
					return Assembly.Load(fullName);
				}
#pragma warning disable CA1031
				catch (Exception)
				{
					return Assembly.Load(name);
				}
			}
			catch (Exception)
			{
			}
#pragma warning restore CA1031
			return null;
		}

		public void LogCrystalVertion()
		{
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic)
				{
					return;
				}
				// Traces the version of the first assembly whose full name contains the engine
				// name, then stops.
				if (assembly.FullName.Contains(CrystalEnginePartialName))
				{
					Trace.WriteLine(@"Loaded Crystal Reports version: " + assembly.GetName().Version);
					return;
				}
			}
		}

		public CrystalConverter(string provider, string connectionString, string sqlQuery)
		{
			_provider = provider;
			_connectionString = connectionString;
			_sqlQuery = sqlQuery;
		}

		/// <summary>
		/// Built lazily with the current AllowCpl value. Page conversions through this instance
		/// reuse it.
		/// </summary>
		private CrystalReportConverter PageConverter => _pageConverter ?? (_pageConverter = new CrystalReportConverter(_provider, _connectionString, _sqlQuery, AllowCpl));

		private CrystalConverter2 SectionConverter => _sectionConverter ?? (_sectionConverter = new CrystalConverter2(_provider, _connectionString));

		/// <summary>
		/// Progress is subscribed only around the conversion, so a completed call leaves no
		/// subscription behind on the shared converter.
		/// </summary>
		public PageReport ConvertToPage(FileInfo reportFile)
		{
			if (Progress != null)
			{
				PageConverter.Progress += Progress;
			}
			Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, CrystalReportsImportResources.StartReportConversion, reportFile.Name, LogFormats.Page));
			var result = PageConverter.ConvertReport(reportFile);
			if (Progress != null)
			{
				PageConverter.Progress -= Progress;
			}
			return result;
		}

		[CLSCompliant(false)]
		public PageReport ConvertEmbeddedSubreportToPage(SubreportObject subreport)
		{
			if (Progress != null)
			{
				PageConverter.Progress += Progress;
			}
			Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, CrystalReportsImportResources.StartReportConversion, subreport.Name, LogFormats.Page));
			// Opens the subreport as its own ReportDocument, then converts it like a standalone
			// report.
			var reportDocument = subreport.OpenSubreport(subreport.SubreportName);
			var result = PageConverter.ConvertDocument(reportDocument);
			if (Progress != null)
			{
				PageConverter.Progress -= Progress;
			}
			return result;
		}

		[CLSCompliant(false)]
		public SectionReport ConvertEmbeddedSubreportToSection(SubreportObject subreport)
		{
			if (Progress != null)
			{
				SectionConverter.Progress += Progress;
			}
			Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, CrystalReportsImportResources.StartReportConversion, subreport.Name, LogFormats.RPX));
			var reportDocument = subreport.OpenSubreport(subreport.SubreportName);
			var result = SectionConverter.ConvertEmbeddedSubReport(reportDocument);
			if (Progress != null)
			{
				SectionConverter.Progress -= Progress;
			}
			return result;
		}

		public SectionReport ConvertToSection(FileInfo reportFile)
		{
			if (Progress != null)
			{
				SectionConverter.Progress += Progress;
			}
			Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, CrystalReportsImportResources.StartReportConversion, reportFile.Name, LogFormats.RPX));
			var result = SectionConverter.ConvertReport(reportFile);
			if (Progress != null)
			{
				SectionConverter.Progress -= Progress;
			}
			return result;
		}

		public enum ReportTypes
		{
			Page,
			Section
		}

		/// <summary>
		/// True when a detail area exists and no non-detail area has a section holding report
		/// objects. Objects in detail areas are not counted. For example, one text object in a page
		/// header makes it false, even though the detail area has many fields.
		/// </summary>
		private static bool HasSingleDetailSection(Areas areas)
		{
			Area detailsArea = null;
			bool hasSectionsWithObjects = false;
			foreach (Area area in areas)
			{
				if (area.Kind == AreaSectionKind.Detail)
				{
					detailsArea = area;
				}
				else
				{
					if (area.Sections.Cast<Section>().Any(section => section.ReportObjects.Count > 0))
					{
						hasSectionsWithObjects = true;
					}
				}
			}
			return !hasSectionsWithObjects && detailsArea != null;
		}

		internal static bool IsFpl(FileInfo reportFile)
		{
			using (var report = new ReportDocument())
			{
				report.Load(reportFile.FullName);
				return IsFpl(report);
			}
		}

		/// <summary>
		/// A report counts only if it has the single-detail layout and no subreport object in any
		/// area, detail included.
		/// </summary>
		internal static bool IsFpl(ReportDocument crystalReport)
		{
			var areas = crystalReport.ReportDefinition.Areas;
			if (HasSingleDetailSection(areas))
			{
				if (areas.Cast<Area>().SelectMany(area => area.Sections.Cast<Section>())
					.SelectMany(section => section.ReportObjects.Cast<ReportObject>()).Any(item => item.Kind == ReportObjectKind.SubreportObject))
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Defaults to Section. It becomes Page for the single-detail layout, or when any area
		/// holds a cross-tab. For example, a report with header text and a cross-tab picks Page
		/// here.
		/// </summary>
		public ReportTypes GetAppropriateReportType(string crystalReportName)
		{
			ReportTypes reportType = ReportTypes.Section;
			using (var reportDocument = new ReportDocument())
			{
				reportDocument.Load(crystalReportName);
				var areas = reportDocument.ReportDefinition.Areas;
				if (HasSingleDetailSection(areas))
				{
					reportType = ReportTypes.Page;
				}
				else
				{
					if (areas.Cast<Area>().SelectMany(area => area.Sections.Cast<Section>()).SelectMany(section => section.ReportObjects.Cast<ReportObject>())
						.Any(item => item.Kind == ReportObjectKind.CrossTabObject))
					{
						reportType = ReportTypes.Page;
					}
				}
			}
			// With AllowCpl off, a Page choice must also pass IsFpl, which loads the file again.
			// The cross-tab report above fails that check and becomes Section.
			if (AllowCpl == false && reportType == ReportTypes.Page && !IsFpl(new FileInfo(crystalReportName)))
			{
				reportType = ReportTypes.Section;
			}
			return reportType;
		}

		/// <summary>
		/// An iterator, so the file is loaded only when enumeration starts. The document is
		/// disposed when enumeration ends or the enumerator is disposed, and every yielded object
		/// belongs to that document.
		/// </summary>
		[CLSCompliant(false)]
		public IEnumerable<SubreportObject> GetSubreports(FileInfo reportFile)
		{
			using (var report = new ReportDocument())
			{
				report.Load(reportFile.FullName);
				foreach (Area area in report.ReportDefinition.Areas)
				{
					var subreports = from section in area.Sections.Cast<Section>()
						from reportObject in section.ReportObjects.Cast<ReportObject>()
						where reportObject.Kind == ReportObjectKind.SubreportObject
						select reportObject;
					foreach (var item in subreports)
					{
						yield return item as SubreportObject;
					}
				}
			}
		}

		/// <summary>
		/// Needs the static load to have found an engine, that engine's version to be at least the
		/// oldest listed version, and the runtime probe below to succeed.
		/// </summary>
		public static bool IsCrystalInstalledAndSupported => _isCrystalResolved && InstalledCrystalVersion != null && IsCrystalInstalledInternal() && InstalledCrystalVersion >= new Version(VS2008Version);

		private static bool IsCrystalInstalledInternal()
		{
			try
			{
				// Reading a static member of ReportDocument forces the type and its dependencies
				// to load. Any exception means Crystal is not usable.
				_ = ReportDocument.LogLicensingExceptions;
				return true;
			}
#pragma warning disable CA1031
			catch (Exception)
			{
			}
#pragma warning restore CA1031
			return false;
		}
	}
}
