namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// The project-level item of a conversion (016's ConvertProjectTask, which the task factory
	/// puts first in a project's list): once it has run, the converter enumerates the solution's
	/// projects again, since the task may have changed them.
	/// </summary>
	public interface IProjectConversionTask : IConvertableProjectItem
	{
	}
}
