using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    /// <summary>
    /// The status bar's resize corner (written from its callers, StatusBar and 078's StatusBarControl):
    /// a picture box that takes the mouse itself (the status bar sizes the form from its MouseDown,
    /// MouseMove and MouseUp with the mouse captured), so it answers hit tests as a client area.
    /// </summary>
    internal class PassThroughPictureBox : PictureBox
    {
    }
}
