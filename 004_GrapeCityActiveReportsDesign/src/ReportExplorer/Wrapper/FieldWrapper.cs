namespace GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper
{
    using System;
    using System.ComponentModel;

    using GrapeCity.ActiveReports.Data;

    /// <summary>
    /// Wraps Field class to access public members in more readable way.
    /// </summary>
    internal class FieldWrapper : IComponent
    {/// <summary>
     /// Initializes a new instance of the <see cref="FieldWrapper"/> class.
     /// </summary>
     /// <param name="field"> Field instance. </param>
        public FieldWrapper(IComponent field)
        {
            this.Component = field;
        }

        /// <summary>
        /// Gets the wrapped field component.
        /// </summary>
        public readonly IComponent Component;

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        public string Name => Utils.GetPropertyValue<Field, string>(this.Component, f => f.Name);

        #region IComponent interface implementation.

        /// <summary>
        /// The wrapped field is disposed first. Disposed is then raised with this wrapper as
        /// sender, not the field.
        /// </summary>
        public void Dispose()
        {
            this.Component?.Dispose();
            this.Disposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the site.
        /// </summary>
        public System.ComponentModel.ISite Site
        {
            get => this.Component?.Site;
            // With no wrapped component the new site is dropped, and the getter returns null.
            set
            {
                if (this.Component != null)
                {
                    this.Component.Site = value;
                }
            }
        }

        /// <summary>
        /// Component disposed event.
        /// </summary>
        public event EventHandler Disposed;
        #endregion
    }
}
