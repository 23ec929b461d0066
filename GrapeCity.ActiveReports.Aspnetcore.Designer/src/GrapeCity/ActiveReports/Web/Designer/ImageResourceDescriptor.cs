namespace GrapeCity.ActiveReports.Web.Designer
{
	/// <summary>
	/// An image listed as a resource, with its MIME type and a thumbnail (declared nowhere: written from
	/// ImageResourceRepository, which builds it).
	/// </summary>
	public class ImageResourceDescriptor : ResourceDescriptor
	{
		public string ContentType { get; set; }
		public Thumbnail Thumbnail { get; set; }
	}
}
