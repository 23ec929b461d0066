// Written for the build: the column numbers of the keyboard table (KeyboardTable.AddTableFields:
// number, name, type, then 16 colours) that the keyboard import reads by name.
namespace Teltavik.Slp.AppLogic
{
    public enum KEYBOARD_FIELDS : int
    {
        KeyboardNo = 0,
        KeyboardType = 2,
        BackgroundColour = 3,
        PageTextColour = 18,
    }
}
