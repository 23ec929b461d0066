/*
 * An item whose text is "-", with nothing else added.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class CommandBarSeparatorItem : CommandBarItem
    {
        public CommandBarSeparatorItem()
            : base("-")
        {
        }
    }
}
