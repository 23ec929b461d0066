/*
 * Builds the property pages for a table of contents report item, one page per panel name: general,
 * visibility, appearance and data output. Every page derives from ToCPageBase, which requires a
 * non-null TocDesigner and keeps it for InitializeControls. The general, visibility and data
 * output pages build their editors from TocDesigner.ReportItem. The appearance page binds its
 * style editors to the item passed in.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{
    using System;
    using System.Windows.Forms;
    using Services.UI.DesignerActionUI.Controls;
    using GrapeCity.ActiveReports.Design.Resources;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

    internal static class ToCPages
    {
        /// <summary>
        /// The panel name string is passed to ItemBasePage, and the designer is checked here before
        /// being stored.
        /// </summary>
        internal abstract class ToCPageBase : ItemBasePage<ItemDesignerBase>
        {
            protected ToCPageBase(IServiceProvider serviceProvider, TocDesigner designer, string panelName) : base(serviceProvider, panelName)
            {
                if (designer == null)
                {
                    throw new ArgumentNullException(nameof(designer));
                }

                TocDesigner = designer;
            }

            protected TocDesigner TocDesigner { get; }
        }

        internal class GeneralPage : ToCPageBase
        {
            public GeneralPage(IServiceProvider serviceProvider, TocDesigner designer) : base(serviceProvider, designer, "General_Panel")
            {
            }


            protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase item)
            {
                // The editor is bound to the designer's report item, not the item parameter.
                controls.Add(new ReportItemNameAndToolTipEditor(ServiceProvider, TocDesigner.ReportItem));
            }
        }

        internal class VisibilityPage : ToCPageBase
        {
            public VisibilityPage(IServiceProvider serviceProvider, TocDesigner designer) : base(serviceProvider, designer, "Visibility_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase item)
            {
                // The visibility settings are wrapped together with their owning report item
                // before being handed to the editor.
                controls.Add(new VisibilityEditor(ServiceProvider, new VisibilityWrapper(TocDesigner.ReportItem.Visibility, TocDesigner.ReportItem)));
            }
        }

        internal class AppearancePage : ToCPageBase
        {
            public AppearancePage(IServiceProvider serviceProvider, TocDesigner designer) : base(serviceProvider, designer, "Appearance_Panel")
            {
            }


            protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase item)
            {
                // Border
                controls.Add(new ControlGroupHeadingLabel(ServiceProvider)
                {
                    Text = CommonSmartPanel.Border
                });
                // Border style and width sit side by side in one table row, indented one level
                // beneath the heading.
                controls.Add((
                    TableLayoutContainer.Create(ServiceProvider,
                        new[,]
                        {
                            {
                                CreateEditor(CommonSmartPanel.BorderStyleLabel, item, Styles.BorderStyle),
                                CreateEditor(CommonSmartPanel.BorderWidthLabel, item, Styles.BorderWidth)
                            }
                        }
                    )).Indent(1));

                // Border - Color
                controls.Add(CreateEditor(CommonSmartPanel.BorderColorLabel, item, Styles.BorderColor).Indent(1));

                // Background
                controls.Add(new ControlGroupHeadingLabel(ServiceProvider)
                {
                    Text = CommonSmartPanel.BackgroundLabel
                });
                // Unlike the border editors, this result is not passed to controls.Add. It is only
                // indented after AddEditor returns.
                AddEditor(CommonSmartPanel.BackgroundColorLabel, item, Styles.BackgroundColor).Indent(1);
            }
        }

        internal class DataOutputPage : ToCPageBase
        {
            public DataOutputPage(IServiceProvider serviceProvider, TocDesigner designer) : base(serviceProvider, designer, "DataOutput_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase item)
            {
                // Both boolean flags are passed as true to the editor for element name and output.
                controls.Add(new ElementNameAndOutputEditor(ServiceProvider, TocDesigner.ReportItem, true, true));
            }
        }
    }
}
