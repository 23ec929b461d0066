/*
 * Hosts a design surface inside a Visual Studio designer window pane. Loading is deferred: the
 * surface starts loading only when the pane's container control receives a window handle. The
 * Loaded event then swaps the placeholder for the surface's real view and subscribes to selection
 * changes. Selection changes are batched until the next application idle. At that point the host's
 * components and current selection are passed to the shell's selection tracking, so the Properties
 * window follows the designer. Dispose removes the idle, load and selection subscriptions.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Design;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Utilities;
using Font = System.Drawing.Font;
using IServiceProvider = System.IServiceProvider;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common
{
	/// <summary>
	/// This class is a subclass of the base class to display a 
	/// pane displaying a designer.
	/// </summary>
	internal class CodeBasedEditorPane : DesignerWindowPane
	{
		#region Fields

		/// <summary>
		/// Returned as the pane's window; UpdateView swaps its single child between the loading
		/// label, the error control and the surface view.
		/// </summary>
		private readonly Control _designerContainer = new UserControl() { BackColor = Color.Transparent, Dock = DockStyle.Fill };
		private readonly DesignerLoader _designerLoader;
		private ISelectionService _selectionService;
		private SelectionContainer _customSelectionContainer;
		/// <summary>
		/// True while OnApplicationIdle is attached to Application.Idle, so a burst of selection
		/// changes attaches it only once.
		/// </summary>
		private bool _isIdleSubscribed;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor
        /// </summary>
        internal CodeBasedEditorPane(DesignSurface surface) : base(surface)
        {
			// This constructor does not subscribe to HandleCreated, so nothing in this pane calls
			// BeginLoad when it is used.
			surface.Loaded += SurfaceOnLoaded;
        }

		/// <summary>
		/// The constructor
		/// </summary>
		internal CodeBasedEditorPane(DesignSurface surface, DesignerLoader loader)
			: base(surface)
		{
			_designerLoader = loader;
			surface.Loaded += SurfaceOnLoaded;
			// The stored loader is what OnContainerHandleCreated passes to BeginLoad.
			_designerContainer.HandleCreated += OnContainerHandleCreated;
		}

		[SuppressMessage("Usage", "VSTHRD010:Invoke single-threaded types on Main thread", Justification = "")]
		private void OnContainerHandleCreated(object sender, EventArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			// on container handle created, load surface
			// surface was created but not loaded to do not load with invisible rendering view
			_designerContainer.HandleCreated -= OnContainerHandleCreated;
			// The handler detaches itself first, so the load is attempted at most once even if the
			// handle is recreated; IsLoaded skips it when the surface is already loaded.
			if (Surface != null && !Surface.IsLoaded) Surface.BeginLoad(_designerLoader);
		}

		#endregion

		#region Overrides
		
		/// <summary>
		/// Runs after every load attempt, whether it succeeded or failed. It refreshes the view so
		/// the loading label gives way to the designer or the error control, then hooks selection
		/// changes.
		/// </summary>
		private void SurfaceOnLoaded(object sender, LoadedEventArgs e)
		{
			UpdateView();
			_selectionService = Surface.GetService(typeof(ISelectionService)) as ISelectionService;
			if (_selectionService != null)
				_selectionService.SelectionChanged += OnSelectionChanged;
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			if (_selectionService == null) return;

			// Selection changes only schedule a refresh; for example, five changes before the next
			// idle lead to a single RefreshSelection.
			if (!_isIdleSubscribed)
			{
				_isIdleSubscribed = true;
				System.Windows.Forms.Application.Idle += OnApplicationIdle;
			}
		}

		private void OnApplicationIdle(object sender, EventArgs e)
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			// Detaching first makes this a one-shot handler; the next selection change attaches it
			// again.
			System.Windows.Forms.Application.Idle -= OnApplicationIdle;
			_isIdleSubscribed = false;
			RefreshSelection();
		}

		
		/// <summary>
		/// This is required to correct working of docking System.Windows.Forms.Properties window
		/// </summary>
		[SuppressMessage("Usage", "VSTHRD010:Invoke single-threaded types on Main thread", Justification = "")]
		private void RefreshSelection()
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			if (_selectionService == null) return;

			// The container is created once and reused, so the shell receives the same selection
			// container object on every refresh.
			if (_customSelectionContainer == null)
				_customSelectionContainer = new SelectionContainer();

			// Selectable objects are all components in the host's container; without a designer
			// host, the previously set list is kept.
			if (this.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost)
			{
				var objs = new ArrayList();
				foreach (var c in designerHost.Container.Components)
				{
					objs.Add(c);
				}

				_customSelectionContainer.SelectableObjects = objs;
			}
			var selectedObjects = _selectionService.GetSelectedComponents();

			var objsSelected = new ArrayList();
			foreach (var sc in selectedObjects)
			{
				objsSelected.Add(sc);
			}

			// The selected components are copied into a fresh list on each refresh and replace the
			// previous selection.
			_customSelectionContainer.SelectedObjects = objsSelected;

			// The STrackSelection service is cast to ITrackSelection; OnSelectChange reports the
			// container to the shell, which updates the Properties window.
			if (this.GetService(typeof(STrackSelection)) is ITrackSelection trackSelection)
			{
				trackSelection.OnSelectChange(_customSelectionContainer);
			}
		}

		/// <summary>
		/// Each read first syncs the container's child with the surface's state, so the shell
		/// always receives the current view.
		/// </summary>
		public override IWin32Window Window
		{
			get
			{                    
				UpdateView();
				return _designerContainer;
			}
		}
        /// <summary>
        /// Replaces the container's child only when GetView returns a different control, and
        /// disposes the removed children. GetView builds a new label or error control on every
        /// call, so those placeholders are replaced on each update. The surface's own view, once
        /// shown, stays in place.
        /// </summary>
        private void UpdateView()
        {
            if (Surface == null) return;
            var view = GetView(Surface);
            if (view != null)
            {
                if (_designerContainer.Controls.Count == 0 || _designerContainer.Controls[0] != view)
                {
	                // The disposables are collected before Clear, because Clear empties the
	                // collection they are read from.
	                var disposableControls = _designerContainer.Controls.OfType<IDisposable>().ToList();
                    _designerContainer.Controls.Clear();
	                foreach (var control in disposableControls)
	                {
		                control.Dispose();
	                }

	                view.Dock = DockStyle.Fill;
                    _designerContainer.Controls.Add(view);
                    _designerContainer.Refresh();
                }
            }
        }
        /// <summary>
        /// Accepts a toolbox item only if the toolbox service recognizes the data object for this
        /// host. Before a root component exists, the base class decides. Afterwards the root
        /// designer decides through GetToolSupported when it is an IToolboxUser; otherwise the base
        /// class decides.
        /// </summary>
        protected override bool GetToolboxItemSupported(Microsoft.VisualStudio.OLE.Interop.IDataObject dataObject)
        {
            if (!(GetService(typeof(IToolboxService)) is IToolboxService toolboxService))
            {
                return false;
            }
            if (!(Surface.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
            {
                return false;
            }
            if (!toolboxService.IsToolboxItem(dataObject, designerHost))
            {
                return false;
            }

            var tool = toolboxService.DeserializeToolboxItem(dataObject, designerHost);
            if (designerHost.RootComponent == null)
            {
                return base.GetToolboxItemSupported(dataObject);
            }

            if (designerHost.GetDesigner(designerHost.RootComponent) is IToolboxUser designer)
            {
                return designer.GetToolSupported(tool);
            }
            
            return base.GetToolboxItemSupported(dataObject);
        }
        #endregion

        #region Support methods

        /// <summary>
        /// Picks what to show. Recorded load errors produce the error control. A surface that is
        /// not loaded or has no components yet produces a "Loading..." label. Otherwise the surface
        /// view is shown, and an exception while reading it is also routed to the error control.
        /// </summary>
        private Control GetView(DesignSurface surface)
        {
            var loadErrors= surface.LoadErrors;
            if (loadErrors != null && loadErrors.Count > 0)
            {
                return CreateErrorControl(surface, loadErrors);
            }
            if (!surface.IsLoaded || surface.ComponentContainer.Components.Count == 0)
            {
                return new Label { Text = "Loading...", TextAlign = ContentAlignment.MiddleCenter };
            }
            try
            {
                return (Control) surface.View;
            }
            catch (Exception exc)
            {
                return CreateErrorControl(surface, new object[] {exc.GetActualException()});
            }
        }
        
		/// <summary>
		/// Creates the Visual Studio design-time error control by reflection inside a system-aware
		/// DPI scope. If loading the assembly, the type or the constructor fails, it falls back to
		/// a label showing the first error's text. That fallback relies on every caller passing at
		/// least one error.
		/// </summary>
		[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Visual Studio takes care of the control")]
		private static Control CreateErrorControl(DesignSurface surface, ICollection loadErrors)
		{
			IDisposable scope = Microsoft.VisualStudio.Utilities.DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware);

			using (scope)
			{
				try
				{
					Assembly asm = Assembly.Load("Microsoft.VisualStudio.Design, Version=15.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
					Type type = asm.GetType("Microsoft.VisualStudio.ErrorControl");
					Control control = Activator.CreateInstance(type,
						BindingFlags.NonPublic | BindingFlags.Instance, null,
						new object[] { surface, loadErrors }, null) as Control;
					return control;
				}
				catch
				{
					return new Label { Text = loadErrors.Cast<object>().First().ToString() };
				}
			}
		}

		#endregion

		/// <summary>
		/// Disposes objects.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Detaches from Application.Idle, the surface's Loaded event and the selection
			// service, so no callback reaches the pane after disposal, and drops the selection
			// container's list.
			if (disposing)
			{
				if (_isIdleSubscribed)
				{
					System.Windows.Forms.Application.Idle -= OnApplicationIdle;
					_isIdleSubscribed = false;
				}
				if (Surface != null)
				{
					Surface.Loaded -= SurfaceOnLoaded;
				}

				if (_selectionService != null)
				{
					_selectionService.SelectionChanged -= OnSelectionChanged;
					_selectionService = null;
				}
				if (_customSelectionContainer != null)
				{
					_customSelectionContainer.SelectedObjects = null;
					_customSelectionContainer = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
