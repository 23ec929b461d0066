/*
 * Contract for building a component as a TableLayoutPanel.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views.Common
{
    internal interface IGeneralComponent
    {
        TableLayoutPanel CreateComponent();
    }
}
