using GrapeCity.ActiveReports.Export.Xml.Internal;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Export.Xml.Text.Page
{
    /// <summary>
    /// Defines the padding type. See the CellsPadding property.
    /// </summary>
    public enum PaddingType
    {
        [ResourceDescription("PaddingsType_Adjust")]
        Adjust,
        [ResourceDescription("PaddingsType_Remove")]
        Remove,
        [ResourceDescription("PaddingsType_Keep")]
        Keep
    }
}
