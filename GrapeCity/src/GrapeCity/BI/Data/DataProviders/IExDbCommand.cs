/*
 * Lets a command take a settable data-source locator function and report whether it can be cached.
 */
using System;
namespace GrapeCity.BI.Data.DataProviders {
	public interface IExDbCommand {
		Func<object> LocateDataSource { get; set; }
		bool CanBeCached { get; }
	}
}
