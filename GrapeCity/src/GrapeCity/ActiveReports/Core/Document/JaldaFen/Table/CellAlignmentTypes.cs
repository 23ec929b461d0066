/*
 * Three cell alignment positions, Near, Center and Far, hidden from editor browsing.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Document.JaldaFen.Table
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum CellAlignmentTypes
	{
		Near,
		Center,
		Far
	}
}
