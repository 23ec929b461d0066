/*
 * Builds the smart-panel pages for a map item's designer: general settings, visibility, appearance
 * and data output. Most pages derive from PageBase, which takes the map designer at construction
 * and stores it in MapDesigner so that InitializeControls can reach the map's report item and its
 * property descriptors. Each page fills its control collection in InitializeControls, pairing a
 * localized label with an editor bound to a designer property by name. AppearancePage is generic
 * over any item designer and binds border and background editors to style property names rather
 * than map-specific ones.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
    internal static partial class MapPages
    {
        internal abstract partial class PageBase : ItemBasePage<ItemDesignerBase>
        {
            /// <summary>
            /// The name argument is passed to ItemBasePage and identifies which panel this page is,
            /// such as "General_Panel".
            /// </summary>
            protected PageBase(IServiceProvider serviceProvider, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.MapDesigner mapDesigner, string name)
                : base(serviceProvider, name)
            {
                // A null map designer is rejected here, so derived pages can dereference
                // MapDesigner without checking.
                if (mapDesigner == null) throw new ArgumentNullException("designer");
                MapDesigner = mapDesigner;
            }
        }

        internal class GeneralPage : PageBase
        {
            public GeneralPage(IServiceProvider serviceProvider, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.MapDesigner mapDesigner)
                : base(serviceProvider, mapDesigner, "General_Panel")
            {

            }

            /// <summary>
            /// The name and tooltip editor works directly on the map's report item, while the
            /// antialiasing editors go through the designer argument.
            /// </summary>
            protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase designer)
            {
                controls.Add(new ReportItemNameAndToolTipEditor(this.ServiceProvider, this.MapDesigner.ReportItem));
                // Both editors sit in a single row, so they appear side by side. Their property
                // names come from the map designer's descriptors rather than from string literals.
                this.AddTable(new TypedValueEditor[,] {
                    {
                        this.CreateEditor(MapSmartPanel.Antialiasing, designer, this.MapDesigner.AntiAliasingProperty.Name),
                        this.CreateEditor(MapSmartPanel.AntialiasingQuality, designer, this.MapDesigner.TextAntiAliasingQualityProperty.Name)
                    }
                });
            }
        }

        internal class VisibilityPage : PageBase
        {
            public VisibilityPage(IServiceProvider serviceProvider, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.MapDesigner MapDesigner)
                : base(serviceProvider, MapDesigner, "Visibility_Panel")
            {

            }

            protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase designer)
            {
                // The item's Visibility is wrapped together with the item it belongs to, and both
                // are cast to ReportItem.
                controls.Add(new VisibilityEditor(this.ServiceProvider, new VisibilityWrapper(((ReportItem)MapDesigner.ReportItem).Visibility, (ReportItem)MapDesigner.ReportItem)));
            }
        }

        internal partial class AppearancePage<T> : ItemBasePage<T>
            where T : ItemDesignerBase
        {
            /// <summary>
            /// Delegates to the other constructor with Options.Default.
            /// </summary>
            public AppearancePage(IServiceProvider serviceProvider)
                : this(serviceProvider, Options.Default)
            {

            }

            /// <summary>
            /// The options are kept in _options; every instance uses the "Appearance_Panel" name.
            /// </summary>
            public AppearancePage(IServiceProvider serviceProvider, Options options)
                : base(serviceProvider, "Appearance_Panel")
            {
                _options = options;
            }

            /// <summary>
            /// Controls are added in display order: a border heading with its indented editors,
            /// then a background heading with its indented editors.
            /// </summary>
            protected override void InitializeControls(Control.ControlCollection controls, T designer)
            {

                controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = CommonSmartPanel.Border });

                // Border style and width share one row of a table container, and the container is
                // indented as a whole under the heading.
                controls.Add(TableLayoutContainer.Create(ServiceProvider, new TypedValueEditor[,] {
                    {
                        this.CreateEditor(CommonSmartPanel.BorderStyleLabel, designer, Styles.BorderStyle),
                        this.CreateEditor(CommonSmartPanel.BorderWidthLabel, designer, Styles.BorderWidth)
                    }
                }).Indent());

                controls.Add(this.CreateEditor(CommonSmartPanel.BorderColorLabel, designer, Styles.BorderColor)
                    .Indent());



                controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = CommonSmartPanel.BackgroundLabel });

                // The background editors are added through AddEditor rather than controls.Add,
                // each indented under the background heading.
                this.AddEditor(CommonSmartPanel.BackgroundColorLabel, designer, Styles.BackgroundColor)
                    .Indent();

                this.AddEditor(CommonSmartPanel.BackgroundFillGradientLabel, designer, Styles.BackgroundGradientType)
                    .Indent();

                this.AddEditor(CommonSmartPanel.BackgroundFillGradientEndColorLabel, designer, Styles.BackgroundGradientEndColor)
                    .Indent();
            }
        }

        internal class DataOutputPage : PageBase
        {
            public DataOutputPage(IServiceProvider serviceProvider, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.MapDesigner MapDesigner)
                : base(serviceProvider, MapDesigner, "DataOutput_Panel")
            {
            }

            protected override void InitializeControls(Control.ControlCollection controls, ItemDesignerBase designer)
            {
                // Passes the map's report item with both flags set to false.
                controls.Add(new ElementNameAndOutputEditor(ServiceProvider, MapDesigner.ReportItem, false, false));
            }
        }
    }
}
