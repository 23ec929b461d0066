/*
 * Declares a class that has no fields, properties or methods.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	class TxIgnoreSelection
	{
	}
}
