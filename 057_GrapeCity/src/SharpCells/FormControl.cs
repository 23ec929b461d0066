/*
 * Form control kinds numbered 0 to 9 in alphabetical order, with ButtonControl first and Spinner
 * last.
 */
namespace GrapeCity.SharpCells
{
    internal enum FormControl
    {
        ButtonControl = 0,
        CheckBox = 1,
        DropDown = 2,
        EditBox = 3,
        GroupBox = 4,
        Label = 5,
        ListBox = 6,
        OptionButton = 7,
        ScrollBar = 8,
        Spinner = 9,
    }
}
