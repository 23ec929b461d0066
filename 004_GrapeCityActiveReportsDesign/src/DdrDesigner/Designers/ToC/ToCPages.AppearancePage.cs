/*
 * Builds the Appearance page of the table-of-contents smart panel from editors bound to style
 * properties of the designer passed in. Controls go into the collection in this order: a Border
 * heading, a one-row table with border style and width, the border color, then a Background
 * heading and the background color. Each editor is indented one level under its heading.
 */
using System;

using GrapeCity.ActiveReports.Design.Core;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Styles;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using DesignerLabel = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.ControlGroupHeadingLabel;
using StylePropertyNames = GrapeCity.ActiveReports.Design.Styles;
using System.Windows.Forms.VisualStyles;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataBinding;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{
    internal static partial class ToCPages
    {
        /// <summary>
        /// Implements Appearance page of SmartPanel.
        /// </summary>
        internal class AppearancePage : ToCPageBase
        {
            /// <summary>
            /// The name Appearance_Panel goes to the base page as its UI state name.
            /// </summary>
            public AppearancePage(IServiceProvider provider, TocDesigner designer)
                : base(provider, designer, "Appearance_Panel")
            { }

            protected override void InitializeControls(System.Windows.Forms.Control.ControlCollection controls, ItemDesignerBase designer)
            {
                // Border
                controls.Add(new DesignerLabel(ServiceProvider) { Text = CommonSmartPanel.Border });
                // Style and width share one table row so they sit side by side; the whole table is
                // indented, not each cell.
                controls.Add(TableLayoutContainer.Create(
                    ServiceProvider,
                    new[,]
                    {
                        {
                            CreateEditor(CommonSmartPanel.BorderStyleLabel, designer, StylePropertyNames.BorderStyle),
                            CreateEditor(CommonSmartPanel.BorderWidthLabel, designer, StylePropertyNames.BorderWidth),
                        }
                    }
                ).Indent(1));
                controls.Add(CreateEditor(CommonSmartPanel.BorderColorLabel, designer, StylePropertyNames.BorderColor).Indent(1));

                // Background
                controls.Add(new DesignerLabel(ServiceProvider) { Text = CommonSmartPanel.BackgroundLabel });
                // Unlike the editors above, this result is not passed to controls.Add here.
                AddEditor(CommonSmartPanel.BackgroundColorLabel, designer, StylePropertyNames.BackgroundColor).Indent(1);
            }
        }
    }
}
