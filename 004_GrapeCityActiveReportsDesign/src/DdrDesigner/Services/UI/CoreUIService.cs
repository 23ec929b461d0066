/*
 * Gives the report designer its UI service. Standard IUIService calls such as dialogs, messages
 * and errors are passed to the host environment's IUIService, with a fixed default whenever none
 * is registered. The class also starts and stops the in-place text editor on text item designers
 * and opens context menus through the menu command service. It creates the code editor and preview
 * on first request. It tells the IARDesignerService about edit-mode and context-menu events, and
 * that service can cancel them. The menu service, the designer service and the command-bar check
 * are all resolved lazily and cached.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs.ReportResources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Svg;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Tools.Extensibility.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

#nullable disable
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
  internal sealed class CoreUIService : IUIService
  {
    private readonly IServiceProvider _serviceProvider;
    private readonly IServiceContainer _serviceContainer;
    private readonly IUIService _environmentUIService;
    private IMenuCommandService _menuService;
    private IARDesignerService _eudService;
    private bool? _isCommandBarMenuService;

    /// <summary>
    /// Throws on a null provider. The environment UI service and the service container are looked
    /// up once, and either may come back null.
    /// </summary>
    public CoreUIService(IServiceProvider serviceProvider)
    {
      if (serviceProvider == null)
        throw new ArgumentNullException(nameof (serviceProvider));
      this._serviceProvider = serviceProvider;
      this._environmentUIService = this._serviceProvider.GetService(typeof (IUIService)) as IUIService;
      this._serviceContainer = serviceProvider.GetService(typeof (IServiceContainer)) as IServiceContainer;
    }

    /// <summary>
    /// Resolved from the service container on first use. While the lookup returns null, the getter
    /// retries on every access.
    /// </summary>
    private IMenuCommandService MenuService
    {
      get
      {
        return this._menuService ?? (this._menuService = this._serviceContainer.GetService(typeof (IMenuCommandService)) as IMenuCommandService);
      }
    }

    private IARDesignerService EUDService
    {
      get
      {
        return this._eudService ?? (this._eudService = this._serviceProvider.GetService(typeof (IARDesignerService)) as IARDesignerService);
      }
    }

    /// <summary>
    /// Returns the designer's first child control when it is a RichTextBox. Returns null for a null
    /// designer, a designer with no children, or any other control type.
    /// </summary>
    internal RichTextBox GetInPlaceEditor(ReportComponentDesigner forComponentDesigner)
    {
      return forComponentDesigner == null || forComponentDesigner.Controls.Count == 0 ? (RichTextBox) null : forComponentDesigner.Controls[0] as RichTextBox;
    }

    internal bool TryToDestroyInPlaceEditor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextItemDesigner textBoxDesigner, ExitType exitType)
    {
      return this.TryToDestroyInPlaceEditor(textBoxDesigner, exitType, false);
    }

    /// <summary>
    /// A null designer, or one not hosting exactly one InPlaceTextEditor, counts as already
    /// destroyed and returns true. On Commit, if ValidateValue(force) returns true, the editor
    /// stays attached, the surface is repainted and the result is false. In every other case the
    /// editor is removed, the surface is repainted, and OnEditModeExit is raised, giving true.
    /// </summary>
    internal bool TryToDestroyInPlaceEditor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextItemDesigner textBoxDesigner, ExitType exitType, bool force)
    {
      if (textBoxDesigner == null)
        return true;
      if (textBoxDesigner.Controls.Count == 1 && textBoxDesigner.Controls[0] is InPlaceTextEditor control)
      {
        if (exitType == ExitType.Commit && control.ValidateValue(force))
        {
          textBoxDesigner.BehaviorService.Invalidate();
          return false;
        }
        textBoxDesigner.Controls.Remove((Control) control);
        textBoxDesigner.BehaviorService.Invalidate();
        if (this.EUDService != null)
          this.EUDService.OnEditModeExit(textBoxDesigner.ReportItem, exitType);
      }
      return true;
    }

    /// <summary>
    /// Returns null without changes when the designer is null or already hosts an editor as its
    /// first child, so the editor is never added twice.
    /// </summary>
    internal InPlaceTextEditor ShowInPlaceEditor(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.TextItemDesigner textBoxDesigner)
    {
      if (textBoxDesigner == null)
        return (InPlaceTextEditor) null;
      if (textBoxDesigner.Controls.Count != 0 && textBoxDesigner.Controls[0] is InPlaceTextEditor)
        return (InPlaceTextEditor) null;
      if (this.EUDService != null)
      {
        // The designer service may set this flag in OnEditModeEntering to cancel entering edit
        // mode.
        bool src = false;
        this.EUDService.OnEditModeEntering(textBoxDesigner.ReportItem, ref src);
        if (src)
          return (InPlaceTextEditor) null;
      }
      // The editor is synced with the component before it is added, so it shows the item's current
      // value when it appears.
      InPlaceTextEditor editor1 = textBoxDesigner.Editor;
      editor1.SynchEditorWithComponent();
      textBoxDesigner.Controls.Add((Control) editor1);
      return editor1;
    }

    /// <summary>
    /// True only when the designer's first child control, which is normally the in-place editor,
    /// has keyboard focus.
    /// </summary>
    public bool IsInPlaceEditorActive(ReportComponentDesigner componentDesigner)
    {
      return componentDesigner != null && componentDesigner.Controls.Count != 0 && componentDesigner.Controls[0].Focused;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public ICodeEditor GetCodeEditor()
    {
      ICodeEditor codeEditor = this._serviceProvider.GetService(typeof (ICodeEditor)) as ICodeEditor;
      if (codeEditor != null)
        return codeEditor;
      ICodeEditor instance = (ICodeEditor) new CodeEditorControl(this._serviceProvider);
      if (this._serviceContainer != null)
        this._serviceContainer.AddService(typeof (ICodeEditor), (object) instance);
      return instance;
    }

    /// <summary>
    /// False when no CodeEditorControl is registered. A code editor that is not a CodeEditorControl
    /// also gives false.
    /// </summary>
    internal bool IsCodeEditorCanFocus
    {
      get
      {
        CodeEditorControl service = this._serviceProvider.GetService(typeof (ICodeEditor)) as CodeEditorControl;
        if (service == null)
          return false;
        return service.Visible && service.CanFocus;
      }
    }

    /// <summary>
    /// Works the same way as GetCodeEditor: lazy creation and registration of a CorePreviewControl,
    /// and a fresh instance per call when there is no container.
    /// </summary>
    internal ICorePreview GetPreview()
    {
      ICorePreview corePreview = this._serviceProvider.GetService(typeof (ICorePreview)) as ICorePreview;
      if (corePreview != null)
        return corePreview;
      ICorePreview instance = (ICorePreview) new CorePreviewControl();
      if (this._serviceContainer != null)
        this._serviceContainer.AddService(typeof (ICorePreview), (object) instance);
      return instance;
    }

    /// <summary>
    /// True only when the menu service's concrete type is exactly
    /// System.ComponentModel.Design.MenuCommandService. The result is cached on first read,
    /// including false when no menu service existed yet, so a menu service registered later does
    /// not change it.
    /// </summary>
    public bool CommandBarMenuService
    {
      get
      {
        if (this._isCommandBarMenuService.HasValue)
          return this._isCommandBarMenuService.Value;
        int num;
        if (this.MenuService == null)
        {
          num = 0;
        }
        else
        {
          string fullName = this.MenuService.GetType().FullName;
          num = fullName != null ? (fullName == "System.ComponentModel.Design.MenuCommandService" ? 1 : 0) : 0;
        }
        bool? nullable = new bool?(num != 0);
        this._isCommandBarMenuService = nullable;
        return nullable.Value;
      }
    }

    /// <summary>
    /// Returns silently if there is no menu service or no menu is mapped for this component and
    /// context. The designer service may then cancel through the ref flag. A COMException from
    /// showing the menu is swallowed.
    /// </summary>
    public void ShowContextMenu(IComponent component, Guid uiContext, Point point)
    {
      if (this.MenuService == null)
        return;
      CommandID menuForContext = CommandParameterConverter.GetMenuForContext(component, uiContext);
      if (menuForContext == null)
        return;
      bool src = false;
      if (this.EUDService != null)
        this.EUDService.OnContextMenuOpen(component, CoreUIService.GetMenuType(component, uiContext), ref src);
      if (src)
        return;
      try
      {
        this.MenuService.ShowContextMenu(menuForContext, point.X, point.Y);
      }
      catch (COMException)
      {
      }
    }

    /// <summary>
    /// The order of the checks matters. A FixedPage maps to PageTab only under the fixed-page UI
    /// context and to Page otherwise, and any unmatched component maps to Control.
    /// </summary>
    private static ContextMenuTypes GetMenuType(IComponent component, Guid uiContext)
    {
      if (component is Report)
        return ContextMenuTypes.Report;
      if (component is Body || component is PageHeaderFooter)
        return ContextMenuTypes.Section;
      if (component is FixedPage && uiContext == CommandGroupIds.FixedPageUIContext)
        return ContextMenuTypes.PageTab;
      return component is FixedPage ? ContextMenuTypes.Page : ContextMenuTypes.Control;
    }

    /// <summary>
    /// The remaining members forward to the environment service and fall back to null, false, no
    /// action, DialogResult.None, or Abort for the button-returning ShowMessage.
    /// </summary>
    public IDictionary Styles => this._environmentUIService?.Styles;

    public bool CanShowComponentEditor(object component)
    {
      return this._environmentUIService != null && this._environmentUIService.CanShowComponentEditor(component);
    }

    public IWin32Window GetDialogOwnerWindow()
    {
      return this._environmentUIService?.GetDialogOwnerWindow();
    }

    public void SetUIDirty() => this._environmentUIService?.SetUIDirty();

    public bool ShowComponentEditor(object component, IWin32Window parent)
    {
      return this._environmentUIService != null && this._environmentUIService.ShowComponentEditor(component, parent);
    }

    public DialogResult ShowDialog(Form form)
    {
      return this._environmentUIService?.ShowDialog(form) ?? DialogResult.None;
    }

    public void ShowError(Exception ex) => this._environmentUIService?.ShowError(ex);

    public void ShowError(string message) => this._environmentUIService?.ShowError(message);

    public void ShowError(Exception ex, string message)
    {
      this._environmentUIService?.ShowError(ex, message);
    }

    public void ShowMessage(string message) => this._environmentUIService?.ShowMessage(message);

    public void ShowMessage(string message, string caption)
    {
      this._environmentUIService?.ShowMessage(message, caption);
    }

    public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
    {
      return this._environmentUIService?.ShowMessage(message, caption, buttons) ?? DialogResult.Abort;
    }

    public bool ShowToolWindow(Guid toolWindow)
    {
      return this._environmentUIService != null && this._environmentUIService.ShowToolWindow(toolWindow);
    }
  }
}
