/// <summary>
/// Key kinds, where Invalid is -1 so that it stays distinct from None at zero.
/// </summary>
internal enum KeyType
{
    None = 0,
    VersionUpKey = 1,
    Key2 = 2,
    Invalid = -1
}
