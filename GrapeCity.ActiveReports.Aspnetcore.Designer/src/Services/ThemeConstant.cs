namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Services
{
	/// <summary>
	/// Represents a theme constant.
	/// </summary>
	[System.Obsolete]
	public sealed class ThemeConstant
	{
		/// <summary>
		/// Gets or sets the key of a theme constant.
		/// </summary>
		public string Key { get; set; }
		/// <summary>
		/// Gets or sets the value of a theme constant.
		/// </summary>
		public string Value { get; set; }
	}
}
