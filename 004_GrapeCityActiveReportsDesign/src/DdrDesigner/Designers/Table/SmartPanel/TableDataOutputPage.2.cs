/*
 * Builds the data-output tab of the table smart panel from two stacked parts: a shared name/output
 * editor for the table and a nested editor for the table's detail element. The nested editor binds
 * two text editors to the detail element and collection names. It binds a Yes/No radio pair to
 * DetailDataElementOutput through a ComponentProperty wrapper: each button's initial state is read
 * from the property and any change is written back by one shared handler. Controls are added
 * inside a SuspendLayoutTransaction.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportsApplication;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal partial class TableDataOutputPage : TablePageBase
    {
        public TableDataOutputPage(TableDesigner designer) : base(designer, "DataOutput_Panel", true)
        {
            // Runs after the base constructor, so the Table and ServiceProvider used by the
            // editors are already available.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the controls on the page.
        /// </summary>
        private void InitializeComponent()
        {
            _elementNameEditor = new ElementNameAndOutputEditor(ServiceProvider, Table, true, true);
            _detailDataOutputEditor = new DetailDataOutputEditor(ServiceProvider, Table);

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Add(_elementNameEditor);
                Controls.Add(_detailDataOutputEditor);
            }
        }

        /// <inheritdoc />
        public override Guid UserContext => SmartPanelContexts.TableSPDataOutputContext;

        internal partial class DetailDataOutputEditor : DesignerActionContainer
        {
            /// <summary>
            /// Data element output type.
            /// </summary>
            private DataElementOutput Output
            {
                // Reads through elementOutput, which InitializeComponent creates before any button
                // reads Output; reading this earlier would hit a null field.
                get => (DataElementOutput)elementOutput.GetValue();
                set => elementOutput.SetValue(value);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="DetailDataOutputEditor"/> class.
            /// </summary>
            /// <param name="serviceProvider"> A <see cref="GrapeCity.ActiveReports.Design.DdrDesigner.ReportsApplication.DesignerActionService"/> instance.</param>
            /// <param name="component">Component that owns the editor.</param>
            public DetailDataOutputEditor(IServiceProvider serviceProvider, object component) : base(serviceProvider)
            {
                // The component is used both to create the property wrapper and to bind the typed
                // editors, so a null value is rejected before any control is built.
                if (component == null)
                {
                    throw new ArgumentNullException(nameof(component));
                }

                InitializeComponent(component);
            }

            /// <summary>
            /// Initializes the controls on the page.
            /// </summary>
            /// <param name="component">Component that owns the page.</param>
            private void InitializeComponent(object component)
            {
                elementOutput = ComponentProperty.Create(component, "DetailDataElementOutput");

                using (new SuspendLayoutTransaction(this, true))
                {
                    elementNameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TableSmartPanel.DetailElementName, component, "DetailDataElementName");
                    collectionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TableSmartPanel.DetailCollectionName, component, "DetailDataCollectionName");

                    var outputLabel = new LabelEx(ServiceProvider, null);
                    outputLabel.Text = TableSmartPanel.DataElementOutput;

                    yesOutputButton = new RadioButtonEx(ServiceProvider);
                    yesOutputButton.Text = CommonSmartPanel.Yes;
                    yesOutputButton.Checked = Output == DataElementOutput.Output;
                    yesOutputButton.CheckedChanged += OutputChangedHandler;
                    yesOutputButton.Indentions = 1;

                    noOutputButton = new RadioButtonEx(ServiceProvider);
                    noOutputButton.Text = CommonSmartPanel.No;
                    noOutputButton.Checked = Output == DataElementOutput.NoOutput;
                    noOutputButton.CheckedChanged += OutputChangedHandler;
                    noOutputButton.Indentions = 1;

                    Controls.Add(elementNameEditor);
                    Controls.Add(collectionEditor);
                    Controls.Add(outputLabel);
                    Controls.Add(yesOutputButton);
                    Controls.Add(noOutputButton);
                }
            }

            /// <summary>
            /// Both radio buttons share this handler, so it ignores the sender and checks which
            /// button is checked now. If the stored value was neither Output nor NoOutput, both
            /// buttons start unchecked. If neither is checked when this runs, the property is left
            /// unchanged.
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
