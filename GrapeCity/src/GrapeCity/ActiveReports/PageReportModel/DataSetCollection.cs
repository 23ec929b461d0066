/*
 * Ordered IDataSet list whose internal constructor keeps creation inside this assembly.
 */
using System;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	[Serializable()]
	public sealed class DataSetCollection : Collection<IDataSet>
	{
		internal DataSetCollection()
			: base()
		{
		}
	}
}
