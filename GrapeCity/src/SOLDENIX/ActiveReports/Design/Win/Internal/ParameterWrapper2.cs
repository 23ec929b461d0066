/*
 * Wraps a component as an IComponent and exposes a parameter's Key and QueryCreated values through
 * ReflectionUtils. Site and Dispose forward to the wrapped component and tolerate a null one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A wrapper around a parameter component.
    /// </summary>
    internal class ParameterWrapper2 : IComponent
    {
        #region state
        public readonly IComponent Component;
        #endregion

        #region constructors

        public ParameterWrapper2(IComponent component)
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
                // Disposes the wrapped component, then raises Disposed with the wrapper as sender.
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
                // With no component, reads give null and writes are dropped.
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
        /// Gets parameter's key name.
        /// </summary>
        public string Key
        {
            get
            {
                GrapeCity.ActiveReports.SectionReportModel.Parameter parameter = null;
                // The null Parameter local only names the Key property in the lambda. The string
                // is read from Component by ReflectionUtils.
                return ReflectionUtils.GetPropertyValue<GrapeCity.ActiveReports.SectionReportModel.Parameter, string>(Component, _ => parameter.Key);
            }
        }

        /// <summary>
        /// Gets parameter's query status.
        /// </summary>
        public bool QueryCreated
        {
            get
            {
                GrapeCity.ActiveReports.SectionReportModel.Parameter parameter = null;
                // Read the same way as Key, typed as bool.
                return ReflectionUtils.GetPropertyValue<GrapeCity.ActiveReports.SectionReportModel.Parameter, bool>(Component, _ => parameter.QueryCreated);
            }
        }
        #endregion
    }
}
