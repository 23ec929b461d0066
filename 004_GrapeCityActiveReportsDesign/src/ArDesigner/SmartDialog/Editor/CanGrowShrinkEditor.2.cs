/*
 * Builds a heading followed by editors for a component's CanGrow and CanShrink properties and, for
 * text items, its ShrinkToFit and MinCondenseRate properties. Each group appears only when its
 * flag is set. The short constructor shows the grow/shrink pair without the text options. The
 * editors are stacked vertically at full panel width, the stack is rebuilt on each resize, and the
 * panel height is fitted to the last editor.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
  internal sealed partial class CanGrowShrinkEditor : DesignerActionContainer
  {
    public CanGrowShrinkEditor(IServiceProvider provider, IComponent component, string label)
      : this(provider, component, label, true, false) { }

    public CanGrowShrinkEditor(IServiceProvider provider, IComponent component, string label, bool allowCanGrowShrink, bool isTextItem)
      : base(provider, false)
    {
      // The flags are kept because ArrangeItems runs again on every resize and must skip editors
      // that were never created.
      _allowCanGrowShrink = allowCanGrowShrink;
      _isTextItem = isTextItem;

      _tbHeightLabel = new ControlGroupHeadingLabel(ServiceProvider) {Text = label };
      this.Controls.Add(_tbHeightLabel);

      if (_allowCanGrowShrink)
      {
        _canIncreaseBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.CanIncreaseToAccommodateContents, component, "CanGrow");
        this.Controls.Add(_canIncreaseBox);
        _canDecreaseBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.CanDescreaseToAccommodateContents, component, "CanShrink");
        this.Controls.Add(_canDecreaseBox);
      }

      if (_isTextItem)
      {
        _shrinkToFitBox = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.ShrinkToFit, component, "ShrinkToFit");
        this.Controls.Add(_shrinkToFitBox);
        _minCondenseRateEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, TextEditSmartPanel.MinCondenseRateLabel, component, "MinCondenseRate");
        this.Controls.Add(_minCondenseRateEditor);
      }

      ArrangeItems();
    }

    private void ArrangeItems()
    {
      _tbHeightLabel.Width = this.Width;
      // Each editor's Top is the previous one's Bottom, starting just below the heading, so the
      // order here sets the visual order.
      int height = _tbHeightLabel.Bottom;
      if (_allowCanGrowShrink)
      {
        _canIncreaseBox.Top = height;
        _canIncreaseBox.Width = this.Width;
        height = _canIncreaseBox.Bottom;
        _canDecreaseBox.Top = height;
        _canDecreaseBox.Width = this.Width;
        height = _canDecreaseBox.Bottom;
      }
      if (_isTextItem)
      {
        _shrinkToFitBox.Top = height;
        _shrinkToFitBox.Width = this.Width;
        height = _shrinkToFitBox.Bottom;
        _minCondenseRateEditor.Top = height;
        _minCondenseRateEditor.Width = this.Width;
        height = _minCondenseRateEditor.Bottom;
      }
      // With both flags false, the panel shrinks to end at the heading's bottom edge.
      this.Height = height;
    }

    /// <summary>
    /// Re-stacking on resize keeps every editor stretched to the new width.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      ArrangeItems();
    }
  }
}
