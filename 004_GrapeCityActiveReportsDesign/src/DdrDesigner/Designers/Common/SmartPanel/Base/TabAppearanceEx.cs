/*
 * Lists four tab appearances, Normal through None, numbered 0 to 3 in declaration order.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    internal enum TabAppearanceEx
    {
        Normal,
        Buttons,
        FlatButtons,
        None
    }
}
