namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// The chart as its items see it: the engine (<see cref="SharpGraphCore"/>) and the Windows
	/// control that wraps it both implement it. Written from the members its callers use.
	/// </summary>
	public interface ISharpGraph
	{
		/// <summary>Redraws the chart.</summary>
		void Invalidate();
	}
}
