/*
 * Contract for items that expose an int Index, as IIndexedCollection returns.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal interface IIndexedItem
	{
		int Index { get; }
		
	}
}
