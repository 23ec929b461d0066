/*
 * Bit flags that can be combined with bitwise OR; the values leave bits one to three unused.
 */
using System;

[Flags]
internal enum FeatureFlags
{
    None = 0,
    Bit0 = 1,
    Bit4 = 0x10,
    Bit5 = 0x20
}
