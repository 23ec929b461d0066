namespace GrapeCity.ActiveReports.Design.Resources
{
    /// <summary>
    /// The data set smart panel's strings under the name its pages read them by: the same
    /// members as <see cref="SmartPanels.DataSet"/>, which holds them (written for the build:
    /// declared in no file of the tree).
    /// </summary>
    internal class DataSetSmartPanel : SmartPanels.DataSet
    {
    }
}
