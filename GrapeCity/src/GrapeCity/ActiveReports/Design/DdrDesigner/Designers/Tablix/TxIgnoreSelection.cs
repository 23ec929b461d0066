using GrapeCity.ActiveReports.Design.DdrDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
	/// <exclude />
	internal class TxIgnoreSelection
	{
	}
}
