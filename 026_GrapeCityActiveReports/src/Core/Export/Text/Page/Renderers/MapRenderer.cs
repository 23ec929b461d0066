namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	/// <summary>
	/// Writes maps as XML from their data tree (see DataMemberXmlRenderer).
	/// </summary>
	internal sealed class MapRenderer : DataMemberXmlRenderer
	{
		public static readonly MapRenderer Instance = new MapRenderer();
	}
}
