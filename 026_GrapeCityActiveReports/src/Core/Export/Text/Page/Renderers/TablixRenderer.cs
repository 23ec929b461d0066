namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	/// <summary>
	/// Writes tablixes as XML from their data tree (see DataMemberXmlRenderer).
	/// </summary>
	internal sealed class TablixRenderer : DataMemberXmlRenderer
	{
		public static readonly TablixRenderer Instance = new TablixRenderer();
	}
}
