namespace GrapeCity.ActiveReports.Web.Designer
{
	/// <summary>
	/// A resource's preview picture: its bytes and MIME type (declared nowhere: written from the descriptors' callers).
	/// </summary>
	public class Thumbnail
	{
		public byte[] Data { get; set; }
		public string ContentType { get; set; }
	}
}
