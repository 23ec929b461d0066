/*
 * Outcome of checking a name: Ok, NonUniq or Invalid; because Ok is zero, a result left at its
 * default reads as success, so it must be assigned explicitly.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.ArDesigner.Editor;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.AI.Reporting;

#pragma warning disable CS1591
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal enum NameValidationResult
	{
		Ok,
		NonUniq,
		Invalid
	}
}
