using System.Collections.Generic;
using GrapeCity.ActiveReports.ReportsCore.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	// Общие параметры для шагов построителя отчетов
	internal struct DataProviderOptions
	{
		/// <summary>
		/// Shared options for the report builder steps.
		/// </summary>
		public DataProviderOptions(bool allowsStringsFromConfig, bool vSHosted, DataSourceProvider[] dataProviders, IEnumerable<ReportTypes> reportTypes)
		{
			AllowsStringsFromConfig = allowsStringsFromConfig;
			DataProviders = dataProviders;
			// True when the builder is opened inside Visual Studio.
			this.VSHosted = vSHosted;
			// Report types that were detected and can be offered.
			ReportTypes = reportTypes;
		}

		// Определяет, открыт ли построитель в VS
		public bool VSHosted { get; }

		// Разрешено ли изменять строки подключения в конфигурационных файлах
		public bool AllowsStringsFromConfig { get; }

		// Список доступных источников данных
		public DataSourceProvider[] DataProviders { get; }

		// Список обнаруженных типов отчетов
		public IEnumerable<ReportTypes> ReportTypes { get; }
	}
}
