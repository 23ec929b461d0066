/*
 * Pairs command numbers 298 and 299 with the guidVSStandardCommandSet97 group to form CommandIDs
 * for the multi-level undo and redo list commands.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	using System.ComponentModel.Design;

	internal static class StandardCommandsEx
{
	internal const int cmdidMultiLevelUndoList = 298;
	internal const int cmdidMultiLevelRedoList = 299;
	public static readonly CommandID MultiLevelUndoList = new(Guids.guidVSStandardCommandSet97, cmdidMultiLevelUndoList);
	public static readonly CommandID MultiLevelRedoList = new(Guids.guidVSStandardCommandSet97, cmdidMultiLevelRedoList);
}
}
