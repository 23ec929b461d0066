/*
 * Holds the data for one conditional format as two lists, one of locations and one of conditions.
 * Each list is created the first time it is read and reused after that.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class ConditionalFormatData
	{
		private ArrayList locations;
		private ArrayList conditions;

		public ConditionalFormatData()
		{
		}

		public ArrayList Locations
		{
			get
			{
				if (locations == null)
				{
					locations = new ArrayList();
				}

				return locations;
			}
		}

		public ArrayList Conditions
		{
			get
			{
				if (conditions == null)
				{
					conditions = new ArrayList();
				}

				return conditions;
			}
		}
	}
}
