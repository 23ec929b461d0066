namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Enumerates the designer tabs.
	/// </summary>
	public enum DesignerTab
	{
		/// <summary>
		/// Designer tab.
		/// </summary>
		Designer = 0,
		/// <summary>
		/// Script tab.
		/// </summary>
		Script = 1,
		/// <summary>
		/// Preview tab.
		/// </summary>
		Preview = 2
	}
}
