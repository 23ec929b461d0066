/*
 * Base holder for a sequence of per-group settings records.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class GroupSettingsBase
	{
		internal IEnumerable<GroupItemSettings> Groupings { get; set; }
	}
}
