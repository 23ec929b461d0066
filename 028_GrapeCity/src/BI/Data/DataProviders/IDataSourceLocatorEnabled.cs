/*
 * Declares a settable callback that takes LocateDataSourceArgs, through which a data source lookup
 * can be assigned.
 */
using System;

namespace GrapeCity.BI.Data.DataProviders
{
	[CLSCompliant(false)]
	public interface IDataSourceLocatorEnabled
	{
		Action<LocateDataSourceArgs> LocateDataSource { get; set; }
	}
}
