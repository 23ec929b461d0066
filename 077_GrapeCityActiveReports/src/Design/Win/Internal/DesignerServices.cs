/*
 * Declares small designer service contracts for selection notification, control locking, dialog
 * and context-menu hosting, message boxes, designer verbs, type conversion, user context,
 * design-time member filtering and change transactions. Each interface is narrow, so one service
 * can be replaced without touching callers of the others.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.ReportsCore.Configuration;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal interface ISelectionNotifier
  {
    void ShowFrame();
    int OnSelectChange();
    void RefreshPropertyBrowser();
    event EventHandler SelectionChange;
  }

  internal interface ILockableControls
  {
    bool LockControls { get; set; }
    bool ShowDataSourceIcon { get; set; }
  }

  internal interface IAutoInvokeSettings
  {
    bool AutoInvokeDataRegionWizard { get; set; }
  }

  internal interface IContextMenuDialogHost
  {
    int ShowContextMenu(ContextMenuStrip menu, Point location);
    DialogResult ShowDialog(CommonDialog dialog);
    /// <summary>
    /// This overload takes a delegate, so the caller supplies how the dialog is actually shown
    /// while the call still passes through this host.
    /// </summary>
    DialogResult ShowDialog(CommonDialog dialog, Func<CommonDialog, DialogResult> showDialog);
  }

  internal interface IMessageBoxService
  {
    void Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon);
  }


  internal interface IDesignerVerbsProvider
  {
    DesignerVerbCollection Verbs { get; }
  }

  internal interface ITypeConverterBridge
  {
    string ConvertToString(ITypeDescriptorContext context, object value, CultureInfo culture, object fallback);
    object ConvertFromString(ITypeDescriptorContext context, string text);
  }

  internal interface IUserContextProvider
  {
    Guid UserContext { get; }
  }

  internal interface IDesignTimeFilter
  {
    bool IsDesignTimeOnly(MemberDescriptor member);
  }

  /// <summary>
  /// Because it extends IDisposable, a transaction can sit in a using block, so its scope ends even
  /// when an exception escapes.
  /// </summary>
  internal interface IChangeTransaction : IDisposable
  {
    void Swap();
    void OnChangeComplete();
    void OnChangeRollback();
  }
}
