namespace GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Linq;
    using GrapeCity.ActiveReports.Document.Section;
    using GrapeCity.ActiveReports.SectionReportModel;

    /// <summary>
    /// Wraps Section class to access public members in more readable way.
    /// </summary>
    internal class SectionWrapper : IComponent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SectionWrapper"/> class.
        /// </summary>
        /// <param name="section"> The instance of section report item. </param>
        public SectionWrapper(IComponent section)
        {
            this.Component = section;
        }

        /// <summary>
        /// Gets the wrapped section component.
        /// </summary>
        public readonly IComponent Component;

        /// <summary>
        /// Gets the section name.
        /// </summary>
        public string Name => Utils.GetPropertyValue<Section, string>(this.Component, s => s.Name);

        /// <summary>
        /// Gets the section type.
        /// </summary>
        public SectionType Type => Utils.GetPropertyValue<Section, SectionType>(this.Component, s => s.Type);

        /// <summary>
        /// Gets or sets the section height.
        /// </summary>
        public float Height
        {
            get => Utils.GetPropertyValue<Section, float>(this.Component, s => s.Height);
            // The wrapper keeps no height of its own. Every get and set goes to the wrapped
            // section.
            set => Utils.SetPropertyValue<Section, float>(this.Component, s => s.Height, value);
        }

        /// <summary>
        /// Gets the section controls.
        /// </summary>
        public IList<ControlWrapper> Controls => (IList<ControlWrapper>)Utils.GetPropertyValue<Section, IList>(this.Component, s => s.Controls)?.Cast<IComponent>().Select(c => new ControlWrapper(c)).ToList() ?? new ControlWrapper[0];

        /// <summary>
        /// Finds control in Section.
        /// </summary>
        /// <param name="control"> Control instance. </param>
        /// <returns> Control wrapper. </returns>
        public ControlWrapper FindControl(IComponent control)
        {
            // Controls builds new wrappers on each access, and foreach reads it once. The match is
            // by reference on the wrapped component, and the first match wins.
            foreach (var c in Controls)
            {
                if (c.Component == control)
                   return  c;
            }

            // Also reached when the section has no controls.
            return null;
        }

        /// <summary>
        /// Removes control from Section.
        /// </summary>
        /// <param name="control"> Found control. </param>
        /// <param name="host"> Designer host. </param>
        public void RemoveControl(IComponent control, IDesignerHost host)
        {
            // Uses the section's own control list, not the Controls property, whose list is a
            // copy. Only this way does the removal reach the section.
            var list = Utils.GetPropertyValue<Section, IList>(Component, s => s.Controls);
            // With no control list, nothing is removed and the host is not asked to destroy
            // anything.
            if (list == null)
                return;
            // The control leaves the section before the host destroys it. If the control is not in
            // the list, Remove does nothing but the host still destroys it. A null host throws
            // only after the removal.
            list.Remove(control);
            host.DestroyComponent(control);
        }

        #region IComponent interface implementation.

        public void Dispose()
        {
            // Disposes the wrapped section, then raises Disposed with this wrapper as sender.
            this.Component?.Dispose();
            this.Disposed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the site.
        /// </summary>
        public ISite Site
        {
            get => this.Component?.Site;
            set
            {
                // Without a wrapped section the site is dropped and the getter returns null.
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
