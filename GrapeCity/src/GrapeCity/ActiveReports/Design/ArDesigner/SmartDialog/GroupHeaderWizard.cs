/*
 * Builds the three-step smart-panel wizard for a report group header section, in the same way as
 * for the footer. CreateWizard takes the service provider from the designed component's Site and
 * appends General, Appearance and Layout steps whose pages bind property editors to Section by
 * property name. The header's General page uses a data-field editor, and its Layout page adds
 * RepeatStyle plus a nested LayoutEditor. LayoutEditor stacks five keep-together and layout
 * editors vertically and recomputes their positions and its own height whenever it is resized.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Image = System.Drawing.Image;

#pragma warning disable LseHelpWriter

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog
{
    internal static class GroupHeaderWizard
    {
        /// <summary>
        /// Runs once before the first CreateWizard call, so GroupHeaderSmartPanel and
        /// CommonSmartPanel are handed to InjectTo before their members are read.
        /// </summary>
        static GroupHeaderWizard() => EmbeddedResourceManager.InjectTo(typeof(GroupHeaderSmartPanel), typeof(CommonSmartPanel));

        public static IWizardNavigator CreateWizard(ReportSectionDesigner designer)
        {
            var serviceProvider = designer.Component.Site;
            var window = new WizardGroup(null, null, serviceProvider);

            window.Steps.Add(new WizardStep(window, new GeneralPage(designer),
               GroupHeaderSmartPanel.GroupHeaderGeneralPageTitle,
               GroupHeaderSmartPanel.GroupHeaderGeneralTitle,
               GroupHeaderSmartPanel.General_16));
            window.Steps.Add(new WizardStep(window, new AppearancePage(designer),
               GroupHeaderSmartPanel.GroupHeaderAppearancePageTitle,
               GroupHeaderSmartPanel.GroupHeaderAppearanceTitle,
               GroupHeaderSmartPanel.Appearance_16));
            window.Steps.Add(new WizardStep(window, new LayoutPage(designer),
               GroupHeaderSmartPanel.GroupHeaderLayoutPageTitle,
               GroupHeaderSmartPanel.GroupHeaderLayoutTitle,
               GroupHeaderSmartPanel.Layout_16));

            return window;
        }

        private sealed class GeneralPage : ReportSectionPageBase
        {
            public GeneralPage(ReportSectionDesigner designer) : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // Where the footer's General page uses NameVisibilityTagEnabledEditor, the
                    // header uses NameVisibilityTagDataFieldEditor.
                    this.Controls.Add(new NameVisibilityTagDataFieldEditor(ServiceProvider, Section));
                }
            }

            public override Guid UserContext => SmartPanelContexts.SRGroupHeaderSPGeneralContext;
        }

        private sealed class AppearancePage : ReportSectionPageBase
        {
            public AppearancePage(ReportSectionDesigner designer) : base(designer)
            {
                //BackColor
                using (new SuspendLayoutTransaction(this, true))
                {
                    this.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.SectionBasedBackgroundColorLabel, Section, "BackColor"));
                }
            }

            public override Guid UserContext => SmartPanelContexts.SRGroupHeaderSPAppearanceContext;
        }

        private sealed class LayoutPage : ReportSectionPageBase
        {
            public LayoutPage(ReportSectionDesigner designer) : base(designer)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    // The third argument matches the three editors added to this container next:
                    // NewPage, NewColumn and RepeatStyle.
                    var flowLayout = new SmartPanelControlWithColumn(ServiceProvider, Section, 3);
                    flowLayout.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.NewPage, Section, "NewPage"));
                    flowLayout.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GroupHeaderSmartPanel.InsertNewColumn, Section, "NewColumn"));
                    // The RepeatStyle property is shown under the RepeatSection label; the string
                    // must match the Section property name exactly.
                    flowLayout.Controls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GroupHeaderSmartPanel.RepeatSection, Section, "RepeatStyle"));
                    this.Controls.Add(flowLayout);

                    // LayoutEditor sits between the column container and the height editor and
                    // sizes itself to fit its five editors.
                    this.Controls.Add(new LayoutEditor(ServiceProvider, Section));

                    this.Controls.Add(new CanGrowShrinkEditor(ServiceProvider, Section, GroupHeaderSmartPanel.SectionHeightLabel));
                }
            }

            public override Guid UserContext => SmartPanelContexts.SRGroupHeaderSPLayoutContext;

            /// <summary>
            /// Keeps its five editors in fields so that ArrangeItems can set their Top and Width
            /// directly each time the container is resized.
            /// </summary>
            private sealed class LayoutEditor : DesignerActionContainer
            {
                private readonly TypedValueEditor _groupKeepTogetherEditor;
                private readonly TypedValueEditor _keepTogetherEditor;
                private readonly TypedValueEditor _columnGroupKeepTogetherEditor;
                private readonly TypedValueEditor _underlayNextEditor;
                private readonly TypedValueEditor _columnLayoutEditor;

                /// <summary>
                /// All five editors are bound to the same component, curObj, which LayoutPage
                /// passes in as Section.
                /// </summary>
                public LayoutEditor(IServiceProvider curServiceProvider, IComponent curObj) : base(curServiceProvider, false)
                {
                    _groupKeepTogetherEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, 
                        GroupHeaderSmartPanel.KeepSectionAndItsFooterOnSinglePage, curObj, "GroupKeepTogether");
                    _keepTogetherEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, 
                        GroupHeaderSmartPanel.KeepSectionOnSinglePage, curObj, "KeepTogether");
                    _columnGroupKeepTogetherEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, 
                        GroupHeaderSmartPanel.KeepSectionAndItsFooterOnSingleColumn, curObj, "ColumnGroupKeepTogether");
                    _underlayNextEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, 
                        GroupHeaderSmartPanel.KeepSectionUnderNeathFollowingSection, curObj, "UnderlayNext");
                    _columnLayoutEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, 
                        GroupHeaderSmartPanel.UseColumnLayout, curObj, "ColumnLayout");
                    this.Controls.Add(_groupKeepTogetherEditor);
                    this.Controls.Add(_keepTogetherEditor);
                    this.Controls.Add(_columnGroupKeepTogetherEditor);
                    this.Controls.Add(_underlayNextEditor);
                    this.Controls.Add(_columnLayoutEditor);
                    // Calling ArrangeItems once here lays the editors out at the current Width and
                    // sets the first Height before any resize occurs.
                    ArrangeItems();
                }

                /// <summary>
                /// Only the first editor takes a fraction of Width. Integer math multiplies before
                /// it divides, so a Width of 350 gives 1400 / 7 = 200, and 300 gives 1200 / 7 =
                /// 171, truncated. Every other editor spans the full Width.
                /// </summary>
                private void ArrangeItems()
                {
                    //Set GroupKeepTogether 4:3
                    _groupKeepTogetherEditor.Width = Width * 4 / 7;

                    // Each Top is set to the previous editor's Bottom, so the editors stack
                    // without gaps. The assignments must run top to bottom, because each Bottom
                    // depends on the Top just assigned.
                    _keepTogetherEditor.Top = _groupKeepTogetherEditor.Bottom;
                    _keepTogetherEditor.Width = Width;

                    _columnGroupKeepTogetherEditor.Top = _keepTogetherEditor.Bottom;
                    _columnGroupKeepTogetherEditor.Width = Width;

                    _underlayNextEditor.Top = _columnGroupKeepTogetherEditor.Bottom;
                    _underlayNextEditor.Width = Width;

                    _columnLayoutEditor.Top = _underlayNextEditor.Bottom;
                    _columnLayoutEditor.Width = Width;

                    // The container's Height becomes the last editor's Bottom, so it grows or
                    // shrinks to hold exactly the stacked editors.
                    Height = _columnLayoutEditor.Bottom;
                }

                protected override void OnResize(EventArgs e)
                {
                    base.OnResize(e);

                    // Setting Height inside ArrangeItems raises another resize when the value
                    // changes, which re-enters this method; with Width unchanged, that pass yields
                    // the same positions and Height.
                    ArrangeItems();
                }
            }
        }
    }
}
