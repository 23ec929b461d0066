/*
 * Base type descriptor for designer-side report items, so a property grid can show a curated
 * property set instead of reflected members. The property list comes from a
 * ShadowPropertyCollection that is filled from the runtime type in the constructor. RegisterStyles
 * can merge a style designer's properties into that collection. GetProperties builds
 * PropertyDescriptorCollections from the shadow set and caches them: one unfiltered collection,
 * plus the result of the most recent filtered request. Setting Site to a site that offers
 * DesignerActionService creates the designer action lists.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal abstract class ReportItemCustomTypeDescriptor : ICustomTypeDescriptor, IComponent, IDisposable
    {
        #region Private fields

        private PropertyDescriptorCollection _propCache;

        private FilterCache _filterCache;

        private readonly ShadowPropertyCollection _shadowProperties;

        private DesignerActionListCollection _actionLists;
        #endregion

        #region Constructor
        protected ReportItemCustomTypeDescriptor()
        {
            _shadowProperties = new ShadowPropertyCollection();
            // GetType() gives the most derived type, so subclasses get their own shadow properties
            // inferred when the base constructor runs.
            _shadowProperties.InferShadowProperties(GetType());
        }
        #endregion

        #region ICustomTypeDescriptor Members

        /// <summary>
        /// Returns this for every descriptor, including ones taken from a style designer.
        /// </summary>
        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }


        public virtual AttributeCollection GetAttributes()
        {
            // Passing true for noCustomTypeDesc stops TypeDescriptor from calling back into this
            // ICustomTypeDescriptor. Without it, these forwarding methods would recurse. The same
            // applies to the members below.
            return TypeDescriptor.GetAttributes(this, true);
        }


        public virtual string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }


        public virtual string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }


        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }


        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }


        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }


        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }


        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }


        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }


        public virtual PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // A null or empty attribute array both count as unfiltered, so they share the single
            // unfiltered cache.
            bool filtering = attributes != null && attributes.Length > 0;
            //See if we have a cached copy of the collection matching this filter
            PropertyDescriptorCollection props = _propCache;
            FilterCache cachedFilter = _filterCache;
            // Only the last filtered request is remembered. A different filter rebuilds the
            // collection and replaces _filterCache.
            if (filtering && cachedFilter != null && cachedFilter.IsValid(attributes))
            {
                return cachedFilter.FilteredProperties;
            }
            if (!filtering && props != null)
            {
                return props;
            }
            //If we need to create s, filter or not, create a new collection
            props = new PropertyDescriptorCollection(null);
            // AttributeCollection.Contains(Attribute[]) requires every requested attribute to be
            // present, so a filter of [Browsable(true), Category("X")] keeps only properties that
            // match both.
            var allProps = ShadowProperties.PropertyDescriptors.Where(by => !filtering || by.Attributes.Contains(attributes));

            foreach (var item in allProps)
            {
                props.Add(item);
            }
            if (filtering)
            {
                //We're filtering, so we can't cache this collection, but we can cache the filter
                //and the filter results for later
                cachedFilter = new FilterCache { Attributes = attributes, FilteredProperties = props };
                _filterCache = cachedFilter;
            }
            else
            {
                //We're not filtering, so we can cache the properties.
                _propCache = props;
            }
            return props;
        }

        protected virtual Styles[] StyleProperties => null;

        public virtual StyleDesigner StyleDesigner => null;

        #endregion ICustomTypeDescriptor members
        public virtual ShadowPropertyCollection ShadowProperties => _shadowProperties;

        public virtual DesignerActionListCollection ActionLists => _actionLists;

        /// <summary>
        /// Does nothing when there is no StyleDesigner. When StyleProperties is null, the designer
        /// is still sited, but none of its properties are merged in.
        /// </summary>
        protected void RegisterStyles(IComponent owner)
        {
            if (StyleDesigner == null)
                return;
            // The owner's site is passed as a delegate, not read now, so the style designer sees
            // whatever site the owner has when the delegate is invoked.
            StyleDesigner.Site = new ItemSite(() => owner.Site, StyleDesigner, string.Empty);
            if (StyleProperties == null)
                return;
            GrabProperties(StyleDesigner);
        }

        private void GrabProperties<T>(T shadowProps) where T : ItemDesignerBase
        {
            var props = shadowProps.GetProperties().OfType<PropertyDescriptor>();
            AddForeignProperties(shadowProps, props);
        }

        /// <summary>
        /// Each property is stored under its name in the shadow collection, so a foreign property
        /// can take the slot of an existing one with the same name.
        /// </summary>
        protected virtual void AddForeignProperties<T>(T target, System.Collections.Generic.IEnumerable<PropertyDescriptor> props)
        {
            foreach (var prop in props)
            {
                _shadowProperties[prop.Name] = prop;
            }
        }

        public event EventHandler Disposed;

        public ISite Site
        {
            get => _site;
            // A null site returns before touching _actionLists, so any action lists built for an
            // earlier site remain. A site without DesignerActionService also leaves them
            // unchanged.
            set
            {
                _site = value;
                if (_site == null)
                    return;

                if (_site.GetService(typeof(DesignerActionService)) is DesignerActionService das)
                    _actionLists = new DesignerActionListCollection(this, das);
            }
        }
        private ISite _site;

        /// <summary>
        /// Only raises Disposed; no other state is released here.
        /// </summary>
        public void Dispose()
        {
            Disposed?.Invoke(this, EventArgs.Empty);
        }

        internal sealed class FilterCache
        {
            public Attribute[] Attributes;

            public PropertyDescriptorCollection FilteredProperties;

            /// <summary>
            /// Attributes are compared by position using Attribute.Match, so the same attributes in
            /// a different order count as a different filter. Checking the length first keeps
            /// Attributes[index] within range.
            /// </summary>
            public bool IsValid(Attribute[] other)
            {
                if (other == null || Attributes == null)
                    return false;
                if (Attributes.Length != other.Length)
                    return false;
                return !other.Where((attribute, index) => !Attributes[index].Match(attribute)).Any();
            }
        }
    }
}
