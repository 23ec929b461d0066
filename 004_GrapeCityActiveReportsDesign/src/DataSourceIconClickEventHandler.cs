
/*
 * Declares two handler signatures, one taking DataSourceIconClickEventArgs and the other taking
 * DataSourceIconClickedEventArgs.
 */
namespace GrapeCity.ActiveReports.Design
{
    public delegate void DataSourceIconClickEventHandler(object sender, DataSourceIconClickEventArgs e);

    public delegate void DataSourceIconClickedEventHandler(object sender, DataSourceIconClickedEventArgs e);

}
