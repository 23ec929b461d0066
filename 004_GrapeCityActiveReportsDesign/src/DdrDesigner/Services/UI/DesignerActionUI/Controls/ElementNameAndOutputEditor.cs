/*
 * Editor for a component's data element name, an optional element label and its DataElementOutput
 * setting. InitializeComponent clears the panel and rebuilds every control for the given
 * component, and RebindComponent reuses it to switch components. The Auto and Contents Only radio
 * buttons exist only when their flags are set. Yes and No are always created. Each radio button
 * starts checked when the current output matches its value. Any change writes the checked option
 * back through the component property.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal partial class ElementNameAndOutputEditor : DesignerActionContainer
    {
        #region Fields

        /// <summary>
        /// Accessor for the bound component's "DataElementOutput" property; it is replaced each
        /// time the controls are rebuilt.
        /// </summary>
        ComponentProperty elementOutput;

        RadioButtonEx autoOutputButton;
        RadioButtonEx yesOutputButton;
        RadioButtonEx noOutputButton;
        RadioButtonEx contentsOnlyButton;
        TypedValueEditor nameEditor;
        TypedValueEditor labelEditor;
        /// <summary>
        /// Fixed at construction, so a rebind keeps the same set of radio buttons.
        /// </summary>
        readonly bool hasContentsOnly;
        readonly bool hasAuto;

        readonly bool _hasElementLabel;

        #endregion

        #region Properties

        /// <summary>
        /// Casts the stored value to DataElementOutput on read and passes writes to the component
        /// property.
        /// </summary>
        private DataElementOutput Output
        {
            get => (DataElementOutput)elementOutput.GetValue();
            set => elementOutput.SetValue(value);
        }

        #endregion

        #region Contructor

        /// <summary>
        /// Defaults: no Contents Only option, an Auto option, and no element label editor.
        /// </summary>
        public ElementNameAndOutputEditor(IServiceProvider serviceProvider, object component) : this(serviceProvider, component, false, true, false)
        {

        }

        public ElementNameAndOutputEditor(IServiceProvider serviceProvider, object component, bool hasContentsOnlyOption, bool hasAutoOption) :
                    this(serviceProvider, component, hasContentsOnlyOption, hasAutoOption, false)
        {
        }

        public ElementNameAndOutputEditor(IServiceProvider serviceProvider, object component, bool hasElementLabel)  : 
            this (serviceProvider, component, false, true, hasElementLabel)
        {
            
        }

        public ElementNameAndOutputEditor(IServiceProvider serviceProvider, object component, bool hasContentsOnlyOption,
            bool hasAutoOption, bool hasElementLabel)
            : base(serviceProvider)
        {
            this.hasContentsOnly = hasContentsOnlyOption;
            this.hasAuto = hasAutoOption;
            _hasElementLabel = hasElementLabel;
            InitializeComponent(component);
        }

        #endregion

        #region Class Specific

        /// <summary>
        /// Each radio button's Checked value is set in its initializer, before CheckedChanged is
        /// subscribed. Building the controls therefore writes nothing back to the component.
        /// </summary>
        private void InitializeComponent(object component)
        {
            this.AccessibleName = "ElementNameAndOutputPanel";

            this.elementOutput = ComponentProperty.Create(component, "DataElementOutput");

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();

                // name editor
                nameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Common.ElementName, component, "DataElementName");
                nameEditor.AccessibleName = "ElementNamePanel";

                if (_hasElementLabel)
                {
                    // label editor
                    labelEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, Common.ElementLabel, component, ElementPropertyNames.DataElementLabel);
                }

                // output header

                var outputHeader = new LabelEx(ServiceProvider, null)
                {
                    Text = Common.Output
                };

                // auto
                if (hasAuto)
                {
                    autoOutputButton = new RadioButtonEx(ServiceProvider)
                    {
                        Text = Common.Auto,
                        Checked = Output == DataElementOutput.Auto
                    };
                    autoOutputButton.CheckedChanged += OutputChangedHandler;
                    autoOutputButton.Indentions = 1;
                }

                // yes
                yesOutputButton = new RadioButtonEx(ServiceProvider)
                {
                    Text = Common.Yes,
                    Checked = Output == DataElementOutput.Output
                };
                yesOutputButton.CheckedChanged += OutputChangedHandler;
                yesOutputButton.Indentions = 1;

                // no
                noOutputButton = new RadioButtonEx(ServiceProvider)
                {
                    Text = Common.No,
                    Checked = Output == DataElementOutput.NoOutput
                };
                noOutputButton.CheckedChanged += OutputChangedHandler;
                noOutputButton.Indentions = 1;

                // contents only
                if (hasContentsOnly)
                {
                    contentsOnlyButton = new RadioButtonEx(ServiceProvider)
                    {
                        Text = Common.ContentsOnly,
                        Checked = Output == DataElementOutput.ContentsOnly
                    };
                    contentsOnlyButton.CheckedChanged += OutputChangedHandler;
                    contentsOnlyButton.Indentions = 1;
                }

                // add controls in correct order

                this.Controls.Add(nameEditor);
                if (_hasElementLabel)
                {
                    this.Controls.Add(labelEditor);
                }
                this.Controls.Add(outputHeader);

                if (hasAuto)
                {
                    this.Controls.Add(autoOutputButton);
                }

                this.Controls.Add(yesOutputButton);
                this.Controls.Add(noOutputButton);

                if (hasContentsOnly)
                {
                    this.Controls.Add(contentsOnlyButton);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds a new property accessor and a new set of editors for the given component,
        /// replacing the current controls.
        /// </summary>
        public void RebindComponent(object component)
        {
            InitializeComponent(component);
        }

        #endregion

        #region handlers

        /// <summary>
        /// Reads the buttons' state, not the sender. This way one radio button unchecking and
        /// another checking both lead to writing the value of whichever button is now checked. If
        /// none is checked, nothing is written.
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

        #endregion
    }
}
