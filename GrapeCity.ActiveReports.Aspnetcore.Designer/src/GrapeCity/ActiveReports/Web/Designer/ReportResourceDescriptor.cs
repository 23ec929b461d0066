using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Web.Designer
{
	/// <summary>
	/// A report listed as a resource (a master report, a template): its type and thumbnail (declared nowhere: written
	/// from ResourceService and ReportResourceDescriptorJsonConverter).
	/// </summary>
	public class ReportResourceDescriptor : ResourceDescriptor
	{
		public string Description { get; set; }
		public ReportType ReportType { get; set; }
		public Thumbnail Thumbnail { get; set; }
	}
}
