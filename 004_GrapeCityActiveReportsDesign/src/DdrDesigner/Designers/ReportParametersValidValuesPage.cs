/*
 * Edits the "available values" settings of whichever report parameter is selected in the owning
 * list page. A nested editor offers a choice between entering non-queried values and taking values
 * from a dataset query, shows the sub-editor for the chosen mode, and adds an order-by editor
 * below it. When the list page reports a new selection, or this page becomes active, the selection
 * is pushed down through SetSelectedReportParameter to each sub-editor, and a flag stops the
 * resulting radio-button changes from clearing model data. Changes to the parameter model are made
 * inside ComponentUpdate scopes against the report's "ReportParameters" property descriptor. Child
 * controls are stacked by hand in DoLayout methods, and each of these returns the height it used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal partial class ReportParametersValidValuesPage : ReportPageBase
    {
        /// <summary>
        /// The owner is stored before InitializeComponent runs, because that method passes
        /// _listOwner to the nested editor and subscribes to its selection event.
        /// </summary>
        public ReportParametersValidValuesPage(ReportParametersListPage owner, ReportDesigner designSurface)
            : base(designSurface, true)
        {
            _listOwner = owner;
            InitializeComponent();
        }

        /// <summary>
        /// Builds the heading and the nested editor and hooks the owner's selection event. The
        /// closing SetSelectedReportParameter call loads the parameter that is already selected
        /// when the page is created.
        /// </summary>
        private void InitializeComponent()
        {
            AutoScroll = true;
            Controls.Clear();

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _availableValuesEditor = new AvailableValuesEditor(_listOwner);

            using (new SuspendLayoutTransaction(this))
            {
                // 
                // _headingLabel
                // 
                _headingLabel.Dock = DockStyle.Top;
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = Resources.CommonSmartPanel.AvailableValues;
                // 
                // _availableValuesEditor
                // 

                Controls.Add(_headingLabel);
                Controls.Add(_availableValuesEditor);
                _listOwner.SelectedReportParameterChanged += OnSelectedReportParameterChanged;
            }
            _availableValuesEditor.SetSelectedReportParameter();
        }

        /// <summary>
        /// Reloads the editor on each activation change so it shows the owner's current selection
        /// before the base class handles the change.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            _availableValuesEditor.SetSelectedReportParameter();
            base.OnIsActiveChanged();
        }

        private void OnSelectedReportParameterChanged(object sender, EventArgs e)
        {
            // The editor is enabled only for a selected parameter that is not read-only. A null
            // selection or IsReadonly == true both give false.
            _availableValuesEditor.Enabled = _listOwner.SelectedReportParameter != null ? !_listOwner.SelectedReportParameter.IsReadonly : false;
            _availableValuesEditor.SetSelectedReportParameter();
        }

        private sealed partial class AvailableValuesEditor : DesignerActionContainer
        {

            /// <summary>
            /// The owner is stored first because InitializeComponent hands _ownerPage to each
            /// sub-editor it creates.
            /// </summary>
            public AvailableValuesEditor(ReportParametersListPage o) : base(o.ServiceProvider)
            {
                _ownerPage = o;
                InitializeComponent();
            }

            /// <summary>
            /// Non-queried is checked and its panel shown by default, and the query panel starts
            /// hidden. Checked is set before CheckedChanged is hooked, so this default does not run
            /// the change handler. _isInitialized is set only at the end, so DoLayout leaves the
            /// children unpositioned until all of them exist.
            /// </summary>
            private void InitializeComponent()
            {
                _nonQueriedValuesValuesEditor = new NonQueriedValuesEditor(_ownerPage, NonQueriedValuesEditorMode.ValidValues);
                _fromQueryValuesEditor = new AvailableValuesFromQueryEditor(_ownerPage);
                _orderByEditor = new AvailableValuesOrderByEditor(_ownerPage);
                using (new SuspendLayoutTransaction(this))
                {
                    // 
                    // _radiobuttonNonQueried
                    // 
                    _radiobuttonNonQueried = new RadioButtonEx(_ownerPage.ServiceProvider);
                    _radiobuttonNonQueried.Text = Resources.CommonSmartPanel.NonQueried;
                    _radiobuttonNonQueried.Height = 32;
                    _radiobuttonNonQueried.Checked = true;
                    _radiobuttonNonQueried.CheckedChanged += OnUIControlChangedCallback;
                    _radiobuttonNonQueried.TabIndex = 1;
                    _radiobuttonNonQueried.Indentions = 1;

                    // 
                    // _radiobuttonFromQuery
                    // 
                    _radiobuttonFromQuery = new RadioButtonEx(_ownerPage.ServiceProvider);
                    _radiobuttonFromQuery.Text = Resources.CommonSmartPanel.FromQuery;
                    _radiobuttonFromQuery.Height = 32;
                    _radiobuttonFromQuery.CheckedChanged += OnUIControlChangedCallback;
                    _radiobuttonFromQuery.TabIndex = 2;
                    // 
                    // _nonQueriedValuesValuesEditor
                    // 
                    _nonQueriedValuesValuesEditor.Visible = true;
                    _nonQueriedValuesValuesEditor.TabIndex = 3;

                    // 
                    // _fromQueryValuesEditor
                    // 
                    _fromQueryValuesEditor.Visible = false;
                    _fromQueryValuesEditor.TabIndex = 4;

                    // 
                    // _orderByEditor
                    // 
                    _orderByEditor.TabIndex = 5;

                    Controls.Add(_radiobuttonNonQueried);
                    Controls.Add(_radiobuttonFromQuery);
                    Controls.Add(_nonQueriedValuesValuesEditor);
                    Controls.Add(_fromQueryValuesEditor);
                    Controls.Add(_orderByEditor);
                    _ownerPage.GetComponentsToDispose().Add(new StackLayoutManager(this, _ownerPage.ServiceProvider));
                }
                _isInitialized = true;
            }

            /// <summary>
            /// Shared CheckedChanged handler for both radio buttons. Switching one on raises this
            /// handler for the other as it turns off. The panel that lost its check is hidden, and
            /// its values are cleared from the parameter model. The clearing is skipped when
            /// _changingParameters is set, so loading another parameter does not erase its stored
            /// values.
            /// </summary>
            private void OnUIControlChangedCallback(object sender, EventArgs e)
            {
                using (new SuspendLayoutTransaction(this, true))
                {
                    if (sender == _radiobuttonNonQueried)
                    {
                        bool showPanel = _radiobuttonNonQueried.Checked;
                        _nonQueriedValuesValuesEditor.Visible = showPanel;

                        if (!showPanel && !_changingParameters)
                        {
                            // Leaving non-queried mode removes the typed values from the
                            // parameter, so they do not coexist with a query reference.
                            this._nonQueriedValuesValuesEditor.ClearParameterValues();
                        }
                    }
                    if (sender == this._radiobuttonFromQuery)
                    {
                        bool showPanel = _radiobuttonFromQuery.Checked;
                        _fromQueryValuesEditor.Visible = showPanel;

                        if (!showPanel && !_changingParameters)
                        {
                            // Leaving query mode empties the dataset, value and label references,
                            // so that SetRadiobuttonState will pick non-queried for this parameter
                            // later.
                            this._fromQueryValuesEditor.ClearReportParameterValues();
                        }
                    }
                    // Resizes to the preferred size after a panel's visibility changes, so the
                    // parent can restack the editors below this one.
                    if (_nonQueriedValuesValuesEditor.Visible || _fromQueryValuesEditor.Visible)
                    {
                        Size desiredSize = GetPreferredSize(this.Size);
                        SetBounds(Bounds.X, Bounds.Y, desiredSize.Width, desiredSize.Height);
                    }
                }
            }

            /// <summary>
            /// _changingParameters is raised for the whole reload. The radio state is set first,
            /// and any CheckedChanged it causes must not clear data. Only then does each sub-editor
            /// read the new parameter.
            /// </summary>
            public void SetSelectedReportParameter()
            {
                _changingParameters = true;
                SetRadiobuttonState();
                _nonQueriedValuesValuesEditor.SetSelectedReportParameter();
                _fromQueryValuesEditor.SetSelectedReportParameter();
                _orderByEditor.SetSelectedReportParameter();
                _changingParameters = false;
            }

            /// <summary>
            /// Derives the mode from the model. Query mode is chosen if any of the dataset name,
            /// label field or value field is not empty. For example, an empty DataSetName with
            /// ValueField "Id" still selects From query. A missing parameter or missing ValidValues
            /// falls back to non-queried.
            /// </summary>
            private void SetRadiobuttonState()
            {
                DesignReportParameter selectedReportParameter = _ownerPage.SelectedReportParameter;
                if (selectedReportParameter == null || selectedReportParameter.ValidValues == null)
                {
                    _radiobuttonNonQueried.Checked = true;
                    return;
                }

                PageReportModel.ValidValues validValues = selectedReportParameter.ValidValues;
                if (validValues.DataSetReference.DataSetName != String.Empty ||
                    validValues.DataSetReference.LabelField != String.Empty ||
                    validValues.DataSetReference.ValueField != String.Empty)
                {
                    _radiobuttonFromQuery.Checked = true;
                    return;
                }

                _radiobuttonNonQueried.Checked = true;
            }




            private sealed partial class AvailableValuesFromQueryEditor : DesignerActionContainer
            {
                /// <summary>
                /// _isInitialized becomes true only after SetInitialValues, so filling the combo
                /// boxes from the model does not write the same text back into it.
                /// </summary>
                public AvailableValuesFromQueryEditor(ReportParametersListPage o) : base(o.ServiceProvider)
                {
                    _ownerPage = o;
                    InitializeComponent();
                    SetInitialValues();
                    _isInitialized = true;
                }

                /// <summary>
                /// Picking a dataset rebuilds both field lists from that dataset's fields. This
                /// runs even during loading, so the field lists match the loaded dataset. Later,
                /// for user edits, the changed combo's text is written into the matching
                /// DataSetReference property.
                /// </summary>
                private void OnUIControlChangedCallback(object sender, EventArgs e)
                {
                    if (sender == _comboboxDataset && _comboboxDataset.SelectedIndex > -1)
                    {
                        _comboboxValueField.Items.Clear();
                        _comboboxLabelField.Items.Clear();
                        foreach (PageReportModel.Field field in DesignerHelper.GetDataSetFieldsFromReport(_ownerPage.Report, _comboboxDataset.SelectedItem as string))
                        {
                            string fieldName = field.Name;
                            _comboboxValueField.Items.Add(fieldName);
                            _comboboxLabelField.Items.Add(fieldName);
                        }
                    }

                    // While values are being loaded or the panel is being shown, the model is not
                    // updated for each combo change.
                    if (!this._isInitialized)
                    {
                        return;
                    }

                    // With no parameter selected there is nothing to write to, although the field
                    // lists above may still have been refreshed.
                    if (_activeReportParameter == null)
                    {
                        return;
                    }
                    if (sender == _comboboxDataset)
                    {
                        using (ComponentUpdate componentUpdate = new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                        {
                            _activeReportParameter.ValidValues.DataSetReference.DataSetName = _comboboxDataset.Text;
                        }
                    }
                    else if (sender == _comboboxValueField)
                    {
                        using (ComponentUpdate componentUpdate = new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                        {
                            _activeReportParameter.ValidValues.DataSetReference.ValueField = _comboboxValueField.Text;
                        }
                    }
                    else if (sender == _comboboxLabelField)
                    {
                        using (ComponentUpdate componentUpdate = new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                        {
                            _activeReportParameter.ValidValues.DataSetReference.LabelField = _comboboxLabelField.Text;
                        }
                    }
                }

                /// <summary>
                /// When the panel becomes visible, because the user chose From query, the current
                /// combo texts are written into the model at once. The flag is cleared during this
                /// so the combo handlers add no second write. The finally block restores it even if
                /// the write throws.
                /// </summary>
                private void AvailableValuesFromQueryEditor_VisibleChanged(object sender, EventArgs e)
                {
                    this._isInitialized = false;
                    try
                    {
                        if (Visible)
                        {
                            SetReportParameterValues();
                        }
                    }
                    finally
                    {
                        this._isInitialized = true;
                    }
                }

                /// <summary>
                /// Clears the old selection before loading the new parameter, so stale text does
                /// not remain when the new parameter has empty references.
                /// </summary>
                public void SetSelectedReportParameter()
                {
                    this._isInitialized = false;
                    ClearControlText();
                    SetInitialValues();
                    this._isInitialized = true;
                }

                /// <summary>
                /// The dataset list is filled before the dataset text is assigned, so that text can
                /// match an item. Controls are enabled only when a parameter exists, and with no
                /// parameter the combos are cleared.
                /// </summary>
                private void SetInitialValues()
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        _activeReportParameter = _ownerPage.SelectedReportParameter;
                        _ownerPage.PopulateDatasetLists(_comboboxDataset);
                        EnableControls();

                        if (_activeReportParameter == null)
                        {
                            ClearControlText();
                            return;
                        }

                        _comboboxDataset.Text = _activeReportParameter.ValidValues.DataSetReference.DataSetName;
                        _comboboxValueField.Text = _activeReportParameter.ValidValues.DataSetReference.ValueField;
                        _comboboxLabelField.Text = _activeReportParameter.ValidValues.DataSetReference.LabelField;
                    }
                    return;
                }

                /// <summary>
                /// All three combo boxes share one enabled state, which depends only on whether a
                /// parameter is selected.
                /// </summary>
                private void EnableControls()
                {
                    bool enabled = _activeReportParameter != null;
                    _comboboxDataset.Enabled = enabled;
                    _comboboxValueField.Enabled = enabled;
                    _comboboxLabelField.Enabled = enabled;
                }

                /// <summary>
                /// Copies all three combo texts into the DataSetReference in one update scope. Does
                /// nothing if no parameter is selected.
                /// </summary>
                private void SetReportParameterValues()
                {
                    if (_activeReportParameter == null)
                    {
                        return;
                    }

                    using (ComponentUpdate componentUpdate = new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                    {
                        _activeReportParameter.ValidValues.DataSetReference.DataSetName = _comboboxDataset.Text;
                        _activeReportParameter.ValidValues.DataSetReference.LabelField = _comboboxLabelField.Text;
                        _activeReportParameter.ValidValues.DataSetReference.ValueField = _comboboxValueField.Text;
                    }
                }

                /// <summary>
                /// Called by the outer editor when From query is unchecked. It empties all three
                /// references in the model and then clears the combo selections. Without a
                /// parameter, neither the model nor the combos are touched.
                /// </summary>
                public void ClearReportParameterValues()
                {
                    if (_activeReportParameter == null)
                    {
                        return;
                    }

                    using (ComponentUpdate componentUpdate = new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                    {
                        _activeReportParameter.ValidValues.DataSetReference.DataSetName = string.Empty;
                        _activeReportParameter.ValidValues.DataSetReference.LabelField = string.Empty;
                        _activeReportParameter.ValidValues.DataSetReference.ValueField = string.Empty;
                    }
                    ClearControlText();
                }

                /// <summary>
                /// Setting SelectedIndex to -1 removes the selection. The dataset branch of the
                /// change handler requires an index above -1, so clearing does not rebuild the
                /// field lists.
                /// </summary>
                private void ClearControlText()
                {
                    _comboboxDataset.SelectedIndex = -1;
                    _comboboxValueField.SelectedIndex = -1;
                    _comboboxLabelField.SelectedIndex = -1;
                }
            }

            private sealed partial class AvailableValuesOrderByEditor : DesignerActionContainer
            {
                /// <summary>
                /// Both typed-value editors are bound to the local orderBy object's Condition and
                /// Direction, not to the parameter itself. The change handlers copy the values into
                /// the parameter. Direction starts hidden because it only applies once a condition
                /// is chosen.
                /// </summary>
                private void InitializeComponent()
                {
                    _typedValueCondition = this.Editor(orderBy, "Condition", Resources.CommonSmartPanel.OrderByCondition);
                    _typedValueDirection = this.Editor(orderBy, "Direction", Resources.CommonSmartPanel.OrderByDirection);
                    _labelOrderByCaption = new ControlGroupHeadingLabel(_ownerPage.ServiceProvider);
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        // 
                        // _labelOrderByCaption
                        // 
                        _labelOrderByCaption.Dock = DockStyle.Top;
                        _labelOrderByCaption.TabIndex = 0;
                        _labelOrderByCaption.Text = Resources.CommonSmartPanel.OrderBy;
                        // 
                        // _typedValueCondition
                        // 
                        _typedValueCondition.TabIndex = 1;
                        _typedValueCondition.ValueChanged += TypedValueCriterion_ValueChanged;
                        // 
                        // _typedValueDirection
                        // 
                        _typedValueDirection.TabIndex = 2;
                        _typedValueDirection.Visible = false;
                        _typedValueDirection.ValueChanged += TypedValueDirection_ValueChanged;

                        Controls.Add(_labelOrderByCaption);
                        Controls.Add(_typedValueCondition);
                        Controls.Add(_typedValueDirection);
                        _ownerPage.GetComponentsToDispose().Add(new StackLayoutManager(this, _ownerPage.ServiceProvider));
                    }
                }

                /// <summary>
                /// A new condition can show or hide Direction. The editor therefore resizes and
                /// asks the owner page to relayout, then copies the local condition into the
                /// parameter's OrderBy inside an update scope.
                /// </summary>
                private void TypedValueCriterion_ValueChanged(object sender, EventArgs e)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        if (_activeReportParameter == null)
                        {
                            return;
                        }
                        SetDirectionVisibility();
                        Size desiredSize = GetPreferredSize(this.Size);
                        SetBounds(Bounds.X, Bounds.Y, desiredSize.Width, desiredSize.Height);
                        _ownerPage.PerformLayout();

                        using (new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                        {
                            _activeReportParameter.ValidValues.OrderBy.Condition = orderBy.Condition;
                        }
                    }
                }

                /// <summary>
                /// Copies the local direction into the selected parameter's OrderBy. Does nothing
                /// when no parameter is selected.
                /// </summary>
                private void TypedValueDirection_ValueChanged(object sender, EventArgs e)
                {
                    if (_activeReportParameter == null)
                    {
                        return;
                    }

                    using (new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                    {
                        _activeReportParameter.ValidValues.OrderBy.Direction = orderBy.Direction;
                    }
                }

                /// <summary>
                /// Direction is shown for any condition except None.
                /// </summary>
                public void SetDirectionVisibility()
                {
                    if (orderBy.Condition == PageReportModel.OrderByCondition.None)
                    {
                        _typedValueDirection.Visible = false;
                        return;
                    }
                    _typedValueDirection.Visible = true;
                }

                /// <summary>
                /// Rebinds the editors to a fresh OrderBy before loading, so values from the
                /// previously selected parameter cannot carry over.
                /// </summary>
                public void SetSelectedReportParameter()
                {
                    this._isInitialized = false;
                    ClearControlText();
                    SetInitialValues();
                    this._isInitialized = true;
                }

                /// <summary>
                /// Loads the parameter's condition and direction into the editors. Direction
                /// visibility is decided from the local orderBy, so it is checked after both values
                /// are assigned. The resize and owner relayout then account for a direction row
                /// that may have appeared or disappeared.
                /// </summary>
                private void SetInitialValues()
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {
                        _activeReportParameter = _ownerPage.SelectedReportParameter;

                        if (_activeReportParameter == null)
                        {
                            ClearControlText();
                            return;
                        }

                        EnableControls();
                        this._typedValueCondition.Value = _activeReportParameter.ValidValues.OrderBy.Condition;
                        this._typedValueDirection.Value = _activeReportParameter.ValidValues.OrderBy.Direction;
                        SetDirectionVisibility();
                        Size desiredSize = GetPreferredSize(this.Size);
                        SetBounds(Bounds.X, Bounds.Y, desiredSize.Width, desiredSize.Height);
                        _ownerPage.PerformLayout();
                    }
                }

                /// <summary>
                /// Only reached when a parameter is selected, so here it enables both editors.
                /// </summary>
                private void EnableControls()
                {
                    bool enabled = _activeReportParameter != null;
                    _typedValueCondition.Enabled = enabled;
                    _typedValueDirection.Enabled = enabled;
                }

                /// <summary>
                /// Replaces the local OrderBy with a new instance and binds both editors to its
                /// properties.
                /// </summary>
                private void ClearControlText()
                {
                    orderBy = new PageReportModel.OrderBy();
                    _typedValueCondition.ComponentProperty = ComponentProperty.Create(orderBy, "Condition");
                    _typedValueDirection.ComponentProperty = ComponentProperty.Create(orderBy, "Direction");
                }

                /// <summary>
                /// Runs the base layout first and then positions the heading and editors by hand.
                /// </summary>
                protected override void OnLayout(LayoutEventArgs e)
                {
                    base.OnLayout(e);
                    DoLayout();
                }

                /// <summary>
                /// Stacks the heading, the condition and the optional direction. The gap between
                /// condition and direction is computed before direction is placed but added only
                /// after it, and only when direction is visible. Example: label bottom 20 and gap 4
                /// put the condition at y 24. A 30-pixel condition then ends at 54. A visible
                /// 30-pixel direction makes the height 84 plus the gap, and a hidden one makes it
                /// 54. Before initialization the current size is returned unchanged.
                /// </summary>
                private Size DoLayout()
                {
                    if (this._isInitialized)
                    {
                        using (new SuspendLayoutTransaction(this, true))
                        {
                            int y = 0;
                            int width;
                            int indention;
                            int gap;
                            Size clientSize = this.ClientSize;
                            width = clientSize.Width;
                            y = 0;
                            indention = LayoutUtils.GetIndention(ControlRendering, _labelOrderByCaption);

                            _labelOrderByCaption.SetBounds(indention, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                            gap = LayoutUtils.GetGap(ControlRendering, _labelOrderByCaption, _typedValueCondition);
                            y = _labelOrderByCaption.Bottom + gap;
                            indention = LayoutUtils.GetIndention(ControlRendering, _typedValueCondition);
                            _typedValueCondition.SetBounds(indention, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                            gap = LayoutUtils.GetGap(ControlRendering, _typedValueCondition, _typedValueDirection);
                            y = _typedValueCondition.Bottom;

                            if (_typedValueDirection.Visible)
                            {
                                indention = LayoutUtils.GetIndention(ControlRendering, _typedValueDirection);
                                _typedValueDirection.SetBounds(indention, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                                y = _typedValueDirection.Bottom + gap;
                            }

                            return new Size(Width, y);
                        }
                    }
                    return this.Size;
                }
            }

            /// <summary>
            /// Positions the children with DoLayout and discards the size it returns.
            /// </summary>
            protected override void OnLayout(LayoutEventArgs e)
            {
                DoLayout();
            }

            /// <summary>
            /// Places the two radio buttons side by side, then the visible values panel indented
            /// below them, then the order-by editor. Returns the total height used.
            /// </summary>
            private Size DoLayout()
            {
                int y, indention, gap, width;
                Size desiredSize, desiredSizeFromQuery, preferredSize;
                if (_isInitialized)
                {
                    using (new SuspendLayoutTransaction(this, true))
                    {

                        // Layout radioNonQueried
                        y = 0;
                        indention = LayoutUtils.GetIndention(ControlRendering, _radiobuttonNonQueried);
                        gap = LayoutUtils.GetGutter(ControlRendering, _radiobuttonNonQueried, _radiobuttonFromQuery);
                        // Splits the width after indention between the two radio buttons, less
                        // half the gutter each. Example: width 300, indention 10 and gutter 8 give
                        // (290 / 2) - 4 = 141, and the second button starts at the first one's
                        // Right + 8.
                        int radioWidth = (base.ClientSize.Width - indention) / 2 - (gap / 2);

                        this._radiobuttonNonQueried.SetBounds(indention, y, radioWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);


                        // Layout radioFromQuery
                        this._radiobuttonFromQuery.SetBounds(_radiobuttonNonQueried.Right + gap, y, radioWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

                        // Layout NonQueriedValuesValuesEditor
                        gap = LayoutUtils.GetGap(ControlRendering, _radiobuttonNonQueried, this._nonQueriedValuesValuesEditor);
                        y = _radiobuttonNonQueried.Bottom + gap;
                        width = ClientSize.Width;

                        // Both desired sizes are measured up front, though only the visible
                        // panel's size is used.
                        desiredSize = this._nonQueriedValuesValuesEditor.GetDesiredSize(Size);
                        desiredSizeFromQuery = this._fromQueryValuesEditor.GetDesiredSize(Size);

                        if (_nonQueriedValuesValuesEditor.Visible)
                        {
                            indention = LayoutUtils.GetIndention(ControlRendering, _radiobuttonNonQueried);
                            width -= indention;
                            gap = LayoutUtils.GetGap(ControlRendering, _nonQueriedValuesValuesEditor, this._orderByEditor);

                            // The SetBounds calls below leave height out of BoundsSpecified, so
                            // the panel's height is set separately from its desired size.
                            _nonQueriedValuesValuesEditor.Height = desiredSize.Height;

                            _nonQueriedValuesValuesEditor.SetBounds(indention, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                            y = y + desiredSize.Height + gap;
                        }

                        // Layout FromQueryValuesEditor
                        if (_fromQueryValuesEditor.Visible)
                        {
                            indention = LayoutUtils.GetIndention(ControlRendering, _radiobuttonNonQueried);
                            // If both panels were visible the width would be reduced twice.
                            // Normally only one is visible.
                            width -= indention;
                            gap = LayoutUtils.GetGap(ControlRendering, _fromQueryValuesEditor, this._orderByEditor);

                            _fromQueryValuesEditor.Height = desiredSizeFromQuery.Height;

                            _fromQueryValuesEditor.SetBounds(indention, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                            y = y + desiredSizeFromQuery.Height + gap;
                        }

                        // The order-by editor reuses the last indention and width computed. If
                        // neither panel is visible, that is the radio indention with the full
                        // client width.
                        this._orderByEditor.SetBounds(indention, y, width, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                        y += _orderByEditor.Height;
                        preferredSize = new Size(Width, y);
                    }
                }
                else
                {
                    // Before the children exist, the current size is reported.
                    return base.Size;
                }
                return preferredSize;
            }

            /// <summary>
            /// Runs a full layout pass and returns its resulting size. The available-area argument
            /// is not used.
            /// </summary>
            public override Size GetDesiredSize(Size szAvailableArea)
            {
                return DoLayout();
            }
        }
    }
}
