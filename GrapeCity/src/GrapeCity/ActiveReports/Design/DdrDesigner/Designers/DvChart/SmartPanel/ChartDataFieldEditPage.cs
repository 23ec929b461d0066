/*
 * Shows the Aggregate and Type editors for the data field selected in an owning data-fields list
 * page, and keeps them in step with that list. The page subscribes to the owner's
 * SelectedDataFieldChanged event and uses _isInitialized to track whether its editors exist.
 * Editors are created the first time a field is selected and removed from the page when the
 * selection becomes null. When one field replaces another, the same editor objects are rebound to
 * the new field's properties rather than rebuilt.
 */
using ISite = System.ComponentModel.ISite;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System.Drawing.Design;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DataWindowControls;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
  internal class ChartDataFieldEditPage : ChartPageBase
  {
    private ChartPlotDataFieldsListPage _ownerList;
    private TypedValueEditor _fieldAggregate;
    private TypedValueEditor _fieldType;
    private ValueAggregateEncodingDesigner _currentDataField;
    private bool _isInitialized = false;
    private const string typePropertyName = "Type";
    private const string aggregatePropertyName = "Aggregate";

    public ChartDataFieldEditPage(DvChartDesigner designer, ChartPlotDataFieldsListPage ownerList)
      : base(designer, "DataFieldEdit_Panel")
    {
      _ownerList = ownerList;
      _ownerList.SelectedDataFieldChanged += OnSelectedDataFieldChanged;
      // With no field selected at construction, the page stays empty until the owner's event
      // reports a selection.
      _currentDataField = ownerList.SelectedDataField;
      if (_currentDataField != null)
      {
        InitializeComponent();
      }
    }

    void InitializeComponent()
    {
      _fieldAggregate = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.AggregateLabel, _currentDataField, aggregatePropertyName);
      _fieldType = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.DataFieldTypeLabel, _currentDataField, typePropertyName);


      using (new SuspendLayoutTransaction(this, true))
      {
        Controls.Clear();
        Controls.Add(_fieldAggregate);
        Controls.Add(_fieldType);
      }
      _isInitialized = true;
    }

    /// <summary>
    /// There are three cases. The first field after none builds the editors, none after a field
    /// clears the page, and a field after a field rebinds the existing editors. Null followed by
    /// null does nothing.
    /// </summary>
    void OnSelectedDataFieldChanged(object sender, EventArgs e)
    {
      _currentDataField = _ownerList.SelectedDataField;
      if (_currentDataField != null && !_isInitialized)
      {
        InitializeComponent();
      }
      else if (_currentDataField == null && _isInitialized)
      {
        using (new SuspendLayoutTransaction(this, true))
        {
          Controls.Clear();

        }
        _isInitialized = false;
      }
      else if (_currentDataField != null && _isInitialized)
      {
        _fieldAggregate.ComponentProperty = ComponentProperty.Create(_currentDataField, aggregatePropertyName);
        _fieldType.ComponentProperty = ComponentProperty.Create(_currentDataField, typePropertyName);
      }
    }

    public override Guid UserContext
    {
      get
      {
        return SmartPanelContexts.DvChartDataFieldEditPageContext;
      }
    }
  }
}
