/*
 * Enumerates seven value format categories, with General at zero and Custom last.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

#pragma warning disable 1591

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal enum FormatCategory
	{
		General,
		Number,
		Currency,
		Date,
		Time,
		Percentage,
		Custom
	}
}
