using System.Threading.Tasks;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common
{
    /// <summary>
    /// Represents the command that supports asynchronous execution.
    /// </summary>
    /// <remarks>
    /// Implementation automatically updates value of the <see cref="Viewer.Common.CommandState.Executing"/> bit of the <see cref="ICommand.State"/>
    /// property on the arrival and on completion of the call to <see cref="ExecuteAsync(object)"/> returned <see cref="Task"/>.
    /// </remarks>
    public interface IAsyncCommand : IDelegateCommand
    {
        /// <summary>
        /// Invokes the command asynchronously. When overridden in derived class, <paramref name="parameter"/>
        /// data type depends on the <see cref="ICommand"/> subsclass implementation.
        /// </summary>
        Task ExecuteAsync(object parameter);
    }
}
