using System.ComponentModel;
using System.Threading.Tasks;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common
{
	/// <summary>
	/// Provides ability to execute command asynchronously.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IAsyncCommand : IDelegateCommand
	{
		/// <summary>
		/// Executes command that returns Task.
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		Task ExecuteAsync(object parameter);
	}
}
