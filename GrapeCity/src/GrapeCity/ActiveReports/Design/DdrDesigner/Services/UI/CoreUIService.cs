/*
 * Implements the designer's IUIService by forwarding the standard dialog, message, error and
 * tool-window calls to the environment's own IUIService, captured at construction. When no
 * environment service exists, those calls return neutral defaults or do nothing. It also adds
 * designer-specific helpers: in-place rich text editors hosted as a text item designer's child
 * control, a code editor and a preview created on first request and registered in the service
 * container, and context menus shown through the menu command service. The ARDesigner service,
 * resolved lazily like the menu service, can veto editing and context menus through its handled
 * flags.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;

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

		public CoreUIService(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}
			_serviceProvider = serviceProvider;
			// Looked up once; when absent, each forwarding member below falls back to null, false,
			// None, Abort or no action.
			_environmentUIService = (_serviceProvider.GetService(typeof(IUIService)) as IUIService);
			_serviceContainer = (serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer);
		}

		private IMenuCommandService MenuService
		{
			get
			{
				IMenuCommandService result;
				if ((result = _menuService) == null)
				{
					// Only a non-null menu service is cached, so a missing one is requested again
					// on each access.
					result = (_menuService = (_serviceContainer.GetService(typeof(IMenuCommandService)) as IMenuCommandService));
				}
				return result;
			}
		}

		private IARDesignerService EUDService
		{
			get
			{
				IARDesignerService result;
				if ((result = _eudService) == null)
				{
					result = (_eudService = (_serviceProvider.GetService(typeof(IARDesignerService)) as IARDesignerService));
				}
				return result;
			}
		}

		internal RichTextBox GetInPlaceEditor(ReportComponentDesigner designer)
		{
			// Returns null when the designer has no child controls or when its first child is not
			// a RichTextBox.
			if (designer == null || designer.Controls.Count == 0)
			{
				return null;
			}
			return designer.Controls[0] as RichTextBox;
		}

		internal bool TryToDestroyInPlaceEditor(TextItemDesigner designer, ExitType exitType)
		{
			return TryToDestroyInPlaceEditor(designer, exitType, false);
		}

		internal bool TryToDestroyInPlaceEditor(TextItemDesigner designer, ExitType exitType, bool withoutError)
		{
			// A null designer counts as already closed, so callers can proceed.
			if (designer == null)
			{
				return true;
			}
			// Only a designer whose sole child is the rich text editor is changed; any other state
			// returns true untouched.
			if (designer.Controls.Count == 1 && designer.Controls[0] is RichTextItemEditor editor)
			{
				// On Save, a value the user chose to correct keeps the editor open and returns false.
				if (exitType == ExitType.Save && editor.ValidateValue(withoutError))
				{
					designer.BehaviorService.Invalidate();
					return false;
				}
				// The ARDesigner service is told of the exit only after the editor is removed and
				// the surface is redrawn.
				designer.Controls.Remove(editor);
				designer.BehaviorService.Invalidate();
				if (EUDService != null)
				{
					EUDService.OnEditModeExit(designer.ReportItem, exitType);
				}
			}
			return true;
		}

		internal RichTextItemEditor ShowInPlaceEditor(TextItemDesigner designer)
		{
			if (designer == null)
			{
				return null;
			}
			// An editor is added only when none is present; if one is already shown, the method
			// returns null so the editor is not added twice.
			if (designer.Controls.Count == 0 || !(designer.Controls[0] is RichTextItemEditor))
			{
				bool handled = false;
				if (EUDService != null)
				{
					EUDService.OnEditModeEntering(designer.ReportItem, ref handled);
				}
				// The ARDesigner service can take over editing by setting handled, in which case
				// no editor is added.
				if (handled)
				{
					return null;
				}
				RichTextItemEditor editor = designer.Editor;
				// Syncing before adding makes the editor open showing the component's current
				// value.
				editor.SynchEditorWithComponent();
				designer.Controls.Add(editor);
				return editor;
			}
			return null;
		}

		public bool IsInPlaceEditorActive(ReportComponentDesigner designer)
		{
			if (designer != null && designer.Controls.Count != 0)
			{
				// Active means the first child control currently has focus, not merely that an
				// editor exists.
				return designer.Controls[0].Focused;
			}
			return false;
		}

		internal ICodeEditor GetCodeEditor()
		{
			if (_serviceProvider.GetService(typeof(ICodeEditor)) is ICodeEditor codeEditor)
			{
				return codeEditor;
			}
			// The new editor is registered without promotion so later calls reuse it; without a
			// service container, each call creates a new one.
			codeEditor = new CodeEditor(_serviceProvider);
			if (_serviceContainer != null)
			{
				_serviceContainer.AddService(typeof(ICodeEditor), codeEditor, false);
			}
			return codeEditor;
		}

		internal bool IsCodeEditorCanFocus
		{
			get
			{
				// Returns false when no CodeEditor is registered or when the registered one is
				// hidden.
				if (_serviceProvider.GetService(typeof(ICodeEditor)) is CodeEditor codeEditor && codeEditor.Visible)
				{
					return codeEditor.CanFocus;
				}
				return false;
			}
		}

		public ICorePreview GetPreview()
		{
			if (_serviceProvider.GetService(typeof(ICorePreview)) is ICorePreview corePreview)
			{
				return corePreview;
			}
			// The preview is created without Initialize having been called and is registered so
			// later calls return the same instance.
			corePreview = new CorePreview();
			if (_serviceContainer != null)
			{
				_serviceContainer.AddService(typeof(ICorePreview), corePreview, false);
			}
			return corePreview;
		}

		public bool CommandBarMenuService
		{
			get
			{
				if (_isCommandBarMenuService.HasValue)
				{
					return _isCommandBarMenuService.Value;
				}
				// The answer is cached after the first call. It is true only when the menu
				// service's exact runtime type has this full name, so a derived type or a missing
				// service gives false.
				bool? flag = ((MenuService != null) ? (MenuService.GetType().FullName == "System.ComponentModel.Design.MenuCommandService") : false);
				_isCommandBarMenuService = new bool?(flag ?? false);
				return _isCommandBarMenuService.Value;
			}
		}

		public void ShowContextMenu(IComponent component, Guid context, Point position)
		{
			// With no menu service, or no menu defined for the component and context, no menu is
			// shown.
			if (MenuService == null)
			{
				return;
			}
			CommandID menuForContext = ReportDesignerCommandHandler.GetMenuForContext(component, context);
			if (menuForContext == null)
			{
				return;
			}
			bool handled = false;
			if (EUDService != null)
			{
				// The ARDesigner service can suppress the menu by setting handled.
				EUDService.OnContextMenuOpen(component, GetMenuType(component, context), ref handled);
			}
			if (!handled)
			{
				try
				{
					MenuService.ShowContextMenu(menuForContext, position.X, position.Y);
				}
				catch (COMException)
				{
				}
			}
		}

		/// <summary>
		/// Order matters: a FixedPage in the fixed-page context maps to PageTab before the plain
		/// FixedPage check yields Page, and any other component falls through to Control.
		/// </summary>
		private static ContextMenuTypes GetMenuType(IComponent menuComponent, Guid context)
		{
			if (menuComponent is PageReportModel.Report)
			{
				return ContextMenuTypes.Report;
			}
			if (menuComponent is PageReportModel.Body || menuComponent is PageReportModel.PageHeaderFooter)
			{
				return ContextMenuTypes.Section;
			}
			if (menuComponent is PageReportModel.FixedPage && context == UIContexts.FixedPageUIContext)
			{
				return ContextMenuTypes.PageTab;
			}
			if (menuComponent is PageReportModel.FixedPage)
			{
				return ContextMenuTypes.Page;
			}
			return ContextMenuTypes.Control;
		}

		public System.Collections.IDictionary Styles
		{
			get
			{
				if (_environmentUIService == null)
				{
					return null;
				}
				return _environmentUIService.Styles;
			}
		}

		public bool CanShowComponentEditor(object component)
		{
			if (_environmentUIService == null)
			{
				return false;
			}
			return _environmentUIService.CanShowComponentEditor(component);
		}

		public IWin32Window GetDialogOwnerWindow()
		{
			if (_environmentUIService == null)
			{
				return null;
			}
			return _environmentUIService.GetDialogOwnerWindow();
		}

		public void SetUIDirty()
		{
			if (_environmentUIService != null)
			{
				_environmentUIService.SetUIDirty();
			}
		}

		public bool ShowComponentEditor(object component, IWin32Window parent)
		{
			if (_environmentUIService == null)
			{
				return false;
			}
			return _environmentUIService.ShowComponentEditor(component, parent);
		}

		public DialogResult ShowDialog(Form form)
		{
			if (_environmentUIService == null)
			{
				return DialogResult.None;
			}
			return _environmentUIService.ShowDialog(form);
		}

		public void ShowError(Exception ex)
		{
			if (_environmentUIService != null)
			{
				_environmentUIService.ShowError(ex);
			}
		}

		public void ShowError(string message)
		{
			if (_environmentUIService != null)
			{
				_environmentUIService.ShowError(message);
			}
		}

		public void ShowError(Exception ex, string message)
		{
			if (_environmentUIService != null)
			{
				_environmentUIService.ShowError(ex, message);
			}
		}

		public void ShowMessage(string message)
		{
			if (_environmentUIService != null)
			{
				_environmentUIService.ShowMessage(message);
			}
		}

		public void ShowMessage(string message, string caption)
		{
			if (_environmentUIService != null)
			{
				_environmentUIService.ShowMessage(message, caption);
			}
		}

		public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
		{
			if (_environmentUIService != null)
			{
				return _environmentUIService.ShowMessage(message, caption, buttons);
			}
			// Without an environment service this overload returns Abort, whereas ShowDialog
			// returns None.
			return DialogResult.Abort;
		}

		public bool ShowToolWindow(Guid toolWindow)
		{
			if (_environmentUIService == null)
			{
				return false;
			}
			return _environmentUIService.ShowToolWindow(toolWindow);
		}
	}
}
