/*
 * Gives a WinForms LinkLabel a named link. The first existing link is renamed, and a new link is
 * added only when there is none, so repeated calls add at most one link.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal static class LinkLabelExtention
    {
        public static void AddLink(this LinkLabel label, string name)
        {
            // When there are several links, only the first is renamed and the rest keep their
            // names.
            if (label.Links.Count > 0)
            {
                label.Links[0].Name = name;
            }
            else
            {
                label.Links.Add(new LinkLabel.Link { Name = name});
            }
        }
    }
}
