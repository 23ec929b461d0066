namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// The sort order of a category or detail encoding.
    /// </summary>
    public enum SortType
    {
        None,
        Ascending,
        Descending,
        Unsorted
    }
}
