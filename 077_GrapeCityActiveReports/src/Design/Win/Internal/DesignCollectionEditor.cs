/*
 * Extends the standard collection editor so that items are listed, created, destroyed and removed
 * through a designer collection interface. EditValue resolves that collection, runs the edit
 * inside a ComponentUpdate scope when the instance is a Component, and hands the base editor a
 * CollectionEditContext. That context routes services and reports changes with before and after
 * item arrays. CreateCollectionForm sets the form's title, owner, font, property sorting and size,
 * and hooks list reordering and the accept button. The closing handler unhooks these and saves the
 * size.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Viewer.Win;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class DesignCollectionEditor : CollectionEditor
	{
		/// <summary>
		/// Assigned at the start of every EditValue and read by CreateCollectionForm for the title
		/// prefix, so the form must be created during an edit.
		/// </summary>
		private IDesignCollectionInternal _collection;

		/// <summary>
		/// Reset to true whenever a form is created and cleared only by a click on the accept
		/// button. Closing the form any other way leaves it true.
		/// </summary>
		public bool IsCancelled { get; private set; }

		/// <summary>
		/// The size worked out by RestorePreferredSize, applied again when the form is shown.
		/// </summary>
		private Size prefferedSize;

		/// <summary>
		/// Keys into the shared preference dictionary. Width and height are saved on close and
		/// restored, capped to the screen, when the next form is created.
		/// </summary>
		private const string PreferenceKeyWidth = "CollectionTypeEditor.Width";

		private const string PreferenceKeyHeight = "CollectionTypeEditor.Height";

		public DesignCollectionEditor(Type type)
			: base(type)
		{
		}

		[SuppressMessage("", "RS0030", Justification = "system")]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A value that is not itself a designer collection is looked up from the property on
			// the instance.
			_collection = (value as IDesignCollectionInternal) ?? GetCollection(context);
			Component component = context.Instance as Component;
			if (component != null)
			{
				using (new ComponentUpdate(component))
				{
					return EditValueInternal(context, provider, value);
				}
			}

			return EditValueInternal(context, provider, value);
		}

		protected override bool CanRemoveInstance(object value)
		{
			// Context is the wrapping CollectionEditContext during an edit, so this asks the
			// collection being edited.
			return GetCollection(Context).CanRemove(value);
		}

		protected override CollectionForm CreateCollectionForm()
		{
			IsCancelled = true;
			CollectionForm editor = base.CreateCollectionForm();
			if (GetService(typeof(IARDesignerService)) == null)
			{
				// Without the designer service, the last open collection form becomes the owner,
				// which ties a nested editor to the form that opened it.
				editor.Owner = Application.OpenForms.OfType<CollectionForm>().LastOrDefault();
			}

			// The title key is built from the collection prefix, the item type name and a suffix.
			// A missing resource, or one whose text equals the key, keeps the default title.
			string key = _collection.Prefix + CollectionItemType.Name + "_CollectionEditorTitle";
			string titleString = global::GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.ResourceManager.GetString(key);
			if (!string.IsNullOrEmpty(titleString) && titleString != key)
			{
				editor.Text = titleString;
			}

			editor.HelpButton = false;
			editor.Closing += OnCollectionFormClosing;
			if (editor.AcceptButton is Button button)
			{
				button.Click += OnCollectionFormAcceptButtonClick;
			}

			// Controls[0] is taken as the container of the list and the property grid. If either
			// control is missing, its setup is skipped.
			PropertyGrid grid = editor.Controls[0].Controls.OfType<PropertyGrid>().FirstOrDefault();
			if (grid != null)
			{
				grid.HelpVisible = true;
				var converterAttr = CollectionItemType.GetCustomAttributes(typeof(TypeConverterAttribute), false).FirstOrDefault() as TypeConverterAttribute;
				if (converterAttr != null)
				{
					Type converterType = Type.GetType(converterAttr.ConverterTypeName);
					// Item types using OrderedExpandableObjectConverter show their properties
					// unsorted, so the converter's order is kept.
					if (converterType == typeof(OrderedExpandableObjectConverter))
					{
						grid.PropertySort = PropertySort.NoSort;
					}
				}
			}

			ListBox box = editor.Controls[0].Controls.OfType<ListBox>().FirstOrDefault();
			if (box != null)
			{
				box.SelectedIndexChanged += OnListSelectionIndexChanged;
			}

			editor.Shown += OnCollectionFormShown;
			editor.Font = DefaultFontFactory.ApplicationDefaultFont;
			RestorePreferredSize(editor);
			return editor;
		}

		protected virtual void OnListSelectionIndexChanged(object sender, EventArgs e)
		{
			ListBox listbox = (ListBox)sender;
			CollectionForm form = (CollectionForm)listbox.FindForm();
			if (form == null)
			{
				return;
			}

			object[] items = GetItems(form.EditValue);
			// An emptied list against a non-empty collection clears the collection and reports the
			// change.
			if (items.Length > listbox.Items.Count && listbox.Items.Count == 0)
			{
				SetItems(form.EditValue, new object[0]);
				((CollectionEditContext)Context).OnComponentChanged();
			}
			else if (items.Length >= listbox.Items.Count)
			{
				object[] objArray = new object[listbox.Items.Count];
				bool flag = false;
				for (int index = 0; index < objArray.Length; ++index)
				{
					object listboxItem = listbox.Items[index];
					objArray[index] = listboxItem.GetType().GetProperty("Value").GetValue(listboxItem, null);
					if (listboxItem != items[index])
					{
						flag = true;
					}
				}

				// The collection is rewritten only when a difference was flagged and no value
				// appears twice.
				if (objArray.Distinct().Count() == objArray.Length && flag)
				{
					SetItems(form.EditValue, objArray);
					((CollectionEditContext)Context).OnComponentChanged();
				}
			}

			SelectedItem = listbox.SelectedItem?.GetType().GetProperty("Value")?.GetValue(listbox.SelectedItem, null);
		}

		protected object SelectedItem { get; set; }

		private void OnCollectionFormShown(object sender, EventArgs e)
		{
			(sender as Form).Size = prefferedSize;
		}

		/// <summary>
		/// Unhooks the list and accept-button handlers added in CreateCollectionForm, then stores
		/// the closing size for the next form.
		/// </summary>
		protected virtual void OnCollectionFormClosing(object sender, EventArgs e)
		{
			var form = (Form)sender;
			ListBox listbox = form.Controls[0].Controls.OfType<ListBox>().FirstOrDefault();
			if (listbox != null)
			{
				listbox.SelectedIndexChanged -= OnListSelectionIndexChanged;
			}

			if (form.AcceptButton is Button button)
			{
				button.Click -= OnCollectionFormAcceptButtonClick;
			}

			SavePreferredSize(form);
		}

		private void OnCollectionFormAcceptButtonClick(object sender, EventArgs e)
		{
			IsCancelled = false;
		}

		/// <summary>
		/// The types offered for new items come from the designer collection when one is found.
		/// </summary>
		protected override Type[] CreateNewItemTypes()
		{
			IDesignCollectionInternal collection = GetCollection(Context);
			if (collection != null)
			{
				return collection.ItemTypes;
			}

			return base.CreateNewItemTypes();
		}

		protected override object CreateInstance(Type itemType)
		{
			IDesignCollectionInternal designer = GetCollection(Context);
			if (designer != null)
			{
				return designer.CreateInstance(itemType);
			}

			return base.CreateInstance(itemType);
		}

		/// <summary>
		/// The collection destroys the instance first, and then the base editor always runs as
		/// well.
		/// </summary>
		protected override void DestroyInstance(object instance)
		{
			IDesignCollectionInternal designer = GetCollection(Context);
			if (designer != null)
			{
				designer.DestroyInstance(instance);
			}

			base.DestroyInstance(instance);
		}

		/// <summary>
		/// During an edit, the context is a CollectionEditContext and yields its collection
		/// directly. Otherwise the property is read from the instance, giving null when it is not a
		/// designer collection.
		/// </summary>
		protected static IDesignCollectionInternal GetCollection(ITypeDescriptorContext context)
		{
			if (context is CollectionEditContext adc)
			{
				return adc.Collection;
			}

			return context.PropertyDescriptor.GetValue(context.Instance) as IDesignCollectionInternal;
		}

		/// <summary>
		/// Saved sizes are capped to the working area of the screen showing the form. For example,
		/// a stored width of 2400 on a working area 1920 pixels wide becomes 1920. A missing key
		/// keeps the default size.
		/// </summary>
		private void RestorePreferredSize(Form form)
		{
			var currentScreen = Screen.FromControl(form);
			var width = DictionaryPreferences.Instance.GetPreference(PreferenceKeyWidth);
			if (width != null)
			{
				form.Width = Math.Min((int)width, currentScreen.WorkingArea.Width);
			}

			var height = DictionaryPreferences.Instance.GetPreference(PreferenceKeyHeight);
			if (height != null)
			{
				form.Height = Math.Min((int)height, currentScreen.WorkingArea.Height);
			}

			prefferedSize = form.Size;
		}

		private void SavePreferredSize(Form form)
		{
			DictionaryPreferences.Instance.SetPreferenceValue(PreferenceKeyWidth, form.Width);
			DictionaryPreferences.Instance.SetPreferenceValue(PreferenceKeyHeight, form.Height);
		}

		/// <summary>
		/// The wrapping context exists only for the base edit. Disposing it detaches its
		/// change-service handler.
		/// </summary>
		private object EditValueInternal(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (var wrap = new CollectionEditContext(_collection, context))
			{
				return base.EditValue(wrap, provider, value);
			}
		}

		#region Nested Types

		/// <summary>
		/// Stands in for the property grid's context during an edit. It copies the container,
		/// instance and descriptor, routes service requests, and keeps a snapshot of the items so
		/// it can report old and new arrays to the change service.
		/// </summary>
		private sealed class CollectionEditContext : ITypeDescriptorContext, IServiceProvider, IDisposable
		{
			private IComponentChangeService _changeService;
			private readonly ITypeDescriptorContext _context;
			/// <summary>
			/// Snapshot of the items, taken at construction and after each check in
			/// OnComponentChanged.
			/// </summary>
			private object[] _oldValue;

			public CollectionEditContext(IDesignCollectionInternal collection, ITypeDescriptorContext context)
			{
				if (collection == null)
				{
					throw new ArgumentNullException(nameof(collection));
				}

				if (context == null)
				{
					throw new ArgumentNullException(nameof(context));
				}

				Collection = collection;
				_context = context;
				Container = context.Container;
				Instance = context.Instance;
				PropertyDescriptor = context.PropertyDescriptor;
				_oldValue = Collection.Components.ToArray();
				// This must come after Collection and _context are assigned, because GetService
				// reads both. The collection's site may supply the service.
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

			/// <summary>
			/// The original context wins for every service except IUIService, which the
			/// collection's site answers first. The original result is the fallback when there is
			/// no site or the site returns null.
			/// </summary>
			public object GetService(Type serviceType)
			{
				object service = _context.GetService(serviceType);
				if (service != null && serviceType != typeof(IUIService))
				{
					return service;
				}

				ISite site = Collection.Site;
				if (site != null)
				{
					return site.GetService(serviceType) ?? service;
				}

				return service;
			}

			/// <summary>
			/// Refreshes the snapshot and always allows the change.
			/// </summary>
			public bool OnComponentChanging()
			{
				_oldValue = Collection.Components.ToArray();
				return true;
			}

			/// <summary>
			/// Reports a change only when the arrays differ in length or hold a different reference
			/// at some position. For example, [A,B] becoming [B,A] is reported, while an unchanged
			/// [A,B] is not. Without a change service nothing is tracked.
			/// </summary>
			public void OnComponentChanged()
			{
				if (_changeService == null)
				{
					return;
				}

				var oldValue = _oldValue ?? new object[0];
				var newValue = Collection.Components.ToArray();
				_oldValue = newValue;
				if (oldValue.Length != newValue.Length ||
					!oldValue.Select((a, i) => a == newValue[i]).All(a => a))
				{
					_changeService.OnComponentChanged(Collection, PropertyDescriptor, oldValue, newValue);
				}
			}

			/// <summary>
			/// When another component changes, the event is raised again as a change of the
			/// collection's first item. The handler is detached meanwhile so raising the event does
			/// not re-enter it, and it is reattached in finally. Changes to the collection itself,
			/// or while it is empty, are ignored.
			/// </summary>
			private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
			{
				if (e.Component == Collection || Collection.Count == 0)
				{
					return;
				}

				try
				{
					_changeService.ComponentChanged -= OnComponentChanged;
					_changeService.OnComponentChanged(Collection[0], null, null, null);
				}
				finally
				{
					_changeService.ComponentChanged += OnComponentChanged;
				}
			}

			/// <summary>
			/// Detaches the handler and nulls the field, so later Dispose calls and change reports
			/// do nothing.
			/// </summary>
			public void Dispose()
			{
				if (_changeService != null)
				{
					_changeService.ComponentChanged -= OnComponentChanged;
					_changeService = null;
				}
			}
		}

		#endregion
	}
}
