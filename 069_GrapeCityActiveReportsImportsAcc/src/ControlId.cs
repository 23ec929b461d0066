/*
 * Gives names to the numeric control type codes. ControlFactory casts a control's ControlType byte
 * to this enum and uses the result to choose a wrapper class.
 */
namespace GrapeCity.ActiveReports.Imports.Access
{
    // ReSharper disable InconsistentNaming
    internal enum ControlId
    {
        Label = 100,
        Rectangle = 101,
        Line = 102,
        Image = 103,
        CommandButton = 104,
        OptionButton = 105,
        CheckBox = 106,
        OptionGroup = 107,
        BoundObjectFrame = 108,
        TextBox = 109,
        ListBox = 110,
        ComboBox = 111,
        Subform = 112,
        /// <summary>
        /// The codes are not contiguous, so casting a number that has no member here, such as 113,
        /// gives an unnamed value that falls through to the factory's default case.
        /// </summary>
        ObjectFrame = 114,
        PageBreak = 118, 
        CustomControl = 119,
        ToggleButton = 122,
        TabCtl = 123,
        Page = 124,
    }
    // ReSharper restore InconsistentNaming
}
