/*
 * Connects the delete and clipboard commands of the report component tray to the tray's own
 * operations. Paste is enabled only when the clipboard holds the designer-components format, while
 * Delete, Copy and Cut are all enabled by the tray's CanDelete.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
	using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
	using System;
	using System.ComponentModel.Design;
	using System.Windows.Forms;

	internal sealed class TrayCommandProcessor : StandardCommandProcessor
	{
		private readonly ReportComponentTray _tray;

		public TrayCommandProcessor(ReportComponentTray tray, ReportDesigner designer)
		{
			if (tray == null)
				throw new ArgumentNullException("tray");
			_tray = tray;

			InitializeHandlersMap();
		}

		private static bool CanPaste()
		{
			IDataObject dataObject = Clipboard.GetDataObject();
			// Either a null data object or a missing component format disables Paste.
			return dataObject != null && dataObject.GetData("CF_ARDESIGNERCOMPONENTS") != null;
		}

		private bool CanDelete()
		{
			return _tray.CanDelete();
		}

		private void InitializeHandlersMap()
		{
			// Only these four commands are handled, so any other mapped shortcut makes
			// ProcessCmdKey return false.
			AddMenuCommandHandler(StandardCommands.Delete, a => _tray.OnDelete());
			AddMenuCommandHandler(StandardCommands.Copy, a => _tray.OnCopy());
			AddMenuCommandHandler(StandardCommands.Paste, a => _tray.OnPaste());
			AddMenuCommandHandler(StandardCommands.Cut, a => _tray.OnCut());

			AddStateHandler(StandardCommands.Paste, CanPaste, ConstantFunc(false));
			AddStateHandler(StandardCommands.Delete, CanDelete, ConstantFunc(false));
			AddStateHandler(StandardCommands.Copy, CanDelete, ConstantFunc(false));
			AddStateHandler(StandardCommands.Cut, CanDelete, ConstantFunc(false));
		}
	}
}
