/*
 * Band kinds of a banded list, HeaderBand or FooterBand. The using static directive brings the
 * static and nested members of BandedListDesigner into scope in this file.
 */
using GrapeCity.ActiveReports.Design.Controls;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    internal enum BandType
    {
        HeaderBand,
        FooterBand
    }
}
