/*
 * Builds a designer panel that edits a component's DataElementName, optionally its
 * DataElementLabel, and its DataElementOutput through a group of radio buttons.
 * InitializeComponent wraps the component's "DataElementOutput" property in a ComponentProperty
 * and clears the controls. It rebuilds them while layout is suspended and seeds each button's
 * Checked state from the current Output. Each button's handler is attached only after that
 * seeding, so building the panel writes nothing back. RebindComponent runs the same construction
 * against another component.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// View and edit/set properties of a PageReportsModel.DataElementOutput.
    /// </summary>
    internal class ElementNameAndOutputEditor : DesignerActionContainer
    {
        /// <summary>
        /// Current DataElementOutput that is either chosen by the user or from the underlying component
        /// </summary>
        private ComponentProperty elementOutput;
        /// <summary>
        /// Reads and writes go straight through the wrapped component property, so the panel keeps
        /// no copy of the value.
        /// </summary>
        private DataElementOutput Output
        {
            get { return (DataElementOutput)this.elementOutput.GetValue(); }
            set { this.elementOutput.SetValue(value); }
        }

        private RadioButtonEx autoOutputButton;
        private RadioButtonEx yesOutputButton;
        private RadioButtonEx noOutputButton;
        private RadioButtonEx contentsOnlyButton;
        private TypedValueEditor nameEditor;
        private TypedValueEditor labelEditor;
        /// <summary>
        /// Fixed at construction, so a rebind rebuilds the same set of options.
        /// </summary>
        private readonly bool hasContentsOnly;
        private readonly bool hasAuto;
        private readonly bool _hasElementLabel;

        /// <summary>
        /// Create instance assuming the panel should display an 'Auto' option.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="component"></param>
        public ElementNameAndOutputEditor(IServiceProvider serviceProvider, object component)
            : this(serviceProvider, component, false, true, false)
        {
        }

        /// <summary>
        /// Create instance, indicating whether or not 'Auto' makes sense for the option panel.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="component"></param>
        /// <param name="hasContentsOnly"></param>
        /// <param name="hasAuto"></param>
        public ElementNameAndOutputEditor(IServiceProvider serviceProvider, object component, bool hasContentsOnly, bool hasAuto)
            : this(serviceProvider, component, hasContentsOnly, hasAuto, false)
        {
        }

        /// <summary>
        /// Create instance with an 'Auto' option, indicating whether or not the element label is edited.
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="component"></param>
        /// <param name="hasElementLabel"></param>
        public ElementNameAndOutputEditor(IServiceProvider serviceProvider, object component, bool hasElementLabel)
            : this(serviceProvider, component, false, true, hasElementLabel)
        {
        }

        /// <summary>
        /// Every other constructor forwards here. For example, the two-argument form passes
        /// hasContentsOnly false, hasAuto true and hasElementLabel false.
        /// </summary>
        public ElementNameAndOutputEditor(IServiceProvider serviceProvider, object component, bool hasContentsOnly, bool hasAuto, bool hasElementLabel)
            : base(serviceProvider)
        {
            this.hasContentsOnly = hasContentsOnly;
            this.hasAuto = hasAuto;
            this._hasElementLabel = hasElementLabel;
            // Flags must be stored before this call, because it reads them to decide which
            // controls to create.
            InitializeComponent(component);
            
        }


        /// <summary>
        /// Creates the controls that edit the element name and output.
        /// </summary>
        /// <param name="component"></param>
        private void InitializeComponent(object component)
        {
            AccessibleName = "ElementNameAndOutputPanel";

            this.elementOutput = ComponentProperty.Create(component, "DataElementOutput");

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();

                // Element name
                nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                    CommonSmartPanel.ElementName,
                    component, "DataElementName");
                nameEditor.AccessibleName = "ElementNamePanel";

                // Element label
                if (_hasElementLabel)
                    labelEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                        CommonSmartPanel.ElementLabel,
                        component, DataElementNames.DataElementLabel);

                // Output
                LabelEx newlabel = new LabelEx(ServiceProvider, null);
                newlabel.Text = (CommonSmartPanel.Output);

                if (hasAuto)
                {
                    autoOutputButton = new RadioButtonEx(ServiceProvider);
                    autoOutputButton.Text = (CommonSmartPanel.Auto);
                    autoOutputButton.Checked = (Output == DataElementOutput.Auto);
                    autoOutputButton.CheckedChanged += OutputChangedHandler;
                    autoOutputButton.Indentions = 1;
                }

                yesOutputButton = new RadioButtonEx(ServiceProvider);
                yesOutputButton.Text = (CommonSmartPanel.Yes);
                yesOutputButton.Checked = (Output == DataElementOutput.Output);
                yesOutputButton.CheckedChanged += OutputChangedHandler;
                yesOutputButton.Indentions = 1;

                noOutputButton = new RadioButtonEx(ServiceProvider);
                noOutputButton.Text = (CommonSmartPanel.No);
                noOutputButton.Checked = (Output == DataElementOutput.NoOutput);
                noOutputButton.CheckedChanged += OutputChangedHandler;
                noOutputButton.Indentions = 1;

                if (hasContentsOnly)
                {
                    contentsOnlyButton = new RadioButtonEx(ServiceProvider);
                    contentsOnlyButton.Text = (CommonSmartPanel.ContentsOnly);
                    contentsOnlyButton.Checked = (Output == DataElementOutput.ContentsOnly);
                    contentsOnlyButton.CheckedChanged += OutputChangedHandler;
                    contentsOnlyButton.Indentions = 1;
                }

                // Define the layout order
                Controls.Add(nameEditor);
                if (_hasElementLabel)
                    Controls.Add(labelEditor);
                Controls.Add(newlabel);
                if (hasAuto)
                    Controls.Add(autoOutputButton);
                Controls.Add(yesOutputButton);
                Controls.Add(noOutputButton);
                if (hasContentsOnly)
                    Controls.Add(contentsOnlyButton);
            }
        }

        public void RebindComponent(object component)
        {
            // Clears and recreates all child controls, including the elementOutput wrapper, for
            // the new component.
            InitializeComponent(component);
        }


        /// <summary>
        /// Shared by every output button and reads the current checked states, not the sender. Yes
        /// and No are tested first because they always exist.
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
            else if (autoOutputButton != null && autoOutputButton.Checked)
            {
                Output = DataElementOutput.Auto;
            }
            else if (contentsOnlyButton != null && contentsOnlyButton.Checked)
            {
                Output = DataElementOutput.ContentsOnly;
            }
        }
    }
}
