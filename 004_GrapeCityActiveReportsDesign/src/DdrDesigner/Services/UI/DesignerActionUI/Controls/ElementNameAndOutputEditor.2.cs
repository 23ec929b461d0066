/*
 * Edits a component's data-element name, optional label and DataElementOutput, the last through
 * radio buttons bound via a ComponentProperty. Constructor flags decide whether the Auto and
 * ContentsOnly buttons and the label editor exist; RebindComponent rebuilds everything for another
 * component.
 */
using System;

using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal partial class ElementNameAndOutputEditor : DesignerActionContainer
    {
        /// <summary>
        /// Each get and set goes through elementOutput to the bound component.
        /// </summary>
        private DataElementOutput Output
        {
            get { return (DataElementOutput)elementOutput.GetValue(); }
            set { elementOutput.SetValue(value); }
        }

        /// <summary>
        /// Defaults to an Auto button, no ContentsOnly button and no label editor.
        /// </summary>
        public ElementNameAndOutputEditor(IServiceProvider provider, object component) : this(provider, component, false, true, false)
        { }

        public ElementNameAndOutputEditor(IServiceProvider provider, object component, bool hasContentsOnly, bool hasAuto) : this(provider, component, hasContentsOnly, hasAuto, false)
        { }

        public ElementNameAndOutputEditor(IServiceProvider provider, object component, bool hasLabel) : this(provider, component, false, true, hasLabel)
        { }

        public ElementNameAndOutputEditor(IServiceProvider provider, object component, bool hasContentsOnly, bool hasAuto, bool hasLabel) : base(provider)
        {
            this.hasContentsOnly = hasContentsOnly;
            this.hasAuto = hasAuto;
            _hasElementLabel = hasLabel;
            InitializeComponent(component);
        }

        /// <summary>
        /// Clears old controls so a rebind does not stack duplicates; each button's Checked is set
        /// before its handler is attached, so the initial state writes nothing back.
        /// </summary>
        private void InitializeComponent(object component)
        {
            AccessibleName = "ElementNameAndOutputPanel";
            elementOutput = ComponentProperty.Create(component, "DataElementOutput");

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();

                nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ElementName, component, "DataElementName");
                nameEditor.AccessibleName = "ElementNamePanel";

                if (_hasElementLabel)
                {
                    labelEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ElementLabel, component, DataElementLabelNames.DataElementLabel);
                }

                var outputLabel = new LabelEx(ServiceProvider, null) { Text = CommonSmartPanel.Output };

                if (hasAuto)
                {
                    autoOutputButton = new RadioButtonEx(ServiceProvider);
                    autoOutputButton.Text = CommonSmartPanel.Auto;
                    autoOutputButton.Checked = Output == DataElementOutput.Auto;
                    autoOutputButton.CheckedChanged += OutputChangedHandler;
                    autoOutputButton.Indentions = 1;
                }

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

                if (hasContentsOnly)
                {
                    contentsOnlyButton = new RadioButtonEx(ServiceProvider);
                    contentsOnlyButton.Text = CommonSmartPanel.ContentsOnly;
                    contentsOnlyButton.Checked = Output == DataElementOutput.ContentsOnly;
                    contentsOnlyButton.CheckedChanged += OutputChangedHandler;
                    contentsOnlyButton.Indentions = 1;
                }

                Controls.Add(nameEditor);

                if (_hasElementLabel)
                {
                    Controls.Add(labelEditor);
                }

                Controls.Add(outputLabel);

                if (hasAuto)
                {
                    Controls.Add(autoOutputButton);
                }

                Controls.Add(yesOutputButton);
                Controls.Add(noOutputButton);

                if (hasContentsOnly)
                {
                    Controls.Add(contentsOnlyButton);
                }
            }
        }

        public void RebindComponent(object component)
        {
            InitializeComponent(component);
        }

        /// <summary>
        /// Fires for both the unchecked and the checked button; the first checked one wins, and
        /// optional buttons are tested only when created.
        /// </summary>
        private void OutputChangedHandler(object sender, EventArgs e)
        {
            if (yesOutputButton.Checked)
            {
                Output = DataElementOutput.Output;
                return;
            }

            if (noOutputButton.Checked)
            {
                Output = DataElementOutput.NoOutput;
                return;
            }

            if (autoOutputButton != null)
            {
                if (autoOutputButton.Checked)
                {
                    Output = DataElementOutput.Auto;
                    return;
                }
            }

            if (contentsOnlyButton != null && contentsOnlyButton.Checked)
            {
                Output = DataElementOutput.ContentsOnly;
            }
        }
    }
}
