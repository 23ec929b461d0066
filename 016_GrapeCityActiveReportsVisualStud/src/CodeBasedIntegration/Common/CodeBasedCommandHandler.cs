/*
 * Decides whether the Open Designer and View Code commands are shown as enabled for the nodes
 * selected in the project tree. A node has a designer when its project subtype equals
 * "ArSectionReport". Both commands need an all-source-file selection in which every node has a
 * designer. View Code is also enabled for a single code-behind file whose parent has a designer.
 * Execution is left to other handlers.
 */
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio.ProjectSystem;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common
{
  public abstract class CodeBasedCommandHandler : IAsyncCommandGroupHandler
  {
    /// <summary>
    /// Only these two command IDs are handled. Any other ID returns Unhandled at once.
    /// </summary>
    private const long OpenDesignerCommandId = 332;
    private const long ViewCodeCommandId = 333;

    protected abstract string DesignerCategory { get; }

    public async Task<CommandStatusResult> GetCommandStatusAsync(
        IImmutableSet<IProjectTree> nodes,
        long commandId,
        bool focused,
        string commandText,
        CommandStatus progressiveStatus)
    {
      bool isOpenDesigner = commandId == OpenDesignerCommandId;
      bool isViewCode = commandId == ViewCodeCommandId;
      if (isOpenDesigner || isViewCode)
      {
        bool isEnabled = false;
        // An empty selection passes All and skips the loop, so isEnabled stays true.
        if (nodes.All(x => x.IsSourceFile()))
        {
          isEnabled = true;
          foreach (IProjectTree node in nodes)
          {
            // Enable if selected all source files at least one of which has a corresponding designer.
            if (!await HasDesignerAsync(node))
            {
              isEnabled = false;
              break;
            }
          }
          if (!isEnabled)
          {
            // The code-behind check applies only when exactly one node is selected and the command
            // is View Code.
            if (nodes.Count == 1)
            {
              if (isViewCode)
              {
                // Enable if selected a designer file directly.
                isEnabled = await this.IsCodeBehindFileAsync(nodes.First());
              }
            }
          }
        }

        if (isEnabled)
        {
          // Adds Supported and Enabled to the incoming flags and keeps the flags already set.
          progressiveStatus |= CommandStatus.Supported | CommandStatus.Enabled;
          return new CommandStatusResult(true, commandText, progressiveStatus);
        }
      }
      return CommandStatusResult.Unhandled;
    }

    public Task<bool> TryHandleCommandAsync(
        IImmutableSet<IProjectTree> nodes,
        long commandId,
        bool focused,
        long commandExecuteOptions,
        IntPtr variantArgIn,
        IntPtr variantArgOut)
    {
      // Returning false lets the next command handler perform the action.
      return Task.FromResult(false);
    }

    /// <summary>
    /// The subtype comparison ignores case.
    /// </summary>
    private static async Task<bool> HasDesignerAsync(IProjectTree node) =>
      string.Equals(await node.GetSubTypeAsync(), "ArSectionReport", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// The parent must be a non-root source file with a designer, and the node itself must not be a
    /// resource file.
    /// </summary>
    private async Task<bool> IsCodeBehindFileAsync(IProjectTree node) =>
        node.Parent != null && !node.Parent.IsRoot() &&
        !node.IsResourceFile() &&
        node.Parent.IsSourceFile() &&
        await HasDesignerAsync(node.Parent);
  }
}
