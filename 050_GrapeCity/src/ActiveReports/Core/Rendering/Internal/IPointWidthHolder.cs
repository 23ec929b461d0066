namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Basic contract for axes supporting "fixed point range".
	/// </summary>
	internal interface IPointWidthHolder
	{
		float PointWidth
		{
			get;
			set;
		}
	}
}
