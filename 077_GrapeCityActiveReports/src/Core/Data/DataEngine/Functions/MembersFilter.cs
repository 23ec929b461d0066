/*
 * Takes a sequence of members and returns a filtered sequence of the same type.
 */
namespace GrapeCity.ActiveReports.Core.Data.DataEngine.Functions
{
	using System.Collections.Generic;

	internal delegate IEnumerable<T> MembersFilter<T>(IEnumerable<T> members); 
}
