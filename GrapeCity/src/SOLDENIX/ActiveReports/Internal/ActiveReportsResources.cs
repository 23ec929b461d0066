/*
 * Declares an internal subclass of the base resources type that adds no members.
 */
namespace GrapeCity.ActiveReports.Internal
{
	//ActiveReports 18 VisualStudio
	internal class ActiveReportsResources : GrapeCity.ActiveReports.Resources
	{
		/// <summary>
		/// Adds nothing, so all setup comes from the base parameterless constructor.
		/// </summary>
		public ActiveReportsResources()
		{
		}
	}
}
