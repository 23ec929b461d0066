/*
 * Supplies the report types the designer offers, as both ReportTypes and DesignerReportType
 * values, from the design configuration. It falls back to fixed default orders when no types are
 * configured. The converted lists are built on first use and cached per instance, with Rdl folded
 * into RdlMultiSection. The default designer type comes from the Designer.DefaultReportType
 * setting when that parses, and otherwise from the first listed designer type.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Configuration;

namespace GrapeCity.ActiveReports.Design.Tools {
	internal class ReportTypesConfigurator : IReportTypesConfigurator {

		#region Fields

		public static readonly IList<DesignerReportType> DefaultDesignerReportTypesSequence = new[] {
			DesignerReportType.RdlMultiSection,
			DesignerReportType.RdlDashboard,
			DesignerReportType.Page,
			DesignerReportType.Section
		};

		public static readonly IList<ReportTypes> DefaultReportTypesSequence = new[] {
			ReportTypes.RdlMultiSection,
			ReportTypes.RdlDashboard,
			ReportTypes.Page,
			ReportTypes.Section
		};

		/// <summary>
		/// Both stay null until the matching method first sees a non-empty configured list.
		/// </summary>
		private IList<ReportTypes> _cachedReportTypes;
		private IList<DesignerReportType> _cachedDesignerReportTypes;

		private readonly IDesignConfiguration _designConfiguration;
		private readonly ReportTypesConfiguration _configuration;

		#endregion

		#region Constructor

		public ReportTypesConfigurator(IDesignConfiguration designConfiguration = null) {
			// With no argument, the configuration from GlobalServices.Instance is used.
			// _configuration may still be null, which the methods below check with ?.
			_designConfiguration = designConfiguration ?? GlobalServices.Instance.EnsureDesignConfiguration(null);
			_configuration = _designConfiguration.ReportTypesConfiguration;
		}

		#endregion

		#region Interface implementation

		public IEnumerable<DesignerReportType> GetDesignerReportTypes() {
			if (_configuration?.ReportTypes != null && _configuration.ReportTypes.Count() > 0) {
				if (_cachedDesignerReportTypes == null) {
					// The converter maps Rdl to RdlMultiSection and drops duplicates.
					_cachedDesignerReportTypes = ReportTypesConverter.Convert(_configuration.ReportTypes);
				}
				return _cachedDesignerReportTypes;
			}
			return DefaultDesignerReportTypesSequence;
		}

		public DesignerReportType GetDefaultDesignerReportType() {
			// The setting is read only when the configuration also implements
			// IConfigurationManager; otherwise the string is null.
			var defaultReportTypeStr = (_designConfiguration as GrapeCity.ActiveReports.Configuration.IConfigurationManager)?.Settings["Designer.DefaultReportType"];
			// Parsing ignores case, so "page" gives Page. A setting of Rdl is returned as
			// RdlMultiSection.
			if (!string.IsNullOrEmpty(defaultReportTypeStr) && System.Enum.TryParse(defaultReportTypeStr, true, out DesignerReportType defaultReportType)) {
				if (defaultReportType == DesignerReportType.Rdl) {
					return DesignerReportType.RdlMultiSection;
				}
				return defaultReportType;
			}
			// First() cannot fail here: the default list has four entries, and a non-empty
			// configured list converts to at least one type.
			return GetDesignerReportTypes().First();
		}

		/// <summary>
		/// Rdl is folded into RdlMultiSection at the position of whichever came first. For [Page,
		/// Rdl, Section, RdlMultiSection], rdlIndex = 1 and multiSectionIndex = 3: Rdl is removed, the entry now at
		/// index 2 is removed, and RdlMultiSection goes in at 1, giving [Page, RdlMultiSection,
		/// Section].
		/// </summary>
		public IEnumerable<ReportTypes> GetReportTypes() {
			if (_configuration?.ReportTypes != null && _configuration.ReportTypes.Count() > 0) {
				if (_cachedReportTypes == null) {
					// ToList makes a separate list, so the edits below leave the configuration's
					// own sequence as it was.
					_cachedReportTypes = _configuration.ReportTypes.ToList();
				}
				var rdlIndex = _cachedReportTypes.IndexOf(ReportTypes.Rdl);
				var multiSectionIndex = _cachedReportTypes.IndexOf(ReportTypes.RdlMultiSection);
				if (rdlIndex >= 0) {
					_cachedReportTypes.RemoveAt(rdlIndex);
					// After removing Rdl, a later RdlMultiSection has moved down one place, so it
					// is removed at multiSectionIndex - 1.
					if (rdlIndex < multiSectionIndex) {
						_cachedReportTypes.RemoveAt(multiSectionIndex - 1);
					}
					// When RdlMultiSection came before Rdl, it stays where it is and Rdl is only
					// dropped: [RdlMultiSection, Page, Rdl] gives [RdlMultiSection, Page].
					if (multiSectionIndex < 0 || rdlIndex < multiSectionIndex) {
						_cachedReportTypes.Insert(rdlIndex, ReportTypes.RdlMultiSection);
					}
				}
				return _cachedReportTypes;
			}
			return DefaultReportTypesSequence;
		}

		#endregion
	}
}
