/*
 * A command bar entry whose text is fixed to a single dash.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class CommandBarSeparator : CommandBarItem
	{
		public CommandBarSeparator() : base("-")
		{
		}
	}
}
