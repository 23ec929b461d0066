using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
	/// <summary>
	/// Provides access to the sample report descriptors and streams.
	/// </summary>
	public interface ISampleReportsProvider
	{
		/// <summary>
		/// Descriptors of sample reports.
		/// </summary>
		IEnumerable<SampleReportDescriptor> Reports { get; }

		/// <summary>
		/// Gets sample report stream by the report descriptor.
		/// </summary>
		/// <param name="reportDescriptor">Report descriptor</param>
		/// <returns>Report stream</returns>
		Stream GetReportStream(SampleReportDescriptor reportDescriptor);

		/// <summary>
		/// All sample report categories.
		/// </summary>
		IEnumerable<CategoryDescriptor> Categories { get; }
	}
}
