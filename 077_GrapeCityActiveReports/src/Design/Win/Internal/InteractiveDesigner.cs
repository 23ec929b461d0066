/*
 * Declares the report designer view contract, its undo and redo stack, and a command state
 * notifier. A view is attached to an IDesignerHost and later detached. It creates, loads and saves
 * reports from files, streams or XML, and runs and queries designer actions.
 */
#nullable disable
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Xml;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface IReportDesignerView
  {
    void AttachHost(IDesignerHost host);
    void DetachHost();
    void NewReport(DesignerReportType reportType);
    void Load(string fileName);
    void Load(Stream stream);
    void Load(XmlReader reader, string fileName);
    void Load(XmlReader reader, string fileName, string basePath);
    void SaveReport(string fileName);
    void SaveReport(Stream stream);
    void SaveReport(XmlWriter writer);
    /// <summary>
    /// ExecuteAction runs an action, and the Query methods report whether it is checked, enabled or
    /// visible and what its current value is, so menus and toolbars can reflect the designer.
    /// </summary>
    void ExecuteAction(DesignerAction action, object parameter);
    bool QueryActionChecked(DesignerAction action);
    bool QueryActionEnabled(DesignerAction action);
    bool QueryActionVisible(DesignerAction action);
    object QueryActionValue(DesignerAction action);
    DesignerTab ActiveTab { get; set; }
    event EventHandler ActiveTabChanged;
    bool IsDirty { get; set; }
    void SetEnablePreview(bool enable);
    void SetEnableScripting(bool enable);
    void SetReportTabsVisible(bool visible);
    void SetReportTabsPanelVisible(bool visible);
    object Report { get; }
    ResourceLocator ResourceLocator { get; set; }
    IFontResolver FontResolver { get; set; }
    UndoManager UndoManager { get; }
    void UpdateToolbox();
    void ExitEditModeImmediately();
    string ReportDisplayName { get; }
    void RunDataWizard();
  }

  internal interface IUndoRedoStack
  {
    /// <summary>
    /// Undo and redo entries are read by index up to the matching count, and Changed fires when the
    /// stack changes.
    /// </summary>
    int UndoCount { get; }
    string GetUndoName(int index);
    int RedoCount { get; }
    string GetRedoName(int index);
    void DoUndo();
    void DoRedo();
    void Clear();
    event EventHandler Changed;
  }

  internal interface ICommandsStateNotifier
  {
    void InvalidateCommandsState();
    event EventHandler CommandsStateChanged;
  }
}
