/*
 * Data region kind. Each value tags one result descriptor type.
 */
namespace GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder
{
    public enum DataRegionBuilderType
    {
        Chart,
        Table,
        Tablix
    }
}
