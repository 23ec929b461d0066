/*
 * Holds the MIME type strings used for response content and maps a file extension to an image
 * type. Ext2Mime compares the extension exactly, dot included and case-sensitive, and falls back
 * to text/html.
 */
namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
  /// <summary>
  /// Mime types of response content
  /// </summary>
  internal static class MimeTypes
  {
    public const string ImageJpeg = "image/jpeg";
    public const string ImagePng = "image/png";
    public const string ImageBmp = "image/bmp";
    public const string TextHtml = "text/html";
    public const string Mht = "message/rfc822";
    public const string TextCsv = "text/csv";
    public const string TextPlain = "text/plain";
    public const string ApplicationPdf = "application/pdf";
    public const string ApplicationExcel = "application/vnd.ms-excel";
    public const string ApplicationMsWord = "application/msword";
    public const string ApplicationWord = "application/word";
    public const string ApplicationJson = "application/json";
    public const string ApplicationXml = "application/xml";
    public const string ApplicationOpenXmlSpreadsheet = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"; // officedocument.spreadsheetml. See https://docs.microsoft.com/en-us/openspecs/office_standards/ms-xlsb/b9ec509a-235d-424e-871d-f8e721106501
    public const string ApplicationZip = "application/zip";
    public const string ImageTiff = "image/tiff";
    public const string ImageSvg = "image/svg+xml";

    /// <summary>
    /// For example ".png" gives image/png, while ".PNG", "png", an unknown extension or null all
    /// give text/html.
    /// </summary>
    public static string Ext2Mime(string ext)
    {
      switch (ext)
      {
        case ".bmp":
          return ImageBmp;
      }

      switch (ext)
      {
        case ".png":
          return ImagePng;
      }

      switch (ext)
      {
        case ".tiff":
          return ImageTiff;
      }

      switch (ext)
      {
        // Both spellings of the JPEG extension map to image/jpeg.
        case ".jpg":
        case ".jpeg":
          return ImageJpeg;
        case ".svg":
          return ImageSvg;
      }

      // Any extension not matched above, including ".gif", is served as HTML.
      return TextHtml;
    }
  }
}
