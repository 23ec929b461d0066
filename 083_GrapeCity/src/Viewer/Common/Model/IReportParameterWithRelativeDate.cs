using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree. A date parameter that can also hold a date
	// relative to today (start, shift and range parts).
	public interface IReportParameterWithRelativeDate : INotifyPropertyChanged
	{
		bool IsRelativeDate { get; set; }

		RelativeDatePart StartDatePart { get; set; }

		RelativeDatePart ShiftDatePart { get; set; }

		RelativeDatePart RangeDatePart { get; set; }
	}
}
