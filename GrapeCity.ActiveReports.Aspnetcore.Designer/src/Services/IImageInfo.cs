namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Provides information about image.
	/// </summary>
	[System.Obsolete]
	public interface IImageInfo
	{
		/// <summary>
		/// Gets or sets identifier of a image.
		/// </summary>
		string Id { get; set; }
		/// <summary>
		/// Gets or sets name of a image.
		/// </summary>
		string Name { get; set; }
		/// <summary>
		/// Gets or sets image thumbnail data.
		/// </summary>
		byte[] Thumbnail { get; set; }
		/// <summary>
		/// Gets or sets image content type.
		/// </summary>
		string ContentType { get; set; }
	}
}
