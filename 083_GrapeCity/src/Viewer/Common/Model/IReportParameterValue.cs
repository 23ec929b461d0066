namespace GrapeCity.Viewer.Common.Model
{
	// Written for the build: declared nowhere in the tree. One available or chosen value of a report
	// parameter: its place in the available values, its value and its label.
	public interface IReportParameterValue
	{
		int Index { get; }

		object Value { get; }

		string Label { get; }
	}
}
