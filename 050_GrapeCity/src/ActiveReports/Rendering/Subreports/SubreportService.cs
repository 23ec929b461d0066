using GrapeCity.ActiveReports.Core.Rendering.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace GrapeCity.ActiveReports.Rendering.Subreports
{
	/// <summary>
	/// This class resolves Subreport ReportItems to Report definitions that are either embedded
	/// in the RDL or located external to the RDL (such as within the RDLC file).
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class SubreportService
	{
		private readonly Report _report;
		private readonly SubreportsInfo _templates;
		private readonly Report[] _subreports;
		private readonly ReportStore _reportStore;
		private readonly object _syncRoot = new object();

		/// <summary>
		/// Uses the store's root report as the parent report.
		/// </summary>
		internal SubreportService(ReportStore reportStore, SubreportsInfo templates = null)
			: this(reportStore.RootReport, reportStore, templates)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="report">RDL report document.</param>
		/// <param name="reportStore">Stores loaded RDL report documents.</param>
		public SubreportService(Report report, ReportStore reportStore, SubreportsInfo templates = null)
		{
			_report = report ?? throw new ArgumentNullException(nameof(report));
			_reportStore = reportStore ?? throw new ArgumentNullException(nameof(reportStore));
			_templates = templates;

			if (_templates?.Definitions != null)
			{
				// One cache slot per embedded template definition; the cache is left null when
				// there are no templates.
				_subreports = new Report[_templates.Definitions.Length];
			}
		}

		/// <summary>
		/// Resolves the specified subreport to an embedded or an external report definition.
		/// </summary>
		/// <param name="subreportItem">Specifies the source Subreport ReportItem.</param>
		/// <param name="resourceLocator">Resource locator</param>
		internal Report ResolveSubreport(Subreport subreportItem, ResourceLocator resourceLocator)
		{
			// Resolution and cache updates are serialized, so each subreport is loaded and
			// registered only once.
			lock (_syncRoot)
			{
				Report subreportDef = _reportStore.GetSubReport(subreportItem);
				if (subreportDef != null)
				{
					return subreportDef;
				}

				var name = subreportItem.ReportName;
				Resource resource = default;
				int index = -1;

				if (_templates != null)
				{
					var rootRpt = RomUtils.GetReportFrodalteVik(subreportItem);
					int index1 = 0;
					// Finds which cached template the subreport's owning report came from. Slot i
					// maps to Map entry i+1, and entry 0 is for the root report.
					for (int i = 0; i < _subreports.Length; i++)
					{
						if (ReferenceEquals(_subreports[i], rootRpt))
						{
							index1 = i + 1;
							break; 
						}
					}
					// Map values are 1-based template indexes; a missing name throws
					// KeyNotFoundException.
					index = _templates.Map[index1][name] - 1;
					subreportDef = _subreports[index];
					if (subreportDef != null)
					{
						return subreportDef;
					}

					// resource is still default here, so its ParentUri is null and the embedded
					// template keeps the caller's locator.
					resource = new Resource(new MemoryStream(Encoding.UTF8.GetBytes(_templates.Definitions[index])), resource.ParentUri);
				}

				if (resource.Value == null)
				{
					resource = LocateSubreportResource(subreportItem.Name, name, resourceLocator);
				}
				// Tries the bare name first, then ".rdl", then ".rdlx".
				if (resource.Value == null)
				{
					resource = LocateSubreportResource(subreportItem.Name, name + ".rdl", resourceLocator);
				}
				if (resource.Value == null)
				{
					resource = LocateSubreportResource(subreportItem.Name, name + ".rdlx", resourceLocator);
				}

				// use root report resourceLocator by default for subreports
				if (resource.Value != null)
				{
					ResourceLocator subreportResourceLocator = null;
					// Forks the locator only when the resource reports a different base, so
					// relative resources in the subreport resolve from its own location.
					if (resource.ParentUri != null && resourceLocator.BaseUri != resource.ParentUri)
                    {
                        subreportResourceLocator = resourceLocator.Fork(subreportItem.ReportName);
						subreportResourceLocator.BaseUri = (resource.ParentUri ?? resourceLocator.BaseUri);
					}

					using (var reader = new StreamReader(resource.Value))
					{
						subreportDef = PersistenceFilter.Load(reader, subreportResourceLocator ?? resourceLocator, true);
					}

					if (subreportItem.SubstituteThemeOnSubreport)
					{
						subreportDef.Themes.Clear();
						subreportDef.Themes.AddRange(_report.Themes);
					}
					if (subreportItem.InheritStyleSheet)
					{
						subreportDef.StyleSheetSource = _report.StyleSheetSource;
						subreportDef.StyleSheetValue = _report.StyleSheetValue;
						subreportDef.EmbeddedStyleSheets.Clear();
						subreportDef.EmbeddedStyleSheets.AddRange(_report.EmbeddedStyleSheets);
					}

					subreportDef.Name = name;

					// Code classes from the parent are added only when their ClassName is not
					// already defined in the subreport, so the subreport's own classes take
					// precedence.
					var codeClasses = _report.Classes.Where(reportClass => subreportDef.Classes.All(c => c.ClassName != reportClass.ClassName));
					foreach (var reportClass in codeClasses)
					{
						subreportDef.Classes.Add(reportClass);
					}
					var dataSources = subreportDef.DataSources;
					if (dataSources != null)
					{
						// Subreports using the SemanticDP data provider are rejected.
						if (dataSources.Any(ds => ds.ConnectionProperties != null && ds.ConnectionProperties.DataProvider == "SemanticDP"))
						{
							throw new Exception(Properties.Resources.sbe);
						}
					}

					_reportStore.Register(subreportItem, subreportDef);

					// Put the subreport definition in an array.
					if (index >= 0)
					{
						_subreports[index] = subreportDef;
					}
				}

				return subreportDef;
			}
		}

		/// <summary>
		/// Throws NullReferenceException when the service was built without template definitions.
		/// </summary>
		internal int GetSubreportsCount => _subreports.Length;

		/// <summary>
		/// Helper method for delegating the search for the Subreport's report to the owner, so it can provide the definition.
		/// </summary>
		/// <param name="subreportItem">Specifies the source Subreport ReportItem.</param>
		/// <param name="subreportName">Specifies the Subreport's ReportName.</param>
		/// <param name="resourceLocator">ResourceLocator to find external reports.</param>
		private Resource LocateSubreportResource(string subreportItem, string subreportName, ResourceLocator resourceLocator)
		{
			// Throws when the Subreport item has no ReportName; the subreport item's name is used
			// in the error.
			if (string.IsNullOrEmpty(subreportName))
			{
				throw DataBuilderException.SubreportNotSpecified(subreportItem);
			}

			var subInfo = new ResourceInfo(subreportName, ResourceType.ReportDefinition);
			return resourceLocator.GetResource(subInfo);
		}
	}
}
