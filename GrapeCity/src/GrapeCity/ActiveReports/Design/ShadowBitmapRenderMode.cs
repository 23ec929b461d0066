namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// This enumarates the ShadowBitmapRenderMode.
	/// </summary>
	public enum ShadowBitmapRenderMode
	{
		/// <summary>
		/// Shadow the porition that the control shadowable.
		/// </summary>
		Shadow, 
		/// <summary>
		/// Erases the porition that the control shadowable.
		/// </summary>
		Erase
	}
}
