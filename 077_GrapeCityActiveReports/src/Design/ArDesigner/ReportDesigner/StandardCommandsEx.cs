/*
 * Builds CommandIDs for the multi-level undo and redo list commands under the Visual Studio 97
 * standard command set guid, keeping the raw ids 298 and 299 as internal constants.
 */
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal static class StandardCommandsEx
	{
		internal const int cmdidMultiLevelUndoList = 298;
		internal const int cmdidMultiLevelRedoList = 299;

		public static readonly CommandID MultiLevelUndoList = new CommandID(Guids.guidVSStandardCommandSet97, cmdidMultiLevelUndoList);
		public static readonly CommandID MultiLevelRedoList = new CommandID(Guids.guidVSStandardCommandSet97, cmdidMultiLevelRedoList);
	}
}
