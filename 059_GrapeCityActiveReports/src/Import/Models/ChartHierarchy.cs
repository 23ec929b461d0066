/*
 * Wraps the top-level members of one chart hierarchy, starting with none.
 */
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.Import.Models
{
	public class ChartHierarchy
	{
		public Collection<ChartMember> ChartMembers = new Collection<ChartMember>();
	}
}
