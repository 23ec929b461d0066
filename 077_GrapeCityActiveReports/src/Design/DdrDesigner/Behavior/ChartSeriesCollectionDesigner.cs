using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
    /// <summary>
    /// Provides instructions on how to create and manage the event handler in a multicast situation. 
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void BehaviorDragDropEventHandler(object sender, BehaviorDragDropEventArgs e);
}
