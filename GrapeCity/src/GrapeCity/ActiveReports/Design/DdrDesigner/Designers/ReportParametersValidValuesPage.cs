/*
 * Builds the available-values page of a report parameter editor: a heading over a nested editor
 * that chooses between a fixed list of values and values drawn from a dataset query, plus an
 * order-by setting. When the owning list page raises SelectedReportParameterChanged, the page
 * enables the nested editor only for a non-null, non-readonly parameter. It then pushes the
 * selection down through SetSelectedReportParameter, which resets the radio buttons and each
 * sub-editor from the parameter's ValidValues. User edits are written back to the parameter inside
 * ComponentUpdate scopes on the report's ReportParameters property. The changingParameters and
 * m_isInitialized flags keep programmatic reloads from clearing or overwriting stored values, and
 * hand-written DoLayout methods both place controls and return the resulting height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Hosts the heading and one AvailableValuesEditor, reading the selected parameter from the
    /// owning list page and reacting to its selection changes.
    /// </summary>
    internal class ReportParametersValidValuesPage : ReportPageBase
    {
        private ChildPanelHeadingLabel m_headingLabel;
        private AvailableValuesEditor m_availableValuesEditor;
        /// <summary>
        /// Source of SelectedReportParameter and its change event; the same list page is handed to
        /// the nested editor, so both read one selection.
        /// </summary>
        private readonly ReportParametersListPage m_listOwner;

        public ReportParametersValidValuesPage(ReportParametersListPage owner, ReportDesigner designer) : base(designer, true)
        {
            this.m_listOwner = owner;
            // Controls are built here, so the owner must be stored first; InitializeComponent
            // reads m_listOwner.
            InitializeComponent();
        }

        /// <summary>
        /// Clears any existing controls, then adds the heading and editor. It subscribes to
        /// selection changes before the editor's first SetSelectedReportParameter, so the editor
        /// starts from whatever parameter is selected at construction. The editor's Enabled state
        /// is only recomputed in OnSelectedReportParameterChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScroll = true;
            Controls.Clear();
            this.m_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            this.m_availableValuesEditor = new AvailableValuesEditor(this.m_listOwner);
            //
            // Layout
            //
            using (new SuspendLayoutTransaction(this))
            {
                //
                // m_headingLabel
                //
                this.m_headingLabel.Dock = DockStyle.Top;
                this.m_headingLabel.TabIndex = 0;
                this.m_headingLabel.Text = CommonSmartPanel.AvailableValues;
                //
                // m_availableValuesEditor
                //
                this.m_listOwner.SelectedReportParameterChanged += new EventHandler(OnSelectedReportParameterChanged);
                Controls.Add(this.m_headingLabel);
                Controls.Add(this.m_availableValuesEditor);
            }

            m_availableValuesEditor.SetSelectedReportParameter();
        }

        /// <summary>
        /// Reloads the editor from the current selection each time the page's active state flips,
        /// before the base class handles the change.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            m_availableValuesEditor.SetSelectedReportParameter();
            base.OnIsActiveChanged();
        }

        private void OnSelectedReportParameterChanged(object sender, EventArgs e)
        {
            // A null selection or a parameter with IsReadonly set disables the whole editor; only
            // a present, writable parameter leaves it enabled.
            m_availableValuesEditor.Enabled = this.m_listOwner.SelectedReportParameter != null && !this.m_listOwner.SelectedReportParameter.IsReadonly;
            m_availableValuesEditor.SetSelectedReportParameter();
        }

        /// <summary>
        /// Available values editor smart panel
        /// </summary>
        private sealed class AvailableValuesEditor : DesignerActionContainer
        {
            /// <summary>
            /// The two radio buttons are mutually exclusive choices; each raises CheckedChanged
            /// into OnUIControlChangedCallback, which swaps the visible values editor.
            /// </summary>
            private RadioButtonEx m_radiobuttonNonQueried;
            private RadioButtonEx m_radiobuttonFromQuery;
            private NonQueriedValuesEditor m_nonQueriedValuesValuesEditor;
            private AvailableValuesFromQueryEditor m_fromQueryValuesEditor;
            private AvailableValuesOrderByEditor m_orderByEditor;
            /// <summary>
            /// Stays false until all child controls exist; DoLayout returns the current Size
            /// instead of positioning anything while it is false.
            /// </summary>
            private bool m_isInitialized = false;
            private readonly ReportParametersListPage m_ownerPage;
            /// <summary>
            /// True only inside SetSelectedReportParameter, so radio changes caused by loading a
            /// parameter do not clear that parameter's stored values.
            /// </summary>
            private bool changingParameters = false;

            /// <summary>
            /// Available values editor smart panel
            /// </summary>
            public AvailableValuesEditor(ReportParametersListPage owner) : base(owner.ServiceProvider)
            {
                m_ownerPage = owner;
                InitializeComponent();
            }

            private void InitializeComponent()
            {
                this.m_nonQueriedValuesValuesEditor = new NonQueriedValuesEditor(this.m_ownerPage, NonQueriedValuesEditorMode.ValidValues);
                this.m_fromQueryValuesEditor = new AvailableValuesFromQueryEditor(this.m_ownerPage);
                this.m_orderByEditor = new AvailableValuesOrderByEditor(this.m_ownerPage);
                using (new SuspendLayoutTransaction(this))
                {
                    //
                    // m_radiobuttonNonQueried
                    //
                    this.m_radiobuttonNonQueried = new RadioButtonEx(this.m_ownerPage.ServiceProvider);
                    this.m_radiobuttonNonQueried.Text = CommonSmartPanel.NonQueried;
                    this.m_radiobuttonNonQueried.Height = 32;
                    this.m_radiobuttonNonQueried.Checked = true;
                    this.m_radiobuttonNonQueried.CheckedChanged += new EventHandler(OnUIControlChangedCallback);
                    this.m_radiobuttonNonQueried.TabIndex = 1;
                    this.m_radiobuttonNonQueried.Indentions = 1;
                    //
                    // m_radiobuttonFromQuery
                    //
                    this.m_radiobuttonFromQuery = new RadioButtonEx(this.m_ownerPage.ServiceProvider);
                    this.m_radiobuttonFromQuery.Text = CommonSmartPanel.FromQuery;
                    this.m_radiobuttonFromQuery.Height = 32;
                    this.m_radiobuttonFromQuery.CheckedChanged += new EventHandler(OnUIControlChangedCallback);
                    this.m_radiobuttonFromQuery.TabIndex = 2;
                    //
                    // m_nonQueriedValuesValuesEditor
                    //
                    this.m_nonQueriedValuesValuesEditor.Visible = true;
                    this.m_nonQueriedValuesValuesEditor.TabIndex = 3;
                    //
                    // m_fromQueryValuesEditor
                    //
                    this.m_fromQueryValuesEditor.Visible = false;
                    this.m_fromQueryValuesEditor.TabIndex = 4;
                    //
                    // m_orderByEditor
                    //
                    this.m_orderByEditor.TabIndex = 5;
                    //
                    // Layout
                    //
                    this.Controls.Add(this.m_radiobuttonNonQueried);
                    this.Controls.Add(this.m_radiobuttonFromQuery);
                    this.Controls.Add(this.m_nonQueriedValuesValuesEditor);
                    this.Controls.Add(this.m_fromQueryValuesEditor);
                    this.Controls.Add(this.m_orderByEditor);
                    this.m_ownerPage.GetComponentsToDispose().Add(new StackLayoutManager(this, this.m_ownerPage.ServiceProvider));
                }
                this.m_isInitialized = true;
            }

            //
            // Handle ui changed callback.
            //
            private void OnUIControlChangedCallback(object sender, EventArgs e)
            {
                // Handles each radio button on its own. The button that became unchecked hides its
                // editor and, outside a parameter reload, clears that editor's values on the
                // parameter. For example, a user switching to From query empties the non-queried
                // values, and switching back empties the dataset name, value field and label
                // field.
                using (new SuspendLayoutTransaction(this, true))
                {
                    if (sender == this.m_radiobuttonNonQueried)
                    {
                        bool nonQueriedVisible = this.m_radiobuttonNonQueried.Checked;
                        this.m_nonQueriedValuesValuesEditor.Visible = nonQueriedVisible;
                        if (!nonQueriedVisible && !changingParameters)
                        {
                            this.m_nonQueriedValuesValuesEditor.ClearParameterValues();
                        }
                    }
                    if (sender == this.m_radiobuttonFromQuery)
                    {
                        bool fromQueryVisible = this.m_radiobuttonFromQuery.Checked;
                        this.m_fromQueryValuesEditor.Visible = fromQueryVisible;
                        if (!fromQueryVisible && !changingParameters)
                        {
                            this.m_fromQueryValuesEditor.ClearReportParameterValues();
                        }
                    }

                    // Once one of the editors is shown, this container is resized to its preferred
                    // size so its height follows the editor that is now visible.
                    if (this.m_nonQueriedValuesValuesEditor.Visible || this.m_fromQueryValuesEditor.Visible)
                    {
                        Size size = GetPreferredSize(Size);
                        SetBounds(Bounds.X, Bounds.Y, size.Width, size.Height);
                    }
                }
            }

            /// <summary>
            /// The radio state is set first so editor visibility matches the parameter before the
            /// three sub-editors load from it. The flag is reset only at the end, so any radio
            /// CheckedChanged raised during the reload skips the clearing step.
            /// </summary>
            public void SetSelectedReportParameter()
            {
                this.changingParameters = true;
                SetRadiobuttonState();
                this.m_nonQueriedValuesValuesEditor.SetSelectedReportParameter();
                this.m_fromQueryValuesEditor.SetSelectedReportParameter();
                this.m_orderByEditor.SetSelectedReportParameter();
                this.changingParameters = false;
            }


            private void SetRadiobuttonState()
            {
                DesignReportParameter param = this.m_ownerPage.SelectedReportParameter;
                // With no parameter selected, or no ValidValues on it, Non-queried is the default
                // choice.
                if (param == null || param.ValidValues == null)
                {
                    this.m_radiobuttonNonQueried.Checked = true;
                    return;
                }
                ValidValues validValues = param.ValidValues;
                // Any non-empty part of DataSetReference selects From query. For example, an empty
                // DataSetName with ValueField "Id" still picks From query. A null string is
                // unequal to string.Empty, so it counts as non-empty too.
                if (validValues.DataSetReference.DataSetName != string.Empty || validValues.DataSetReference.LabelField != String.Empty || validValues.DataSetReference.ValueField != string.Empty)
                {
                    this.m_radiobuttonFromQuery.Checked = true;
                    return;
                }
                this.m_radiobuttonNonQueried.Checked = true;
            }

            /// <summary>
            /// Does not call base.OnLayout, so DoLayout alone decides where child controls go.
            /// </summary>
            protected override void OnLayout(LayoutEventArgs e)
            {
                DoLayout();
            }

            /// <summary>
            /// Places controls top to bottom: the radio pair, then whichever values editor is
            /// visible, then the order-by editor. It returns the container width with the total
            /// height. Before initialization it returns the current Size untouched.
            /// </summary>
            private Size DoLayout()
            {
                int top;
                int indent;
                int width;
                int outerGutter, innerGutter;
                if (m_isInitialized)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        #region Top radio buttons [Query & No Query]
                        //
                        // m_radiobuttonNonQueried
                        //  m_radiobuttonFromQuery
                        //
                        top = 0;
                        indent = LayoutUtils.GetIndention(ControlRendering, m_radiobuttonNonQueried);
                        outerGutter = LayoutUtils.GetGutter(ControlRendering, m_radiobuttonNonQueried, m_radiobuttonFromQuery);

                        var clientSize = ClientSize;
                        // The two radio buttons share the indented width, with the gutter split
                        // between them. For example, a client width of 400, an indent of 20 and a
                        // gutter of 10 give (400-20)/2 - 10/2 = 185 each. The second button then
                        // starts at 20+185+10 = 215 and ends at 400. Integer division drops any
                        // odd pixel.
                        var controlWidth = (clientSize.Width - indent) / 2 - outerGutter / 2;

                        // BoundsSpecified leaves out Height, so the 0 is ignored and the button
                        // keeps its set height of 32.
                        this.m_radiobuttonNonQueried.SetBounds(indent, top, controlWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        this.m_radiobuttonFromQuery.SetBounds(this.m_radiobuttonNonQueried.Right + outerGutter, top, controlWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        #endregion

                        #region Name and Value Editor
                        //
                        // m_nonQueriedValuesValuesEditor

                        innerGutter = LayoutUtils.GetGap(ControlRendering, m_radiobuttonNonQueried, m_nonQueriedValuesValuesEditor);
                        top = this.m_radiobuttonNonQueried.Bottom + innerGutter;
                        clientSize = ClientSize;
                        width = clientSize.Width;

                        // Both desired sizes are measured up front, but only a visible editor's
                        // height advances top.
                        Size nonQueriedValuesValuesEditorSize = this.m_nonQueriedValuesValuesEditor.GetDesiredSize(Size);
                        Size fromQueryValuesEditorSize = this.m_fromQueryValuesEditor.GetDesiredSize(Size);

                        if (m_nonQueriedValuesValuesEditor.Visible)
                        {
                            indent = LayoutUtils.GetIndention(ControlRendering, m_radiobuttonNonQueried);
                            // The width keeps the reduction made here, so the order-by editor
                            // below gets the same indent and width. For example, a client width of
                            // 400 with an indent of 20 gives 380.
                            width = width - indent;
                            innerGutter = LayoutUtils.GetGap(ControlRendering, m_nonQueriedValuesValuesEditor, m_orderByEditor);
                            // Height is set separately because the following SetBounds call
                            // excludes Height.
                            this.m_nonQueriedValuesValuesEditor.Height = nonQueriedValuesValuesEditorSize.Height;
                            this.m_nonQueriedValuesValuesEditor.SetBounds(indent, top, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                            top = top + nonQueriedValuesValuesEditorSize.Height + innerGutter;
                        }
                        if (m_fromQueryValuesEditor.Visible)
                        {
                            indent = LayoutUtils.GetIndention(ControlRendering, m_radiobuttonNonQueried);
                            width = width - indent;
                            innerGutter = LayoutUtils.GetGap(ControlRendering, m_fromQueryValuesEditor, m_orderByEditor);

                            this.m_fromQueryValuesEditor.Height = fromQueryValuesEditorSize.Height;
                            this.m_fromQueryValuesEditor.SetBounds(indent, top, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                            top = top + fromQueryValuesEditorSize.Height + innerGutter;
                        }
                        #endregion

                        #region OrderBy
                        // Uses the indent and width left by the last visible editor branch. If
                        // neither editor is visible, these are the radio indent and the full
                        // client width.
                        m_orderByEditor.SetBounds(indent, top, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        top += m_orderByEditor.Height;
                        #endregion

                        // Only reports the size; the height is not applied here. GetDesiredSize
                        // passes it on to callers.
                        clientSize = new Size(Width, top);
                        return clientSize;
                    }
                }
                else
                    return Size;
            }

            /// <summary>
            /// Runs a full layout pass and ignores proposedSize.
            /// </summary>
            public override Size GetDesiredSize(Size proposedSize)
            {
                return DoLayout();
            }

            /// <summary>
            /// Available values from query editor smart panel
            /// </summary>
            private sealed class AvailableValuesFromQueryEditor : DesignerActionContainer
            {
                private LabelEx m_labelDataset;
                private LabelEx m_labelValueField;
                private LabelEx m_labelLabelField;
                private ComboBoxEx m_comboboxDataset;
                private ComboBoxEx m_comboboxValueField;
                private ComboBoxEx m_comboboxLabelField;
                /// <summary>
                /// Each group pairs a caption label with its combo box so they are placed as one
                /// unit.
                /// </summary>
                private AssociatedControlGroup m_dataSetControlGroup;
                private AssociatedControlGroup m_valueControlGroup;
                private AssociatedControlGroup m_labelControlGroup;
                /// <summary>
                /// Cleared while the combo boxes are filled programmatically, so
                /// OnUIControlChangedCallback does not write those values back to the parameter.
                /// </summary>
                private bool m_isInitialized = false;
                /// <summary>
                /// The parameter captured by the last SetInitialValues; all edits and clears are
                /// written to this object.
                /// </summary>
                private DesignReportParameter activeReportParameter = null;
                private readonly ReportParametersListPage m_ownerPage;

                public AvailableValuesFromQueryEditor(ReportParametersListPage owner) : base(owner.ServiceProvider)
                {
                    m_ownerPage = owner;
                    InitializeComponent();
                    // The initial values are loaded while m_isInitialized is still false, so
                    // filling the combo boxes does not write to the parameter.
                    SetInitialValues();
                    m_isInitialized = true;
                }

                private void InitializeComponent()
                {
                    this.m_labelDataset = new LabelEx(this.m_ownerPage.ServiceProvider);
                    this.m_labelValueField = new LabelEx(this.m_ownerPage.ServiceProvider);
                    this.m_labelLabelField = new LabelEx(this.m_ownerPage.ServiceProvider);
                    this.m_comboboxDataset = new ComboBoxEx(this.m_ownerPage.ServiceProvider);
                    this.m_comboboxValueField = new ComboBoxEx(this.m_ownerPage.ServiceProvider);
                    this.m_comboboxLabelField = new ComboBoxEx(this.m_ownerPage.ServiceProvider);
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        //
                        // m_labelDataset
                        //
                        this.m_labelDataset.Text = DataSetSmartPanel.Dataset;
                        this.m_labelDataset.TabIndex = 0;
                        this.m_labelDataset.TextAlign = ContentAlignment.BottomLeft;
                        //
                        // m_comboboxDataset
                        //
                        this.m_comboboxDataset.Text = string.Empty;
                        this.m_comboboxDataset.TabIndex = 1;
                        this.m_comboboxDataset.DropDownStyle = ComboBoxStyle.DropDownList;
                        this.m_comboboxDataset.SelectedIndexChanged += new EventHandler(OnUIControlChangedCallback);
                        //
                        // m_dataSetControlGroup
                        //
                        this.m_dataSetControlGroup = new AssociatedControlGroup(this.m_labelDataset, this.m_comboboxDataset, ServiceProvider);
                        this.m_dataSetControlGroup.Indentions = 0;
                        //
                        // m_labelValueField
                        //
                        this.m_labelValueField.Text = CommonSmartPanel.ValueField;
                        this.m_labelValueField.TabIndex = 0;
                        this.m_labelValueField.TextAlign = ContentAlignment.BottomLeft;
                        //
                        // m_comboboxValueField
                        //
                        this.m_comboboxValueField.Text = string.Empty;
                        this.m_comboboxValueField.TabIndex = 2;
                        this.m_comboboxValueField.SelectedIndexChanged += new EventHandler(OnUIControlChangedCallback);
                        this.m_comboboxValueField.DropDownStyle = ComboBoxStyle.DropDownList;
                        //
                        // m_valueControlGroup
                        //
                        this.m_valueControlGroup = new AssociatedControlGroup(this.m_labelValueField, this.m_comboboxValueField, this.ServiceProvider);
                        this.m_valueControlGroup.Indentions = 0;
                        //
                        // m_labelLabelField
                        //
                        this.m_labelLabelField.Text = CommonSmartPanel.LabelField;
                        this.m_labelLabelField.TabIndex = 0;
                        this.m_labelLabelField.TextAlign = ContentAlignment.BottomLeft;
                        //
                        // m_comboboxLabelField
                        //
                        this.m_comboboxLabelField.Text = string.Empty;
                        this.m_comboboxLabelField.TabIndex = 3;
                        this.m_comboboxLabelField.SelectedIndexChanged += new EventHandler(OnUIControlChangedCallback);
                        this.m_comboboxLabelField.DropDownStyle = ComboBoxStyle.DropDownList;
                        //
                        // m_labelControlGroup
                        //
                        this.m_labelControlGroup = new AssociatedControlGroup(this.m_labelLabelField, this.m_comboboxLabelField, this.ServiceProvider);
                        this.m_labelControlGroup.Indentions = 0;
                        //
                        // Layout
                        //
                        this.Controls.Add(this.m_dataSetControlGroup);
                        this.Controls.Add(this.m_valueControlGroup);
                        this.Controls.Add(this.m_labelControlGroup);
                        this.VisibleChanged += new EventHandler(AvailableValuesFromQueryEditor_VisibleChanged);
                        Size = new Size(315, 150);
                        this.m_ownerPage.GetComponentsToDispose().Add(new StackLayoutManager(this, this.m_ownerPage.ServiceProvider));
                    }
                }

                //
                // Handle ui changed callback.
                //
                private void OnUIControlChangedCallback(object sender, EventArgs e)
                {
                    //
                    // Whenever the active report parameter isn't null update the 
                    // ActiveReportModel in the ReportDefinition
                    //
                    if (sender == m_comboboxDataset && m_comboboxDataset.SelectedIndex > -1)
                    {
                        // Choosing a dataset refills both field lists before the initialization
                        // check. This means the lists also refresh during a programmatic load, and
                        // both combo boxes receive the same field names in the order the helper
                        // returns them.
                        m_comboboxValueField.Items.Clear();
                        m_comboboxLabelField.Items.Clear();
                        foreach (var field in ReportDesignHelpers.GetDataSetFieldsFromReport(m_ownerPage.Report, m_comboboxDataset.SelectedItem as string))
                        {
                            string fieldName = field.Name;
                            this.m_comboboxValueField.Items.Add(fieldName);
                            this.m_comboboxLabelField.Items.Add(fieldName);
                        }
                    }

                    // Past this point the change came from the user, so it is copied into the
                    // parameter.
                    if (!m_isInitialized)
                    {
                        return;
                    }

                    if (this.activeReportParameter == null)
                    {
                        return;
                    }

                    if (sender == m_comboboxDataset)
                    {
                        // Each single-field change runs in its own ComponentUpdate over the
                        // report's ReportParameters property and stores the combo box Text.
                        using (new ComponentUpdate(this.m_ownerPage.Report, m_ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                        {
                            activeReportParameter.ValidValues.DataSetReference.DataSetName = m_comboboxDataset.Text;
                        }
                    }
                    else if (sender == m_comboboxValueField)
                    {
                        using (new ComponentUpdate(this.m_ownerPage.Report, m_ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                        {
                            activeReportParameter.ValidValues.DataSetReference.ValueField = m_comboboxValueField.Text;
                        }
                    }
                    else if (sender == m_comboboxLabelField)
                    {
                        using (new ComponentUpdate(this.m_ownerPage.Report, m_ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                        {
                            activeReportParameter.ValidValues.DataSetReference.LabelField = m_comboboxLabelField.Text;
                        }
                    }
                }

                /// <summary>
                /// When the editor becomes visible, for example after the user selects From query,
                /// the current combo texts are stored in the parameter's DataSetReference in one
                /// update. The flag is restored in finally even if that write throws.
                /// </summary>
                private void AvailableValuesFromQueryEditor_VisibleChanged(object sender, EventArgs e)
                {
                    this.m_isInitialized = false;

                    try
                    {
                        if (this.Visible)
                        {
                            SetReportParameterValues();
                        }
                    }
                    finally
                    {
                        this.m_isInitialized = true;
                    }
                }

                /// <summary>
                /// Clears the previous selections before loading, so values from the previously
                /// selected parameter do not remain when the new parameter's names match no list
                /// item.
                /// </summary>
                public void SetSelectedReportParameter()
                {
                    m_isInitialized = false;
                    ClearControlText();
                    SetInitialValues();
                    m_isInitialized = true;
                }

                private void SetInitialValues()
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        this.activeReportParameter = m_ownerPage.SelectedReportParameter;
                        // The dataset list is rebuilt from the owner page on every load, so it
                        // reflects the report's current datasets.
                        this.m_ownerPage.PopulateDatasetLists(m_comboboxDataset);
                        EnableControls();
                        // A null parameter leaves all three combo boxes disabled by
                        // EnableControls, with nothing selected.
                        if (this.activeReportParameter == null)
                        {
                            ClearControlText();
                            return;
                        }

                        //
                        // Set control contents
                        //
                        this.m_comboboxDataset.Text = this.activeReportParameter.ValidValues.DataSetReference.DataSetName;
                        // The dataset name is assigned before the two field names. If it selects a
                        // list item, the resulting SelectedIndexChanged refills the field lists
                        // that these two assignments then match against.
                        this.m_comboboxValueField.Text = this.activeReportParameter.ValidValues.DataSetReference.ValueField;
                        this.m_comboboxLabelField.Text = this.activeReportParameter.ValidValues.DataSetReference.LabelField;
                    }
                }

                private void EnableControls()
                {
                    bool enabled = this.activeReportParameter != null;
                    this.m_comboboxDataset.Enabled = enabled;
                    this.m_comboboxValueField.Enabled = enabled;
                    this.m_comboboxLabelField.Enabled = enabled;
                }

                private void SetReportParameterValues()
                {
                    if (this.activeReportParameter == null)
                    {
                        return;
                    }

                    using (new ComponentUpdate(this.m_ownerPage.Report, m_ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                    {
                        activeReportParameter.ValidValues.DataSetReference.DataSetName = m_comboboxDataset.Text;
                        activeReportParameter.ValidValues.DataSetReference.LabelField = m_comboboxLabelField.Text;
                        activeReportParameter.ValidValues.DataSetReference.ValueField = m_comboboxValueField.Text;
                    }
                }

                /// <summary>
                /// Called when the user leaves From query. It empties all three DataSetReference
                /// strings, so SetRadiobuttonState will later choose Non-queried for this
                /// parameter, and then clears the combo selections.
                /// </summary>
                public void ClearReportParameterValues()
                {
                    if (this.activeReportParameter == null)
                    {
                        return;
                    }
                    using (new ComponentUpdate(this.m_ownerPage.Report, m_ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                    {
                        activeReportParameter.ValidValues.DataSetReference.DataSetName = string.Empty;
                        activeReportParameter.ValidValues.DataSetReference.LabelField = string.Empty;
                        activeReportParameter.ValidValues.DataSetReference.ValueField = string.Empty;
                    }
                    ClearControlText();
                }

                /// <summary>
                /// Deselecting can raise SelectedIndexChanged. Callers that must not write back
                /// therefore clear m_isInitialized first, and an index of -1 skips the field-list
                /// refill.
                /// </summary>
                private void ClearControlText()
                {
                    this.m_comboboxDataset.SelectedIndex = -1;
                    this.m_comboboxValueField.SelectedIndex = -1;
                    this.m_comboboxLabelField.SelectedIndex = -1;
                }
            }

            /// <summary>
            /// Edits ValidValues.OrderBy through a local OrderBy object bound to two typed-value
            /// editors and copies each change onto the selected parameter.
            /// </summary>
            private sealed class AvailableValuesOrderByEditor : DesignerActionContainer
            {
                private ControlGroupHeadingLabel m_labelOrderByCaption;
                private TypedValueEditor m_typedValueCondition;
                private TypedValueEditor m_typedValueDirection;
                /// <summary>
                /// In this class the flag only gates DoLayout; the value-changed handlers do not
                /// check it.
                /// </summary>
                private bool m_isInitialized = false;
                private DesignReportParameter activeReportParameter = null;
                private readonly ReportParametersListPage m_ownerPage;
                /// <summary>
                /// Local buffer that both typed-value editors are bound to. ClearControlText
                /// replaces it, and both editors are rebound to the new instance.
                /// </summary>
                private OrderBy orderBy = new OrderBy();

                public AvailableValuesOrderByEditor(ReportParametersListPage owner) : base(owner.ServiceProvider)
                {
                    m_ownerPage = owner;
                    InitializeComponent();
                    SetInitialValues();
                    m_isInitialized = true;
                }

                private void InitializeComponent()
                {
                    this.m_typedValueCondition = this.Editor(orderBy, "Condition", CommonSmartPanel.OrderByCondition);
                    this.m_typedValueDirection = this.Editor(orderBy, "Direction", CommonSmartPanel.OrderByDirection);
                    this.m_labelOrderByCaption = new ControlGroupHeadingLabel(this.m_ownerPage.ServiceProvider);
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        //
                        // m_labelOrderByCaption
                        //
                        this.m_labelOrderByCaption.Dock = DockStyle.Top;
                        this.m_labelOrderByCaption.TabIndex = 0;
                        this.m_labelOrderByCaption.Text = CommonSmartPanel.OrderBy;
                        //
                        // m_typedValueCondition
                        //
                        this.m_typedValueCondition.TabIndex = 1;
                        this.m_typedValueCondition.ValueChanged += new EventHandler(TypedValueCriterion_ValueChanged);
                        //
                        // m_typedValueDirection
                        //
                        this.m_typedValueDirection.TabIndex = 2;
                        this.m_typedValueDirection.Visible = false;
                        this.m_typedValueDirection.ValueChanged += new EventHandler(TypedValueDirection_ValueChanged);
                        //
                        // Layout
                        //
                        this.Controls.Add(this.m_labelOrderByCaption);
                        this.Controls.Add(this.m_typedValueCondition);
                        this.Controls.Add(this.m_typedValueDirection);
                        this.m_ownerPage.GetComponentsToDispose().Add(new StackLayoutManager(this, this.m_ownerPage.ServiceProvider));
                    }
                }

                /// <summary>
                /// A condition change can show or hide the direction editor. The handler resizes
                /// this control, asks the owner page to lay out again so the new height is used,
                /// and then copies Condition to the parameter. The early return still disposes the
                /// layout transaction.
                /// </summary>
                private void TypedValueCriterion_ValueChanged(object sender, EventArgs e)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        if (this.activeReportParameter == null)
                        {
                            return;
                        }
                        SetDirectionVisibility();

                        var preferredSize = GetPreferredSize(Size);
                        SetBounds(Bounds.X, Bounds.Y, preferredSize.Width, preferredSize.Height);
                        this.m_ownerPage.PerformLayout();

                        using (new ComponentUpdate(this.m_ownerPage.Report, m_ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                        {
                            activeReportParameter.ValidValues.OrderBy.Condition = orderBy.Condition;
                        }
                    }
                }

                /// <summary>
                /// Copies the buffered Direction onto the parameter in one ComponentUpdate; it does
                /// nothing while no parameter is selected.
                /// </summary>
                private void TypedValueDirection_ValueChanged(object sender, EventArgs e)
                {
                    if (this.activeReportParameter == null)
                    {
                        return;
                    }

                    using (new ComponentUpdate(this.m_ownerPage.Report, m_ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                    {
                        activeReportParameter.ValidValues.OrderBy.Direction = orderBy.Direction;
                    }
                }

                /// <summary>
                /// The direction editor is shown only when a sort condition is chosen. For example,
                /// a Condition of None hides it and any other value shows it.
                /// </summary>
                public void SetDirectionVisibility()
                {
                    if (orderBy.Condition == PageReportModel.OrderByCondition.None)
                    {
                        this.m_typedValueDirection.Visible = false;
                    }
                    else
                    {
                        this.m_typedValueDirection.Visible = true;
                    }
                }

                /// <summary>
                /// Rebinds both editors to a fresh OrderBy before loading, so the previous
                /// parameter's sort settings never carry over.
                /// </summary>
                public void SetSelectedReportParameter()
                {
                    m_isInitialized = false;
                    ClearControlText();
                    SetInitialValues();
                    m_isInitialized = true;
                }

                private void SetInitialValues()
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        this.activeReportParameter = m_ownerPage.SelectedReportParameter;
                        // With no parameter selected, the editors stay bound to a fresh default
                        // OrderBy.
                        if (this.activeReportParameter == null)
                        {
                            ClearControlText();
                            return;
                        }
                        EnableControls();

                        // SetDirectionVisibility reads orderBy.Condition, the object the condition
                        // editor is bound to, so it must run after this value is loaded.
                        this.m_typedValueCondition.Value = this.activeReportParameter.ValidValues.OrderBy.Condition;
                        this.m_typedValueDirection.Value = this.activeReportParameter.ValidValues.OrderBy.Direction;
                        SetDirectionVisibility();

                        var preferredSize = GetPreferredSize(Size);
                        SetBounds(Bounds.X, Bounds.Y, preferredSize.Width, preferredSize.Height);

                        // The owner page lays out again because showing or hiding the direction
                        // editor changes this control's height.
                        this.m_ownerPage.PerformLayout();
                    }
                }

                private void EnableControls()
                {
                    bool enabled = activeReportParameter != null;
                    this.m_typedValueCondition.Enabled = enabled;
                    this.m_typedValueDirection.Enabled = enabled;
                }
                private void ClearControlText()
                {
                    orderBy = new OrderBy();
                    this.m_typedValueCondition.ComponentProperty = ComponentProperty.Create(orderBy, "Condition");
                    this.m_typedValueDirection.ComponentProperty = ComponentProperty.Create(orderBy, "Direction");
                }

                /// <summary>
                /// Unlike the parent editor, base layout runs first, and DoLayout then overrides
                /// the child positions.
                /// </summary>
                protected override void OnLayout(LayoutEventArgs e)
                {
                    base.OnLayout(e);
                    DoLayout();
                }

                /// <summary>
                /// Stacks the caption, the condition editor and, when visible, the direction
                /// editor, then returns the width and the bottom edge. The direction editor sits
                /// directly under the condition editor, and the gap is added only after it. For
                /// example, a caption bottom of 20 and a gap of 6 put the condition editor at 26.
                /// With a condition editor 24 high, the direction editor starts at 50, and with a
                /// direction editor 24 high the returned height is 80. With the direction editor
                /// hidden, the height is 50.
                /// </summary>
                private Size DoLayout()
                {
                    int top;
                    int indent;
                    if (m_isInitialized)
                    {
                        using (new SuspendLayoutTransaction(this, true))
                        {
                            #region OrderBy
                            //
                            // m_labelOrderByCaption
                            //
                            var clientSize = ClientSize;
                            var controlWidth = clientSize.Width;

                            top = 0;
                            indent = LayoutUtils.GetIndention(ControlRendering, m_labelOrderByCaption);
                            this.m_labelOrderByCaption.SetBounds(indent, top, controlWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                            var gap = LayoutUtils.GetGap(ControlRendering, m_labelOrderByCaption, m_typedValueCondition);
                            top = m_labelOrderByCaption.Bottom + gap;
                            //
                            // m_typedValueCondition
                            //
                            indent = LayoutUtils.GetIndention(ControlRendering, m_typedValueCondition);
                            this.m_typedValueCondition.SetBounds(indent, top, controlWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                            //
                            // m_typedValueDirection
                            //
                            gap = LayoutUtils.GetGap(ControlRendering, m_typedValueCondition, m_typedValueDirection);
                            top = m_typedValueCondition.Bottom;
                            if (m_typedValueDirection.Visible)
                            {
                                indent = LayoutUtils.GetIndention(ControlRendering, m_typedValueDirection);
                                this.m_typedValueDirection.SetBounds(indent, top, controlWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                                top = m_typedValueDirection.Bottom + gap;
                            }
                            #endregion
                            clientSize = new Size(Width, top);
                            return clientSize;
                        }
                    }
                    else
                        return Size;
                }
            }
        }
    }
}
