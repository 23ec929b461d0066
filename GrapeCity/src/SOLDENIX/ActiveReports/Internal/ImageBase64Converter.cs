using System.ComponentModel;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// The property grid's converter of the image properties that a report keeps as Base64 text
    /// (the section report's watermark and the picture's image; written from their attributes and the
    /// designer, which name only the type): the text passes through as it is.
    /// </summary>
    internal class ImageBase64Converter : TypeConverter
    {
    }
}
