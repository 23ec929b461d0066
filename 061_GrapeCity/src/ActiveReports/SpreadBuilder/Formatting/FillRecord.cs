/*
 * Empty abstract base from which PatternFill derives; it holds no state.
 */
namespace GrapeCity.ActiveReports.SpreadBuilder.Internal
{
    internal abstract class FillRecord
    {
        protected FillRecord()
        {
        }
    }
}
