using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Our own collection editor for the report elements collection.
    /// </summary>
    internal class ReportCollectionEditor : CollectionEditor
    {
        private IDesignCollectionInternal _collection;
        private Size prefferedSize;

        private const string PreferenceKeyHeight = "CollectionTypeEditor.Height";
        private const string PreferenceKeyWidth = "CollectionTypeEditor.Width";

        /// <summary>
        /// Gets whether the form was cancelled.
        /// </summary>
        public bool IsCancelled { get; private set; }

        public ReportCollectionEditor(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Edits the specified value using the editor style indicated by the GetEditStyle method.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
        /// <param name="provider">An IServiceProvider that this editor can use to obtain services.</param>
        /// <param name="value">The object to edit.</param>
        /// <returns>
        /// The new value of the object. If the value of the object has not changed, this should return the same object it was passed.
        /// </returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Prefer the passed value when it is already a design collection and fall back to
            // reading the property from the context. The result is kept in a field because
            // CreateCollectionForm and EditValueInternal both use it later.
            _collection = value as IDesignCollectionInternal ?? GetCollection(context);

            var component = context.Instance as Component;
            if (component != null)
            {
                // Editing is wrapped in a ComponentUpdate scope only when the edited instance is a
                // Component. Any other instance is edited directly.
                using (new ComponentUpdate(component))
                {
                    return EditValueInternal(context, provider, value);
                }
            }
            else
            {
                return EditValueInternal(context, provider, value);
            }
        }

        /// <summary>
        /// Determines whether an instance of a collection can be removed.
        /// </summary>
        /// <param name="value">The object to be removed.</param>
        /// <returns>
        /// true if the item can be removed from a collection, otherwise false.
        /// </returns>
        protected override bool CanRemoveInstance(object value)
        {
            var instance = GetCollection(Context);
            return instance.CanRemove(value);
        }

        /// <summary>
        /// Creates a new instance of a <see cref="T:System.ComponentModel.Design.CollectionEditor.CollectionForm" /> used to edit the collection.
        /// </summary>
        /// <returns>
        /// A new instance of a <see cref="T:System.ComponentModel.Design.CollectionEditor.CollectionForm" /> used to edit the collection.
        /// </returns>
        protected override CollectionForm CreateCollectionForm()
        {
            // This stays true unless the accept button is clicked, so closing the form by any
            // other means counts as cancelled.
            IsCancelled = true;
            var form = base.CreateCollectionForm();

            //// Correct the owner when running outside Visual Studio
            if (GetService(typeof(IARDesignerService)) == null)
            {
                form.Owner = Application.OpenForms.OfType<CollectionForm>().LastOrDefault();
            }

            // we need to set the text using our resources because any PBList->Collection title
            // will pass through standard ShortName with spaces replacing underscores and with
            // proper casing.
            var key = _collection.Prefix + CollectionItemType.Name + "_CollectionEditorTitle";
            // A missing resource can come back as null, empty or the key itself. In all three
            // cases the base title is kept.
            string title = Ddr.ResourceManager.GetString(key);
            if (!string.IsNullOrEmpty(title) && title != key)
            {
                form.Text = title;
            }

            form.HelpButton = false;
            form.Closing += OnCollectionFormClosing;
            var acceptButton = form.AcceptButton as Button;
            if (acceptButton != null)
            {
                acceptButton.Click += OnCollectionFormAcceptButtonClick;
            }

            // This assumes the base form puts its editors inside its first child control. If that
            // layout is not found, the grid and list tweaks are skipped.
            var propertyGrid = form.Controls[0].Controls.OfType<PropertyGrid>().FirstOrDefault();
            if (propertyGrid != null)
            {
                propertyGrid.HelpVisible = true;
                // Items whose type converter is OrderedExpandableObjectConverter keep their
                // declared property order instead of being sorted alphabetically.
                if (CollectionItemType.GetCustomAttributes(typeof(TypeConverterAttribute), false).FirstOrDefault() is TypeConverterAttribute typeConverterAttribute &&
                       Type.GetType(typeConverterAttribute.ConverterTypeName)?.Equals(typeof(OrderedExpandableObjectConverter)) == true)
                {
                    propertyGrid.PropertySort = PropertySort.NoSort;
                }
            }

            var list = form.Controls[0].Controls.OfType<ListBox>().FirstOrDefault();
            if (list != null)
            {
                list.SelectedIndexChanged += OnListSelectionIndexChanged;
            }

            form.Shown += OnCollectionFormShown;

            // Required to prevent a shift of the content of integrated editors.
            form.Font = DefaultFontFactory.ApplicationDefaultFont;

            // The saved size is applied here and kept in prefferedSize, then applied again in
            // Shown, after the base form has done its own layout.
            RestorePreferredSize(form);
            return form;
        }

        /// <summary>
        /// Keeps the edited collection in step with the list box every time the selection changes,
        /// so reordering or deleting items is written back right away.
        /// </summary>
        protected virtual void OnListSelectionIndexChanged(object sender, EventArgs e)
        {
            var listBox = (ListBox)sender;
            var collectionForm = (CollectionEditor.CollectionForm)listBox.FindForm();
            if (collectionForm == null)
            {
                return;
            }

            var value = GetItems(collectionForm.EditValue);
            // The list became empty while the collection still holds items, so every item was
            // removed: clear the collection.
            if (value.Length > listBox.Items.Count && listBox.Items.Count == 0)
            {
                SetItems(collectionForm.EditValue, new object[0]);
                Context.OnComponentChanged(); //// Notifies that the value has changed
            }
            else if (value.Length >= listBox.Items.Count)
            {
                //// SortedPropertyList that is selected may be the changed one
                var selectedArray = new object[listBox.Items.Count];
                bool hasChanges = false;
                // Each list entry wraps an item that is reached through a reflected "Value"
                // property. The entry is compared with value[i] by reference, so any difference in
                // order marks a change.
                for (int i = 0; i < selectedArray.Length; i++)
                {
                    var item = listBox.Items[i];
                    selectedArray[i] = item.GetType().GetProperty("Value").GetValue(item, null);
                    if (item != value[i])
                    {
                        hasChanges = true;
                    }
                }

                // The new order is written back only when no item appears twice in it, and only
                // when something actually differs.
                if (selectedArray.Distinct().Count() == selectedArray.Length && hasChanges == true)
                {
                    SetItems(collectionForm.EditValue, selectedArray);
                    Context.OnComponentChanged(); //// Notifies that the value has changed
                }
            }

            // The selected entry is unwrapped through its "Value" property. Null when nothing is
            // selected.
            SelectedItem = listBox.SelectedItem?.GetType().GetProperty("Value")?.GetValue(listBox.SelectedItem, null);
        }

        protected object SelectedItem { get; set; }

        private void OnCollectionFormShown(object sender, EventArgs e)
        {
            (sender as CollectionEditor.CollectionForm).Size = prefferedSize;
        }

        /// <summary>
        /// Unhooks the handlers attached in CreateCollectionForm so that a reused editor does not
        /// subscribe twice, then remembers the window size.
        /// </summary>
        private void OnCollectionFormClosing(object sender, EventArgs e)
        {
            var form = (Form)sender;
            var list = form.Controls[0].Controls.OfType<ListBox>().FirstOrDefault();
            if (list != null)
            {
                list.SelectedIndexChanged -= OnListSelectionIndexChanged;
            }

            var acceptButton = form.AcceptButton as Button;
            if (acceptButton != null)
            {
                acceptButton.Click -= OnCollectionFormAcceptButtonClick;
            }

            SavePreferredSize(form);
        }

        private void OnCollectionFormAcceptButtonClick(object sender, EventArgs e)
        {
            // Need to notify that values of the collection have been edited.
            IsCancelled = false;
        }

        protected override Type[] CreateNewItemTypes()
        {
            var collection = GetCollection(Context);
            return collection == null ? base.CreateNewItemTypes() : collection.ItemTypes;
        }

        protected override object CreateInstance(Type itemType)
        {
            var collection = GetCollection(Context);
            return collection == null ? base.CreateInstance(itemType) : collection.CreateInstance(itemType);
        }

        protected override void DestroyInstance(object instance)
        {
            var collection = GetCollection(Context);
            collection?.DestroyInstance(instance);
            base.DestroyInstance(instance);
        }

        /// <summary>
        /// Inside the editor the context is the wrapping CollectionEditContext, so its collection
        /// is used. Otherwise the collection is read through the property descriptor, which yields
        /// null for any other type.
        /// </summary>
        protected static IDesignCollectionInternal GetCollection(ITypeDescriptorContext context)
        {
            var pContext = context as CollectionEditContext;
            if (pContext != null)
            {
                return pContext.Collection;
            }

            return context.PropertyDescriptor.GetValue(context.Instance) as IDesignCollectionInternal;
        }

        private void RestorePreferredSize(Form form)
        {
            var screen = Screen.FromControl(form);
            var width = PreferenceStore.Instance.GetPreference(PreferenceKeyWidth);
            if (width != null)
            {
                // The stored size is clamped to the working area of the current screen, so a size
                // saved on a larger monitor still fits. For example, a saved 2500 on a 1920-wide
                // working area gives 1920.
                form.Width = Math.Min((int)width, screen.WorkingArea.Width);
            }

            var height = PreferenceStore.Instance.GetPreference(PreferenceKeyHeight);
            if (height != null)
            {
                form.Height = Math.Min((int)height, screen.WorkingArea.Height);
            }

            prefferedSize = form.Size;
        }

        private void SavePreferredSize(Form form)
        {
            PreferenceStore.Instance.SetPreferenceValue(PreferenceKeyWidth, form.Width);
            PreferenceStore.Instance.SetPreferenceValue(PreferenceKeyHeight, form.Height);
        }

        private object EditValueInternal(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The base editor sees the wrapping context so that services and change notifications
            // go through the edited collection. The wrapper is disposed, and its event unhooked,
            // when editing ends.
            using (var internalContext = new CollectionEditContext(_collection, context))
            {
                return base.EditValue(internalContext, provider, value);
            }
        }

        /// <summary>
        /// Wraps the original context, resolves services from the edited collection's site
        /// and reports changes of the collection to the component change service.
        /// </summary>
        private sealed class CollectionEditContext : ITypeDescriptorContext, IServiceProvider, IDisposable
        {
            private readonly ITypeDescriptorContext context;
            private IComponentChangeService changeService;
            private object[] oldValue;

            /// <summary>
            /// Construct the class.
            /// </summary>
            /// <param name="collection">The collection that author edits.</param>
            /// <param name="context">The original context</param>
            /// <exception cref="ArgumentNullException">If collection or context is null.</exception>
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

                this.Collection = collection;
                this.context = context;
                this.Container = context.Container;
                this.Instance = context.Instance;
                this.PropertyDescriptor = context.PropertyDescriptor;

                // Snapshot taken for the first OnComponentChanged call, so that call reports the
                // old contents against the new ones.
                this.oldValue = Collection.Components.ToArray();
                this.changeService = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                if (this.changeService != null)
                {
                    this.changeService.ComponentChanged += OnComponentChanged;
                }
            }

            /// <summary>
            /// Gets the current collection that the author edits.
            /// </summary>
            public IDesignCollectionInternal Collection { get; private set; }

            #region Implements ITypeDescriptorContext
            /// <summary>Gets the container representing this <see cref="T:System.ComponentModel.TypeDescriptor" /> request.</summary>
            /// <returns>An <see cref="T:System.ComponentModel.IContainer" /> with which this <see cref="T:System.ComponentModel.TypeDescriptor" /> was created. This method returns null if the <see cref="T:System.ComponentModel.TypeDescriptor" /> was not created with an <see cref="T:System.ComponentModel.IContainer" />.</returns>
            public IContainer Container { get; private set; }

            /// <summary>Gets the object that is connected with this type descriptor request.</summary>
            /// <returns>The object that invokes the method on the <see cref="T:System.ComponentModel.TypeDescriptor" />; this is non-null only if the <see cref="T:System.ComponentModel.TypeDescriptor" /> was created with an instance of the object.</returns>
            public object Instance { get; private set; }

            /// <summary>Gets the property descriptor that is connected with this type descriptor request.</summary>
            /// <returns>A <see cref="T:System.ComponentModel.PropertyDescriptor" /> that describes the given <see cref="T:System.ComponentModel.Design.CollectionEditor" />; this is non-null only if the <see cref="T:System.ComponentModel.TypeDescriptor" /> was created with a valid <see cref="T:System.ComponentModel.PropertyDescriptor" />.</returns>
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            #endregion

            #region Implements IServiceProvider
            /// <summary>
            /// Gets the service object of the specified type.
            /// </summary>
            /// <param name="serviceType">An object that specifies the type of service object to get.</param>
            /// <returns>
            /// A service object of type serviceType.
            /// -or-
            /// null if there is no service object of type serviceType.
            /// </returns>
            public object GetService(Type serviceType)
            {
                // Services found in the original context win, except IUIService. IUIService and
                // anything the context lacks are looked up from the collection's site first,
                // falling back to the context's result.
                var service = context.GetService(serviceType);
                if (service != null && serviceType != typeof(IUIService))
                {
                    return service;
                }

                var site = Collection.Site;
                return (site == null) ? service : (site.GetService(serviceType) ?? service);
            }
            #endregion

            /// <summary>
            /// Record the data members before a change apply on the collection.
            /// </summary>
            /// <returns>Always return true.</returns>
            public bool OnComponentChanging()
            {
                this.oldValue = Collection.Components.ToArray();
                return true;
            }

            /// <summary>
            /// Notifies that the specified collection has been changed after the last OnComponentChanging() call, so the
            /// changing can be added to the undo engine.
            /// </summary>
            public void OnComponentChanged()
            {
                if (changeService == null)
                {
                    return;
                }

                // The snapshot moves on to the new contents, so each notification covers only the
                // changes made since the previous one.
                var oldv = oldValue ?? new object[0];
                var newv = Collection.Components.ToArray();
                this.oldValue = newv;

                //// Try to avoid unnecessary updates.
                if (oldv.Length != newv.Length || !oldv.Select((t, i) => t == newv[i]).All(a => a))
                {
                    this.changeService.OnComponentChanged(this.Collection, this.PropertyDescriptor, oldv, newv);
                }
            }

            private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
            {
                // If any component has changed, then the collection has been changed.
                if (e.Component != Collection && Collection.Count > 0)
                {
                    try
                    {
                        this.changeService.ComponentChanged -= OnComponentChanged;
                        this.changeService.OnComponentChanged(Collection[0], null, null, null);
                    }
                    finally
                    {
                        this.changeService.ComponentChanged += OnComponentChanged;
                    }
                }
            }

            /// <summary>
            /// Dispose
            /// </summary>
            public void Dispose()
            {
                if (changeService != null)
                {
                    this.changeService.ComponentChanged -= OnComponentChanged;
                    this.changeService = null;
                }
            }
        }
    }
}
