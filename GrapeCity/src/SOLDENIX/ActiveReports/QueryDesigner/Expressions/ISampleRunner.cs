/*
 * Declares a call that runs a sample from its arguments and returns a string.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal interface ISampleRunner
	{
		string RunSample(SampleArgs args);
	}
}
