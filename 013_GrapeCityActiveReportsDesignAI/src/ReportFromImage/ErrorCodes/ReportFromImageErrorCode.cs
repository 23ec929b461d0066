/*
 * Failure kinds for ReportFromImageException. MissingOCRCredentials is 0.
 */
namespace GrapeCity.ActiveReports.Design.AI.ReportFromImage.ErrorCodes
{
    public enum ReportFromImageErrorCode
    {
        MissingOCRCredentials = 0,
        SettingNameNotFound
    }
}
