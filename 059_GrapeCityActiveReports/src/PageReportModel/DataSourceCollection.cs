/*
 * Keeps DataSource entries in an ordered, editable list and adds no members of its own.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
	using GrapeCity.ActiveReports.Rdl.Validation;
	using System;
	using System.Collections.ObjectModel;

	[Serializable]
	public sealed class DataSourceCollection : Collection<DataSource>
	{
		public DataSourceCollection()
		{

		}
	}
}
