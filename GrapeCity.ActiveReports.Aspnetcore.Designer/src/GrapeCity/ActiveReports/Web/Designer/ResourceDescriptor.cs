namespace GrapeCity.ActiveReports.Web.Designer
{
	/// <summary>
	/// A resource of the designer's store (an image, theme, data set template ...) as the resource providers list and
	/// describe it (declared nowhere: written from the repositories and converters that build and write it).
	/// </summary>
	public class ResourceDescriptor
	{
		public string Id { get; set; }
		public string Name { get; set; }
	}
}
