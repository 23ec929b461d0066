/*
 * Holds IChildDataSet items in a serializable list, adding nothing to Collection.
 */
using System;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
  [Serializable]
  internal sealed class ChildDataSetCollection : Collection<IChildDataSet>
  {
		public ChildDataSetCollection()
    {
    }
  }
}
