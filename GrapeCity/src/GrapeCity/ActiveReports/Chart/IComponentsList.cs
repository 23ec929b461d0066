namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// A collection of named chart components that can be emptied as a whole.
	/// </summary>
	public interface IComponentsList
	{
		/// <summary>Removes all components.</summary>
		void Clear();
	}
}
