namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	/// <summary>
	/// Writes lists as XML from their data tree (see DataMemberXmlRenderer).
	/// </summary>
	internal sealed class ListRenderer : DataMemberXmlRenderer
	{
		public static readonly ListRenderer Instance = new ListRenderer();
	}
}
