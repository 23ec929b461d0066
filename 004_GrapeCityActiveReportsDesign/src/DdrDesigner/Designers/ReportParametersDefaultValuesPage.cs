/*
 * Lets the user choose how the selected report parameter gets its default value: no default, fixed
 * values, or values from a dataset query. The list page raises SelectedReportParameterChanged, and
 * the page responds by enabling the editor and calling SetSelectedReportParameter. That call reads
 * the parameter's DefaultValue to pick a radio button, then refreshes both sub-editors. Switching
 * radios shows the matching sub-editor and clears the values it stored. Every write to the report
 * model is wrapped in a ComponentUpdate scope on the "ReportParameters" property. The flags
 * _isInitialized and _changingParameters stop model writes while the UI is being filled from the
 * model.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed partial class ReportParametersDefaultValuesPage : DesignerActionPage
    {
        public ReportParametersDefaultValuesPage(ReportParametersListPage listOwner, ReportDesigner ownerDesigner)
            : base(ownerDesigner.Component.Site,"")
        {
            // _listOwner has to be set before InitializeComponent, which builds the editor from it
            // and subscribes to its selection event.
            _listOwner = listOwner;
            InitializeComponent();
        }

        /// <summary>
        /// Stacks a heading label over the editor and ties the editor to the list page's current
        /// selection through SelectedReportParameterChanged.
        /// </summary>
        private void InitializeComponent()
        {
            AutoScroll = true;
            Controls.Clear();

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            _defaultValuesEditor = new DefaultValuesEditor(_listOwner);
            _defaultValuesEditor.AutoSize = true;
            _defaultValuesEditor.Resize += DefaultValuesEditorOnResize;

            using (new SuspendLayoutTransaction(this, true))
            {
                _headingLabel.Dock = DockStyle.Top;
                _headingLabel.TabIndex = 0;
                _headingLabel.Text = CommonSmartPanel.DefaultValues;
                _layout = Stack(_headingLabel, _defaultValuesEditor);
                Controls.Add(_layout);

                _listOwner.SelectedReportParameterChanged += OnSelectedReportParameterChanged;

                AutoScroll = true;
            }
        }

        /// <summary>
        /// The editor is AutoSize, so showing or hiding a sub-editor changes its size; this handler
        /// re-measures the stack and applies only the new height.
        /// </summary>
        private void DefaultValuesEditorOnResize(object sender, EventArgs e)
        {
            // Resize can be raised while InitializeComponent is still running, before Stack has
            // assigned _layout.
            if (_layout == null)
            {
                return;
            }
            var size = _layout.GetPreferredSize(_layout.Size);
            // BoundsSpecified.Height means the zero position and width are ignored and only the
            // height changes.
            _layout.SetBounds(0, 0, 0, size.Height, BoundsSpecified.Height);
        }
        protected override void OnIsActiveChanged()
        {
            // Re-syncs the editor with the list page's selection whenever the page's active state
            // changes, before the base behaviour runs.
            _defaultValuesEditor.SetSelectedReportParameter();
            base.OnIsActiveChanged();
        }

        private void OnSelectedReportParameterChanged(object sender, EventArgs e)
        {
            // The editor is disabled when no parameter is selected or the parameter is read-only,
            // but it is still refreshed, so a null selection shows None.
            _defaultValuesEditor.Enabled = _listOwner.SelectedReportParameter != null && !_listOwner.SelectedReportParameter.IsReadonly;
            _defaultValuesEditor.SetSelectedReportParameter();
        }

        private sealed partial class DefaultValuesEditor : DesignerActionContainer
        {
            public DefaultValuesEditor(ReportParametersListPage ownerPage)
                : base(ownerPage.ServiceProvider, false)
            {
                _ownerPage = ownerPage;
                InitializeComponent();

                // _isInitialized is set only here, so the CheckedChanged raised while
                // InitializeComponent checks _radiobuttonNone returns early without touching the
                // model.
                _isInitialized = true;
                SetSelectedReportParameter();
            }

            private void InitializeComponent()
            {
                _fromQueryEditor = new DefaultValuesFromQueryEditor(_ownerPage);
                _nonQueriedEditor = new NonQueriedValuesEditor(_ownerPage, NonQueriedValuesEditorMode.DefaultValue);

                _radiobuttonNonQueried = Radio(CommonSmartPanel.NonQueried, true);
                _radiobuttonFromQuery = Radio(CommonSmartPanel.FromQuery, true);
                _radiobuttonNone = Radio(CommonSmartPanel.None, true);

                using (SuspendLayoutTransaction.Create(this))
                {
                    _radiobuttonNonQueried.Height = 32;
                    _radiobuttonNonQueried.CheckedChanged += OnUIControlChangedCallback;
                    _radiobuttonNonQueried.TabIndex = 1;
                    _radiobuttonNonQueried.Indentions = 0;

                    _radiobuttonFromQuery.Height = 32;
                    _radiobuttonFromQuery.CheckedChanged += OnUIControlChangedCallback;
                    _radiobuttonFromQuery.TabIndex = 2;

                    _radiobuttonNone.Height = 32;
                    _radiobuttonNone.Checked = true;
                    _radiobuttonNone.CheckedChanged += OnUIControlChangedCallback;
                    _radiobuttonNone.TabIndex = 3;

                    _fromQueryEditor.Visible = false;
                    _fromQueryEditor.TabIndex = 4;

                    _nonQueriedEditor.Visible = false;
                    _nonQueriedEditor.TabIndex = 5;

                    //Layout
                    var row = Row(_radiobuttonNonQueried, _radiobuttonFromQuery, _radiobuttonNone);
                    _layout = Stack(
                        row,
                        _fromQueryEditor,
                        _nonQueriedEditor
                    );

                    Controls.Add(_layout);
                    Width = _ownerPage.Width;
                }
            }

            /// <summary>
            /// Shared handler for all three radios; one switch raises it twice, once for the radio
            /// being unchecked and once for the one being checked.
            /// </summary>
            private void OnUIControlChangedCallback(object sender, EventArgs e)
            {
                if (!_isInitialized)
                {
                    return;
                }

                var control = sender as RadioButton;

                // Choosing None empties the fixed values and replaces the dataset reference with a
                // new one, so neither kind of default survives.
                if (sender == _radiobuttonNone && _activeReportParameter != null)
                {
                    if (_activeReportParameter.DefaultValue != null)
                    {
                        if (_radiobuttonNone.Checked)
                        {
                            using (new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                            {
                                _activeReportParameter.DefaultValue.Values.Clear();
                                _activeReportParameter.DefaultValue.DataSetReference = new DataSetReference();
                            }
                        }
                    }
                }

                if (sender == _radiobuttonNonQueried)
                {
                    _nonQueriedEditor.Visible = control.Checked;
                    // Clearing happens only for a user switch; during SetSelectedReportParameter
                    // _changingParameters is true, so loading another parameter does not wipe its
                    // stored values.
                    if (!control.Checked && !_changingParameters)
                    {
                        _nonQueriedEditor.ClearParameterValues();
                    }
                }

                if (sender == _radiobuttonFromQuery)
                {
                    _fromQueryEditor.Visible = control.Checked;
                    if (!control.Checked && !_changingParameters)
                    {
                        _fromQueryEditor.ClearReportParameterValues();
                    }
                }

                // Only the event for the newly checked radio resizes the stack, so each switch
                // measures the layout once.
                if (control.Checked)
                {
                    var size = _layout.GetPreferredSize(_layout.Size);
                    _layout.SetBounds(0, 0, size.Width, size.Height, BoundsSpecified.Size);
                }
            }

            /// <summary>
            /// Order matters: the flag is raised first, so the CheckedChanged events fired by
            /// SetRadiobuttonPosition skip clearing, and the sub-editors are refreshed after the
            /// radio state is set.
            /// </summary>
            public void SetSelectedReportParameter()
            {
                _changingParameters = true;

                _activeReportParameter = _ownerPage.SelectedReportParameter;
                SetRadiobuttonPosition();
                _nonQueriedEditor.SetSelectedReportParameter();
                _fromQueryEditor.SetSelectedReportParameter();

                _changingParameters = false;
            }

            private void SetRadiobuttonPosition()
            {
                if (_activeReportParameter == null)
                {
                    _radiobuttonNone.Checked = true;
                    return;
                }

                var def = _activeReportParameter.DefaultValue;
                if (def != null)
                {
                    // A dataset reference with any non-empty name or field wins over fixed values.
                    // For example, DataSetName "Products" with three Values still selects
                    // FromQuery.
                    if ((def.DataSetReference.DataSetName != string.Empty) ||
                        (def.DataSetReference.LabelField != string.Empty) ||
                        (def.DataSetReference.ValueField != string.Empty))
                    {
                        _radiobuttonFromQuery.Checked = true;
                        return;
                    }

                    // With an empty dataset reference, one or more values selects NonQueried;
                    // otherwise, or when DefaultValue is null, None is selected.
                    if (def.Values.Count > 0)
                    {
                        _radiobuttonNonQueried.Checked = true;
                        return;
                    }
                }
                _radiobuttonNone.Checked = true;
            }

            private sealed partial class DefaultValuesFromQueryEditor : DesignerActionContainer
            {
                /// <summary>
                /// Initial values are loaded before _isInitialized is set, so filling the combos
                /// during construction writes nothing back.
                /// </summary>
                public DefaultValuesFromQueryEditor(ReportParametersListPage ownerPage) : base(ownerPage.ServiceProvider)
                {
                    _ownerPage = ownerPage;
                    InitializeComponent();
                    SetInitialValues();
                    _isInitialized = true;
                }

                private void OnUIControlChangedCallback(object sender, EventArgs e)
                {
                    // The value-field list is rebuilt from the chosen dataset's fields before the
                    // _isInitialized check, so it stays in step even while the UI is being loaded.
                    if (sender == _comboboxDataset && _comboboxDataset.SelectedIndex > -1)
                    {
                        _comboboxValueField.Items.Clear();

                        foreach (Field field in DesignerHelper.GetDataSetFieldsFromReport(_ownerPage.Report, _comboboxDataset.SelectedItem as string))
                        {
                            _comboboxValueField.Items.Add(field.Name);
                        }
                    }

                    if (!_isInitialized)
                    {
                        return;
                    }

                    if (_activeReportParameter == null)
                    {
                        return;
                    }

                    // Each combo writes only its own property, each in its own ComponentUpdate
                    // scope; the early return stops a dataset change from also reaching the
                    // value-field branch.
                    if (sender == _comboboxDataset)
                    {
                        using (new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                        {
                            _activeReportParameter.DefaultValue.DataSetReference.DataSetName = _comboboxDataset.Text;
                        }
                        return;
                    }

                    if (sender == _comboboxValueField)
                    {
                        using (new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                        {
                            _activeReportParameter.DefaultValue.DataSetReference.ValueField = _comboboxValueField.Text;
                        }
                    }
                }

                /// <summary>
                /// When the editor becomes visible, the current combo texts are pushed into the
                /// model; _isInitialized is restored in finally even if that write throws.
                /// </summary>
                private void DefaultValuesFromQueryEditor_VisibleChanged(object sender, EventArgs e)
                {
                    _isInitialized = false;
                    try
                    {
                        if (Visible)
                        {
                            SetReportParameterValues();
                        }
                    }
                    finally
                    {
                        _isInitialized = true;
                    }
                }

                /// <summary>
                /// Clears the combo selections and then reloads them with model writes suppressed,
                /// so showing another parameter leaves the parameter being shown unchanged.
                /// </summary>
                public void SetSelectedReportParameter()
                {
                    _isInitialized = false;
                    ClearControlText();
                    SetInitialValues();
                    _isInitialized = true;
                }

                private void SetInitialValues()
                {
                    _activeReportParameter = _ownerPage.SelectedReportParameter;
                    // The dataset list is refilled before its Text is assigned, so the stored name
                    // can match one of the listed datasets.
                    _ownerPage.PopulateDatasetLists(_comboboxDataset);

                    EnableControls();

                    if (_activeReportParameter == null || _activeReportParameter.DefaultValue == null)
                    {
                        return;
                    }

                    _comboboxDataset.Text = _activeReportParameter.DefaultValue.DataSetReference.DataSetName;
                    _comboboxValueField.Text = _activeReportParameter.DefaultValue.DataSetReference.ValueField;
                }

                private void EnableControls()
                {
                    var propertiesEnabled = _activeReportParameter != null;
                    _comboboxDataset.Enabled = propertiesEnabled;
                    _comboboxValueField.Enabled = propertiesEnabled;
                }

                /// <summary>
                /// Writes only the dataset name and value field; LabelField is left as it is.
                /// </summary>
                private void SetReportParameterValues()
                {
                    if (_activeReportParameter == null || _activeReportParameter.DefaultValue == null)
                    {
                        return;
                    }

                    using (new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                    {
                        _activeReportParameter.DefaultValue.DataSetReference.DataSetName = _comboboxDataset.Text;
                        _activeReportParameter.DefaultValue.DataSetReference.ValueField = _comboboxValueField.Text;
                    }
                }

                /// <summary>
                /// Empties the stored dataset name and value field, then deselects both combos so
                /// the UI matches the model.
                /// </summary>
                public void ClearReportParameterValues()
                {
                    if (_activeReportParameter == null)
                    {
                        return;
                    }

                    using (new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
                    {
                        _activeReportParameter.DefaultValue.DataSetReference.DataSetName = string.Empty;
                        _activeReportParameter.DefaultValue.DataSetReference.ValueField = string.Empty;
                    }

                    ClearControlText();
                }

                private void ClearControlText()
                {
                    // SelectedIndex -1 leaves a combo with no selected item.
                    _comboboxDataset.SelectedIndex = -1;
                    _comboboxValueField.SelectedIndex = -1;
                }
            }
        }
    }
}
