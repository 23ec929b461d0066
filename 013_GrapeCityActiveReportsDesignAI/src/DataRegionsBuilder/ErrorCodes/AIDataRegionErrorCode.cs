/*
 * Failure kinds carried by AIDataRegionException. MissingCredentials is 0, the default.
 */
namespace GrapeCity.ActiveReports.Design.AI.DataRegionsBuilder.ErrorCodes
{
    public enum AIDataRegionErrorCode
    {
        MissingCredentials = 0,
        UndefinedProperty,
        InvalidArgument,
        OllamaMissingModelSetting,
        RequiredSettingIsNull
    }
}
