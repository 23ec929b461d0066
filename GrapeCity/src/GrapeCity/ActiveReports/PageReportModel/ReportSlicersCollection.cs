using System;
using System.Collections.ObjectModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A collection of <see cref="ReportSlicer"/>.
	/// </summary>
	public class ReportSlicersCollection : Collection<ReportSlicer>, ICloneable
	{
		/// <summary>
		/// Creates a copy of this collection with copies of its slicers.
		/// </summary>
		/// <returns>A new collection.</returns>
		public object Clone()
		{
			var clone = new ReportSlicersCollection();

			foreach (var slicer in this)
			{
				// Each slicer is cloned, so the two collections share no slicer.
				clone.Add(slicer.Clone());
			}

			return clone;
		}
	}
}
