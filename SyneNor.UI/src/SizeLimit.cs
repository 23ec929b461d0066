/// <summary>
/// Size bounds with a minimum of 16 (0x10) and a maximum of 100.
/// </summary>
internal enum SizeLimit
{
    MinSize = 0x10,
    MaxSize = 100
}
