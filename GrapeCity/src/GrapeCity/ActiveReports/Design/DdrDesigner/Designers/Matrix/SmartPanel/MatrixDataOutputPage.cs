/*
 * Builds the matrix data-output page from two stacked editors bound to the matrix: one for the
 * element name and output, one for cell data output. The cell editor reads CellDataElementOutput
 * once to set its radio buttons, then writes the property back whenever a radio becomes checked.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.SmartPanel
{
    using System;
    using Controls;
    using SuspendLayoutTransaction = GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction;
    using StackLayoutManager = GrapeCity.ActiveReports.Design.Controls.StackLayoutManager;
    using DdrDesigner.ReportViewerWinForms.UI.Controls;
    using Services.UI.DesignerActionUI;
    using Services.UI.DesignerActionUI.Controls;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using Resources;
    using System.Windows.Forms;
    using GrapeCity.ActiveReports.Design.Win.Internal;

    /// <summary>
    /// Page for the matrix element name and output settings and the cell data output settings.
    /// </summary>
    internal sealed class MatrixDataOutputPage : MatrixPageBase
    {
        private ElementNameAndOutputEditor _elementNameEditor;
        private DetailDataOutputEditor _detailDataOutputEditor;

        public MatrixDataOutputPage(MatrixDesigner designer) : base(designer, "DataOutput_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both editors are created before layout is suspended; they are added inside the
        /// transaction so the page lays out once.
        /// </summary>
        private void InitializeComponent()
        {

            _elementNameEditor = new ElementNameAndOutputEditor(ServiceProvider, Matrix);
            _detailDataOutputEditor = new DetailDataOutputEditor(ServiceProvider, Matrix);
            using (new SuspendLayoutTransaction(this, true))
            {
                this.Controls.Add(_elementNameEditor);
                this.Controls.Add(_detailDataOutputEditor);

            }
        }

        public override Guid UserContext => SmartPanelContexts.MatrixSPDataOutputContext;

        /// <summary>
        /// Edits CellDataElementName and chooses through two radio buttons whether cell data is
        /// output.
        /// </summary>
        internal class DetailDataOutputEditor : DesignerActionContainer
        {
            private ComponentProperty elementOutput;
            private TypedValueEditor elementNameEditor;
            private RadioButtonEx yesOutputButton;
            private RadioButtonEx noOutputButton;

            /// <summary>
            /// Reads and writes go through the same property wrapper created in
            /// InitializeComponent, so the wrapper must exist before this is used.
            /// </summary>
            private DataElementOutput Output { get { return (DataElementOutput)elementOutput.GetValue(); } set { elementOutput.SetValue(value); } }

            public DetailDataOutputEditor(IServiceProvider serviceProvider, object component)
                : base(serviceProvider)
            {
                // The property wrapper and the name editor both bind to the component, so a null
                // one is rejected before either is built.
                if (component == null)
                {
                    throw new ArgumentNullException("component");
                }
                InitializeComponent(component);
            }

            /// <summary>
            /// A stored value other than Output or NoOutput leaves both radios unchecked until the
            /// user picks one.
            /// </summary>
            private void InitializeComponent(object component)
            {
                elementOutput = ComponentProperty.Create(component, "CellDataElementOutput");
                using (new SuspendLayoutTransaction(this, true))
                {
                    elementNameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, MatrixSmartPanel.CellElementName, component, "CellDataElementName");

                    LabelEx outputLabel = new LabelEx(ServiceProvider, null);
                    outputLabel.Text = MatrixSmartPanel.CellElementOutput;

                    yesOutputButton = new RadioButtonEx(ServiceProvider);
                    yesOutputButton.Text = CommonSmartPanel.Yes;
                    yesOutputButton.Checked = (Output == DataElementOutput.Output);
                    yesOutputButton.CheckedChanged += OutputChangedHandler;
                    yesOutputButton.Indentions = 1;

                    noOutputButton = new RadioButtonEx(ServiceProvider);
                    noOutputButton.Text = CommonSmartPanel.No;
                    noOutputButton.Checked = (Output == DataElementOutput.NoOutput);
                    noOutputButton.CheckedChanged += OutputChangedHandler;
                    noOutputButton.Indentions = 1;

                    this.Controls.Add(elementNameEditor);
                    this.Controls.Add(outputLabel);
                    this.Controls.Add(yesOutputButton);
                    this.Controls.Add(noOutputButton);

                    ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
                }
            }

            /// <summary>
            /// Unchecking one radio also fires this handler; the property is written only for
            /// whichever button is now checked.
            /// </summary>
            private void OutputChangedHandler(object sender, EventArgs e)
            {
                if (yesOutputButton.Checked)
                {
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
