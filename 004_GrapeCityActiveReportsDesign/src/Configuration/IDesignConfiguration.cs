using System;

namespace GrapeCity.ActiveReports.Design.Configuration
{
	/// <summary>
	/// Represents the service interface defining behaviors of the report designer configuration.
	/// </summary>
	public interface IDesignConfiguration
	{
		/// <summary>
		/// Represents the dictionary that contains custom item designers.
		/// </summary>
		CustomDesignerConfigurationDictionary CustomItemDesigners { get; }

		/// <summary>
		/// Represents the dictionary that contains different types of report.
		/// </summary>
		ReportTypesConfiguration ReportTypesConfiguration { get; }

		/// <summary>
		/// The dictionary that contains the different types of primary datasource (i.e. databases and Edge DB, JSON, XML, CSV, XLS, JSON API, Object).
		/// </summary>
		ReportWizardDataSourceTypesConfiguration ReportWizardDataSourceTypesConfiguration { get; }
	}
}
