/*
 * Tests whether this object applies to another object of type T.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	internal interface IApplicable<T>
	{
		bool IsApplicable(T other);	
	}
}
