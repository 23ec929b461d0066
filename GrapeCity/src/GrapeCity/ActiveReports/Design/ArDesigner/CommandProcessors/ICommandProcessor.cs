using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
  /// <summary>
  /// Interface of the command handling object.
  /// </summary>
  /// <exclude/>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface ICommandProcessor
  {
    /// <summary>
    /// Processes the command from the environment.
    /// </summary>
    /// <param name="keyCode">Current alt, control or shift keystrokes.</param>
    bool ProcessCmdKey(Keys keyCode);

    CommandState GetCommandState(CommandID menuCommand);

    bool ProcessMenuCommand(CommandID menuCommand, params object[] parameters);
  }
}
