// Stand-in for Visual Studio's project system API (see the project file): the command group handler contract through
// which a part enables and runs commands on the selected project tree nodes. Visual Studio calls it.
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;

namespace Microsoft.VisualStudio.ProjectSystem
{
    public interface IAsyncCommandGroupHandler
    {
        Task<CommandStatusResult> GetCommandStatusAsync(IImmutableSet<IProjectTree> nodes, long commandId, bool focused, string commandText, CommandStatus progressiveStatus);

        Task<bool> TryHandleCommandAsync(IImmutableSet<IProjectTree> nodes, long commandId, bool focused, long commandExecuteOptions, IntPtr variantArgIn, IntPtr variantArgOut);
    }

    [Flags]
    public enum CommandStatus
    {
        NotSupported = 0,
        Supported = 1,
        Enabled = 2,
    }

    public struct CommandStatusResult
    {
        // The result of a handler that leaves the command to others.
        public static readonly CommandStatusResult Unhandled = new CommandStatusResult(false, null, CommandStatus.NotSupported);

        public CommandStatusResult(bool handled, string commandText, CommandStatus status)
        {
            Handled = handled;
            CommandText = commandText;
            Status = status;
        }

        public bool Handled { get; }

        public string CommandText { get; }

        public CommandStatus Status { get; }
    }
}
