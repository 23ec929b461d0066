namespace GrapeCity.ActiveReports.Export.Pdf.Settings
{
	/// <summary>
	/// Security settings of the page PDF export (<see cref="Page.PdfSettings.SecurityInfo"/>): encryption
	/// with AES-256 when <see cref="Encrypt"/> is set.
	/// </summary>
	public sealed class SecurityInfo
	{
		public bool Encrypt { get; set; }
		public string OwnerPassword { get; set; } = "";
		public string UserPassword { get; set; } = "";
		public PdfPermissions Permissions { get; set; } = PdfPermissions.Default;
	}
}
