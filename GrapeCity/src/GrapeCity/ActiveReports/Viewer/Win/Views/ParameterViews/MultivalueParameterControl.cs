/*
 * Shows a multi-value report parameter as a checked list of option view models and keeps each
 * item's check mark and its option's Selected flag in step in both directions. The base
 * constructor calls BindContentControls, which puts the list inside a panel, fills it from the
 * bound Options list, and watches each option's Selected to set the matching check. Ticking an
 * item writes Selected back through the ItemCheck handler, and hovering shows the item's text as a
 * tooltip. Every subscription and the tooltip go into one disposable that the base class releases
 * on disposal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews
{
  internal class MultivalueParameterControl : ParameterControlBase, IColorableControl
  {
    public MultivalueParameterControl( ParameterViewModel model ) : base( model )
    {
    }

    protected override IDisposable BindContentControls( ParameterViewModel model, Panel contentPanel )
    {
      var margins = new Padding( 0 );
      _clbValues = new CheckedListBox
      {
        Margin = margins,
        CheckOnClick=true,
        Dock = DockStyle.Fill,
        AccessibleName = "MultiValueParameters"
      };
      _clbValues.ItemCheck += HandleItemCheckChange;
      _clbValues.MouseMove += HandleMouseMove;

      // The minimum height is MULTILINE_HEIGHT + 18, which is 118 pixels, with a minimum width of
      // 100.
      _panel = new Panel { Dock = DockStyle.Fill, MinimumSize = new Size( 100, MULTILINE_HEIGHT + 18 ) };
      _panel.Controls.Add( _clbValues );
      contentPanel.Controls.Add( _panel );
      _toolTip = new ToolTip();

      var disps = new DisposablesCollection();

      disps.Add( model.Bind<ParameterViewModel, IList<ParameterOptionViewModel>, CheckedListBox>( m => m.Options, _clbValues, FillValues ) );
      disps.Add( () => _clbValues.ItemCheck -= HandleItemCheckChange );
      disps.Add( () => _clbValues.MouseMove -= HandleMouseMove );
      disps.Add( _toolTip );
      // For each option in Options, a change of Selected calls SetChecked with the new value, so
      // changes made in the view model reach the check marks.
      disps.Add( model.Observe( m => m.Options, ce => ce.ObserveList( cb => cb.Observe( _ => _.Selected, null, by => SetChecked( cb, by, _clbValues ) ) ) ) );
      return disps;
    }

    public IEnumerable<ColorableElement> GetElements()
    {
      return _panel.GetComponentElements().Concat( _clbValues.GetComponentElements<CheckedListBox>() );
    }

    public IEnumerable<IColorableControl> GetChildControls()
    {
      return Enumerable.Empty<IColorableControl>();
    }

    public Action<IColorableControl> ReApplyColors { get; set; }

    /// <summary>
    /// NewValue is the state the item is about to take, so Selected receives the coming state
    /// rather than the current one.
    /// </summary>
    private static void HandleItemCheckChange(object sender, ItemCheckEventArgs e)
    {
      var isChecked = e.NewValue == CheckState.Checked;
      ( (ParameterOptionViewModel)( (CheckedListBox)sender ).Items[e.Index] ).Selected = isChecked;
    }

    /// <summary>
    /// Repainting is suspended while all items are cleared and re-added. Each item starts checked
    /// exactly when its option is Selected.
    /// </summary>
    private static void FillValues(CheckedListBox clb, IList<ParameterOptionViewModel> options)
    {
      clb.BeginUpdate();
      clb.Items.Clear();
      foreach ( var option in options )
        clb.Items.Add(option, option.Selected);
      clb.EndUpdate();
    }

    private void HandleMouseMove(object sender, MouseEventArgs e)
    {
      var lst = (CheckedListBox)sender;
      var ind = lst.IndexFromPoint(e.X, e.Y);
      // SetToolTip runs only when the pointer reaches a different item. Off any item,
      // IndexFromPoint gives a negative index and the tooltip is hidden, but the remembered index
      // is kept.
      if (ind != _currentItemIndex)
      {
        if (ind >= 0)
        {
          _currentItemIndex = ind;
          var label = lst.GetItemText(lst.Items[_currentItemIndex]);
          _toolTip.SetToolTip(lst, label);
        }
      }
      if (ind < 0)
      {
        _toolTip.Hide(lst);
      }
    }

    private static void SetChecked(ParameterOptionViewModel currentItem, bool by, CheckedListBox cls)
    {
      // The check is set only if the list item at the option's Index is that same option, so it
      // never lands on an item that holds a different option.
      if (Equals(currentItem, (ParameterOptionViewModel)cls.Items[currentItem.Index]))
      {
        cls.SetItemChecked(currentItem.Index, by );
      }
    }
    
    private ToolTip _toolTip;
    private Panel _panel;
    private CheckedListBox _clbValues;
    /// <summary>
    /// -1 means no item has been shown in the tooltip yet.
    /// </summary>
    private int _currentItemIndex = -1;
  }
}
