/*
 * Implements IUIService for the report designer. Standard UI calls go to the environment's
 * IUIService captured at construction, and fallback values are returned when there is none. It
 * also manages in-place text editors on text item designers, which live as the designer's first
 * child control. The code editor and preview are looked up in the service provider, or created and
 * registered in the service container so later calls reuse the same instance. A designer service,
 * when present, can cancel context menus and text-editor creation and is told when editing ends.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
	using InPlaceEditor = GrapeCity.ActiveReports.Design.Win.Internal.RichTextItemEditor;
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.ComponentModel.Design;
	using System.Windows.Forms.Design;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using GrapeCity.ActiveReports.Design.ArDesigner;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.PageReportModel;
	using System.Runtime.InteropServices;

	internal sealed class CoreUIService : IUIService
	{
		#region Fields (6) 

		private readonly IServiceProvider _serviceProvider;

		private readonly IServiceContainer _serviceContainer;
		/// <summary>
		/// Captured once in the constructor; every forwarding member checks it for null.
		/// </summary>
		private readonly IUIService _environmentUIService;
		private IMenuCommandService _menuService;
		private IARDesignerService _eudService;
		/// <summary>
		/// Tri-state cache: null until CommandBarMenuService is first read.
		/// </summary>
		private bool? _isCommandBarMenuService;
		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Throws ArgumentNullException for a null provider; the environment service and container
		/// may each resolve to null.
		/// </summary>
		public CoreUIService(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				throw new ArgumentNullException("serviceProvider");
			}
			this._serviceProvider = serviceProvider;
			_environmentUIService = serviceProvider.GetService(typeof(IUIService)) as IUIService;
			_serviceContainer = serviceProvider.GetService(typeof(IServiceContainer)) as IServiceContainer;
		}

		#endregion Constructors 

		#region Properties (2) 

		/// <summary>
		/// Resolved on first use and cached; a null result is looked up again on the next access.
		/// </summary>
		private IMenuCommandService MenuService => _menuService ?? (_menuService = _serviceContainer.GetService(typeof(IMenuCommandService)) as IMenuCommandService);
		/// <summary>
		/// Resolved on first use and cached; a null result is looked up again on the next access.
		/// </summary>
		private IARDesignerService EUDService => _eudService ?? (_eudService = _serviceProvider.GetService(typeof(IARDesignerService)) as IARDesignerService);
		#endregion Properties 
		#region Methods (7) 

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is dynamics cast")]
		internal RichTextBox GetInPlaceEditor(ReportComponentDesigner designer)
		{
			if (designer == null || designer.Controls.Count == 0)
			{
				return null;
			}
			return designer.Controls[0] as RichTextBox;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The TextItemDesigner is only created by the framework, which will ensure value is not null")]
		internal bool TryToDestroyInPlaceEditor(TextItemDesigner designer, ExitType exitType)
		{
			return TryToDestroyInPlaceEditor(designer, exitType, false);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The TextItemDesigner is only created by the framework, which will ensure value is not null")]
		internal bool TryToDestroyInPlaceEditor(TextItemDesigner designer, ExitType exitType, bool throwException)
		{
			if (designer == null)
			{
				return true;
			}
			if (designer.Controls.Count == 1 && designer.Controls[0] is InPlaceEditor editBox)
			{
				if (exitType == ExitType.Commit && editBox.ValidateValue(throwException))
				{
					designer.BehaviorService.Invalidate();
					return false;
				}

				designer.Controls.Remove(editBox);
				designer.BehaviorService.Invalidate();
				if (EUDService != null)
				{
					EUDService.OnEditModeExit(designer.ReportItem, exitType);
				}
			}
			return true;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The TextItemDesigner is only created by the framework, which will ensure value is not null")]
		internal InPlaceEditor ShowInPlaceEditor(TextItemDesigner designer)
		{
			if (designer == null)
			{
				ShowComponentEditor(designer.Component, designer);
				return null;
			}
			else if (designer.Controls.Count == 0 || !(designer.Controls[0] is InPlaceEditor))
			{
				// The designer service can set this flag to true, in which case no editor is added
				// and null is returned.
				bool createTextEditor = false;
				if (EUDService != null)
				{
					EUDService.OnEditModeEntering(designer.ReportItem, ref createTextEditor);
				}
				if (createTextEditor)
				{
					return null;
				}
				InPlaceEditor editor = designer.Editor;
				// The editor is synchronized with the component before being added as the
				// designer's child control. Null is returned when an editor is already present.
				editor.SynchEditorWithComponent();
				designer.Controls.Add(editor);
				return editor;
			}
			return null;
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is dynamics cast")]
		public bool IsInPlaceEditorActive(ReportComponentDesigner designer)
		{
			if (designer == null || designer.Controls.Count == 0)
			{
				return false;
			}
			return designer.Controls[0].Focused;
		}

		// Internal Methods (2) 

		/// <summary>
		/// Returns the core code editor.
		/// </summary>
		internal ICodeEditor GetCodeEditor()
		{
			ICodeEditor ce = (_serviceProvider.GetService(typeof(ICodeEditor)) as ICodeEditor);
			if (ce != null)
				return ce;
			ce = new CodeEditor(_serviceProvider);
			if (_serviceContainer != null)
				_serviceContainer.AddService(typeof(ICodeEditor), ce, false);
			return ce;
		}

		/// <summary>
		/// Gets a value indicating if the code editor it visible an available.
		/// </summary>
		internal bool IsCodeEditorCanFocus
		{
			get
			{
				// Only a registered CodeEditor instance can count as focusable; any other
				// ICodeEditor implementation yields false.
				CodeEditor ce = (_serviceProvider.GetService(typeof(ICodeEditor)) as CodeEditor);
				return ce != null && ce.Visible && ce.CanFocus;
			}
		}
		#endregion Methods 

		/// <summary>
		/// Returns the core tool window of the preview.
		/// </summary>
		public ICorePreview GetPreview()
		{
			// Reuses a registered preview, or creates and registers one. A newly created preview
			// is not initialized here.
			ICorePreview preview = _serviceProvider.GetService(typeof(ICorePreview)) as ICorePreview;
			if (preview != null)
				return preview;

			preview = new CorePreview();
			if (_serviceContainer != null)
				_serviceContainer.AddService(typeof(ICorePreview), preview, false);
			return preview;
		}

		#region IUIService Interface Members (15) 

		/// <summary>
		/// Gets a value indicating if the menu service is a CommandBar MenuService
		/// </summary>
		public bool CommandBarMenuService
		{
			get
			{
				// Compares the menu service's full type name and caches the answer after the first
				// read. With no menu service the comparison is false, and false is cached.
				if (_isCommandBarMenuService == null)
					_isCommandBarMenuService = MenuService?.GetType().FullName == "System.ComponentModel.Design.MenuCommandService";
				return (bool)_isCommandBarMenuService;
			}
		}

		/// <summary>
		/// Returns silently when there is no menu service or no menu matches the component. The
		/// designer service may cancel opening, and COM errors raised while showing the menu are
		/// swallowed.
		/// </summary>
		public void ShowContextMenu(IComponent component, Guid menuID, Point position)
		{
			if (MenuService == null)
				return;

			CommandID menu = GrapeCity.ActiveReports.Design.Win.Internal.ReportCommandHandler.GetMenuForContext(component, menuID);

			if (menu == null)
				return;

			bool cancel = false;
			if (EUDService != null)
			{
				EUDService.OnContextMenuOpen(component, GetMenuType(component, menuID), ref cancel);
			}
			if (cancel)
			{
				return;
			}

			try
			{
				MenuService.ShowContextMenu(menu, position.X, position.Y);
			}
			catch (COMException)
			{
			}
		}

		/// <summary>
		/// The order matters: a FixedPage in the fixed-page UI context is a page tab, any other
		/// FixedPage is a page, and anything unmatched is a control.
		/// </summary>
		private static ContextMenuTypes GetMenuType(IComponent component, Guid menuId)
		{
			if (component is Report)
			{
				return ContextMenuTypes.Report;
			}
			else if (component is Body || component is PageHeaderFooter)
			{
				return ContextMenuTypes.Section;
			}
			else if (component is FixedPage && menuId == UIContexts.FixedPageUIContext)
			{
				return ContextMenuTypes.PageTab;
			}
			else if (component is FixedPage)
			{
				return ContextMenuTypes.Page;
			}
			return ContextMenuTypes.Control;
		}

		/// <summary>
		/// Returns the style table of the environment UI service.
		/// </summary>
		public IDictionary Styles
		{
			get
			{
				// Returns null when no environment service was found.
				if (_environmentUIService == null)
					return null;
				return _environmentUIService.Styles;
			}
		}

		public bool CanShowComponentEditor(object component)
		{
			// Returns false when no environment service was found.
			if (_environmentUIService == null)
				return false;
			return _environmentUIService.CanShowComponentEditor(component);
		}

		/// <summary>
		/// This method returns the handle of the main window for the development environment, which is permitted to be
		/// the owner of child dialog boxes.
		/// </summary>
		/// <returns>The handle of the main window for the development environment.</returns>
		public IWin32Window GetDialogOwnerWindow()
		{
			// Returns null when no environment service was found, so dialogs have no owner window.
			if (_environmentUIService == null)
				return null;
			return _environmentUIService.GetDialogOwnerWindow();
		}

		/// <summary>
		/// Set to indicate that the value of a setting in the user interface (UI) has changed.
		/// </summary>
		public void SetUIDirty()
		{
			if (_environmentUIService != null)
				_environmentUIService.SetUIDirty();
		}

		public bool ShowComponentEditor(object component, IWin32Window parent)
		{
			// Returns false when no environment service was found.
			if (_environmentUIService == null)
				return false;
			return _environmentUIService.ShowComponentEditor(component, parent);
		}

		public DialogResult ShowDialog(Form form)
		{
			// Returns DialogResult.None when no environment service was found.
			if (_environmentUIService == null)
				return DialogResult.None;
			return _environmentUIService.ShowDialog(form);
		}

		public void ShowError(Exception ex)
		{
			// Errors and messages are dropped silently when no environment service was found.
			if (_environmentUIService != null)
				_environmentUIService.ShowError(ex);
		}

		public void ShowError(string message)
		{
			if (_environmentUIService != null)
				_environmentUIService.ShowError(message);
		}

		public void ShowError(Exception ex, string message)
		{
			if (_environmentUIService != null)
				_environmentUIService.ShowError(ex, message);
		}

		public void ShowMessage(string message)
		{
			if (_environmentUIService != null)
				_environmentUIService.ShowMessage(message);
		}

		public void ShowMessage(string message, string caption)
		{
			if (_environmentUIService != null)
				_environmentUIService.ShowMessage(message, caption);
		}

		public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
		{
			if (_environmentUIService != null)
				return _environmentUIService.ShowMessage(message, caption, buttons);
			// Without an environment service, callers get Abort instead of a user's choice.
			return DialogResult.Abort;
		}

		/// <summary>
		/// Displays the floating tool window specified by toolWindow in the development environment.
		/// </summary>
		/// <param name="toolWindow"></param>
		/// <returns></returns>
		public bool ShowToolWindow(Guid toolWindow)
		{
			// Returns false when no environment service was found.
			if (_environmentUIService == null)
				return false;
			return _environmentUIService.ShowToolWindow(toolWindow);
		}

		#endregion IUIService Interface Members 
	}
}
