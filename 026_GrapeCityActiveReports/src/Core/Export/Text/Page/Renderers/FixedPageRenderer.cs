namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	/// <summary>
	/// Writes fixed pages as XML from their data tree (see DataMemberXmlRenderer).
	/// </summary>
	internal sealed class FixedPageRenderer : DataMemberXmlRenderer
	{
		public static readonly FixedPageRenderer Instance = new FixedPageRenderer();
	}
}
