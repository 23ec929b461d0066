/*
 * Wraps a designer component so it can be handled as a report section. Name, Type, Height and
 * Controls are read or written through ReflectionUtils, using expressions that name the matching
 * SectionReportModel.Section property. Site and disposal pass through to the wrapped component.
 * The controls list is rewrapped on every read, and FindControl and RemoveControl rely on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;
using System.Linq.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SectionAdapter : IComponent, IDisposable
    {

        /// <summary>
        /// Backing delegate for Disposed, so subscribers receive the adapter as sender rather than
        /// the wrapped component.
        /// </summary>
        private event EventHandler disposedHandler;

        public readonly IComponent Component;

        public SectionAdapter(IComponent componentForWrapping)
        {
            this.Component = componentForWrapping;
        }

        /// <summary>
        /// Disposes the wrapped component only if it implements IDisposable, then raises Disposed
        /// in every case, even when Component is null.
        /// </summary>
        public void Dispose()
        {
            (Component as IDisposable)?.Dispose();
            disposedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// With no wrapped component, Site reads as null and assignments are ignored.
        /// </summary>
        public ISite Site
        {
            get { return Component?.Site; }
            set
            {
                if (Component != null)
                    Component.Site = value;
            }
        }

        public event EventHandler Disposed
        {
            add { disposedHandler += value; }
            remove { disposedHandler -= value; }
        }

        public string Name
        {
            get
            {
                // The lambda names the Section property, keeping that name checked at compile
                // time.
                Expression<Func<GrapeCity.ActiveReports.SectionReportModel.Section, string>> expr =
                _ => _.Name;
                return ReflectionUtils.GetPropertyValue(Component, expr);
            }
        }

        public GrapeCity.ActiveReports.Document.Section.SectionType Type
        {
            get
            {
                Expression<Func<GrapeCity.ActiveReports.SectionReportModel.Section, GrapeCity.ActiveReports.Document.Section.SectionType>> expr =
                _ => _.Type;
                return ReflectionUtils.GetPropertyValue(Component, expr);
            }
        }

        public float Height
        {
            get
            {
                Expression<Func<GrapeCity.ActiveReports.SectionReportModel.Section, float>> expr =
                _ => _.Height;
                return ReflectionUtils.GetPropertyValue(Component, expr);
            }
            set
            {
                Expression<Func<GrapeCity.ActiveReports.SectionReportModel.Section, float>> expr =
                _ => _.Height;
                ReflectionUtils.SetPropertyValue(Component, expr, value);
            }
        }

        public IList<ArControlWrapper> Controls
        {
            get
            {
                Expression<Func<GrapeCity.ActiveReports.SectionReportModel.Section, IList>> expr =
                _ => _.Controls;
                var list = ReflectionUtils.GetPropertyValue(Component, expr);
                // Each read builds new ArControlWrapper objects, so wrappers from two reads are
                // distinct instances; a null list gives an empty array, never null.
                IList<ArControlWrapper> wrappers = list?.Cast<IComponent>().Select(component => new ArControlWrapper(component)).ToList();
                return wrappers ?? new ArControlWrapper[0];
            }
        }

        public ArControlWrapper FindControl(IComponent component)
        {
            foreach (var ic in Controls)
            {
                // Compares wrapped component references, since the wrappers themselves are
                // recreated on each call.
                if (ic.Component == component)
                    return ic;
            }
            return null;
        }

        public void RemoveControl(IComponent component, IDesignerHost host)
        {
            Expression<Func<GrapeCity.ActiveReports.SectionReportModel.Section, IList>> expr =
            _ => _.Controls;
            var list = ReflectionUtils.GetPropertyValue(Component, expr);
            // When the section has no control list, the host is not asked to destroy the
            // component.
            if (list == null)
                return;
            // The component leaves the section's list before the host destroys it.
            list.Remove(component);
            host.DestroyComponent(component);
        }
    }
}
