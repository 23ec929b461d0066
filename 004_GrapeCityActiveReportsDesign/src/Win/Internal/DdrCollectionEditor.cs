/*
 * Edits design-time collections that implement IDesignCollectionInternal through the standard
 * CollectionEditor dialog. EditValue resolves the collection, then hands the base editor a
 * CollectionEditContext that forwards services, snapshots the collection's components and raises
 * component-changed notifications only when the contents actually differ. CreateCollectionForm
 * customises the dialog's title, owner, property grid and size, and attaches handlers that the
 * Closing handler later detaches. While the dialog is open, list selection changes write the
 * list's order back into the edited value, and IsCancelled stays true unless the accept button is
 * clicked.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using DrawingSize = System.Drawing.Size;
using ARDesigner = GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <inheritdoc />
    internal class DdrCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// Keys under which the dialog's width and height are stored in DictionaryPreferences on
        /// closing and read back when the next dialog is created.
        /// </summary>
        private const string PreferenceKeyHeight = "CollectionTypeEditor.Height";
        private const string PreferenceKeyWidth = "CollectionTypeEditor.Width";
        /// <summary>
        /// Set by EditValue; CreateCollectionForm reads its Title and EditValueInternal wraps it,
        /// so both rely on EditValue having run first.
        /// </summary>
        private IDesignCollectionInternal _collection;
        /// <summary>
        /// Size computed by RestorePreferredSize and applied again by the Shown handler.
        /// </summary>
        private DrawingSize prefferedSize;

        public DdrCollectionEditor(System.Type type) : base(type) { }

        /// <inheritdoc />
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // A value that already implements the interface is used directly; otherwise the
            // collection is read through the context's property descriptor.
            _collection = value as IDesignCollectionInternal ?? GetCollection(context);
            // For component instances the whole dialog session runs inside a ComponentUpdate scope
            // that is disposed once editing returns.
            if (context.Instance is Component component)
                using (new ComponentUpdate(component))
                    return EditValueInternal(context, provider, value);

            return EditValueInternal(context, provider, value);
        }

        /// <inheritdoc />
        protected override bool CanRemoveInstance(object value)
        {
            // While the dialog is open, Context is the CollectionEditContext, so the collection
            // itself decides whether an item may be removed.
            return GetCollection(Context).CanRemove(value);
        }

        /// <inheritdoc />
        protected override CollectionForm CreateCollectionForm()
        {
            // Starts as cancelled; only the accept-button click clears it, so closing the dialog
            // any other way leaves IsCancelled true.
            IsCancelled = true;
            var form = base.CreateCollectionForm();
            // Without the designer service, the new form is owned by the last CollectionForm found
            // in Application.OpenForms, or left unowned when there is none.
            if (GetService(typeof(ARDesigner)) == null)
                form.Owner = Application.OpenForms.OfType<CollectionForm>().LastOrDefault();
            // An empty or null collection title falls back to the resource format filled with the
            // item type's name.
            if (string.IsNullOrEmpty(_collection.Title))
                form.Text = string.Format(Resources.Ddr.Resources.CollectionEditorTitle, CollectionItemType.Name);
            else
                form.Text = _collection.Title;

            form.HelpButton = false;
            form.Closing += OnCollectionFormClosing;

            Button okButton = form.AcceptButton as Button;
            if (okButton != null)
            {
                okButton.Click += OnCollectionFormAcceptButtonClick;
            }

            // The list box and property grid are looked up among the children of the form's first
            // control; if either is missing, its setup is skipped.
            var propertyGrid = form.Controls[0].Controls.OfType<PropertyGrid>().FirstOrDefault();
            if (propertyGrid != null)
            {
                propertyGrid.HelpVisible = true;

                TypeConverterAttribute typeConverterAttribute = CollectionItemType.GetCustomAttributes(typeof(TypeConverterAttribute), false).FirstOrDefault() as TypeConverterAttribute;

                // Sorting is turned off only when the item type's converter resolves to
                // OrderedExpandableObjectConverter, so the grid keeps the order in which
                // properties are supplied instead of sorting them.
                if (typeConverterAttribute != null && (global::System.Type.GetType(typeConverterAttribute.ConverterTypeName) == typeof(OrderedExpandableObjectConverter)))
                    propertyGrid.PropertySort = PropertySort.NoSort;
            }

            var items = form.Controls[0].Controls.OfType<ListBox>().FirstOrDefault();

            if (items != null)
                items.SelectedIndexChanged += OnListSelectionIndexChanged;
            // The size captured by RestorePreferredSize is applied again once the form has been
            // shown.
            form.Shown += OnCollectionFormShown;
            form.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;

            RestorePreferredSize(form);
            return form;
        }

        /// <summary>
        /// Writes the list's contents back into the edited value. When the list is empty but the
        /// value still holds items, the value is cleared. When the value has at least as many items
        /// as the list, each entry's Value is read through reflection. For example, with value [A,
        /// B, C] and list Values [B, A], the value becomes [B, A] if any entry differs by reference
        /// from the item at the same index. When the list has more entries than the value, nothing
        /// is written.
        /// </summary>
        protected virtual void OnListSelectionIndexChanged(object sender, System.EventArgs e)
        {
            var list = (ListBox)sender;
            var form = (CollectionForm)list.FindForm();
            if (form == null)
                return;

            var items = GetItems(form.EditValue);
            if (items.Length > list.Items.Count && list.Items.Count == 0)
            {
                SetItems(form.EditValue, new object[0]);
                ((CollectionEditContext)Context).OnComponentChanged();
            }
            else if (items.Length >= list.Items.Count)
            {
                var values = new object[list.Items.Count];
                var changed = false;
                for (var i = 0; i < values.Length; i++)
                {
                    var item = list.Items[i];
                    values[i] = item.GetType().GetProperty("Value").GetValue(item);
                    if (item != items[i])
                    {
                        changed = true;
                    }
                }

                // Duplicate Values block the write, so the collection never receives the same item
                // twice from this path.
                if (values.Distinct().Count() == values.Length && changed)
                {
                    SetItems(form.EditValue, values);
                    ((CollectionEditContext)Context).OnComponentChanged();
                }
            }
            // Null when nothing is selected or the entry has no Value property.
            SelectedItem = list.SelectedItem?.GetType().GetProperty("Value")?.GetValue(list.SelectedItem);
        }

        protected object SelectedItem { get; set; }

        private void OnCollectionFormShown(object sender, System.EventArgs e)
        {
            (sender as Form).Size = prefferedSize;
        }

        /// <summary>
        /// Detaches the handlers attached in CreateCollectionForm and saves the current size under
        /// the preference keys.
        /// </summary>
        protected virtual void OnCollectionFormClosing(object sender, System.EventArgs eventArgs)
        {
            var form = (Form)sender;
            var items = form.Controls[0].Controls.OfType<ListBox>().FirstOrDefault();
            if (items != null)
            {
                items.SelectedIndexChanged -= OnListSelectionIndexChanged;
            }
            var okButton = form.AcceptButton as Button;
            if (okButton != null)
            {
                okButton.Click -= OnCollectionFormAcceptButtonClick;
            }
            SavePreferredSize(form);
        }

        private void OnCollectionFormAcceptButtonClick(object sender, System.EventArgs e)
        {
            IsCancelled = false;
        }

        /// <inheritdoc />
        protected override System.Type[] CreateNewItemTypes()
        {
            // Each of these overrides uses the collection when it can be resolved and otherwise
            // falls back to the base behaviour; DestroyInstance calls both.
            var collection = GetCollection(Context);
            return collection != null ? collection.ItemTypes : base.CreateNewItemTypes();
        }

        /// <inheritdoc />
        protected override object CreateInstance(System.Type itemType)
        {
            var collection = GetCollection(Context);
            return collection != null ? collection.CreateInstance(itemType) : base.CreateInstance(itemType);
        }

        /// <inheritdoc />
        protected override void DestroyInstance(object instance)
        {
            var collection = GetCollection(Context);
            collection?.DestroyInstance(instance);
            base.DestroyInstance(instance);
        }

        protected static IDesignCollectionInternal GetCollection(ITypeDescriptorContext context)
        {
            // During editing the context is the wrapper, which carries the collection directly;
            // otherwise the property is read and anything not implementing the interface gives
            // null.
            var ctx = context as CollectionEditContext;
            return ctx != null ? ctx.Collection : context.PropertyDescriptor.GetValue(context.Instance) as IDesignCollectionInternal;
        }

        private void RestorePreferredSize(System.Windows.Forms.Form form)
        {
            var screen = System.Windows.Forms.Screen.FromControl(form);

            object value = DictionaryPreferences.Instance.GetPreference(PreferenceKeyWidth);
            // Stored sizes are clamped to the screen's working area; for example, a stored width
            // of 2500 on a 1920-wide working area gives 1920.
            if (value != null)
                form.Width = System.Math.Min((int)value, screen.WorkingArea.Width);

            value = DictionaryPreferences.Instance.GetPreference(PreferenceKeyHeight);
            if (value != null)
                form.Height = System.Math.Min((int)value, screen.WorkingArea.Height);

            // Captured even when no preference exists, in which case it is the form's own default
            // size.
            prefferedSize = form.Size;
        }

        private void SavePreferredSize(System.Windows.Forms.Form form)
        {
            DictionaryPreferences.Instance.SetPreferenceValue(PreferenceKeyWidth, form.Width);
            DictionaryPreferences.Instance.SetPreferenceValue(PreferenceKeyHeight, form.Height);
        }

        private object EditValueInternal(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Disposing the context after the base editor returns removes its ComponentChanged
            // subscription.
            using (var ctx = new CollectionEditContext(_collection, context))
                return base.EditValue(ctx, provider, value);
        }

        public bool IsCancelled { get; private set; }
        /// <summary>
        /// Wraps the caller's context for the dialog session, holding the collection, a snapshot of
        /// its components and the change service it notifies.
        /// </summary>
        private sealed class CollectionEditContext : ITypeDescriptorContext, IServiceProvider, IDisposable
        {
            private IComponentChangeService _changeService;
            private readonly ITypeDescriptorContext _context;
            private object[] _oldValue;

            public CollectionEditContext(IDesignCollectionInternal collection, ITypeDescriptorContext context)
            {
                if (collection == null)
                    throw new System.ArgumentNullException(nameof(collection));

                if (context == null)
                    throw new System.ArgumentNullException(nameof(context));

                Collection = collection;
                _context = context;

                Container = context.Container;
                Instance = context.Instance;
                PropertyDescriptor = context.PropertyDescriptor;

                // This initial snapshot becomes the old value for the first change notification.
                _oldValue = Collection.Components.ToArray();
                // Resolved through this class's own GetService, so it may come from the
                // collection's site.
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
            /// Prefers the original context's service, except IUIService, which is looked up on the
            /// collection's site first; the context's result is returned when there is no site or
            /// the site yields null.
            /// </summary>
            public object GetService(System.Type serviceType)
            {
                var rcs = _context.GetService(serviceType);
                if (rcs != null && serviceType != typeof(global::System.Windows.Forms.Design.IUIService))
                    return rcs;

                var site = Collection.Site;
                return site != null ? site.GetService(serviceType) ?? rcs : rcs;
            }

            public bool OnComponentChanging()
            {
                // Refreshes the snapshot so that the next OnComponentChanged compares against the
                // state just before the edit.
                _oldValue = Collection.Components.ToArray();
                return true;
            }

            /// <summary>
            /// Compares the snapshot with the current components by length and by reference at each
            /// index, and raises a notification only if they differ. For example, [A, B] becoming
            /// [B, A] is reported with both arrays. The snapshot is updated either way.
            /// </summary>
            public void OnComponentChanged()
            {
                if (_changeService == null)
                    return;

                var oldValue = _oldValue ?? new object[0];
                var newValue = Collection.Components.ToArray();
                _oldValue = newValue;


                if (oldValue.Length != newValue.Length || !oldValue.Select((item, index) => item == newValue[index]).All(x => x))
                    _changeService.OnComponentChanged(Collection, PropertyDescriptor, oldValue, newValue);
            }

            /// <summary>
            /// When a component other than the collection changes and the collection is not empty,
            /// a change is raised on its first item. The handler unsubscribes while doing so, so
            /// its own notification does not re-enter it, and the finally block re-subscribes even
            /// if raising throws.
            /// </summary>
            private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
            {
                if (e.Component == Collection || Collection.Count == 0)
                    return;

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

            public void Dispose()
            {
                // Clearing the service also turns OnComponentChanged into a no-op after disposal.
                if (_changeService != null)
                {
                    _changeService.ComponentChanged -= OnComponentChanged;
                    _changeService = null;
                }
            }
        }
    }
}
