/*
 * Enumerates format categories and border line styles for a format dialog. Border values run from
 * 0x00 to 0x0d, and Undefined is -1, outside that range.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
  
  internal enum FormatCategory
  {
    General = 0,
    Number = 1,
    Currency = 2,
    Date = 3,
    Time = 4,
    Percentage = 5,
    Custom = 6,
  }

  internal enum FormatDialogBorderLineStyle
  {
    Undefined = -1,
    None = 0x00,
    Solid = 0x01,
    Dash = 0x02,
    Dot = 0x03,
    DashDot = 0x04,
    DashDotDot = 0x05,
    Double = 0x06,
    ThickSolid = 0x07,
    ThickDash = 0x08,
    ThickDot = 0x09,
    ThickDashDot = 0x0a,
    ThickDashDotDot = 0x0b,
    ThickDouble = 0x0c,
    ExtraThickSolid = 0x0d,
  }
}
