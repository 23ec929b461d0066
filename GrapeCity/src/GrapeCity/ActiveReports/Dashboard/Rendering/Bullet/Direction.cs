namespace GrapeCity.ActiveReports.Dashboard.Rendering.Bullet
{
	/// <summary>
	/// Direction for bullet text paintings
	/// </summary>
	internal enum Direction
	{
		/// <summary>
		/// Forward Mode
		/// </summary>
		Forward,
		/// <summary>
		/// Backward Mode
		/// </summary>
		Backward
	}
}
