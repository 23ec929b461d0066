/*
 * Tracks which design components are selected, in insertion order, and feeds them to the host's
 * property grid. SetSelectedComponents reads modifier keys and the selection type to replace, add
 * to or toggle the selection, then raises SelectionChanging and SelectionChanged and reassigns the
 * grid's objects. While the host is loading, inside a designer transaction or during undo, batch
 * mode is on: change calls only set pending flags, and FlushSelectionChanges replays them once
 * that state ends. Component added, removed and changed events from the host feed the same path,
 * so removed components leave the selection and edits refresh the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.ComponentModel.Com2Interop;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SelectionService2 : ISelectionService, IDisposable
	{
		private class BlankSelectionObject
		{
			[DisplayName("")]
			public string Nothing { get; }
		}

		/// <summary>
		/// Holds one selected component; the entry, not the component, is the dictionary value, so
		/// the primary flag stays with it.
		/// </summary>
		private class SelectionEntry
		{
			private readonly object _component;

			private readonly SelectionService2 _selectionMgr;

			private bool _isPrimary;

			public object Component => _component;

			internal SelectionEntry(SelectionService2 selectionMgr, object component)
			{
				_component = component;
				_selectionMgr = selectionMgr;
			}

			public void SetPrimary(bool isPrimary)
			{
				if (_isPrimary != isPrimary)
				{
					_isPrimary = isPrimary;
				}
			}

			/// <summary>
			/// Runs when the entry leaves the selection; a primary entry clears the primary slot,
			/// so the next PrimarySelection read falls back to the first remaining entry.
			/// </summary>
			internal void Dispose()
			{
				if (_isPrimary)
				{
					_selectionMgr.SetPrimarySelection(null);
				}
			}
		}

		/// <summary>
		/// When one of these exact types is the only selection, it is not pushed into the property
		/// grid; GetType equality means subclasses do not match.
		/// </summary>
		private static readonly Type[] UnselectableTypes = new Type[1] { typeof(FixedPage) };

		private IDesignerHost _host;

		/// <summary>
		/// Maps each component to its SelectionEntry, keeping insertion order, so the first value
		/// is the oldest entry still selected and becomes the default primary.
		/// </summary>
		private readonly OrderedDictionary _selectionsByComponent;

		/// <summary>
		/// Starts true, so nothing is raised until LoadComplete, a closed outermost transaction or
		/// a finished undo turns it off.
		/// </summary>
		private bool _batchMode;

		private bool _disposed;

		private SelectionEntry _primarySelection;

		/// <summary>
		/// Pending flags set while batching and consumed by FlushSelectionChanges.
		/// </summary>
		private bool _selectionChanged;

		private bool _selectionContentsChanged;

		/// <summary>
		/// Set while the grid itself is setting a property, either from a drop-down button or
		/// during undo, so that a later flush refreshes the grid.
		/// </summary>
		private bool _refreshAfterSmartPanel;

		public bool _suppressUpdate;

		private UndoService _undoService;

		private const string BorderStylePropertyName = "BorderStyle";

		/// <summary>
		/// The ?? re-queries the host on every access while the service is still null, and caches
		/// it once found.
		/// </summary>
		private UndoService UndoService => _undoService ?? (_undoService = _host.GetService<UndoService>());

		object ISelectionService.PrimarySelection
		{
			get
			{
				// With no primary set, the first entry in insertion order is promoted; an empty
				// selection returns null.
				if (_primarySelection == null)
				{
					SelectionEntry entry = _selectionsByComponent.Cast<DictionaryEntry>().FirstOrDefault().Value as SelectionEntry;
					if (entry != null)
					{
						_primarySelection = entry;
						_primarySelection.SetPrimary(isPrimary: true);
					}
				}
				return _primarySelection?.Component;
			}
		}

		int ISelectionService.SelectionCount => _selectionsByComponent.Count;

		public event EventHandler SelectionChanged;

		public event EventHandler SelectionChanging;

		/// <summary>
		/// Batch mode begins on; if the host is already inside a transaction, the open handler is
		/// run directly because that event has already been missed.
		/// </summary>
		internal SelectionService2(IDesignerHost host)
		{
			_host = host;
			_selectionsByComponent = new OrderedDictionary();
			_selectionChanged = false;
			_batchMode = true;
			AttachEvents();
			if (host.InTransaction)
			{
				DesignerHost_TransactionOpened(host, EventArgs.Empty);
			}
		}

		private void AttachEvents()
		{
			if (UndoService != null)
			{
				UndoService.Undoing += UndoService_Undoing;
				UndoService.Undone += UndoService_Undone;
			}
			if (_host.GetService<IComponentChangeService>() is IComponentChangeService service)
			{
				service.ComponentAdded += DesignerHost_ComponentAdd;
				service.ComponentRemoved += DesignerHost_ComponentRemove;
				service.ComponentChanged += DesignerHost_ComponentChanged;
			}
			_host.TransactionOpened += DesignerHost_TransactionOpened;
			_host.TransactionClosed += DesignerHost_TransactionClosed;
			_host.LoadComplete += DesignerHost_LoadComplete;
		}

		bool ISelectionService.GetComponentSelected(object component)
		{
			// Keeps a null key away from the dictionary lookup and reports it as not selected.
			if (component != null)
			{
				return _selectionsByComponent[component] != null;
			}
			return false;
		}

		/// <summary>
		/// Returns a new array of components in selection order, so callers can iterate it while
		/// the selection changes.
		/// </summary>
		ICollection ISelectionService.GetSelectedComponents()
		{
			object[] entries = new object[_selectionsByComponent.Values.Count];
			_selectionsByComponent.Values.CopyTo(entries, 0);
			object[] result = new object[entries.Length];
			for (int i = 0; i < entries.Length; i++)
			{
				result[i] = ((SelectionEntry)entries[i]).Component;
			}
			return result;
		}

		void ISelectionService.SetSelectedComponents(ICollection selection)
		{
			((ISelectionService)this).SetSelectedComponents(selection, SelectionTypes.Auto);
		}

		/// <summary>
		/// Example: with Ctrl held, a Click on one component sets toggle, so a selected component
		/// is removed, an unselected one is added, and nothing else is dropped. A plain click on
		/// one already selected component only makes it primary. Any other plain request replaces
		/// the selection.
		/// </summary>
		void ISelectionService.SetSelectedComponents(ICollection selection, SelectionTypes selectionType)
		{
			bool toggle = false;
			bool controlPressed = false;
			bool changed = false;
			// A null collection is treated as empty, so a plain call with null clears the
			// selection.
			selection = selection ?? new Component[0];
			IEnumerable<object> components = selection.Cast<object>();
			// Modifier keys count only for Auto or Click requests; toggling also needs exactly one
			// component and is off when the MouseUp flag is set.
			if ((selectionType & SelectionTypes.Auto) == SelectionTypes.Auto || (selectionType & SelectionTypes.Click) == SelectionTypes.Click)
			{
				controlPressed = (Control.ModifierKeys & Keys.Control) == Keys.Control;
				toggle = ((Control.ModifierKeys & Keys.Control) != 0 || (Control.ModifierKeys & Keys.Shift) != 0) && selection.Count == 1 && !((selectionType & SelectionTypes.MouseUp) == SelectionTypes.MouseUp);
			}
			bool isClick = (selectionType & SelectionTypes.Click) == SelectionTypes.Click || (selectionType & SelectionTypes.MouseDown) == SelectionTypes.MouseDown;
			// With Ctrl held but no toggle (several components, or mouse-up), nothing is removed
			// and new items are only added; Shift alone with several components still replaces the
			// selection.
			if (!toggle && !controlPressed)
			{
				object first = components.FirstOrDefault();
				if (isClick && 1 == selection.Count && ((ISelectionService)this).GetComponentSelected(first))
				{
					SelectionEntry previousPrimary = _primarySelection;
					SetPrimarySelection(_selectionsByComponent[first] as SelectionEntry);
					if ((object)previousPrimary != _primarySelection)
					{
						changed = true;
					}
				}
				else
				{
					// ToList materializes the removals first, so the dictionary is not modified
					// while its values are being enumerated.
					foreach (SelectionEntry removed in (from c in _selectionsByComponent.Values.Cast<SelectionEntry>()
						where components.All((object o) => o != c.Component)
						select c).ToList())
					{
						RemoveSelection(removed);
						changed = true;
					}
				}
			}
			// Null items are skipped; an item that is already selected is removed only when
			// toggling, and otherwise left as it is.
			foreach (object item in components.Where((object o) => o != null))
			{
				if (!(_selectionsByComponent[item] is SelectionEntry entry))
				{
					entry = new SelectionEntry(this, item);
					AddSelection(entry);
					changed = true;
				}
				else if (toggle)
				{
					RemoveSelection(entry);
					changed = true;
				}
			}
			if (changed)
			{
				OnSelectionChanged();
			}
			if (changed && _host.GetService<IARDesignerService>() is IARDesignerService ardesignerService)
			{
				ardesignerService.OnSelectionChanged();
			}
			// Reading PrimarySelection promotes the first entry when no primary is left, for
			// example after the old primary was removed.
			_ = ((ISelectionService)this).PrimarySelection;
		}

		private void AddSelection(SelectionEntry entry)
		{
			_selectionsByComponent[entry.Component] = entry;
		}

		private void DesignerHost_LoadComplete(object sender, EventArgs e)
		{
			_batchMode = false;
			FlushSelectionChanges();
		}

		private void DesignerHost_TransactionClosed(object sender, DesignerTransactionCloseEventArgs e)
		{
			// Batch mode stays on while an outer transaction is still open, so nested transactions
			// flush only when the outermost one closes.
			_batchMode = _host.InTransaction;
			FlushSelectionChanges();
		}

		private void DesignerHost_TransactionOpened(object sender, EventArgs e)
		{
			_batchMode = true;
		}

		private void UndoService_Undone(object sender, EventArgs e)
		{
			_batchMode = false;
			FlushSelectionChanges();
		}

		private void UndoService_Undoing(object sender, EventArgs e)
		{
			_batchMode = true;
		}

		private void DesignerHost_ComponentAdd(object sender, ComponentEventArgs e)
		{
			OnSelectionContentsChanged(skipRefresh: false);
		}

		/// <summary>
		/// A change reported on a style designer is mapped back to its report component, so style
		/// edits count against the selected item.
		/// </summary>
		private static object GetChangedComponent(ComponentChangedEventArgs e)
		{
			if (e.Component is StyleDesigner styleDesigner && styleDesigner.ReportComponent != null)
			{
				return styleDesigner.ReportComponent;
			}
			return e.Component;
		}

		/// <summary>
		/// True only when both values are non-null and unequal; callers pass the result as
		/// skipRefresh.
		/// </summary>
		private static bool IsComponentChanged(object oldValue, object newValue)
		{
			if (oldValue == null || newValue == null)
			{
				return false;
			}
			return !oldValue.Equals(newValue);
		}

		private void DesignerHost_ComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			object changedComponent = GetChangedComponent(e);
			if (!(_host.GetService<PropertyGrid>() is PropertyGrid propertyGrid))
			{
				return;
			}
			// While the grid is setting a property, no refresh happens now; the flag only records
			// whether a later flush should refresh.
			if (((IComPropertyBrowser)propertyGrid).InPropertySet)
			{
				Control activeControl = propertyGrid.ActiveControl;
				_refreshAfterSmartPanel = (activeControl != null && activeControl.GetType().Name == "DropDownButton") || (UndoService != null && UndoService.UndoInProgress);
			}
			else if (_selectionsByComponent[changedComponent] != null && e.OldValue != e.NewValue)
			{
				// For a selected component, refresh is skipped only when both values are non-null
				// and differ: 1 to 2 skips, but null to 2 refreshes.
				OnSelectionContentsChanged(IsComponentChanged(e.OldValue, e.NewValue));
			}
			else if (e.OldValue != e.NewValue)
			{
				// Changes to unselected components only repaint the grid's current values.
				propertyGrid.Refresh();
			}
			if (e.Component is StyleSheetDesigner)
			{
				// After a stylesheet edit, the grid is refreshed when the primary selection is a
				// report item whose style name is not the default one.
				if (_primarySelection != null && _primarySelection.Component is ReportItem reportItem && !(reportItem.Style.StyleName == Style.DefaultStyle.StyleName))
				{
					propertyGrid.Refresh();
				}
			}
		}

		/// <summary>
		/// A removed component that was selected is dropped and the change is raised; removing an
		/// unselected one only refreshes the contents.
		/// </summary>
		private void DesignerHost_ComponentRemove(object sender, ComponentEventArgs e)
		{
			if (!(_selectionsByComponent[e.Component] is SelectionEntry entry))
			{
				OnSelectionContentsChanged(skipRefresh: false);
				return;
			}
			RemoveSelection(entry);
			OnSelectionChanged();
		}

		/// <summary>
		/// Unregisters from the host and detaches events before the transaction-closed handler and
		/// the entry disposal run. Entries are copied to an array first because disposing a primary
		/// entry calls back into SetPrimarySelection.
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}
			((IServiceContainer)_host).RemoveService(typeof(ISelectionService));
			DetachEvents();
			if (_host.InTransaction)
			{
				DesignerHost_TransactionClosed(_host, new DesignerTransactionCloseEventArgs(commit: true));
			}
			SelectionEntry[] entries = new SelectionEntry[_selectionsByComponent.Values.Count];
			_selectionsByComponent.Values.CopyTo(entries, 0);
			foreach (SelectionEntry entry in entries)
			{
				entry.Dispose();
			}
			_selectionsByComponent.Clear();
			_primarySelection = null;
			_host = null;
			_disposed = true;
		}

		private void DetachEvents()
		{
			_host.TransactionOpened -= DesignerHost_TransactionOpened;
			_host.TransactionClosed -= DesignerHost_TransactionClosed;
			_host.LoadComplete -= DesignerHost_LoadComplete;
			if (_host.GetService<IComponentChangeService>() is IComponentChangeService service)
			{
				service.ComponentAdded -= DesignerHost_ComponentAdd;
				service.ComponentRemoved -= DesignerHost_ComponentRemove;
				service.ComponentChanged -= DesignerHost_ComponentChanged;
			}
			if (UndoService != null)
			{
				UndoService.Undoing -= UndoService_Undoing;
				UndoService.Undone -= UndoService_Undone;
			}
		}

		/// <summary>
		/// Does nothing while batching. OnSelectionChanged already refreshes the contents and
		/// clears both content flags, so after a selection change the second check is false.
		/// </summary>
		private void FlushSelectionChanges()
		{
			if (!_batchMode)
			{
				if (_selectionChanged)
				{
					OnSelectionChanged();
				}
				if (_selectionContentsChanged || _refreshAfterSmartPanel)
				{
					OnSelectionContentsChanged(skipRefresh: false);
				}
			}
		}

		private static async Task RemoveFakeObject(PropertyGrid grid)
		{
			await Task.Delay(1);
			if (grid.SelectedObject is BlankSelectionObject)
			{
				grid.SelectedObjects = new object[0];
			}
		}

		/// <summary>
		/// While batching, only marks a change as pending. Otherwise raises SelectionChanging and
		/// then SelectionChanged, catching handler exceptions so the grid refresh that follows
		/// still runs.
		/// </summary>
		internal void OnSelectionChanged()
		{
			if (_batchMode)
			{
				_selectionChanged = true;
				return;
			}
			_selectionChanged = false;
			if (SelectionChanging != null)
			{
				try
				{
					SelectionChanging(this, System.EventArgs.Empty);
				}
				catch (Exception)
				{
				}
			}
			if (SelectionChanged != null)
			{
				try
				{
					SelectionChanged(this, System.EventArgs.Empty);
				}
				catch (Exception)
				{
				}
			}
			OnSelectionContentsChanged(skipRefresh: false);
		}

		/// <summary>
		/// Finds the BorderStyle shadow property and returns the base type from its expression
		/// attribute; returns null for a null component or a missing property.
		/// </summary>
		private static Type GetBorderStyleBaseType(IComponent component)
		{
			if (component == null)
			{
				return null;
			}
			ShadowProperty property = TypeDescriptor.GetProperties(component).OfType<ShadowProperty>().FirstOrDefault((ShadowProperty c) => c.Name == BorderStylePropertyName);
			if (property != null)
			{
				return property.Attributes.OfType<GrapeCity.ActiveReports.Rdl.ExpressionBaseTypeAttribute>().First().BaseType;
			}
			return null;
		}

		/// <summary>
		/// Removal comes before Dispose, so a disposed primary clears the slot and a later
		/// PrimarySelection read promotes the first remaining entry.
		/// </summary>
		private void RemoveSelection(SelectionEntry entry)
		{
			_selectionsByComponent.Remove(entry.Component);
			entry.Dispose();
		}

		/// <summary>
		/// Unflags the old primary only when the entry differs, and flags the current one in either
		/// case; passing null clears the primary.
		/// </summary>
		private void SetPrimarySelection(SelectionEntry entry)
		{
			if ((object)entry != _primarySelection)
			{
				if (_primarySelection != null)
				{
					_primarySelection.SetPrimary(isPrimary: false);
				}
				_primarySelection = entry;
			}
			if (_primarySelection != null)
			{
				_primarySelection.SetPrimary(isPrimary: true);
			}
		}

		/// <summary>
		/// While batching, this only marks contents as pending. Otherwise both pending flags are
		/// cleared even when skipRefresh then prevents the grid update.
		/// </summary>
		private void OnSelectionContentsChanged(bool skipRefresh)
		{
			if (_batchMode)
			{
				_selectionContentsChanged = true;
				return;
			}
			_selectionContentsChanged = false;
			_refreshAfterSmartPanel = false;
			if (_host.GetService<PropertyGrid>() is PropertyGrid propertyGrid && !skipRefresh)
			{
				try
				{
					if (propertyGrid.SelectedObject is StyleTypedDesigner)
					{
						// A style designer shown in the grid is reassigned to itself, so the grid
						// rebuilds without being replaced by the selection.
						propertyGrid.SelectedObjects = propertyGrid.SelectedObjects;
					}
					else
					{
						ICollection selectedComponents = ((ISelectionService)this).GetSelectedComponents();
						object[] array = new object[selectedComponents.Count];
						selectedComponents.CopyTo(array, 0);
						// A sole selection of an unselectable type returns early and leaves the
						// grid showing its previous objects.
						if (array.Length == 1 && UnselectableTypes.Contains(array[0].GetType()))
						{
							return;
						}
						propertyGrid.SelectedObjects = array;
					}
					// The synchronous repaint is skipped while the public _suppressUpdate field is
					// set.
					if (!_suppressUpdate)
					{
						propertyGrid.Update();
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
