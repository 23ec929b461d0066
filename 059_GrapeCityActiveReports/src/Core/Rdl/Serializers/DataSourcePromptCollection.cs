/*
 * Keeps DataSourcePrompt entries in an ordered, editable list and adds no behavior of its own.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
	using System.Collections.ObjectModel;

	using GrapeCity.ActiveReports.PageReportModel;

	sealed class DataSourcePromptCollection : Collection<DataSourcePrompt>
	{
		public DataSourcePromptCollection()
		{
		}
	}
}
