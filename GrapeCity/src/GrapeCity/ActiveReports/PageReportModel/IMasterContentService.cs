using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Tells, for a report built on a master report, which report owns each item.
	/// </summary>
	public interface IMasterContentService
	{
		/// <summary>Replaces the master report and the combined report.</summary>
		void UpdateReports(Report masterReport, Report combinedReport);

		/// <summary>Whether the combined report is itself a master.</summary>
		bool IsMaster { get; }

		/// <summary>The master report's name.</summary>
		string MasterReport { get; set; }

		/// <summary>The owner of a report component.</summary>
		ItemOwners GetOwner(IComponent reportComponent);

		/// <summary>The owner of a code class.</summary>
		ItemOwners GetOwner(CodeClass codeClass);

		/// <summary>The owner of a report parameter.</summary>
		ItemOwners GetOwner(ReportParameter reportParameter);

		/// <summary>The owner of an embedded image.</summary>
		ItemOwners GetOwner(EmbeddedImage embeddedImage);

		/// <summary>The owner of a data source.</summary>
		ItemOwners GetOwner(DataSource dataSource);

		/// <summary>The owner of a data set.</summary>
		ItemOwners GetOwner(IDataSet dataSet);

		/// <summary>The owner of an embedded style sheet.</summary>
		ItemOwners GetOwner(EmbeddedStyleSheet embeddedStyleSheet);

		/// <summary>The owner of a field of a data set.</summary>
		ItemOwners GetOwner(string dataSetName, Field field);

		/// <summary>The owner of a filter of a data set.</summary>
		ItemOwners GetOwner(string dataSetName, Filter filter);

		/// <summary>The owner of a localization resource.</summary>
		ItemOwners GetOwner(string culture, string resourceName, string resourceValue);

		/// <summary>Whether a report property differs from the master's.</summary>
		bool IsUpdatedReportProperty(string propertyName, object propertyValue);

		/// <summary>The master's part of the combined code.</summary>
		MasterContentCode GetCode(string combinedCode);

		/// <summary>The master items of a property.</summary>
		ICollection GetMasterContent(string itemName);
	}
}
