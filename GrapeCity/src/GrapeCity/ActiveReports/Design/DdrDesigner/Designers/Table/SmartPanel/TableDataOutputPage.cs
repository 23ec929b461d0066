/*
 * Builds the table's data output page for the smart panel. It stacks a shared element-name and
 * output editor above a nested editor for detail data. The nested editor binds two text editors to
 * DetailDataElementName and DetailDataCollectionName. It binds two radio buttons to
 * DetailDataElementOutput through a ComponentProperty. The buttons take their checked state from
 * the current value when built, and one handler writes each change back.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal class TableDataOutputPage : TablePageBase
    {
        private ElementNameAndOutputEditor _elementNameEditor;
        private DetailDataOutputEditor _detailDataOutputEditor;

        public TableDataOutputPage(TableDesigner tableDesigner) :
            base(tableDesigner, "DataOutput_Panel", true)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _elementNameEditor = new ElementNameAndOutputEditor(ServiceProvider, Table, true, true);
            _detailDataOutputEditor = new DetailDataOutputEditor(ServiceProvider, Table);
            using (new SuspendLayoutTransaction(this, true))
            {
                this.Controls.Add(_elementNameEditor);
                this.Controls.Add(_detailDataOutputEditor);
            }
        }

        public override Guid UserContext => SmartPanelContexts.TableSPDataOutputContext;

        internal class DetailDataOutputEditor : DesignerActionContainer
        {
            private ComponentProperty elementOutput;
            private TypedValueEditor elementNameEditor;
            private TypedValueEditor collectionEditor;
            private RadioButtonEx yesOutputButton;
            private RadioButtonEx noOutputButton;

            private DataElementOutput Output
            {
                // Reads and writes go through a ComponentProperty for DetailDataElementOutput
                // rather than touching the table directly.
                get => (DataElementOutput)elementOutput.GetValue();
                set => elementOutput.SetValue(value);
            }

            public DetailDataOutputEditor(IServiceProvider serviceProvider, object component) :
                base(serviceProvider)
            {
                // The component feeds both the ComponentProperty and the two text editors, so a
                // null one is rejected before any of them is built.
                if (component == null)
                    throw new ArgumentNullException(nameof(component));

                InitializeComponent(component);
            }

            /// <summary>
            /// elementOutput is created first because the buttons' Checked initializers read
            /// Output. If the stored value is neither Output nor NoOutput, neither button starts
            /// checked.
            /// </summary>
            private void InitializeComponent(object component)
            {
                elementOutput = ComponentProperty.Create(component, "DetailDataElementOutput");
                using (new SuspendLayoutTransaction(this, true))
                {
                    elementNameEditor = new TypedValueEditor(ServiceProvider,
                        LayoutStyle.LabelAbove,
                        TableSmartPanel.DetailElementName,
                        component,
                        "DetailDataElementName");

                    collectionEditor = new TypedValueEditor(ServiceProvider,
                        LayoutStyle.LabelAbove,
                        TableSmartPanel.DetailCollectionName,
                        component,
                        "DetailDataCollectionName");

                    var outputLabel = new LabelEx(ServiceProvider, null);
                    outputLabel.Text = TableSmartPanel.DataElementOutput;

                    yesOutputButton = new RadioButtonEx(ServiceProvider)
                    {
                        Text = CommonSmartPanel.Yes,
                        Checked = Output == DataElementOutput.Output,
                        Indentions = 1,
                    };
                    yesOutputButton.CheckedChanged += OutputChangedHandler;

                    noOutputButton = new RadioButtonEx(ServiceProvider)
                    {
                        Text = CommonSmartPanel.No,
                        Checked = Output == DataElementOutput.NoOutput,
                        Indentions = 1,
                    };
                    noOutputButton.CheckedChanged += OutputChangedHandler;

                    this.Controls.Add(elementNameEditor);
                    this.Controls.Add(collectionEditor);
                    this.Controls.Add(outputLabel);
                    this.Controls.Add(yesOutputButton);
                    this.Controls.Add(noOutputButton);
                }
            }

            private void OutputChangedHandler(object sender, EventArgs e)
            {
                // Both buttons raise this handler on a switch. The unchecking one matches no
                // branch while the other's Checked is still false, so the value is set exactly
                // once.
                if (yesOutputButton.Checked)
                {
                    // Setting Output calls SetValue on the ComponentProperty rather than writing
                    // to the table directly.
                    Output = DataElementOutput.Output;
                }
                else if (noOutputButton.Checked)
                {
                    Output = DataElementOutput.NoOutput;
                }
            }
        }
    }
}
