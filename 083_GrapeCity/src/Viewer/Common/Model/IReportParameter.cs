using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree. A report parameter as the viewer's parameter
	// panel shows and edits it; the section and page report wrappers (ReportParameter) implement it.
	public interface IReportParameter : INotifyPropertyChanged
	{
		ReportParameterType ParameterType { get; }

		string Prompt { get; }

		bool DefinesValidValues { get; }

		string Name { get; }

		bool Nullable { get; }

		bool MultiLine { get; }

		bool MultiValue { get; }

		bool AllowEmpty { get; }

		bool DateOnly { get; }

		string DisplayFormat { get; }

		object Value { get; set; }

		IList<IReportParameterValue> AvailableValues { get; }

		IList<IReportParameterValue> Values { get; }

		ErrorState State { get; }

		IList<IReportParameter> DependantParameters { get; }

		string ExtendedInfo { get; }

		bool SelectAll { get; set; }

		object SelectAllValue { get; }
	}
}
