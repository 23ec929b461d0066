/*
 * Wraps a component as an IComponent and exposes a field's Name through ReflectionUtils. Site and
 * Dispose forward to the wrapped component and tolerate a null one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A wrapper around a field component.
    /// </summary>
    internal class FieldWrapper : IComponent
    {
        #region state
        public readonly IComponent Component;
        #endregion

        #region constructors

        public FieldWrapper(IComponent component)
        {
            Component = component;
        }
        #endregion

        #region overrides

        /// <summary>
        /// Overriden.
        /// </summary>
        public void Dispose()
        {
            if (Component != null)
            {
                // The wrapped component is disposed before Disposed is raised, and the wrapper is
                // the sender.
                Component.Dispose();
            }
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        public ISite Site
        {
            get
            {
                // A null component gives a null site, and assignments to it are dropped.
                return (Component == null ? null : Component.Site);
            }
            set
            {
                if (Component != null)
                {
                    Component.Site = value;
                }
            }
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        public event EventHandler Disposed;
        #endregion

        #region own members

        /// <summary>
        /// Gets name of the field.
        /// </summary>
        public string Name
        {
            get
            {
                GrapeCity.ActiveReports.Data.Field nameOf = null;
                // The null Field local only names the Name property in the lambda. ReflectionUtils
                // reads the value from Component.
                return ReflectionUtils.GetPropertyValue<GrapeCity.ActiveReports.Data.Field, string>(Component, _ => nameOf.Name);
            }
        }
        #endregion
    }
}
