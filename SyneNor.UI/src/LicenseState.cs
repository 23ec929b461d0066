/// <summary>
/// License statuses with values that are not contiguous; LicenseViewModel exposes them as integers
/// through StateCode.
/// </summary>
internal enum LicenseState
{
    None = 0,
    Invalid = 1,
    Expired = 2,
    Lapsed = 5,
    Valid = 10
}
