/*
 * Builds the "Default Values" page of the report parameter designer panel, where the user picks
 * how the selected parameter gets its default value: a fixed list, a data set query, or none. The
 * outer page stacks a heading above DefaultValuesEditor and listens to the list page's
 * SelectedReportParameterChanged event. That editor turns the parameter's stored default value
 * into a radio button choice, and shows the matching sub-editor for a fixed list or for a query.
 * Each edit to the parameter runs inside a ComponentUpdate on the report's ReportParameters
 * property. A _changingParameters or _isInitialized flag stops control events that fire while the
 * controls are being filled from writing back to the model.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  internal sealed class ReportParametersDefaultValuesPage : DesignerActionPage
  {
    private ChildPanelHeadingLabel _headingLabel;
    private DefaultValuesEditor _defaultValuesEditor;
    private Control _layout;
    private readonly ReportParametersListPage _listOwner;

    public ReportParametersDefaultValuesPage(ReportParametersListPage listOwner, ReportDesigner designer)
      : base(designer.Component.Site, string.Empty)
    {
      _listOwner = listOwner;
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      AutoScroll = true;
      Controls.Clear();
      _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
      _defaultValuesEditor = new DefaultValuesEditor(_listOwner) { AutoSize = true };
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
    /// Resets the stack to its preferred height, so the AutoScroll page scrolls over the editor's
    /// new size. The width argument of 0 is ignored because only BoundsSpecified.Height is applied.
    /// </summary>
    private void DefaultValuesEditorOnResize(object sender, EventArgs e)
    {
      if (_layout == null)
        return;
      var size = _layout.GetPreferredSize(_layout.Size);
      _layout.SetBounds(0, 0, 0, size.Height, BoundsSpecified.Height);
    }

    /// <summary>
    /// Reloads the editor from the list page's current selection each time the page's active state
    /// changes, before the base handling runs.
    /// </summary>
    protected override void OnIsActiveChanged()
    {
      _defaultValuesEditor.SetSelectedReportParameter();
      base.OnIsActiveChanged();
    }

    private void OnSelectedReportParameterChanged(object sender, EventArgs e)
    {
      // The editor is disabled when no parameter is selected or the selected one is read-only, and
      // enabled otherwise.
      _defaultValuesEditor.Enabled = _listOwner.SelectedReportParameter != null && !_listOwner.SelectedReportParameter.IsReadonly;
      _defaultValuesEditor.SetSelectedReportParameter();
    }

    private sealed class DefaultValuesEditor : DesignerActionContainer
    {
      private RadioButtonEx _radiobuttonNonQueried;
      private RadioButtonEx _radiobuttonFromQuery;
      private RadioButtonEx _radiobuttonNone;
      private DefaultValuesFromQueryEditor _fromQueryEditor;
      private NonQueriedValuesEditor _nonQueriedEditor;
      /// <summary>
      /// Readonly and set only at the end of the constructor, so radio events raised while the
      /// controls are built are ignored.
      /// </summary>
      private readonly bool _isInitialized;
      private readonly ReportParametersListPage _ownerPage;
      private DesignReportParameter _activeReportParameter;
      private Control _layout;
      private bool _changingParameters;

      public DefaultValuesEditor(ReportParametersListPage ownerPage)
        : base(ownerPage.ServiceProvider, false)
      {
        _ownerPage = ownerPage;
        InitializeComponent();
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
          _layout = Stack(
            Row(
              _radiobuttonNonQueried,
              _radiobuttonFromQuery,
              _radiobuttonNone
            ),
            _fromQueryEditor,
            _nonQueriedEditor
          );
          Controls.Add(_layout);
          Width = _ownerPage.Width;
        }
      }

      /// <summary>
      /// Handles all three radio buttons. A button that gets checked and the one it replaces both
      /// raise this event, so each branch uses the sender's own Checked state.
      /// </summary>
      private void OnUIControlChangedCallback(object sender, EventArgs e)
      {
        if (!_isInitialized)
          return;
        var radiobutton = sender as RadioButton;
        // Choosing None for a parameter that has a default value empties its value list and
        // replaces its data set reference.
        if (sender == _radiobuttonNone && _activeReportParameter != null &&
            _activeReportParameter.DefaultValue != null &&
            _radiobuttonNone.Checked)
        {
          using (var componentUpdate = new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
          {
            _activeReportParameter.DefaultValue.Values.Clear();
            _activeReportParameter.DefaultValue.DataSetReference = new DataSetReference();
          }
        }

        if (sender == _radiobuttonNonQueried)
        {
          _nonQueriedEditor.Visible = radiobutton.Checked;
          // _changingParameters is true while SetSelectedReportParameter moves the radios to match
          // a newly selected parameter. Without this check, the button being unchecked would clear
          // values that belong to that parameter.
          if (!radiobutton.Checked && !_changingParameters)
          {
            _nonQueriedEditor.ClearParameterValues();
          }
        }

        if (sender == _radiobuttonFromQuery)
        {
          _fromQueryEditor.Visible = radiobutton.Checked;
          if (!radiobutton.Checked && !_changingParameters)
          {
            _fromQueryEditor.ClearReportParameterValues();
          }

        }

        // Only the newly checked button resizes the layout, once its sub-editor is visible. The
        // float preferred size is cut to whole pixels.
        if (radiobutton.Checked)
        {
          SizeF preferredSize = _layout.GetPreferredSize(_layout.Size);
          // Setting the layout control size in order to adjust the layout container.
          _layout.SetBounds(0, 0, (int)preferredSize.Width, (int)preferredSize.Height, BoundsSpecified.Size);
        }
      }

      /// <summary>
      /// The flag covers both the radio repositioning and the sub-editor refreshes, so the
      /// selection change itself never clears stored values.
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

      /// <summary>
      /// Reads the stored default value to choose a radio. A null parameter, a null DefaultValue,
      /// or empty names with no values all select None.
      /// </summary>
      private void SetRadiobuttonPosition()
      {
        if (_activeReportParameter == null)
        {
          _radiobuttonNone.Checked = true;
          return;
        }

        var defaultValue = _activeReportParameter.DefaultValue;
        if (defaultValue != null)
        {
          // The query choice wins when any of the three names is non-empty, even if Values also
          // has entries. For example, an empty DataSetName and LabelField with a ValueField of
          // "Amount" selects From Query.
          if (defaultValue.DataSetReference.DataSetName != string.Empty ||
              defaultValue.DataSetReference.LabelField != string.Empty ||
              defaultValue.DataSetReference.ValueField != string.Empty)
          {
            _radiobuttonFromQuery.Checked = true;
          }
          else if (defaultValue.Values.Count > 0)
          {
            _radiobuttonNonQueried.Checked = true;
          }
          else
          {
            _radiobuttonNone.Checked = true;
          }
        }
        else
        {
          _radiobuttonNone.Checked = true;
        }
      }

      private sealed class DefaultValuesFromQueryEditor : DesignerActionContainer
      {
        private LabelEx _labelDataset;
        private LabelEx _labelValueField;
        private ComboBoxEx _comboboxDataset;
        private ComboBoxEx _comboboxValueField;
        private AssociatedControlGroup _datasetControlGroup;
        private AssociatedControlGroup _valueControlGroup;
        private bool _isInitialized;
        private DesignReportParameter _activeReportParameter;

        private ReportParametersListPage _ownerPage;
        /// <summary>
        /// Filling the controls happens before _isInitialized is set, so combo events raised here
        /// only refresh lists and write nothing to the parameter.
        /// </summary>
        public DefaultValuesFromQueryEditor(ReportParametersListPage ownerPage)
          : base(ownerPage.ServiceProvider)
        {
          _ownerPage = ownerPage;
          InitializeComponent();
          SetInitialValues();
          _isInitialized = true;
        }

        private void InitializeComponent()
        {
          _labelDataset = new LabelEx(_ownerPage.ServiceProvider, null);
          _labelValueField = new LabelEx(_ownerPage.ServiceProvider, null);
          _comboboxDataset = new ComboBoxEx(_ownerPage.ServiceProvider, null);
          _comboboxValueField = new ComboBoxEx(_ownerPage.ServiceProvider, null);
          using (new SuspendLayoutTransaction(this, true))
          {
            _labelDataset.Text = DataSetSmartPanel.Dataset;
            _labelDataset.TabIndex = 0;
            _labelDataset.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            _comboboxDataset.Text = string.Empty;
            _comboboxDataset.TabIndex = 1;
            _comboboxDataset.SelectedIndexChanged += OnUIControlChangedCallback;
            _comboboxDataset.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _datasetControlGroup = new AssociatedControlGroup(_labelDataset, _comboboxDataset, ServiceProvider)
            {
              Indentions = 0
            };

            _labelValueField.Text = CommonSmartPanel.ValueField;
            _labelValueField.TabIndex = 0;
            _labelValueField.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            _comboboxValueField.Text = string.Empty;
            _comboboxValueField.TabIndex = 1;
            _comboboxValueField.SelectedIndexChanged += OnUIControlChangedCallback;
            _comboboxValueField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _valueControlGroup = new AssociatedControlGroup(_labelValueField, _comboboxValueField, ServiceProvider)
            {
              Indentions = 0
            };
            Controls.Add(_datasetControlGroup);
            Controls.Add(_valueControlGroup);
            VisibleChanged += DefaultValuesFromQueryEditor_VisibleChanged;
            _ownerPage.GetComponentsToDispose().Add(new StackLayoutManager(this, _ownerPage.ServiceProvider));
          }
        }

        private void OnUIControlChangedCallback(object sender, EventArgs e)
        {
          // The value field list is rebuilt from the chosen data set's fields on every valid
          // selection, before the initialization guards. This way the list is also filled when
          // SetInitialValues sets the data set text.
          if (sender == _comboboxDataset && _comboboxDataset.SelectedIndex > -1)
          {
            _comboboxValueField.Items.Clear();
            foreach (var comboItem in ReportDesignHelpers.GetDataSetFieldsFromReport(_ownerPage.Report,
                       _comboboxDataset.SelectedItem as string))
            {
              _comboboxValueField.Items.Add(comboItem.Name);
            }
          }

          if (!_isInitialized)
            return;
          if (_activeReportParameter == null)
            return;
          // Each combo writes only its own name into the parameter's data set reference, inside a
          // ComponentUpdate.
          if (sender == _comboboxDataset)
          {
            using (var componentUpdate = new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
            {
              _activeReportParameter.DefaultValue.DataSetReference.DataSetName = _comboboxDataset.Text;
            }
          }
          else if (sender == _comboboxValueField)
          {
            using (var componentUpdate = new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
            {
              _activeReportParameter.DefaultValue.DataSetReference.ValueField = _comboboxValueField.Text;
            }
          }
        }

        /// <summary>
        /// When the editor becomes visible, the names currently shown in the combos are written
        /// into the parameter. The flag stays false during this write and is restored in finally
        /// even if the write throws.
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
        /// Writes are suppressed while the controls are cleared and refilled for the newly selected
        /// parameter.
        /// </summary>
        public void SetSelectedReportParameter()
        {
          _isInitialized = false;
          ClearControlText();
          SetInitialValues();
          _isInitialized = true;
        }

        /// <summary>
        /// The data set name is set before the value field, so that the data set selection can fill
        /// the value field list before the value field text is applied.
        /// </summary>
        private void SetInitialValues()
        {
          _activeReportParameter = _ownerPage.SelectedReportParameter;
          _ownerPage.PopulateDatasetLists(_comboboxDataset);
          EnableControls();
          if (_activeReportParameter == null || _activeReportParameter.DefaultValue == null)
            return;

          _comboboxDataset.Text = _activeReportParameter.DefaultValue.DataSetReference.DataSetName;
          _comboboxValueField.Text = _activeReportParameter.DefaultValue.DataSetReference.ValueField;
        }

        private void EnableControls()
        {
          var enable = _activeReportParameter != null;
          _comboboxDataset.Enabled = enable;
          _comboboxValueField.Enabled = enable;
        }

        /// <summary>
        /// Copies both combo texts into the parameter in one ComponentUpdate. It does nothing when
        /// there is no parameter or no default value.
        /// </summary>
        private void SetReportParameterValues()
        {
          if (_activeReportParameter == null || _activeReportParameter.DefaultValue == null)
            return;

          using (ComponentUpdate componentUpdate = new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
          {
            _activeReportParameter.DefaultValue.DataSetReference.DataSetName = _comboboxDataset.Text;
            _activeReportParameter.DefaultValue.DataSetReference.ValueField = _comboboxValueField.Text;
          }
        }

        /// <summary>
        /// Empties all three names, including LabelField, which this editor never shows. Afterwards
        /// SetRadiobuttonPosition no longer chooses From Query for this parameter.
        /// </summary>
        public void ClearReportParameterValues()
        {
          if (_activeReportParameter == null)
            return;

          using (ComponentUpdate componentUpdate = new ComponentUpdate(_ownerPage.Report, _ownerPage.Properties.GetPropertyDescriptor("ReportParameters")))
          {
            _activeReportParameter.DefaultValue.DataSetReference.DataSetName = string.Empty;
            _activeReportParameter.DefaultValue.DataSetReference.LabelField = string.Empty;
            _activeReportParameter.DefaultValue.DataSetReference.ValueField = string.Empty;
          }
          ClearControlText();
        }

        private void ClearControlText()
        {
          _comboboxDataset.SelectedValue = -1;
          _comboboxValueField.SelectedIndex = -1;
        }
      }
    }
  }
}
