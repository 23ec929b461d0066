/*
 * Holds a name together with its data as a JSON string.
 */
namespace GrapeCity.ActiveReports.Core.Export.Html.Page
{
    public class DataInfo
    {
        public string Name { get; set; }
        public string JsonData { get; set; }
    }
}
