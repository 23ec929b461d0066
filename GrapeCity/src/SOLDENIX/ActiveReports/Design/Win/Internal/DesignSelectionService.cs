/*
 * Tracks the designer's selected components in a hashtable of ComponentSelection wrappers, one of
 * which may be marked primary, and pushes the selection into the host's PropertyGrid.
 * Notifications are deferred while batch mode is on: from construction until load completes, while
 * any host transaction is open, and during an undo. Deferred work is recorded in flags that
 * FlushSelectionChanges replays once batching ends. Component add, remove and change events from
 * IComponentChangeService feed the same path. Dispose unregisters the service, detaches every
 * handler and releases the wrappers before clearing state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.ComponentModel.Com2Interop;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
	internal sealed class DesignSelectionService : ISelectionService, IDisposable {
		///<summary>
		///Types that we don't want to show as SelectedObjects, otherwise they'll be
		///shown in the property grid.
		///</summary>
		private static readonly Type[] UnselectableTypes = new Type[] {
			typeof(FixedPage)
		};
		private class PlaceholderObject {
			[DisplayName("")]
			public string Nothing {
				get;
			}
		}
		/// <summary>
		/// Disposing a wrapper that is primary calls SetPrimarySelection(null), so removing it from
		/// the table never leaves _primarySelection pointing at a dropped entry.
		/// </summary>
		private class ComponentSelection {
			private readonly object _component;
			private readonly DesignSelectionService _selectionMgr;
			private bool _isPrimary;
			internal ComponentSelection(DesignSelectionService selectionMgr, object component) {
				_component = component;
				_selectionMgr = selectionMgr;
			}
			public object Component {
				get { return _component; }
			}
			public void SetPrimary(bool isPrimary) {
				if (_isPrimary != isPrimary) {
					_isPrimary = isPrimary;
				}
			}
			internal void Dispose() {
				if (_isPrimary) {
					_selectionMgr.SetPrimarySelection(null);
				}
			}
		}
		private IDesignerHost _host;
		/// <summary>
		/// Keys are components and values their ComponentSelection. The Hashtable indexer returns
		/// null for a missing key, and lookups throughout rely on that instead of ContainsKey.
		/// </summary>
		private readonly Hashtable _selectionsByComponent;
		private bool _batchMode;
		private bool _disposed;
		private ComponentSelection _primarySelection;
		private bool _selectionChanged;
		private bool _selectionContentsChanged;
		/// <summary>
		/// Set when the grid itself performed a property set during a smart-tag drop-down or an
		/// undo. It makes the next flush refresh the grid even if nothing else changed.
		/// </summary>
		private bool _refreshAfterSmartPanel;
		/// <summary>
		/// When true, OnSelectionContentsChanged still assigns SelectedObjects but skips
		/// PropertyGrid.Update.
		/// </summary>
		public bool _suppressUpdate;
		private UndoService _undoService;
		private const string BorderStylePropertyName = "BorderStyle";
		/// <summary>
		/// If the host offers no UndoService, this stays null and the lookup repeats on every
		/// access.
		/// </summary>
		private UndoService UndoService {
			get {
				if (_undoService == null) {
					_undoService = _host.FindService<UndoService>();
				}
				return _undoService;
			}
		}
		internal DesignSelectionService(IDesignerHost host) {
			_host = host;
			_selectionsByComponent = new Hashtable();
			_selectionChanged = false;
			// Nothing is raised until LoadComplete or a transaction close ends batching and
			// flushes.
			_batchMode = true;
			AttachEvents();
			// Deal with re-entrant loading (for instance, selection service is created in the middle of a load transaction)
			if (host.InTransaction) {
				DesignerHost_TransactionOpened(host, EventArgs.Empty);
			}
		}
		private void AttachEvents() {
			if (UndoService != null) {
				UndoService.Undoing += UndoService_Undoing;
				UndoService.Undone += UndoService_Undone;
			}
			IComponentChangeService componentChangeService = _host.FindService<IComponentChangeService>();
			if (componentChangeService != null) {
				componentChangeService.ComponentAdded += DesignerHost_ComponentAdd;
				componentChangeService.ComponentRemoved += DesignerHost_ComponentRemove;
				componentChangeService.ComponentChanged += DesignerHost_ComponentChanged;
			}
			_host.TransactionOpened += DesignerHost_TransactionOpened;
			_host.TransactionClosed += DesignerHost_TransactionClosed;
			_host.LoadComplete += DesignerHost_LoadComplete;
		}
		object ISelectionService.PrimarySelection {
			get {
				// if we don't have a primary selection, set it to whatever is our first selected object
				if (_primarySelection == null) {
					// Hashtable enumeration order follows hashing, so the promoted entry is not
					// necessarily the first component selected. With an empty table,
					// FirstOrDefault gives a default DictionaryEntry whose Value is null, so the
					// pattern fails and null is returned.
					if ((_selectionsByComponent.Cast<DictionaryEntry>().FirstOrDefault().Value is ComponentSelection selection)) {
						_primarySelection = selection;
						_primarySelection.SetPrimary(true);
					}
				}
				return _primarySelection != null ? _primarySelection.Component : null;
			}
		}
		int ISelectionService.SelectionCount { get { return _selectionsByComponent.Count; } }
		public event EventHandler SelectionChanged;
		public event EventHandler SelectionChanging;
		bool ISelectionService.GetComponentSelected(object component) {
			// The null check must come first, because the Hashtable indexer throws
			// ArgumentNullException for a null key.
			return component != null && _selectionsByComponent[component] != null;
		}
		ICollection ISelectionService.GetSelectedComponents() {
			// Values are copied out before unwrapping, so the caller gets a snapshot that later
			// selection changes cannot alter. The order is the Hashtable's order.
			object[] collection = new object[_selectionsByComponent.Values.Count];
			_selectionsByComponent.Values.CopyTo(collection, 0);
			object[] array = new object[collection.Length];
			for (int i = 0; i < collection.Length; i++) {
				array[i] = ((ComponentSelection)collection[i]).Component;
			}
			return array;
		}
		void ISelectionService.SetSelectedComponents(ICollection components) {
			((ISelectionService)this).SetSelectedComponents(components, SelectionTypes.Auto);
		}
		void ISelectionService.SetSelectedComponents(ICollection components, SelectionTypes selectionType) {
			bool extend;
			bool toggle;
			bool changed;
			// A null collection acts as empty. Without Control held, or for non-click types, that
			// removes every current entry.
			components = components ?? new Component[0];
			IEnumerable<object> source = components.Cast<object>();
			// Modifier keys count only for Auto and Click. Example: Ctrl-click on one component
			// gives toggle true and extend true, so nothing is cleared and that component is added
			// if absent or removed if present. Shift alone gives extend only, with the same
			// add-or-remove result. Ctrl with several components, or with MouseUp, gives toggle
			// without extend, so new components are added and none are removed.
			if ((selectionType & SelectionTypes.Auto) == SelectionTypes.Auto || (selectionType & SelectionTypes.Click) == SelectionTypes.Click) {
				toggle = (Control.ModifierKeys & Keys.Control) == Keys.Control; //toggle
				extend = ((Control.ModifierKeys & Keys.Control) != 0 || (Control.ModifierKeys & Keys.Shift) != 0) && components.Count == 1 && !((selectionType & SelectionTypes.MouseUp) == SelectionTypes.MouseUp); //extend or remove
			} else {
				toggle = false;
				extend = false;
			}
			bool click = ((selectionType & SelectionTypes.Click) == SelectionTypes.Click || (selectionType & SelectionTypes.MouseDown) == SelectionTypes.MouseDown);
			changed = false;
			if (!extend && !toggle) {
				object firstComponent = source.FirstOrDefault();
				// Clicking a single component that is already selected only moves the primary to
				// it, keeping the rest of the selection intact.
				if (click && 1 == components.Count && ((ISelectionService)this).GetComponentSelected(firstComponent)) {
					ComponentSelection previousPrimary = _primarySelection;
					SetPrimarySelection(_selectionsByComponent[firstComponent] as ComponentSelection);
					if (previousPrimary != _primarySelection) {
						changed = true;
					}
				} else {
					// ToList materialises the entries to drop before the loop, because
					// RemoveSelection mutates the hashtable being filtered.
					var list = _selectionsByComponent.Values.Cast<ComponentSelection>().Where(current => source.All(other => other != current.Component)).ToList();
					foreach (var item in list) {
						RemoveSelection(item);
						changed = true;
					}
				}
			}
			// Null entries are skipped. An already selected component is removed only in extend
			// mode; otherwise it stays.
			foreach (object component in source.Where(candidate => candidate != null)) {
				ComponentSelection selection = _selectionsByComponent[component] as ComponentSelection;
				if (selection == null) {
					selection = new ComponentSelection(this, component);
					AddSelection(selection);
					changed = true;
				} else if (extend) {
					RemoveSelection(selection);
					changed = true;
				}
			}
			if (changed) {
				OnSelectionChanged();
			}
			if (changed) {
				// The designer service is told at once even while OnSelectionChanged is only
				// queuing its own notification in batch mode.
				IARDesignerService service = _host.FindService<IARDesignerService>();
				if (service != null) {
					service.OnSelectionChanged();
				}
			}
			// Reading the property assigns a new primary when the old one was removed or none
			// existed.
			_ = ((ISelectionService)this).PrimarySelection;
		}
		private void AddSelection(ComponentSelection selection) {
			_selectionsByComponent[selection.Component] = selection;
		}
		private void DesignerHost_LoadComplete(object sender, EventArgs e) {
			_batchMode = false;
			FlushSelectionChanges();
		}
		private void DesignerHost_TransactionClosed(object sender, DesignerTransactionCloseEventArgs e) {
			// With nested transactions the host still reports InTransaction, so flushing waits
			// until the last one closes.
			_batchMode = _host.InTransaction;
			FlushSelectionChanges();
		}
		private void DesignerHost_TransactionOpened(object sender, EventArgs e) {
			_batchMode = true;
		}
		private void UndoService_Undone(object sender, EventArgs e) {
			// Batching ends here unconditionally, even if a host transaction is still open.
			_batchMode = false;
			FlushSelectionChanges();
		}
		private void UndoService_Undoing(object sender, EventArgs e) {
			_batchMode = true;
		}
		private void DesignerHost_ComponentAdd(object sender, ComponentEventArgs e) {
			// An added component does not alter the selection, but the grid contents are
			// refreshed.
			OnSelectionContentsChanged(false);
		}
		private static object GetChangedComponent(ComponentChangedEventArgs e) {
			// Changes raised on a StyleDesigner are attributed to its ReportComponent when it has
			// one, so the selection lookup finds the selected report item.
			if (e.Component is StyleDesigner) {
				var designer = (StyleDesigner)e.Component;
				if (designer.ReportComponent != null) {
					return designer.ReportComponent;
				}
			}
			return e.Component;
		}
		private static bool IsComponentChanged(object oldValue, object newValue) {
			// A null on either side counts as unchanged. OnSelectionContentsChanged then reassigns
			// the grid instead of returning early.
			if (oldValue == null || newValue == null) {
				return false;
			}
			return !oldValue.Equals(newValue);
		}
		/// <summary>Mono's PropertyGrid leaves IComPropertyBrowser.InPropertySet unimplemented: there the grid counts as not setting.</summary>
		private static bool InPropertySet(PropertyGrid grid) {
			try {
				return ((IComPropertyBrowser)grid).InPropertySet;
			} catch (NotImplementedException) {
				return false;
			}
		}
		private void DesignerHost_ComponentChanged(object sender, ComponentChangedEventArgs e) {
			object component = GetChangedComponent(e);
			PropertyGrid service = _host.FindService<PropertyGrid>();
			if (service == null) {
				return;
			}
			// While the grid is setting a property, nothing is refreshed now; only the deferred
			// refresh flag is updated. Old and new values are compared below as object references,
			// so two equal boxed values still count as different. A differing change on a selected
			// component goes through OnSelectionContentsChanged; on any other component the grid
			// is simply refreshed.
			if (InPropertySet(service)) {
				Control activeControl = ((IContainerControl)service).ActiveControl;
				// Only the active control's simple type name is compared.
				bool isSmartTag = activeControl != null && activeControl.GetType().Name == "DropDownButton";
				_refreshAfterSmartPanel = isSmartTag || (UndoService != null && UndoService.UndoInProgress);
			} else if (_selectionsByComponent[component] != null && e.OldValue != e.NewValue) {
				OnSelectionContentsChanged(IsComponentChanged(e.OldValue, e.NewValue));
			} else if (e.OldValue != e.NewValue) {
				service.Refresh();
			}
			// Workaround: stylesheet styles do not trigger ComponentChanged
			// StyleSheet data binding expression is changed after Apply Stylesheet style
			if (e.Component is StyleSheetDesigner && _primarySelection?.Component is ReportItem reportItem && reportItem.Style.StyleName != Style.DefaultStyle.StyleName) {
				service.Refresh();
			}
		}
		private void DesignerHost_ComponentRemove(object sender, ComponentEventArgs e) {
			// Removing an unselected component only refreshes contents. Removing a selected one
			// drops it and raises a selection change, which refreshes contents itself.
			ComponentSelection selection = _selectionsByComponent[e.Component] as ComponentSelection;
			if (selection == null) {
				OnSelectionContentsChanged(false);
				return;
			}
			RemoveSelection(selection);
			OnSelectionChanged();
		}
		public void Dispose() {
			// A second call returns here, since _host is already null.
			if (_disposed) {
				return;
			}
			((IServiceContainer)_host).RemoveService(typeof(ISelectionService));
			DetachEvents();
			if (_host.InTransaction) {
				DesignerHost_TransactionClosed(_host, new DesignerTransactionCloseEventArgs(true));
			}
			// Each wrapper is disposed so a primary one clears _primarySelection through
			// SetPrimarySelection; the table is cleared afterwards.
			ComponentSelection[] array = new ComponentSelection[_selectionsByComponent.Values.Count];
			_selectionsByComponent.Values.CopyTo(array, 0);
			foreach (ComponentSelection selection in array) {
				selection.Dispose();
			}
			_selectionsByComponent.Clear();
			_primarySelection = null;
			_host = null;
			_disposed = true;
		}
		private void DetachEvents() {
			_host.TransactionOpened -= DesignerHost_TransactionOpened;
			_host.TransactionClosed -= DesignerHost_TransactionClosed;
			_host.LoadComplete -= DesignerHost_LoadComplete;
			IComponentChangeService componentChangeService = _host.FindService<IComponentChangeService>();
			if (componentChangeService != null) {
				componentChangeService.ComponentAdded -= DesignerHost_ComponentAdd;
				componentChangeService.ComponentRemoved -= DesignerHost_ComponentRemove;
				componentChangeService.ComponentChanged -= DesignerHost_ComponentChanged;
			}
			if (UndoService != null) {
				UndoService.Undoing -= UndoService_Undoing;
				UndoService.Undone -= UndoService_Undone;
			}
		}
		private void FlushSelectionChanges() {
			// While batching, the flags stay set for a later flush.
			if (_batchMode) {
				return;
			}
			if (_selectionChanged) {
				// A replayed selection change ends by calling OnSelectionContentsChanged, which
				// clears both content flags. The next check then finds nothing left to do.
				OnSelectionChanged();
			}
			if (_selectionContentsChanged || _refreshAfterSmartPanel) {
				OnSelectionContentsChanged(false);
			}
		}
		internal void OnSelectionChanged() {
			if (_batchMode) {
				// If we're batching, queue up the notification for later...
				_selectionChanged = true;
				return;
			}
			_selectionChanged = false;
			if (SelectionChanging != null) {
				// Exceptions are swallowed per event. A throwing subscriber stops later
				// subscribers of that same event, but the other event and the grid refresh still
				// run.
				try {
					SelectionChanging(this, EventArgs.Empty);
				} catch (Exception) {
				}
			}
			if (SelectionChanged != null) {
				try {
					SelectionChanged(this, EventArgs.Empty);
				} catch (Exception) {
				}
			}
			OnSelectionContentsChanged(false);
		}
		private void OnSelectionContentsChanged(bool componentChanged) {
			if (_batchMode) {
				_selectionContentsChanged = true;
				return;
			}
			// Flags are cleared before the grid lookup, so pending work is consumed even when no
			// PropertyGrid is registered or componentChanged causes an early return.
			_selectionContentsChanged = false;
			_refreshAfterSmartPanel = false;
			PropertyGrid service = _host.FindService<PropertyGrid>();
			if (service == null) {
				return;
			}
			if (componentChanged) {
				return;
			}
			try {
				// Reassigning the grid's own SelectedObjects makes it re-read a StyleTypedDesigner
				// without replacing it with the selected components.
				if (service.SelectedObject is StyleTypedDesigner) {
					service.SelectedObjects = service.SelectedObjects;
				} else {
					ICollection selectedComponents = ((ISelectionService)this).GetSelectedComponents();
					object[] array = new object[selectedComponents.Count];
					selectedComponents.CopyTo(array, 0);
					// The match is on the exact type, so a lone FixedPage leaves the grid showing
					// whatever it had, while subclasses are not filtered.
					if (array.Length == 1 && UnselectableTypes.Contains(array[0].GetType())) {
						return;
					}
					service.SelectedObjects = array;
				}
				if (_suppressUpdate) {
					return;
				}
				service.Update();
			} catch (Exception) {
			}
		}
		private static async Task RemoveFakeObject(PropertyGrid grid) {
			await Task.Delay(1);
			if (grid.SelectedObject is PlaceholderObject) {
				grid.SelectedObjects = new object[0];
			}
		}
		private static Type GetBorderStyleBaseType(IComponent component) {
			if (component == null) {
				return null;
			}
			ShadowProperty borderStyle = TypeDescriptor.GetProperties(component).OfType<ShadowProperty>().FirstOrDefault((property => property.Name == BorderStylePropertyName));
			if (borderStyle == null) {
				return null;
			}
			return borderStyle.Attributes.OfType<ExpressionBaseTypeAttribute>().First().BaseType;
		}
		private void RemoveSelection(ComponentSelection selection) {
			// Removal comes before Dispose. A primary wrapper's Dispose then clears the primary
			// while the table no longer holds it.
			_selectionsByComponent.Remove(selection.Component);
			selection.Dispose();
		}
		private void SetPrimarySelection(ComponentSelection selection) {
			// Passing null clears the primary and marks the old one non-primary. Passing the
			// current primary again just reapplies SetPrimary(true).
			if (selection != _primarySelection) {
				if (_primarySelection != null) {
					_primarySelection.SetPrimary(false);
				}
				_primarySelection = selection;
			}
			if (_primarySelection != null) {
				_primarySelection.SetPrimary(true);
			}
		}
	}
}
