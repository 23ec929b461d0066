/*
 * Lists the bands of the banded list component in the nested order they appear from top to bottom:
 * list header, group headers, detail, group footers and list footer.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.DataSources.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System.ComponentModel.Design;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ReportTreeUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommands;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.VisualStyle;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
    [ToolboxItem(false), Guid("4CFF6871-FF22-4a0e-BE20-9C882AFAD2BA"), DesignerName("BandedList"),
    EditorBrowsable(EditorBrowsableState.Never), ToolboxBitmap(typeof(ToolboxResources), "bandedList.bmp")]
    internal sealed partial class BandedListDesigner :
        CompositeReportItemDesignerBase, IValidateable, IComponentUpdateProvider,
        IFixedSizeDesigner, IWizardProvider, IDataSetItemDropHost, ILocalizationResources
    {
        /// <summary>
        /// An iterator, so the bands are read from the component afresh each time it is enumerated,
        /// and bands that are null are skipped. With groups G1 and G2 it yields Header, G1.Header,
        /// G2.Header, Detail, G2.Footer, G1.Footer, Footer.
        /// </summary>
        private IEnumerable<Band> BandsTreeEnumeration
        {
            get
            {
                if (_bandedListComponent.Header != null)
                    yield return _bandedListComponent.Header;
                if (_bandedListComponent.Groups != null)
                {
                    // Group headers follow the collection order, so the outer group's header comes
                    // first, above the inner ones.
                    foreach (Group group in _bandedListComponent.Groups)
                        if (group.Header != null)
                            yield return group.Header;
                }
                // The detail band sits between all group headers and all group footers, in the
                // innermost position.
                if (_bandedListComponent.Detail != null)
                    yield return _bandedListComponent.Detail;
                if (_bandedListComponent.Groups != null)
                {
                    // Footers are walked backwards so the inner group's footer closes before the
                    // outer one's, mirroring the header order.
                    for (int i = _bandedListComponent.Groups.Count - 1; i >= 0 ; i--)
                        if (_bandedListComponent.Groups[i].Footer != null)
                            yield return _bandedListComponent.Groups[i].Footer;
                }
                if (_bandedListComponent.Footer != null)
                    yield return _bandedListComponent.Footer;
            }
        }
    }
}
