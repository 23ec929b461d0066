namespace GrapeCity.ActiveReports.Export.Excel.Section
{
	/// <summary>The protection that <see cref="XlsExport"/> gives the workbook it writes.</summary>
	public sealed class XlsSecurity
	{
		/// <summary>The name the write reservation shows.</summary>
		public string ProtectedBy { get; set; }

		/// <summary>The password needed to save changes.</summary>
		public string WritePassword { get; set; }

		/// <summary>The password needed to open the workbook.</summary>
		public string Password { get; set; }

		public bool ReadOnlyRecommended { get; set; }
	}
}
