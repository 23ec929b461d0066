/*
 * Declares a read-only flag telling whether a command's results may be cached.
 */
namespace GrapeCity.BI.Data.DataProviders
{
	public interface IExDbCommand
	{
		bool CanBeCached { get; }
	}
}
