/*
 * Red-black tree colour of a directory entry, stored as one byte; Red is 0, Black 1.
 */
namespace GrapeCity.CompoundDocument.Managed
{
    enum DirColor : byte
    {
        Black = 1,
        Red = 0
    }
}
