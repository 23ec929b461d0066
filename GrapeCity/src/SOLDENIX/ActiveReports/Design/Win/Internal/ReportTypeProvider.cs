/*
 * Supplies the report types the designer offers, taken from configuration or from a fixed default
 * order. The constructor copies the configured types into a core ReportTypesConfiguration and
 * leaves out SampleReports. GetReportTypes returns that list, and GetDesignerReportTypes maps it
 * through ReportTypeConverter; each getter caches its result on the first call. With no
 * configuration, or an empty list, both return the default sequences instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.ReportsCore.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportTypeProvider : IReportTypeProvider
	{
		/// <summary>
		/// Both caches are filled on the first call to the matching getter. _configuration is
		/// assigned only in the constructor, so a cached value never goes stale.
		/// </summary>
		private IEnumerable<GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes> _cachedReportTypes;
		private IEnumerable<DesignerReportType> _cachedDesignerReportTypes;
		private ReportTypesConfiguration? _configuration;

		public ReportTypeProvider(GrapeCity.ActiveReports.Design.Configuration.IDesignConfiguration? configuration = null)
		{
			// With no configuration passed, the global one is used; a null result leaves
			// _configuration null, so both getters fall back to the defaults. The design configuration's
			// report types are the same values as the core ones; SampleReports has no core value.
			var reportTypes = (configuration ?? GlobalServices.Instance.EnsureDesignConfiguration())?.ReportTypesConfiguration?.ReportTypes;
			// ToList runs the filter and cast once here, so the getters never enumerate the design
			// configuration again.
			_configuration = reportTypes == null ? null : new ReportTypesConfiguration
			{
				ReportTypes = reportTypes.Where(t => t != GrapeCity.ActiveReports.Design.Configuration.ReportTypes.SampleReports)
					.Select(t => (GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes)(int)t).ToList()
			};
		}

		/// <summary>
		/// Both default sequences list the same four types in the same order, so the two getters
		/// agree when they fall back.
		/// </summary>
		public static readonly IEnumerable<DesignerReportType> DefaultDesignerReportTypesSequence =
			new List<DesignerReportType>()
			{
				DesignerReportType.RdlMultiSection,
				DesignerReportType.RdlDashboard,
				DesignerReportType.Page,
				DesignerReportType.Section
			};

		public static readonly IEnumerable<GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes> DefaultReportTypesSequence =
			new List<GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes>()
			{
				GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.RdlMultiSection,
				GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.RdlDashboard,
				GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.Page,
				GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.Section
			};

		public IEnumerable<DesignerReportType> GetDesignerReportTypes()
		{
			// Count() > 0 treats a configured but empty list as absent. The designer then gets the
			// defaults instead of offering no report types.
			if (_configuration?.ReportTypes != null && _configuration.ReportTypes.Count() > 0)
			{
				if (_cachedDesignerReportTypes == null)
					_cachedDesignerReportTypes = ReportTypeConverter.Convert(_configuration.ReportTypes);
				return _cachedDesignerReportTypes;
			}
			return DefaultDesignerReportTypesSequence;
		}

		public IEnumerable<GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes> GetReportTypes()
		{
			if (_configuration?.ReportTypes != null && _configuration.ReportTypes.Count() > 0)
			{
				if (_cachedReportTypes == null)
					_cachedReportTypes = _configuration.ReportTypes;
				return _cachedReportTypes;
			}
			return DefaultReportTypesSequence;
		}
	}

	internal static class ReportTypeConverter
	{
		/// <summary>
		/// A null input gives an empty set. Each configured value is mapped through
		/// GetDesignerReportType, and the HashSet keeps only one of each designer type.
		/// </summary>
		internal static IEnumerable<DesignerReportType> Convert(IEnumerable<GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes> rt)
		{
			var reportTypes = new HashSet<DesignerReportType>();
			if (rt == null)
				return reportTypes;
			foreach (var configType in rt)
			{
				reportTypes.Add(GetDesignerReportType(configType));
			}
			return reportTypes;
		}

		/// <summary>
		/// Any value without its own case, including RdlMultiSection, maps to RdlMultiSection.
		/// </summary>
		internal static DesignerReportType GetDesignerReportType(GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes configType)
		{
			switch (configType)
			{
			case GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.Section:
				return DesignerReportType.Section;
			case GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.Page:
				return DesignerReportType.Page;
			case GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.RdlDashboard:
				return DesignerReportType.RdlDashboard;
			case GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.Rdl:
				return DesignerReportType.Rdl;
			default:
				return DesignerReportType.RdlMultiSection;
			}
		}
	}
}
