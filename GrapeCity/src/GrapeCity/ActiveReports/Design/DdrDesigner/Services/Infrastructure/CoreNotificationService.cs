/*
 * Relays notifications from the designer's component change service, document data and selection
 * tracking service through this object's own events. Other designer code can raise the same events
 * directly through the internal On... methods. Most paths share one raisedEvent flag, set while a
 * notification is being dispatched and reset in a finally block, so that notifications a handler
 * causes in the meantime are dropped rather than nested. Component additions, removals and changes
 * are each followed by a ComponentsChanged notification, and selection changes also drive the
 * designer action UI. Subscriptions are made in the constructor and removed by the first Dispose
 * call.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure
{
	using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
	public sealed class CoreNotificationService : IDisposable
	{
		/// <summary>
		/// Reentrancy flag: while true, most entry points return at once, so notifications caused
		/// inside a handler are lost, not queued.
		/// </summary>
		private bool raisedEvent;
		/// <summary>
		/// Components whose ComponentChanged notification is being dispatched by
		/// ComponentChangedHandler; a repeat notification for the same component during that
		/// dispatch is ignored.
		/// </summary>
		private readonly Stack componentsBeingChanged;
		private readonly IDesignerHost host;
		private readonly IComponentChangeService componentChangeService;
		private readonly DocumentData docData;
		private readonly ICoreSelectionTrackService selectionService;
		private readonly DesignerActionUIService designerActionUIService;
		private readonly ICommandStateNotifier _commandsStatus;
		internal ComponentChangedEventArgs EmptyComponentChangedEventArgs = new ComponentChangedEventArgs(null, null, null, null);

		public CoreNotificationService(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			// Host, change service, document data and selection service are required; if any is
			// missing, construction fails with ArgumentOutOfRangeException.
			host = serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost ?? throw new ArgumentOutOfRangeException("serviceProvider", "Invalid or uninitialized designer host");
			componentChangeService = serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService ?? throw new ArgumentOutOfRangeException("serviceProvider", "Failed to obtain IComponentChangeService");
			docData = serviceProvider.GetService(typeof(DocumentData)) as DocumentData ?? throw new ArgumentOutOfRangeException("serviceProvider", "Failed to obtain IDocData");
			selectionService = serviceProvider.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService ?? throw new ArgumentOutOfRangeException("serviceProvider", "Failed to obtain ICoreSelectionTrackService");
			// The designer action UI service and the command notifier are optional; each is
			// null-checked where it is used.
			designerActionUIService = serviceProvider.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
			_commandsStatus = (ICommandStateNotifier)serviceProvider.GetService(typeof(ICommandStateNotifier));
			componentsBeingChanged = new Stack();
			// Subscribing comes last, so every field is assigned before any handler can run.
			AttachEvents();
		}

		public event EventHandler DataChanged;
		public event EventHandler Modifying;
		public event EventHandler LoadCompleted;
		public event EventHandler ReportLoaded;
		public event EventHandler Saving;
		public event EventHandler Saved;
		public event ComponentChangedEventHandler ComponentsChanged;
		public event ComponentChangedEventHandler ComponentChanged;
		public event ComponentChangingEventHandler ComponentChanging;
		public event ComponentRenameEventHandler ComponentRename;
		public event ComponentEventHandler ComponentAdded;
		public event ComponentEventHandler ComponentRemoved;
		public event EventHandler ScaleChanging;
		public event EventHandler ScaleChanged;
		public event EventHandler SelectionChanged;
		internal event EventHandler DesignerActionSelectionChanged;
		public event DataSchemaEventHandler ElementSelected;

		/// <summary>
		/// ComponentChanged for the root component is raised under the flag, but ReportLoaded is
		/// raised after the flag is cleared, so notifications from ReportLoaded handlers still go
		/// through.
		/// </summary>
		internal void OnReportLoaded()
		{
			raisedEvent = true;
			try
			{
				if (ComponentChanged != null)
				{
					ComponentChanged(this, new ComponentChangedEventArgs(host.RootComponent, null, null, null));
				}
			}
			finally
			{
				raisedEvent = false;
			}
			ReportLoaded?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Goes through RaiseComponentEvent, so a ComponentsChanged for the item follows the
		/// ComponentAdded event.
		/// </summary>
		internal void OnComponentAdded(IComponent sender, ReportItem item)
		{
			RaiseComponentEvent(ComponentAdded, sender, new ComponentEventArgs(item));
		}

		internal void OnComponentRemoved(IComponent sender, ReportItem item)
		{
			RaiseComponentEvent(ComponentRemoved, sender, new ComponentEventArgs(item));
		}

		internal void OnComponentsChanged(object sender, ComponentChangedEventArgs e)
		{
			if (raisedEvent)
				return;

			raisedEvent = true;
			try
			{
				if (ComponentsChanged != null)
					ComponentsChanged(sender, e);
			}
			finally
			{
				raisedEvent = false;
			}
		}

		internal void OnScaleChanging(object sender)
		{
			if (raisedEvent)
				return;

			raisedEvent = true;
			try
			{
				if (ScaleChanging != null)
					ScaleChanging(sender, EventArgs.Empty);
			}
			finally
			{
				raisedEvent = false;
			}
		}

		/// <summary>
		/// After the ScaleChanged subscribers run, the command notifier is asked to recompute
		/// command state.
		/// </summary>
		internal void OnScaleChanged(object sender)
		{
			if (raisedEvent)
				return;

			raisedEvent = true;
			try
			{
				if (ScaleChanged != null)
					ScaleChanged(sender, EventArgs.Empty);

				if (_commandsStatus != null)
					_commandsStatus.InvalidateCommandsState();
			}
			finally
			{
				raisedEvent = false;
			}
		}

		/// <summary>
		/// Neither checks nor sets the flag, so it raises even during another dispatch, and
		/// notifications from its handlers are not suppressed.
		/// </summary>
		internal void ForceOnComponentsChanged(object sender, ComponentChangedEventArgs e)
		{
			if (ComponentsChanged != null)
				ComponentsChanged(sender, e);
		}

		internal void OnComponentChanged(object sender, object component, MemberDescriptor member, object oldValue, object newValue)
		{
			if (raisedEvent)
				return;

			raisedEvent = true;
			try
			{
				if (ComponentChanged != null)
					ComponentChanged(sender, new ComponentChangedEventArgs(component, member, oldValue, newValue));

			}
			finally
			{
				raisedEvent = false;
			}
		}

		/// <summary>
		/// Checks the flag but does not set it, so rename handlers may trigger further
		/// notifications.
		/// </summary>
		internal void OnComponentRename(object component, string oldName, string newName)
		{
			if (!raisedEvent)
			{
				ComponentRename?.Invoke(this, new ComponentRenameEventArgs(component, oldName, newName));
			}
		}

		internal void OnComponentChanging(object sender, ComponentChangingEventArgs e)
		{
			if (raisedEvent)
				return;

			raisedEvent = true;
			try
			{
				if (ComponentChanging != null)
					ComponentChanging(sender, e);
			}
			finally
			{
				raisedEvent = false;
			}
		}

		internal void SetLogicalSelection(object selection)
		{
			selectionService.LogicalSelection = selection;
		}

		internal void OnDesignerActionSelectionChanged(object sender, IComponent component)
		{
			if (raisedEvent)
				return;

			raisedEvent = true;
			try
			{
				UpdateDesignerActionsUI(component);
			}
			finally
			{
				raisedEvent = false;
			}
		}

		internal void OnDataSchemaElementSelected(object sender, object element)
		{
			RaiseSchemaEvent(ElementSelected, sender, element);
		}

		/// <summary>
		/// A null sender is replaced by this service.
		/// </summary>
		private void RaiseSchemaEvent(DataSchemaEventHandler handler, object sender, object element)
		{
			if (raisedEvent)
				return;

			raisedEvent = true;
			try
			{
				handler?.Invoke(sender ?? this, new DataSchemaEventArgs(element));
			}
			finally
			{
				raisedEvent = false;
			}
		}

		private void RaiseEvent(EventHandler handler, object sender, EventArgs args)
		{
			if (raisedEvent)
				return;

			raisedEvent = true;
			try
			{
				handler?.Invoke(sender ?? this, args);
			}
			finally
			{
				raisedEvent = false;
			}
		}

		/// <summary>
		/// The handler runs under the flag; ComponentsChanged is raised only after the flag is
		/// cleared, through OnComponentsChanged with its own check. If the flag was already set on
		/// entry, neither event is raised. For an added item X: ComponentAdded(X) runs, the flag
		/// resets, then ComponentsChanged fires with X as the component and no member.
		/// </summary>
		private void RaiseComponentEvent(ComponentEventHandler handler, object sender, ComponentEventArgs e)
		{
			if (raisedEvent)
				return;

			raisedEvent = true;
			try
			{
				if (handler != null)
					handler(sender, e);
			}
			finally
			{
				raisedEvent = false;
			}

			OnComponentsChanged(sender, new ComponentChangedEventArgs(e.Component, null, null, null));
		}

		private void RaiseEvent(EventHandler handler, EventArgs args)
		{
			RaiseEvent(handler, this, args);
		}

		/// <summary>
		/// Guarded by isDisposed, so repeated calls detach only once.
		/// </summary>
		public void Dispose()
		{
			if (!isDisposed)
			{
				DetachEvents();
				isDisposed = true;
			}
		}

		/// <summary>
		/// Each subscription here must be removed in DetachEvents; otherwise the services keep a
		/// reference to this object and keep calling it after Dispose.
		/// </summary>
		private void AttachEvents()
		{
			componentChangeService.ComponentChanging += ComponentChangingHandler;
			componentChangeService.ComponentChanged += ComponentChangedHandler;
			componentChangeService.ComponentAdded += ComponentAddedHandler;
			componentChangeService.ComponentRemoved += ComponentRemovedHandler;
			componentChangeService.ComponentRename += ComponentRenameHandler;
			docData.DataChanged += DataChangedHandler;
			docData.LoadCompleted += DocDataLoadCompletedHandler;
			docData.Saving += SavingHandler;
			docData.Saved += SavedHandler;
			docData.Modifying += DataModifyingHandler;
			selectionService.SelectionChanged += SelectionChangedHandler;
		}

		private void DetachEvents()
		{
			componentChangeService.ComponentChanging -= ComponentChangingHandler;
			componentChangeService.ComponentChanged -= ComponentChangedHandler;
			componentChangeService.ComponentAdded -= ComponentAddedHandler;
			componentChangeService.ComponentRemoved -= ComponentRemovedHandler;
			componentChangeService.ComponentRename -= ComponentRenameHandler;
			docData.DataChanged -= DataChangedHandler;
			docData.LoadCompleted -= DocDataLoadCompletedHandler;
			docData.Modifying -= DataModifyingHandler;
			docData.Saving -= SavingHandler;
			docData.Saved -= SavedHandler;
			selectionService.SelectionChanged -= SelectionChangedHandler;
		}

		/// <summary>
		/// DesignerActionSelectionChanged is raised even when there is no UI service. When the
		/// component differs from the last one, the old component's UI is hidden (null on the first
		/// call) and the new one is stored. Example: after A, selecting B calls HideUI(A), stores
		/// B, then ShowUI(B) only if ShouldAutoShow(B) is true.
		/// </summary>
		private void UpdateDesignerActionsUI(IComponent component)
		{
			DesignerActionSelectionChanged?.Invoke(this, EventArgs.Empty);

			if (designerActionUIService == null)
				return;

			if (designerActionSelection != component)
			{
				designerActionUIService.HideUI(designerActionSelection);
				designerActionSelection = component;
			}

			if (!designerActionUIService.ShouldAutoShow(designerActionSelection))
				return;

			designerActionUIService.ShowUI(designerActionSelection);
		}

		/// <summary>
		/// A primary selection that is not an IComponent is passed as null.
		/// </summary>
		private void UpdateDesignerActionsUI()
		{
			if (selectionService == null)
				return;

			UpdateDesignerActionsUI(selectionService.PrimarySelection as IComponent);
		}

		/// <summary>
		/// Checks the flag without setting it, so handlers can still raise other notifications.
		/// </summary>
		private void ComponentChangingHandler(object sender, ComponentChangingEventArgs e)
		{
			if (raisedEvent)
				return;

			ComponentChanging?.Invoke(sender, e);
		}

		/// <summary>
		/// Null components are skipped. The per-component stack guards recursion for the same
		/// component independently of the flag. Subscribers receive this service as sender, then
		/// the action UI for the component is refreshed. After the pop, ComponentsChanged follows
		/// with the original sender.
		/// </summary>
		private void ComponentChangedHandler(object sender, ComponentChangedEventArgs e)
		{
			if (raisedEvent)
				return;

			object obj = e?.Component;
			if (obj == null || componentsBeingChanged.Contains(obj))
				return;

			componentsBeingChanged.Push(obj);
			try
			{
				if (ComponentChanged != null)
					ComponentChanged(this, e);

				if (designerActionUIService != null)
				{
					designerActionUIService.RefreshUI(e.Component as IComponent);
				}
			}
			finally
			{
				componentsBeingChanged.Pop();
			}

			OnComponentsChanged(sender, e);
		}

		private void ComponentRenameHandler(object sender, ComponentRenameEventArgs e)
		{
			if (raisedEvent)
				return;

			ComponentRename?.Invoke(this, e);
		}

		private void ComponentAddedHandler(object sender, ComponentEventArgs e)
		{
			RaiseComponentEvent(ComponentAdded, sender, e);
		}

		private void ComponentRemovedHandler(object sender, ComponentEventArgs e)
		{
			RaiseComponentEvent(ComponentRemoved, sender, e);
		}

		/// <summary>
		/// No flag check: DataChanged is forwarded even while another notification is being
		/// dispatched.
		/// </summary>
		private void DataChangedHandler(object sender, EventArgs e)
		{
			DataChanged?.Invoke(sender, e);
		}

		/// <summary>
		/// RaiseEvent sends this service as sender and empty args, not the document data's sender
		/// and arguments.
		/// </summary>
		private void DocDataLoadCompletedHandler(object sender, EventArgs e)
		{
			if (raisedEvent)
				return;

			RaiseEvent(LoadCompleted, EventArgs.Empty);
		}

		private void SavingHandler(object sender, EventArgs e)
		{
			// Sender becomes this service; the original arguments are passed on.
			RaiseEvent(Saving, e);
		}

		private void SavedHandler(object sender, EventArgs e)
		{
			RaiseEvent(Saved, e);
		}

		private void DataModifyingHandler(object sender, EventArgs e)
		{
			RaiseEvent(Modifying, e);
		}

		/// <summary>
		/// The designer action UI is updated before SelectionChanged subscribers run. Both run
		/// under the flag, so notifications they cause are dropped.
		/// </summary>
		private void SelectionChangedHandler(object sender, EventArgs e)
		{
			if (raisedEvent)
				return;

			raisedEvent = true;
			try
			{
				UpdateDesignerActionsUI();
				SelectionChanged?.Invoke(sender, e);
			}
			finally
			{
				raisedEvent = false;
			}
		}

		public delegate void DataSchemaEventHandler(object sender, DataSchemaEventArgs e);

		/// <summary>
		/// Carries the selected schema element as an untyped object.
		/// </summary>
		public class DataSchemaEventArgs : EventArgs
		{
			private readonly object schemaElement;

			public DataSchemaEventArgs(object schemaElement)
			{
				this.schemaElement = schemaElement;
			}

			public object DataSchementElement
			{
				get { return schemaElement; }
			}
		}

		private bool isDisposed;
		/// <summary>
		/// Last component given to the action UI when the UI service exists; null until then, and
		/// the component whose UI is hidden on the next change.
		/// </summary>
		private IComponent designerActionSelection;
	}
}
