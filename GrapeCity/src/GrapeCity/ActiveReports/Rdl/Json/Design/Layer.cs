namespace GrapeCity.ActiveReports.Rdl.Json.Design
{
	/// <summary>
	/// The RDLX-JSON form of Layer, as the report serializers map it.
	/// </summary>
	public class Layer
	{
		public bool? DesignerDataFieldVisible { get; set; }
		public bool? DesignerLock { get; set; }
		public float? DesignerTransparency { get; set; }
		public bool? DesignerVisible { get; set; }
		public string Name { get; set; }
		public global::GrapeCity.ActiveReports.PageReportModel.TargetDevices? TargetDevice { get; set; }
	}
}
