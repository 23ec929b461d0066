/*
 * Keeps the viewer's keyboard shortcut table. The constructor fills a list of ViewerShortcut
 * entries, and each entry pairs a key combination with a ViewerCommand and an action that runs the
 * matching toolbar command. The host looks entries up either by the pressed keys, where only
 * enabled entries match, or by command. EnableShortcutCommand flips the Enable flag on every entry
 * for a command. The toolbar must be stored before the table is built, because each action is made
 * from the toolbar's command properties at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    internal class ToolbarShortcutsStorage
    {
        /// <summary>
        /// Holds at most one entry per key combination; a command can have several.
        /// </summary>
        private List<ViewerShortcut> _viewerShortcuts;

        /// <summary>
        /// Supplies the command objects behind every action; it is read only while the table is
        /// being built.
        /// </summary>
        private ToolbarViewModel _toolbar;

        internal ToolbarShortcutsStorage(ToolbarViewModel toolbar)
        {
            _viewerShortcuts = new List<ViewerShortcut>();
            _toolbar = toolbar;
            // Must run after _toolbar is assigned: GetShortcutCommand reads _toolbar's command
            // properties for every entry, so a null _toolbar would throw here.
            InitializeShortcutTable();
        }

        /// <summary>
        /// Shortcut for commands that take no parameter; CanExecute and Execute then both receive
        /// null.
        /// </summary>
        private System.Action SafeExecuteCommand(IDelegateCommand command)
        {
            return SafeExecuteCommand(command, null);
        }

        /// <summary>
        /// The returned action checks CanExecute with the same param each time it runs, and does
        /// nothing when that is false, so pressing a shortcut while its command is unavailable is
        /// silently ignored. The command is passed in here and kept by the lambda, so the action
        /// always uses this object. A null command is only dereferenced when the action runs.
        /// </summary>
        private System.Action SafeExecuteCommand(IDelegateCommand command, object param)
        {
            return () =>
            {
                if (command.CanExecute(param))
                {
                    command.Execute(param);
                }
            };
        }

        private void InitializeShortcutTable()
        {
            // Order matters: for keys listed twice only the first command is kept, because
            // AddShortcutCommand skips duplicates by keys.
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.P, ViewerCommand.Print, GetShortcutCommand(ViewerCommand.Print),true));
            // Keys holds the modifier flags and the key code as one value, and lookups compare
            // that whole value, so PageUp alone and Ctrl+PageUp would be separate entries.
            AddShortcutCommand(new ViewerShortcut(Keys.PageUp, ViewerCommand.GoPreviousPage, GetShortcutCommand(ViewerCommand.GoPreviousPage), true));
            AddShortcutCommand(new ViewerShortcut(Keys.PageDown, ViewerCommand.GoNextPage, GetShortcutCommand(ViewerCommand.GoNextPage), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.T, ViewerCommand.ToggleTOC, GetShortcutCommand(ViewerCommand.ToggleTOC), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.F, ViewerCommand.DisplayFindDialog, GetShortcutCommand(ViewerCommand.DisplayFindDialog), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Home, ViewerCommand.GoFirstPage, GetShortcutCommand(ViewerCommand.GoFirstPage), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.End, ViewerCommand.GoLastPage, GetShortcutCommand(ViewerCommand.GoLastPage), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Right, ViewerCommand.GoHistoryNext, GetShortcutCommand(ViewerCommand.GoHistoryNext), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Left, ViewerCommand.GoHistoryBack, GetShortcutCommand(ViewerCommand.GoHistoryBack), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Add, ViewerCommand.ZoomIn, GetShortcutCommand(ViewerCommand.ZoomIn), true));
            // Ctrl+Add (numeric keypad) and Ctrl+Oemplus (main keyboard) are different Keys
            // values, so both are kept and ZoomIn ends up with two entries; the same holds for
            // ZoomOut below.
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Oemplus, ViewerCommand.ZoomIn, GetShortcutCommand(ViewerCommand.ZoomIn), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.Subtract, ViewerCommand.ZoomOut, GetShortcutCommand(ViewerCommand.ZoomOut), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.OemMinus, ViewerCommand.ZoomOut, GetShortcutCommand(ViewerCommand.ZoomOut), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.D0, ViewerCommand.ZoomReset, GetShortcutCommand(ViewerCommand.ZoomReset), true));
            // D0 and NumPad0 are also distinct keys, so ZoomReset has two entries as well.
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.NumPad0, ViewerCommand.ZoomReset, GetShortcutCommand(ViewerCommand.ZoomReset), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.M, ViewerCommand.SetViewTypeContinuous, GetShortcutCommand(ViewerCommand.SetViewTypeContinuous), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.S, ViewerCommand.SetViewTypeSinglePage, GetShortcutCommand(ViewerCommand.SetViewTypeSinglePage), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.I, ViewerCommand.SetViewTypeMultiPage, GetShortcutCommand(ViewerCommand.SetViewTypeMultiPage), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.O, ViewerCommand.OpenReport, GetShortcutCommand(ViewerCommand.OpenReport), true));
            AddShortcutCommand(new ViewerShortcut(Keys.F5, ViewerCommand.RefreshReport, GetShortcutCommand(ViewerCommand.RefreshReport), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.G, ViewerCommand.FocusOnPageNumber, GetShortcutCommand(ViewerCommand.FocusOnPageNumber), true));
            AddShortcutCommand(new ViewerShortcut(Keys.Control | Keys.C, ViewerCommand.CopySelection, GetShortcutCommand(ViewerCommand.CopySelection), true));
        }

        /// <summary>
        /// Matches the full key value exactly, so Ctrl+Shift+P does not hit the Ctrl+P entry.
        /// Returns null when no entry has these keys or when the entry that has them is disabled.
        /// </summary>
        internal ViewerShortcut GetViewerShortcut(Keys keys)
        {
            return _viewerShortcuts.FirstOrDefault(c => c.Keys == keys && c.Enable);
        }

        /// <summary>
        /// Ignores Enable, so a disabled shortcut is still found. For a command with two entries,
        /// such as ZoomIn, it returns the first one added (Ctrl+Add). Returns null when the command
        /// has no entry.
        /// </summary>
        internal ViewerShortcut GetViewerShortcut(ViewerCommand viewerCommand)
        {
            return _viewerShortcuts.FirstOrDefault(c => c.ViewerCommand == viewerCommand);
        }

        internal IEnumerable<ViewerShortcut> GetViewerShortcuts()
        {
            // Returns the internal list itself rather than a copy, so callers see later changes to
            // Enable.
            return _viewerShortcuts ?? new List<ViewerShortcut>();
        }

        /// <summary>
        /// Disabling keeps the entries, so the keys stay bound but are skipped by the key lookup;
        /// unknown commands are ignored.
        /// </summary>
        internal void EnableShortcutCommand(ViewerCommand viewerCommand, bool enable)
        {
            foreach (var itemToEdit in _viewerShortcuts.Where(c => c.ViewerCommand == viewerCommand))
            {
                // Affects every entry for the command; disabling ZoomIn turns off both Ctrl+Add
                // and Ctrl+Oemplus.
                itemToEdit.Enable = enable;
            }
        }

        /// <summary>
        /// Registration is unique by key, not by command; a second binding for keys already
        /// present is silently ignored.
        /// </summary>
        private void AddShortcutCommand(ViewerShortcut viewerShortcut)
        {
            var shortcutCommand =
                _viewerShortcuts.FirstOrDefault(c => c.Keys == viewerShortcut.Keys);
            if (shortcutCommand == null)
            {
                _viewerShortcuts.Add(viewerShortcut);
            }

        }

        /// <summary>
        /// Every command registered in InitializeShortcutTable has a case here. Any other command
        /// gives null, which would leave an entry whose Action is null.
        /// </summary>
        private System.Action GetShortcutCommand(ViewerCommand viewerCommand)
        {
            switch (viewerCommand)
            {
                case ViewerCommand.Print:
                    return SafeExecuteCommand(_toolbar.Print);
                case ViewerCommand.GoPreviousPage:
                    return SafeExecuteCommand(_toolbar.GoPreviousPage);
                case ViewerCommand.GoNextPage:
                    return SafeExecuteCommand(_toolbar.GoNextPage);
                case ViewerCommand.ToggleTOC:
                    return SafeExecuteCommand(_toolbar.ToggleTOC);
                case ViewerCommand.DisplayFindDialog:
                    return SafeExecuteCommand(_toolbar.DisplayFindDialog);
                case ViewerCommand.GoFirstPage:
                    return SafeExecuteCommand(_toolbar.GoFirstPage);
                case ViewerCommand.GoLastPage:
                    return SafeExecuteCommand(_toolbar.GoLastPage);
                case ViewerCommand.GoHistoryNext:
                    return SafeExecuteCommand(_toolbar.GoHistoryNext);
                case ViewerCommand.GoHistoryBack:
                    return SafeExecuteCommand(_toolbar.GoHistoryBack);
                case ViewerCommand.ZoomIn:
                    return SafeExecuteCommand(_toolbar.ZoomIn);
                case ViewerCommand.ZoomOut:
                    return SafeExecuteCommand(_toolbar.ZoomOut);
                case ViewerCommand.ZoomReset:
                    return SafeExecuteCommand(_toolbar.ZoomReset);
                case ViewerCommand.SetViewTypeContinuous:
                    // The three view-type commands share the SetViewType command and differ only
                    // in the parameter object. That object is built once here, and the same
                    // instance is passed on every press.
                    return SafeExecuteCommand(_toolbar.SetViewType, new ViewTypeParameters(GrapeCity.Viewer.Common.Model.ViewType.Continuous));
                case ViewerCommand.SetViewTypeSinglePage:
                    return SafeExecuteCommand(_toolbar.SetViewType, new ViewTypeParameters(GrapeCity.Viewer.Common.Model.ViewType.SinglePage));
                case ViewerCommand.SetViewTypeMultiPage:
                    return SafeExecuteCommand(_toolbar.SetViewType, new ViewTypeParameters(GrapeCity.Viewer.Common.Model.ViewType.MultiplePages, 2, 2));
                case ViewerCommand.OpenReport:
                    return SafeExecuteCommand(_toolbar.OpenReport);
                case ViewerCommand.RefreshReport:
                    return SafeExecuteCommand(_toolbar.RefreshReport);
                case ViewerCommand.FocusOnPageNumber:
                    return SafeExecuteCommand(_toolbar.FocusOnPageNumber);
                case ViewerCommand.CopySelection:
                    return SafeExecuteCommand(_toolbar.CopySelection);
                default:
                    return null;
            }
        }
    }
}
