/*
 * Holds the settings records for a tablix's value groups.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TablixSettingsHolder
	{
		internal IEnumerable<TablixValueSettings> TablixValuesSettings { get; set; }
	}
}
