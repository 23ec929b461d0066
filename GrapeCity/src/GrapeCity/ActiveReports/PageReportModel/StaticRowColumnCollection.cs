/*
 * Typed ItemCollection of StaticRowColumn whose constructor is internal, so only this assembly can
 * create instances.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
    [System.Serializable]
    public sealed class StaticRowColumnCollection : ItemCollection<StaticRowColumn>
    {
        internal StaticRowColumnCollection()
        {
        }
    }
}
