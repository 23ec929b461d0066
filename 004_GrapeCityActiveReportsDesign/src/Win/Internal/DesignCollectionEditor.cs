/*
 * Binds the standard collection editor to an IDesignCollectionInternal. Item types, creation,
 * destruction and removal checks are all routed to that collection. Each edit runs inside a
 * CollectionEditorContext, which relays services and turns differences in the collection's
 * contents into component-change notifications. When the instance is a Component, the edit is also
 * wrapped in a ComponentUpdate scope. The list-box selection handler writes the displayed order
 * back to the collection. The form's size is restored from and saved to Preferences.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>Collection editor for designable types.</summary>
	internal partial class DesignCollectionEditor : CollectionEditor
	{
		/// <summary>Returns a value indicating whether the designer view has been canceled.</summary>
		public bool IsCancelled { get; private set; }

		/// <summary>Initializes a new instance of the DesignCollectionEditor.</summary>
		/// <param name="collectionType">Type of the collection.</param>
		public DesignCollectionEditor(Type collectionType) : base(collectionType)
		{
		}

		/// <inheritdoc />
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object oldValue)
		{
			// The edited value itself is preferred. If it is not a design collection, the
			// collection is read from the property. A null result makes the
			// CollectionEditorContext constructor throw ArgumentNullException.
			_collection = oldValue as IDesignCollectionInternal ?? GetCollection(context);
			var component = context.Instance as Component;

			if (component == null)
			{
				return EditValueInternal(context, provider, oldValue);
			}
			
			// The scope covers the whole modal edit and is disposed whether the edit returns
			// normally or throws.
			using (new ComponentUpdate(component))
			{
				return EditValueInternal(context, provider, oldValue);
			}
		}

		/// <inheritdoc />
		protected override bool CanRemoveInstance(object value)
		{
			// During editing, Context is the CollectionEditorContext, so this resolves to the
			// wrapped collection.
			var collection = GetCollection(Context);
			return collection.CanRemove(value);
		}

		/// <summary>Raises the CollectionEditor.OnListSelectionChanged event.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A System.EventArgs object that contains event data.</param>
		/// <remarks>If this triggers a change of the collection, then this also triggers the
		/// Designer.Events.ComponentChanged event. </remarks>
		protected virtual void OnListSelectionIndexChanged(object sender, EventArgs e)
		{
			// The cast throws if the sender is not a ListBox. A form that is not a CollectionForm
			// also fails the cast, while a list with no form simply returns.
			var listBox = (ListBox)sender;
			var collectionForm = (CollectionForm)listBox.FindForm();
			if (collectionForm == null)
			{
				return;
			}

			var items = GetItems(collectionForm.EditValue);
			// An emptied list box with a non-empty collection clears the collection and raises a
			// change. If the list holds more entries than the collection, neither branch runs.
			if (items.Length > listBox.Items.Count && listBox.Items.Count == 0)
			{
				SetItems(collectionForm.EditValue, new object[0]);
				((CollectionEditorContext)Context).OnComponentChanged();
			}
			else if (items.Length >= listBox.Items.Count)
			{
				var newItems = new object[listBox.Items.Count];
				var modified = false;
				for (int i = 0; i < newItems.Length; i++)
				{
					var item = listBox.Items[i];
					// List entries are wrapper objects, so each stored value is read through their
					// public Value property by reflection.
					newItems[i] = item.GetType().GetProperty("Value").GetValue(item, null);
					if (item != items[i])
					{
						modified = true;
					}
				}

				// The reordered values are written back only when every value occurs once. For
				// example, entries A,B,A give 2 distinct values against 3 slots, so the collection
				// is left as is.
				if (newItems.Distinct().Count() == newItems.Length && modified)
				{
					SetItems(collectionForm.EditValue, newItems);
					((CollectionEditorContext)Context).OnComponentChanged();
				}
			}

			// This is null when nothing is selected or when the selected entry has no Value
			// property.
			SelectedItem = listBox.SelectedItem?.GetType().GetProperty("Value")?.GetValue(listBox.SelectedItem, null);
		}

		/// <summary>Gets or sets the item currently selected in the list of the collection form.</summary>
		protected object SelectedItem { get; set; }

		/// <summary>
		/// Applies the size computed by RestorePreferredSize.
		/// </summary>
		private void OnCollectionFormShown(object sender, EventArgs e)
		{
			(sender as Form).Size = prefferedSize;
		}

		private void OnCollectionFormAcceptButtonClick(object sender, EventArgs e)
		{
			IsCancelled = false;
		}

		/// <summary>Gets the data types the collection editor needs to create. This method also 
		/// determines the availability of the Add [implied] button in the collection editor.</summary>
		protected override Type[] CreateNewItemTypes()
		{
			// With no design collection, the base item types are used. These types also decide
			// whether adding is possible.
			var collection = GetCollection(Context);
			return collection != null ? collection.ItemTypes : base.CreateNewItemTypes();
		}

		/// <summary>
		/// Creates a new instance of the specified collection item type.
		/// </summary>
		/// <param name="itemType">The type of item to create.</param>
		/// <returns>A new instance of the specified object.</returns>
		protected override object CreateInstance(Type itemType)
		{
			var collection = GetCollection(Context);
			return collection != null ? collection.CreateInstance(itemType) : base.CreateInstance(itemType);
		}

		/// <summary>
		/// Destroys the specified instance of the object.
		/// </summary>
		/// <param name="instance">The object to destroy.</param>
		protected override void DestroyInstance(object instance)
		{
			// The collection cleans up its own state first, and the base handling still runs
			// afterward.
			var collection = GetCollection(Context);
			collection?.DestroyInstance(instance);

			base.DestroyInstance(instance);
		}

		/// <summary>Gets the GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IDesignCollectionInternal instance.</summary>
		/// <param name="context">Context information about a component.</param>
		/// <returns>GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IDesignCollectionInternal.</returns>
		protected static IDesignCollectionInternal GetCollection(ITypeDescriptorContext context)
		{
			// A collection held by CollectionEditorContext wins. Otherwise the property value is
			// read from the instance, giving null if it is not a design collection.
			return (context as CollectionEditorContext)?.Collection ?? 
				context.PropertyDescriptor.GetValue(context.Instance) as IDesignCollectionInternal;
		}

		/// <summary>
		/// Stored sizes are clamped to the screen's working area. For example, a stored width of
		/// 2500 on a 1920-wide area gives 1920. The stored values must be boxed ints for the casts
		/// to succeed.
		/// </summary>
		private void RestorePreferredSize(Form form)
		{
			var screen = Screen.FromControl(form);

			var width = Preferences.Instance.GetPreference(PreferenceKeyWidth);
			if (width != null)
			{
				form.Width = Math.Min((int)width, screen.WorkingArea.Width);
			}
			
			var height = Preferences.Instance.GetPreference(PreferenceKeyHeight);
			if (height != null)
			{
				form.Height = Math.Min((int)height, screen.WorkingArea.Height);
			}

			prefferedSize = form.Size;
		}

		private void SavePreferredSize(Form form)
		{
			Preferences.Instance.SetPreferenceValue(PreferenceKeyWidth, form.Width);
			Preferences.Instance.SetPreferenceValue(PreferenceKeyHeight, form.Height);
		}

		private object EditValueInternal(ITypeDescriptorContext context, IServiceProvider provider, object oldValue)
		{
			// Disposing the wrapper after the modal editor returns unhooks its ComponentChanged
			// subscription.
			using (var editorContext = new CollectionEditorContext(_collection, context))
			{
				return base.EditValue(editorContext, provider, oldValue);
			}
		}

		private sealed partial class CollectionEditorContext : ITypeDescriptorContext, IServiceProvider, IDisposable
		{
			/// <summary>
			/// Collection and _context are assigned before GetService is called, because GetService
			/// reads both. The constructor also snapshots the components and subscribes to change
			/// events.
			/// </summary>
			public CollectionEditorContext(IDesignCollectionInternal collection, ITypeDescriptorContext context)
			{
				Collection = collection ?? throw new ArgumentNullException(nameof(collection));
				_context = context ?? throw new ArgumentNullException(nameof(context));
				Container = context.Container;
				Instance = context.Instance;
				PropertyDescriptor = context.PropertyDescriptor;
				_oldValue = Collection.Components.ToArray();
				_changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
				if (_changeService != null)
				{
					_changeService.ComponentChanged += OnComponentChanged;
				}
			}

			public IDesignCollectionInternal Collection { get; private set; }

			public IContainer Container { get; private set; }

			public object Instance { get; private set; }

			public PropertyDescriptor PropertyDescriptor { get; private set; }

			public object GetService(Type serviceType)
			{
				// IUIService is resolved preferably from the collection's site. Other services
				// come from the outer context, falling back to the site only when the outer
				// context has none.
				var service = _context.GetService(serviceType);
				if (service != null && serviceType != typeof (IUIService))
				{
					return service;
				}

				var site = Collection.Site;
				return site == null ? service : (site.GetService(serviceType) ?? service);
			}

			public bool OnComponentChanging()
			{
				// Refreshes the snapshot that the next OnComponentChanged compares against. It
				// always allows the change.
				_oldValue = Collection.Components.ToArray();
				return true;
			}

			public void OnComponentChanged()
			{
				if (_changeService == null)
					return;

				// The snapshot is replaced before comparing, so each call reports only what
				// changed since the previous call.
				var oldValue = _oldValue ?? new object[0];
				var newValue = Collection.Components.ToArray();
				_oldValue = newValue;

				// Comparison is by reference, position by position. For example, old [A,B] and new
				// [B,A] have equal lengths but differ at index 0, so the event is raised.
				if (oldValue.Length != newValue.Length ||
						!oldValue .Select((a, i) => a == newValue[i]).All(a => a))
				{
					_changeService.OnComponentChanged(Collection, PropertyDescriptor, oldValue, newValue);
				}
			}

			private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
			{
				// Events for the collection itself, or for an empty collection, are ignored.
				if (e.Component == Collection || Collection.Count == 0)
				{
					return;
				}

				try
				{
					// Unsubscribing while raising the change for the first item stops that
					// notification from re-entering this handler. The finally block restores the
					// subscription even if raising throws.
					_changeService.ComponentChanged -= OnComponentChanged;
					_changeService.OnComponentChanged(Collection[0], null, null, null);
				}
				finally
				{
					_changeService.ComponentChanged += OnComponentChanged;
				}
			}

			public void Dispose()
			{
				// The null check makes repeated Dispose calls harmless.
				if (_changeService != null)
				{
					_changeService.ComponentChanged -= OnComponentChanged;
					_changeService = null;
				}
			}
		}
	}
}
