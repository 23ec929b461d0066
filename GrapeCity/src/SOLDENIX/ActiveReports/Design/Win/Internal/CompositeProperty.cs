/*
 * Lets designer code edit a nested object's simple properties through a wrapper that keeps handing
 * out the same references, and pushes each change back up to the owning report item or wrapper.
 * Each basic-typed public property of the wrapped object, plus any subclass property registered by
 * name, becomes a ReflectedShadowProperty that caches the value being set. Outside a
 * BeginUpdate/EndUpdate pair a set commits at once and calls UpdateProperty; inside one, values
 * stay pending until the outermost EndUpdate writes them all and calls UpdateProperty once.
 * Because UpdateProperty hands the result to the owner, nested wrappers pass a change up step by
 * step.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Struct that stores a component or a property wrapper and provides access to the
    /// nearest component in the owner chain and to its Site.  If no component is found,
    /// both properties return null.
    /// </summary>
    internal struct ComponentHandle
    {
        public ComponentHandle(IComponent component)
        {
            if (component == null) throw new ArgumentNullException("component");
            this._object = component;
        }

        public ComponentHandle(IPropertyWrapper compositeProperty)
        {
            if (compositeProperty == null) throw new ArgumentNullException("compositeProperty");
            this._object = compositeProperty;
        }

        /// <summary>
        /// Null when no component is found in the chain or the component found has no site.
        /// </summary>
        public ISite Site
        {
            get
            {
                var c = Component;
                return c != null ? c.Site : null;
            }
        }

        /// <summary>
        /// Returns the stored object if it is a component; otherwise walks Owner links up from the
        /// stored wrapper and returns the first wrapper that also implements IComponent. The walk
        /// stops at the first owner that is not an IPropertyWrapper, so a plain component sitting
        /// above the chain is not returned and the result is null.
        /// </summary>
        public IComponent Component
        {
            get
            {
                if (_object is IComponent)
                {
                    return (IComponent)_object;
                }

                for (var p = _object as IPropertyWrapper; p != null; p = p.Owner as IPropertyWrapper)
                {
                    if (p is IComponent) return (IComponent)p;
                }

                return null;
            }
        }

        private readonly object _object;
    }

    /// <summary>
    /// Abstract class to solve the property value referencing problem
    /// The composite property provide the same reference value in the GetValue method as the reference
    /// value used to set values in the setValue method
    ///
    /// In addition, it provides fake updates of the properties not editing it directly
    /// </summary>
    internal abstract class CompositeProperty : IPropertyWrapper
    {
        #region Variables

        private string name = null;
        private object wrappedObject = null;
        private object owner = null;
        private ShadowPropertyCollection shadowProperties = null;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; zero means each set is committed immediately.
        /// </summary>
        private int transactionLevel = 0;
        /// <summary>
        /// Descriptor of this composite's property on the owner; it is looked up only when the
        /// owner is not itself a wrapper, so it stays null for nested composites.
        /// </summary>
        private PropertyDescriptor propertyDescriptor = null;
        /// <summary>
        /// Fetched only when the owner is an IComponent; used by UpdateProperty to announce
        /// changes.
        /// </summary>
        private IComponentChangeService componentChangeService = null;

        #endregion

        #region DataMembers

        string IPropertyWrapper.Name
        {
            get { return name; }
        }

        public object WrappedInstance
        {
            get { return wrappedObject; }
        }

        object IPropertyWrapper.Owner
        {
            get { return owner; }
        }

        #endregion

        #region Initializers

        /// <summary>
        /// Initialize the ShadowProperties property
        /// </summary>
        protected CompositeProperty()
        {
            shadowProperties = new ShadowPropertyCollection();
            transactionLevel = 0;
        }

        /// <summary>
        /// Initialize the composite and reflect all first level properties
        /// </summary>
        protected CompositeProperty(object wrappedObject, string name, object owner)
            : this()
        {
            if (wrappedObject == null) throw new ArgumentNullException("wrappedObject");
            if (name == null) throw new ArgumentNullException("name");
            if (owner == null) throw new ArgumentNullException("owner");

            this.Initialize(wrappedObject, name, owner);
        }

        /// <summary>
        /// Initialize the composite if it was built using the default constructor
        /// </summary>
        protected void Initialize(object wrappedObject, string name, object owner)
        {
            // Runs once: if a wrapped object or owner is already set, later calls are ignored.
            // Until it runs, the shadow collection is empty.
            if (this.wrappedObject != null || this.owner != null)
            {
                //initialization already done
                return;
            }
            this.wrappedObject = wrappedObject;
            this.name = name;
            this.owner = owner;

            //get an associated PropertyDescriptor
            if (!(owner is IPropertyWrapper))
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(owner.GetType());
                if (props != null && props.Count > 0)
                {
                    propertyDescriptor = props[name];
                }
            }

            //get the associated IComponentChangeService
            if (owner is IComponent)
            {
                componentChangeService = (owner as IComponent).Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            }

            //reflect all child properties
            ReflectChildrenProperties();
        }

        /// <summary>
        /// Add a shadow property that has the same name of the property being iterated
        /// </summary>
        protected void AddReflectedShadowProperty(string name)
        {
            AddReflectedShadowProperty(name, name);
        }

        /// <summary>
        /// Add a shadow property that has a user defined name and map it to a property being iterated
        /// </summary>
        protected void AddReflectedShadowProperty(string name, string shadowName)
        {
            // The property is looked up on the concrete subclass, public or not, and the resulting
            // shadow reads and writes it on this wrapper rather than on the wrapped object. If no
            // such property exists nothing is added.
            PropertyInfo prop = GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (prop != null)
            {
                shadowProperties[shadowName] = new ReflectedShadowProperty(this, prop, this, shadowName);
            }
        }

        #endregion

        /// <summary>
        /// Property to get to the child shadow property collection
        /// </summary>
        internal ShadowPropertyCollection ShadowProperties
        {
            get { return shadowProperties; }
        }

        void IPropertyWrapper.BeginUpdate()
        {
            transactionLevel++;
        }

        void IPropertyWrapper.EndUpdate()
        {
            // Extra EndUpdate calls are clamped at zero, so an unmatched call still runs the
            // commit pass below.
            transactionLevel--;
            if (transactionLevel < 0)
            {
                transactionLevel = 0;
            }

            if (transactionLevel == 0)
            {
                bool commited = false;
                // Each pending value is written straight into the wrapped object with
                // Commit(false), which skips the per-property UpdateProperty call; the owner is
                // updated once afterwards, and only if at least one value was pending. The cast
                // needs every entry to be a ReflectedShadowProperty, as all entries added in this
                // class are.
                foreach (PropertyDescriptor pd in shadowProperties.PropertyDescriptors)
                {
                    if (((ReflectedShadowProperty)pd).Commit(false))
                    {
                        commited = true;
                    }
                }

                if (commited)
                {
                    UpdateProperty();
                }
            }
        }

        /// <summary>
        /// Unlike the public GetValue, this accepts any descriptor stored under the name; both
        /// throw ArgumentException for an unknown name.
        /// </summary>
        object IPropertyWrapper.GetValue(string name)
        {
            PropertyDescriptor prop = shadowProperties[name];
            if (prop == null) throw new ArgumentException(name);
            return prop.GetValue(this);
        }

        void IPropertyWrapper.SetValue(string name, object value)
        {
            // Plain sets are not forced, so setting the reference that is already cached is
            // ignored.
            SetValue(name, value, false);
        }

        /// <summary>
        /// Boolean value to manage commit or the changes
        /// </summary>
        private bool AutoCommitChanges
        {
            get { return transactionLevel == 0; }
        }

        /// <summary>
        /// Method used to reflect all first child properties
        /// </summary>
        private void ReflectChildrenProperties()
        {
            // Only public instance properties of basic types are shadowed, each reading and
            // writing the wrapped object; properties of any other type get no entry.
            PropertyInfo[] properties = wrappedObject.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo prop in properties)
            {
                if (IsBasicProperty(prop.PropertyType))
                {
                    shadowProperties[prop.Name] = new ReflectedShadowProperty(this, prop, wrappedObject);
                }
            }
        }

        /// <summary>
        /// valueUpdate is passed on as force. Nested wrappers call this with true and themselves as
        /// the value; since that is the same reference every time, without forcing the second
        /// change would be skipped as unchanged.
        /// </summary>
        public void SetValue(string name, object value, bool valueUpdate)
        {
            PropertyDescriptor pd = shadowProperties[name];
            ReflectedShadowProperty prop = pd as ReflectedShadowProperty;
            if (prop == null) throw new ArgumentException(name);
            prop.SetValue(this, value, valueUpdate);
        }

        public object GetValue(string name)
        {
            ReflectedShadowProperty prop = shadowProperties[name] as ReflectedShadowProperty;
            if (prop == null) throw new ArgumentException(name);
            return prop.GetValue(this);
        }

        /// <summary>
        /// Method to send messages and set values for the real composite instance
        /// </summary>
        private void UpdateProperty()
        {
            // For report item owners the wrapped object is written back through the descriptor,
            // then a change notification is raised with the wrapped object as both old and new
            // value, unless the descriptor's component type derives from ReportItem.
            if (owner is ReportItem || owner is IInteractiveReportItem)
            {
                if (this.propertyDescriptor != null)
                {
                    this.propertyDescriptor.SetValue(owner, wrappedObject);
                }

                if (!this.propertyDescriptor.ComponentType.IsSubclassOf(typeof(ReportItem)) && this.componentChangeService != null)
                {
                    this.componentChangeService.OnComponentChanged(owner, this.propertyDescriptor, this.wrappedObject,
                        this.wrappedObject);
                }
            }
            else if (owner is IPropertyWrapper)
            {
                // Nested composites forward to the parent with force set so the repeated
                // self-reference is not discarded; other wrappers get a plain SetValue, which for
                // a CompositeCollection either commits or marks pending changes.
                IPropertyWrapper ownerCP = owner as IPropertyWrapper;
                if (ownerCP != null)
                {
                    if (ownerCP is CompositeProperty)
                        (ownerCP as CompositeProperty).SetValue(name, this, true);
                    else
                        ownerCP.SetValue(name, this);
                }
            }
            else
            {
                // Any other owner receives this wrapper itself, not the wrapped object, as the
                // property value.
                this.propertyDescriptor.SetValue(owner, this);
            }
        }

        /// <summary>
        /// Method to test for the basic type supported as properties
        /// </summary>
        private bool IsBasicProperty(Type type)
        {
            // Length and ExpressionInfo count as basic alongside primitives, enums and strings;
            // for example an int or enum property is shadowed, while a property of any other class
            // type is not.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Length) || type == typeof(ExpressionInfo);
        }

        /// <summary>
        /// If the parent of the composite property is a ReportItem then
        /// notify the report item of a component change
        /// </summary>
        protected void NotifyReportItemOfComponentChange()
        {
            // Walks up from this wrapper to the first wrapper whose owner is a ReportItem and
            // takes the item's descriptor named after that wrapper; for a wrapper under a wrapper
            // under an item, that is the item's property named by the upper wrapper. The
            // notification carries null old and new values, and nothing is raised when no item,
            // site or change service is found.
            var p = this as IPropertyWrapper;
            PropertyDescriptor pd = null;
            ReportItem item = null;
            while (p != null)
            {
                item = p.Owner as ReportItem;
                if (item != null)
                {
                    pd = TypeDescriptor.GetProperties(item)[p.Name];
                    break;
                }
                p = p.Owner as IPropertyWrapper;
            }

            if (item == null) return;
            if (item.Site == null) return;
            var service = item.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
            if (service == null) return;
            service.OnComponentChanged(item, pd, null, null);
        }

        protected sealed class ReflectedShadowProperty : ShadowProperty
        {
            #region Variables

            /// <summary>
            /// Value last set; GetValue returns it instead of reading the instance while
            /// pendingCommit is true.
            /// </summary>
            private object currentValue;
            private bool pendingCommit;
            private readonly CompositeProperty compositeProperty;
            /// <summary>
            /// Instance the property is read from and written to: the wrapped object, or the
            /// composite itself for shadows added through AddReflectedShadowProperty.
            /// </summary>
            private readonly object owner;
            private PropertyInfo propertyInfo;

            #endregion

            #region Constructors

            public ReflectedShadowProperty(CompositeProperty ownerProperty, PropertyInfo prop, object ownerInstance)
                : this(ownerProperty, prop, ownerInstance, prop.Name)
            {
            }

            public ReflectedShadowProperty(CompositeProperty ownerProperty, PropertyInfo prop, object ownerInstance, string name)
                : base(TypeDescriptor.CreateProperty(prop.ReflectedType, prop.Name, prop.PropertyType), name, false)
            {
                if (ownerProperty == null) throw new ArgumentNullException("ownerProperty");
                if (ownerInstance == null) throw new ArgumentNullException("ownerInstance");
                this.compositeProperty = ownerProperty;
                this.owner = ownerInstance;
                this.propertyInfo = prop;
                this.pendingCommit = false;
            }

            #endregion

            #region Propertty Descriptor methods

            public override object GetValue(object component)
            {
                return pendingCommit ? currentValue : base.GetValue(this.owner);
            }

            public override void SetValue(object component, object value)
            {
                SetValue(component, value, false);
            }

            public void SetValue(object component, object value, bool force)
            {
                // Both operands are typed object, so == compares references; a value boxed
                // separately, even if equal, still counts as a change.
                if (!force && currentValue == value) return;
                currentValue = value;
                pendingCommit = true;
                // Inside an update transaction the value stays pending until the outermost
                // EndUpdate.
                if (compositeProperty.AutoCommitChanges)
                {
                    Commit(true);
                }
            }

            /// <summary>
            /// After a reset the cache is refreshed from the instance and any pending value is
            /// dropped.
            /// </summary>
            public override void ResetValue(object component)
            {
                base.ResetValue(component);
                currentValue = base.GetValue(owner);
                pendingCommit = false;
            }

            #endregion

            #region ReflectedShadowProperty methods

            /// <summary>
            /// Returns false when nothing is pending. With true, the value goes through the base
            /// descriptor and, unless the instance is a ReportItem, the composite pushes itself to
            /// its owner at once; with false, only reflection writes the value and EndUpdate calls
            /// UpdateProperty afterwards.
            /// </summary>
            public bool Commit(bool setPropertyInstance)
            {
                if (!pendingCommit) return false;
                if (setPropertyInstance)
                {
                    base.SetValue(this.owner, currentValue);
                    if (!(owner is ReportItem))
                        this.compositeProperty.UpdateProperty();
                }
                else
                {
                    propertyInfo.SetValue(this.owner, currentValue, null);
                }
                pendingCommit = false;
                return true;
            }

            #endregion
        }
    }
}
