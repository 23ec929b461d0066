/*
 * Smart-panel control that edits top, bottom, left and right padding in a cross layout. It has two
 * modes set by the constructor: one for a StyleDesigner's padding and one for a chart
 * PaddingDesigner. Only the style mode listens for validation and writes the combined padding
 * back. Both modes end by calling ArrangeItems, which runs again on every resize.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  internal sealed class PaddingEditControl : DesignerActionContainer
  {
    private TypedValueEditor _topPaddingEditor;
    private TypedValueEditor _bottomPaddingEditor;
    private TypedValueEditor _leftPaddingEditor;
    private TypedValueEditor _rightPaddingEditor;
    private StyleDesigner _styleDesigner;
    private DvChart.PaddingDesigner _paddingDesignerEx;

    /// <summary>
    /// Runs once before the type is first used and applies InjectTo to the ReportSmartPanel
    /// resource type that supplies the editor labels.
    /// </summary>
    static PaddingEditControl() => GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(Resources.ReportSmartPanel));

    public PaddingEditControl(IServiceProvider serviceProvider, StyleDesigner styleDesigner) :
      base(serviceProvider, false)
    {
      _styleDesigner = styleDesigner;
      // In this mode _paddingDesignerEx stays null.
      initWithStyleDesigner(serviceProvider);
    }

    public PaddingEditControl(IServiceProvider serviceProvider, DvChart.PaddingDesigner paddingDesigner) :
      base(serviceProvider, false)
    {
      _paddingDesignerEx = paddingDesigner;
      // In this mode _styleDesigner stays null, so OnUiValidated would not write anything even if
      // it were called.
      initWithPaddingDesigner(serviceProvider);
    }

    public void initWithStyleDesigner(IServiceProvider serviceProvider)
    {
      PaddingDesigner padding = _styleDesigner.Padding;

      // Each editor binds to the padding object through the name of one of its properties, and
      // also gets the style designer and the "Padding" name.
      _topPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Resources.ReportSmartPanel.TopPadding, padding, padding.TopProperty.Name, _styleDesigner, "Padding");
      _topPaddingEditor.Validated += OnUiValidated;
      _bottomPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Resources.ReportSmartPanel.BottomPadding, padding, padding.BottomProperty.Name, _styleDesigner, "Padding");
      _bottomPaddingEditor.Validated += OnUiValidated;
      _leftPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Resources.ReportSmartPanel.LeftPadding, padding, padding.LeftProperty.Name, _styleDesigner, "Padding");
      _leftPaddingEditor.Validated += OnUiValidated;
      _rightPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Resources.ReportSmartPanel.RightPadding, padding, padding.RightProperty.Name, _styleDesigner, "Padding");
      _rightPaddingEditor.Validated += OnUiValidated;
      Controls.Add(_topPaddingEditor);
      Controls.Add(_leftPaddingEditor);
      Controls.Add(_rightPaddingEditor);
      Controls.Add(_bottomPaddingEditor);

      ArrangeItems();
    }

    public void initWithPaddingDesigner(IServiceProvider serviceProvider)
    {
      // Properties are looked up by name string, and none of these editors gets a Validated
      // handler.
      ComponentProperty topPadding = ComponentProperty.Create(_paddingDesignerEx, "PaddingTop");
      ComponentProperty bottomPadding = ComponentProperty.Create(_paddingDesignerEx, "PaddingBottom");
      ComponentProperty leftPadding = ComponentProperty.Create(_paddingDesignerEx, "PaddingLeft");
      ComponentProperty rightPadding = ComponentProperty.Create(_paddingDesignerEx, "PaddingRight");

      _topPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Resources.ReportSmartPanel.TopPadding, topPadding);
      _bottomPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Resources.ReportSmartPanel.BottomPadding, bottomPadding);
      _leftPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Resources.ReportSmartPanel.LeftPadding, leftPadding);
      _rightPaddingEditor = new TypedValueEditor(serviceProvider, LayoutStyle.LabelAbove, Resources.ReportSmartPanel.RightPadding, rightPadding);
      Controls.Add(_topPaddingEditor);
      Controls.Add(_leftPaddingEditor);
      Controls.Add(_rightPaddingEditor);
      Controls.Add(_bottomPaddingEditor);

      ArrangeItems();
    }

    /// <summary>
    /// Centers the top and bottom editors at one third of the width and pins the left and right
    /// editors to the edges between them, then fits the height. For example, Width 301 gives width
    /// 100 (integer division), top and bottom Left (301-100)/2 = 100, and right Left 201.
    /// </summary>
    private void ArrangeItems()
    {
      _topPaddingEditor.Top = 0;
      _topPaddingEditor.Width = Width / 3;
      _topPaddingEditor.Left = (Width - _topPaddingEditor.Width) / 2;

      _leftPaddingEditor.Left = 0;
      _leftPaddingEditor.Width = Width / 3;
      _leftPaddingEditor.Top = _topPaddingEditor.Bottom;

      _rightPaddingEditor.Top = _leftPaddingEditor.Top;
      _rightPaddingEditor.Width = _leftPaddingEditor.Width;
      _rightPaddingEditor.Left = Width - _rightPaddingEditor.Width;

      _bottomPaddingEditor.Left = _topPaddingEditor.Left;
      _bottomPaddingEditor.Top = _leftPaddingEditor.Bottom;
      _bottomPaddingEditor.Width = _topPaddingEditor.Width;

      // The control's height follows its contents, so the caller does not size it vertically.
      Height = _bottomPaddingEditor.Bottom;
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      ArrangeItems();
    }

    /// <summary>
    /// Any field's validation rebuilds a whole PaddingDesigner from all four editors. The
    /// constructor takes left, right, top, bottom in that order. The result is assigned through
    /// PaddingProperty.
    /// </summary>
    private void OnUiValidated(object sender, EventArgs e)
    {
      var editor = sender as TypedValueEditor;
      if (editor == null)
        return;
      try
      {
        if (_styleDesigner != null)
        {
          PaddingDesigner designer = new PaddingDesigner(_leftPaddingEditor.ValueAsExpression, _rightPaddingEditor.ValueAsExpression, _topPaddingEditor.ValueAsExpression, _bottomPaddingEditor.ValueAsExpression);
          _styleDesigner.PaddingProperty.SetValue(_styleDesigner, designer);
        }
      }
      catch (Exception ex)
      {
        var provider = ServiceProvider.GetService(typeof(IErrorMessageProvider)) as IErrorMessageProvider;
        ((IPresenter)editor).SetErrorMessage(provider != null ? provider.GetErrorMessage(ex) : ex.Message);
      }
    }
  }
}
