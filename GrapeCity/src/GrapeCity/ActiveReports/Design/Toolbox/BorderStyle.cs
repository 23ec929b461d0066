/*
 * Toolbox border style: Normal or Flat.
 */
namespace GrapeCity.ActiveReports.Design.Toolbox;

internal enum BorderStyle
{
	Normal,
	Flat
}
