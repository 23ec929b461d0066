/*
 * Cell value codes; Null is 0, and each error kind has its own distinct code.
 */
namespace GrapeCity.SharpCells
{
    enum BoolErr
    {
        // bool codes
        Null = 0x00,

        // error codes
        Div0 = 0x07,
        Value = 0x0F,
        Ref = 0x17,
        Name = 0x1D,
        Num = 0x24,
        NA = 0x2A
    }
}
