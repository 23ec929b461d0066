/*
 * Connects the standard edit commands to a script editor. Clipboard, delete, select all, indent
 * and outdent act on the editor and take their state from its own Can* checks. Undo and redo go to
 * the report designer's UndoManager and are enabled while its undo or redo count is non-zero. The
 * constructor registers the command handlers first, then the state handlers.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
  using System.ComponentModel.Design;
  using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
  using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;

  internal sealed class ScriptEditorCommandProcessor : StandardCommandProcessor
  {
    public ScriptEditorCommandProcessor(ScriptEditor scriptEditor, ReportDesigner designer)
    {
      this.SetMenuCommandsHandlers(scriptEditor, designer);
      this.SetStateHandlers(scriptEditor, designer);
    }

    private void SetStateHandlers(ScriptEditor scriptEditor, ReportDesigner designer)
    {
      var rd = designer;
      // Method groups such as scriptEditor.CanDelete are stored as delegates, so the editor is
      // asked again on every state query.
      this.AddStateHandler(StandardCommands.Delete, scriptEditor.CanDelete, ConstantFunc(false));
      this.AddStateHandler(StandardCommands.Copy, scriptEditor.CanCopy, ConstantFunc(false));
      this.AddStateHandler(StandardCommands.Paste, scriptEditor.CanPaste, ConstantFunc(false));
      this.AddStateHandler(StandardCommands.Cut, scriptEditor.CanCut, ConstantFunc(false));
      this.AddStateHandler(StandardCommands.SelectAll, ConstantFunc(true), ConstantFunc(false));
      this.AddStateHandler(ARMenuCommands.Indent, scriptEditor.CanIndent, ConstantFunc(false));
      this.AddStateHandler(ARMenuCommands.Outdent, scriptEditor.CanOutdent, ConstantFunc(false));
      // Undo and redo availability comes from the report designer's UndoManager counts, not from
      // the script editor.
      this.AddStateHandler(StandardCommands.Undo, () => rd.UndoManager.UndoCount != 0, ConstantFunc(false));
      this.AddStateHandler(StandardCommands.Redo, () => rd.UndoManager.RedoCount != 0, ConstantFunc(false));
    }

    private void SetMenuCommandsHandlers(ScriptEditor scriptEditor, ReportDesigner designer)
    {
      var editor = scriptEditor;
      var rd = designer;
      this.AddMenuCommandHandler(StandardCommands.Delete, obj => editor.DeleteSelected());
      this.AddMenuCommandHandler(StandardCommands.Copy, obj => editor.CopySelected());
      this.AddMenuCommandHandler(StandardCommands.Paste, obj => editor.Paste());
      this.AddMenuCommandHandler(StandardCommands.Cut, obj => editor.CutSelected());
      this.AddMenuCommandHandler(StandardCommands.SelectAll, obj => editor.SelectAll());
      this.AddMenuCommandHandler(ARMenuCommands.Indent, obj => editor.Indent());
      this.AddMenuCommandHandler(ARMenuCommands.Outdent, obj => editor.Outdent());
      // Undo and redo also pass a predicate with the same count test as their state entries.
      this.AddMenuCommandHandler(StandardCommands.Undo, obj => rd.UndoManager.Undo(),
          () => rd.UndoManager.UndoCount > 0);
      this.AddMenuCommandHandler(StandardCommands.Redo, obj => rd.UndoManager.Redo(),
          () => rd.UndoManager.RedoCount > 0);
    }
  }
}
