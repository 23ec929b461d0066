/*
 * Directory entry kinds stored as one byte, from Invalid (0) to Root (5).
 */
namespace GrapeCity.CompoundDocument.Managed
{
    enum EntryType : byte
    {
        Invalid,
        Storage,
        Stream,
        LockBytes,
        Property,
        Root
    }
}
