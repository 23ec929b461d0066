using System;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A list of <see cref="ReportSlicer"/> items.
	/// </summary>
	public class ReportSlicersCollection : Collection<ReportSlicer>, ICloneable
	{
		/// <summary>
		/// Returns a deep copy of the collection as an object.
		/// </summary>
		/// <returns>
		/// An object containing a deep copy of the collection.
		/// </returns>
		public object Clone()
		{
			// Deep copy: each slicer is cloned, so editing the copy does not change the original
			// slicers.
			var result = new ReportSlicersCollection();
			foreach (var slicer in this)
			{
				result.Add(slicer.Clone());
			}
			return result;
		}
	}
}
