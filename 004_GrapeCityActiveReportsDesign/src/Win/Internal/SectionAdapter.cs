/*
 * Wraps a section report section component and reads or writes its name, type, height and controls
 * through extension helpers, using lambdas that name Section members. Controls is rebuilt on every
 * read as a new list of ReportControlWrapper objects. FindControl therefore returns a new wrapper
 * each time, not a stored one. RemoveControl works on the section's live control list, then
 * destroys the component through the designer host.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Linq;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SectionAdapter : IComponent
    {
        public readonly IComponent Component;

        public SectionAdapter(IComponent section)
        {
            Component = section;
        }

        public void Dispose()
        {
            if (Component != null)
            {
                Component.Dispose();
            }
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        public ISite Site
        {
            get
            {
                return Component == null ? null : Component.Site;
            }
            set
            {
                if (Component != null)
                {
                    Component.Site = value;
                }
            }
        }

        public event EventHandler Disposed;

        public string Name
        {
            get
            {
                // The null Section local only gives the lambda a typed target to name the member;
                // evaluating the lambda would dereference null.
                Section section = null;
                return Component.GetPropertyValue<Section,string>(@_ => section.Name);
            }
        }

        public SectionType Type
        {
            get
            {
                Section section = null;
                return Component.GetPropertyValue<Section,SectionType>(@_ => section.Type);
            }
        }

        public float Height
        {
            get
            {
                Section section = null;
                return Component.GetPropertyValue<Section,float>(@_ => section.Height);
            }
            set
            {
                Section section = null;
                // Writes through SetPropertyValue, so the new height is meant for the wrapped
                // component and not for the null local.
                Component.SetPropertyValue<Section,float>(@_ => section.Height, value);
            }
        }
        
        public IList<ReportControlWrapper> Controls
        {
            get
            {
                Section section = null;
                var controls = Component.GetPropertyValue<Section,System.Collections.IList>(@_ => section.Controls);
                // A null list becomes an empty fixed-size array, so callers can enumerate without
                // a null check; otherwise the result is a detached copy, and adding to it leaves
                // the section unchanged.
                if (controls == null) return new ReportControlWrapper[0];
                return (from c in controls.Cast<IComponent>() select new ReportControlWrapper(c)).ToList();
            }
        }

        public ReportControlWrapper FindControl(IComponent control)
        {
            foreach (ReportControlWrapper c in Controls)
            {
                // Compares references of the wrapped components; if nothing matches, the method
                // returns null.
                if (c.Component == control)
                    return c;
            }
            return null;
        }

        public void RemoveControl(IComponent control, IDesignerHost host)
        {
            Section section = null;
            var controls = Component.GetPropertyValue<Section, System.Collections.IList>(@_ => section.Controls);
            if (controls == null) return;

            // Detaches the control from the section first, so the section no longer lists it when
            // the host destroys it.
            controls.Remove(control);
            host.DestroyComponent(control);
        }
    }
}
