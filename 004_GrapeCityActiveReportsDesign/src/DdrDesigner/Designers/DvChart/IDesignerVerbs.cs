/*
 * Declares one read-only collection of designer verbs, so that chart designer types can expose
 * their commands through a single common member.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel;
using AR = GrapeCity.ActiveReports;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal interface IDesignerVerbs
    {
        DesignerVerbCollection Verbs { get; }
    }
}
