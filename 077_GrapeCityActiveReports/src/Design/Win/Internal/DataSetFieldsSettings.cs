/*
 * Groups a dataset name with the sequence of field mappings that belong to it.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DataSetFieldsSettings
	{
		#region Properties

		internal string DataSetName { get; set; }

		internal IEnumerable<FieldMapping> Fields { get; set; }

		#endregion
	}
}
