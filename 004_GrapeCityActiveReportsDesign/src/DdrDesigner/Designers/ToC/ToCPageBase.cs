/*
 * Shared base for the table-of-contents smart panel pages: it passes the service provider and a
 * per-page UI state name to ItemBasePage and keeps the TocDesigner that subclasses read when
 * building their controls.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Design.Core;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Core.Services.Theme;
using GrapeCity.ActiveReports.Design.Models;
using System.Windows.Forms.VisualStyles;
using GrapeCity.ActiveReports.Design.Previewer;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{
    internal static partial class ToCPages
    {
        internal abstract class ToCPageBase : ItemBasePage<ItemDesignerBase>
        {
            protected TocDesigner TocDesigner { get; private set; }

            /// <summary>
            /// A null designer fails at once with ArgumentNullException rather than later, when a
            /// page reads TocDesigner.
            /// </summary>
            protected ToCPageBase(IServiceProvider provider, TocDesigner designer, string uiStateName)
                : base(provider, uiStateName)
            {
                if (designer == null)
                    throw new ArgumentNullException("designer");

                TocDesigner = designer;
            }
        }
    }
}
