namespace GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper
{
    using System;
    using System.ComponentModel;
    using GrapeCity.ActiveReports.SectionReportModel;

    /// <summary>
    /// Wraps Parameter class to access public members in more readable way.
    /// </summary>
    internal class ParameterWrapper : IComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterWrapper"/> class.
        /// </summary>
        /// <param name="parameter"> The instance of parameter report item. </param>
        public ParameterWrapper(IComponent parameter)
        {
            // A null parameter is accepted: Dispose and Site both check for it instead of
            // throwing.
            Component = parameter;
        }

        /// <summary>
        /// Gets the wrapped parameter component.
        /// </summary>
        public readonly IComponent Component;

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key => Utils.GetPropertyValue<Parameter, string>(this.Component, p => p.Key);

        /// <summary>
        /// Gets a value indicating whether [query created].
        /// </summary>
        public bool QueryCreated => Utils.GetPropertyValue<Parameter, bool>(Component, x => x.QueryCreated);

        /// <summary>
        /// Gets the value.
        /// </summary>
        public string Value => Utils.GetPropertyValue<Parameter, string>(Component, x => x.Value);

        /// <summary>
        /// Gets the default value.
        /// </summary>
        public string DefaultValue => Utils.GetPropertyValue<Parameter, string>(Component, x => x.DefaultValue);

        /// <summary>
        /// Gets the type.
        /// </summary>
        public Parameter.DataType Type => Utils.GetEnumPropertyValue<Parameter, Parameter.DataType>(Component, x => x.Type);

        #region IComponent interface implementation.

        /// <summary>
        /// Disposes the wrapped parameter, then raises Disposed with the wrapper as sender.
        /// Handlers never receive the parameter itself.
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
            // The site is stored only on the wrapped parameter, so with no parameter the value is
            // silently lost.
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
