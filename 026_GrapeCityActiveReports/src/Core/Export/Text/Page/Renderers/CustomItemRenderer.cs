namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	/// <summary>
	/// Writes custom report items as XML from their data tree (see DataMemberXmlRenderer).
	/// </summary>
	internal sealed class CustomItemRenderer : DataMemberXmlRenderer
	{
		public static readonly CustomItemRenderer Instance = new CustomItemRenderer();
	}
}
