using VelneNo.Syntax;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal interface IConfigurable : IImport, IExport
	{
		/// <summary>
		/// Assign takes another IConfigurable, and import and export come from the VelneNo.Syntax
		/// IImport and IExport.
		/// </summary>
		void Assign(IConfigurable source);
	}
}
